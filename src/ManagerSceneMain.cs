/*
 * Runs the main mission-select screen: it starts the music, restores the saved page and shows one
 * page of MissionCards at a time, paging with the left and right buttons. Cards call back through
 * the static instance to play a mission, open its leaderboard or zoom into it, and the Android
 * back key closes the zoom popup or opens the exit popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ManagerSceneMain : MonoBehaviour
{
	[Header("UI MissionCard")]
	public MissionCard[] _ArrMissionCard;

	[Header("Sprite Mission Card")]
	public Sprite[] _ArrSpriteCard;

	[Header("UI Main")]
	public Text _TxtPage;
	public Image _ImgBtnLeft;
	public Image _ImgBtnRight;

	[Header("Audio Sound")]
	public AudioClip[] _ArrSounds;

	[Header("POPUP Exit")]
	public GameObject _PopupExit;

	private int _PageNumber = 0;	// UI에서 보여지는 페이지 넘버.(1~max_page)
	private int _MaxPageCnt = 0;

	private ZoomInCard _ScpZoomInCard;
	[HideInInspector]
	public bool _IsZoomInOpen = false;

	public static ManagerSceneMain instance = null;
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		ManagerGame.instance.AudioPlayBGM(_ArrSounds[0]);

		_ScpZoomInCard = GetComponent<ZoomInCard>();
		_PageNumber = ManagerGame.instance.GetNowMainPageNum();
		// Ceiling of missions over cards per page: 40 missions with 8 cards give 5 pages, while
		// with 6 cards 40 / 6 = 6 plus one for the remainder gives 7 pages.
		_MaxPageCnt = ManagerGame.instance.GetMaxMissionCnt() / _ArrMissionCard.Length;

		if (ManagerGame.instance.GetMaxMissionCnt() % _ArrMissionCard.Length > 0) {
			_MaxPageCnt++;
		}

		UiMissionCardInit();
		GetComponent<UiPlayMode>().Init();
	}

	public void Update() {
		if(Application.platform == RuntimePlatform.Android) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				// An open zoom popup takes the back key first, so it closes without showing the
				// exit prompt.
				if(_IsZoomInOpen) {
					_ScpZoomInCard.OnBtnClose();
				} else {
					_PopupExit.SetActive(true);
				}
			}
		}
	}

	private void UiMissionCardInit()
	{
		//Card Init.
		for (int i = 0; i < _ArrMissionCard.Length; i++)
		{
			_ArrMissionCard[i].gameObject.SetActive(false);
		}
		int nStart = (_PageNumber - 1) * _ArrMissionCard.Length;	//	ex) page 2 => 8 ...
		int arrIndex = 0;
		// With 8 cards, page 2 covers indices 8 to 15, shown as missions 9 to 16; the break stops
		// at the last sprite, so a final page can hold fewer cards and the rest stay hidden from
		// the loop above.
		for (int i = nStart; i < _PageNumber * _ArrMissionCard.Length; i++)
		{
			if (i >= _ArrSpriteCard.Length) {
				break;
			}
			_ArrMissionCard[arrIndex].gameObject.SetActive(true);
			_ArrMissionCard[arrIndex]._ImgChar.sprite = _ArrSpriteCard[i];
			_ArrMissionCard[arrIndex].InitMissionCard(i + 1);
			arrIndex++;			
		}

		// Ui Main Init.
		_TxtPage.text = _PageNumber + " / " + _MaxPageCnt;
		if (_PageNumber <= 1) {
			_ImgBtnLeft.color = new Color (255, 255, 255, 0.3f);
		} else {
			_ImgBtnLeft.color = new Color (255, 255, 255, 1);
		}
		if (_PageNumber >= _MaxPageCnt) {
			_ImgBtnRight.color = new Color (255, 255, 255, 0.3f);
		} else {
			_ImgBtnRight.color = new Color (255, 255, 255, 1);
		}
	}

	public void OnMoveClasicPuzzlePlay(int missionNumber)
	{
		// Saving the page lets Start reopen this same page when the scene loads again.
		ManagerGame.instance.SetNowMainPageNum(_PageNumber) ;
		ManagerGame.instance.SetNowPuzzleLevel(missionNumber);
		SceneManager.LoadScene("SceneProgress");
	}

	public void OnMOveSpeedModePlay() {
	
	}

	public void OnShowMissionRank(int missionNumber)
	{
		GetComponent<ManagerGpgsScript>().OnShowGPGsRank(missionNumber);
	}

	public void OnZoominMissionCard(int missionNumber)
	{
		_IsZoomInOpen = true;
		_ScpZoomInCard.InitPopup(missionNumber);
	}

	public void OnBtnLeftClick()
	{
		if (_PageNumber > 1)
		{
			_PageNumber--;
			UiMissionCardInit();
		}
	}

	public void OnBtnRightClick()
	{
		if (_PageNumber < _MaxPageCnt)
		{
			_PageNumber++;
			UiMissionCardInit();
		}
	}

	public void OnBtnSpeedModeClick() {

	}

	public void OnBtnSpeedModeRankClick() {
		
	}

	public void OnBtnExitYes() {
		Application.Quit();
	}

	public void OnBtnExitNo() {
		_PopupExit.SetActive(false);
	}
}
