/*
 * Shows one mission slot on the select screen: a mission with a saved last score above 0 counts as
 * cleared and gets the cover, full color and its high score, and the buttons pass the mission
 * number to ManagerSceneMain.
 */
using UnityEngine;
using UnityEngine.UI;
public class MissionCard : MonoBehaviour
{
	public int _MissionNumber;

	[Header("UI")]
	public  Image _ImgChar;
	public  Image _ImgCover;
	public  Text  _TxtScore;

	public void InitMissionCard(int missionNumber)
	{
		_MissionNumber = missionNumber;

		// 완료 여부 체크
		bool isEnding = false;
		if (ManagerGame.instance.GetLastScore(_MissionNumber) > 0) {
			isEnding = true;
		}

		_ImgCover.gameObject.SetActive(false);
		_ImgChar.color = new Color32 (90, 90, 90, 255);
		if (isEnding) {
			_ImgCover.gameObject.SetActive(true);
			int nScore = ManagerGame.instance.GetHighScore(_MissionNumber);
			if (nScore > 0) {
				// Adds thousands separators, e.g. 12345 shows as 12,345.
				_TxtScore.text =  string.Format("{0:#,###}", nScore);			
			}
			_ImgChar.color = new Color (255, 255, 255, 1);
		}
	}

	public void OnBtnPlay()
	{
		ManagerSceneMain.instance.OnMoveClasicPuzzlePlay(_MissionNumber);
	}

	public void OnBtnRank()
	{
		ManagerSceneMain.instance.OnShowMissionRank(_MissionNumber);
	}

	public void OnBtnZoomIn() {
		ManagerSceneMain.instance.OnZoominMissionCard(_MissionNumber);
	}
}
