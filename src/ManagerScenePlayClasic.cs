/*
 * Runs one round of a picture puzzle: Start reads the mode and mission from ManagerGame, then
 * GameInit builds the slot grid, creates the pieces, places a few hint pieces, fills the piece
 * tray and starts a once-per-second timer that lowers the score. Pieces report their drops through
 * CheckSlot or CheckSlotEasy. Those methods lock correct pieces, refresh the tray and count
 * progress until GameClear runs the reveal and schedules GameResult. Easy mode uses 2x2-cell
 * pieces and a 3-piece tray, normal mode single cells and a 10-piece tray, and _PlayMode picks the
 * branch throughout. Pieces reach the manager through the static instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ManagerScenePlayClasic : MonoBehaviour {

	/// <summary>
	/// Set in Awake so that Slice and SliceEasy can call back when a drag is released; it refers to
	/// the manager of the most recently awakened scene.
	/// </summary>
	public static ManagerScenePlayClasic instance = null;

	/// <summary>
	/// GAME_PLAY is the only state in which drops are accepted and the timer loop keeps running.
	/// </summary>
	enum GameStatus { 
				GAME_INIT = 0,
				GAME_READY,
				GAME_PLAY,
				GAME_PAUSE,
				GAME_RESUME,
				GAME_STAGE_CLEAR,
				GAME_OVER,
				GAME_RESULT,
	}


	[Header("Prefab")]
	public GameObject _PF_SLOT;
	public GameObject _PF_SLICE;
	public GameObject _PF_SLOT_EASY;
	public GameObject _PF_SLICE_EASY;
	public GameObject _PF_EFF_CLEAR;

	[Header("UI Main")]
	public Text _TxtTime;
	public Text _TxtClearSliceCnt;

	public GameObject _ObjBgTop;
	public GameObject _ObjSliceBox;
	public GameObject _ObjBtnNextPlay;

	[Header("Slice Box Cnt")]
	public tk2dTextMesh _TxtMesh_SliceBoxCnt;


	/// <summary>
	/// Full image grid of 8 columns by 10 rows of cells, 80 in all; easy mode halves both counts in
	/// InitSlot, giving 4 by 5 slots that are twice the size.
	/// </summary>
	private int _MAX_SLOT_COL_CNT = 8;
	private int _MAX_SLOT_ROW_CNT = 10;

	/// <summary>
	/// Normal slot (i, j) sits at x = -2.8 + 0.8j, y = 4.0 - 0.8i; in easy mode Start shifts the
	/// origin by 0.4, so each 1.6-wide slot centres on the block of two by two cells it covers.
	/// </summary>
	private float _POS_START_SLOT_X = -2.8f;
	private float _POS_START_SLOT_Y	= 4.0f;
	private float _SLOT_SIZE_W_H = 0.8f;

	
	/// <summary>
	/// The normal tray is 5 columns by 2 rows, ten pieces per page; easy mode shows a single row of
	/// three.
	/// </summary>
	private int _MAX_SLICE_BOX_COL_CNT = 5;
	private int _MAX_SLICE_BOX_ROW_CNT = 2;

	private float _POS_START_SLICE_BOX_X = -2.0f;
	private float _POS_START_SLICE_BOX_Y = -4.77f;
	private float _SLICE_BOX_WIDTH = 1.0f;
	private float _SLICE_BOX_HEIGHT = 0.88f;

	/// <summary>
	/// Counts down by 1000 for each second of play; Start sets 300000 for easy and 700000 for
	/// normal.
	/// </summary>
	private int _Score = 700000;

	[Header("POPUP")]
	public GameObject _PopupPause;
	public GameObject _PopupResult;

	[Header("Audio Sound")]
	public AudioClip[] _ArrSounds;

	[Header("Audio BGM")]
	public AudioClip[] _ArrBGM;

	GameObject _GroupSlot;
	List<Slot> _LstSlot;

	GameObject _GroupSlice;
	List<Slice> _LstSlice;
	List<Slice> _LstClearSlice;

	List<SliceEasy> _LstSliceEasy;
	List<SliceEasy> _LstClearSliceEasy;


	[HideInInspector] public int _MissionNumber = 0;
	
	/// <summary>
	/// One-based tray page; GameInit starts it at 1, and the tray code pulls it back when removals
	/// shrink the page count.
	/// </summary>
	private int _SliceBoxPageNum = 0;
	private int _ClearSliceCnt	= 0;
	/// <summary>
	/// Number of pieces the player must place: the list size after hints are removed, compared with
	/// _ClearSliceCnt to detect the clear.
	/// </summary>
	private int _MissionSliceCnt = 0;
	private Coroutine _LoopPlayTime;
	private int _PlayTime = 0;

	private int _PlayMode = 1; // 1 : Easy, 2 : Normal

	private GameStatus _GS = GameStatus.GAME_INIT;


	[Header("Mission Atlas Array")]
	public tk2dSpriteCollectionData[] _AtlasCollections;


	void Awake()
	{
		instance = this;
	}
	// Use this for initialization
	void Start () {
		
		// timeScale is global and outlives scene loads, so a round always starts unpaused.
		Time.timeScale = 1.0f;

		_PlayMode = ManagerGame.instance.GetPlayMode();
		if (_PlayMode == 1) // Easy
		{
			_Score = 300000;

			// The tray origin moves along with the slot origin, and the tray step narrows to 0.9
			// for the wider easy pieces.
			_POS_START_SLOT_X += 0.4f;
			_POS_START_SLOT_Y -= 0.4f;

			_POS_START_SLICE_BOX_X += 0.2f;
			_POS_START_SLICE_BOX_Y -= 0.4f;
			_SLICE_BOX_WIDTH = 0.9f;
		}
		else // Normal
		{
			_Score = 700000;		
		}

		// Random.Range with ints excludes the upper bound, so any track can be chosen; the array
		// must not be empty.
		ManagerGame.instance.AudioPlayBGM(_ArrBGM[Random.Range(0, _ArrBGM.Length)]);


		// Found by name in the scene; slots and loose pieces are parented under these objects.
		_GroupSlot = GameObject.Find("Slots");
		_GroupSlice = GameObject.Find("SLICEs");

		_LstSlot = new List<Slot>();

		_LstSlice = new List<Slice>();
		_LstClearSlice = new List<Slice>();

		_LstSliceEasy = new List<SliceEasy>();
		_LstClearSliceEasy = new List<SliceEasy>();


		_MissionNumber = ManagerGame.instance.GetNowPuzzleLevel();

		GameInit();
	}


	public void Update()
	{
		if ( (_GS == GameStatus.GAME_PLAY) && (Application.platform == RuntimePlatform.Android) && Input.GetKey(KeyCode.Escape) )
		{
			OnBtnPause();
		}
	}

	/// <summary>
	/// Order matters. Slots must exist before pieces copy their positions. Hints are pulled out of
	/// the piece lists before the tray is filled and before _MissionSliceCnt is read, so hint
	/// pieces are neither tray items nor goals. Normal mode, for example, keeps 48 inner pieces,
	/// loses 5 to hints and needs 43.
	/// </summary>
	void GameInit()
	{
		_GS = GameStatus.GAME_INIT;

		_SliceBoxPageNum = 1;

		InitSlot();
		InitSlice();
		InitHint();
		InitSliceBox();

		if (_PlayMode == 1) // Easy
		{
			_MissionSliceCnt = _LstSliceEasy.Count;
		}
		else // Normal
		{
			_MissionSliceCnt = _LstSlice.Count;
		}

		// The "#,###" pattern groups thousands, so 700000 shows as 700,000.
		_TxtTime.text = string.Format("{0:#,###}", _Score);
		UpdateUiSliceClearCnt();

		GameReady();
	}

	void GameReady()
	{
		_GS = GameStatus.GAME_READY;
		GamePlay();
	}

	void GamePlay()
	{
		_GS = GameStatus.GAME_PLAY;
		// Each call starts a fresh timer; pause stops it with StopAllCoroutines, and resume calls
		// back in here.
		StartCoroutine(PlayTimeLoop());
	}

	void GamePause()
	{
		_GS = GameStatus.GAME_PAUSE;
		// With timeScale at 0, WaitForSeconds and any pending Invoke also freeze.
		Time.timeScale = 0.0f;
		StopAllCoroutines();
	}

	void GameResume()
	{
		Time.timeScale = 1.0f;
		GamePlay();
	}

	void GameClear()
	{
		_GS = GameStatus.GAME_STAGE_CLEAR;
		// Stops the score timer so that the final score is fixed before GameResult saves it.
		StopAllCoroutines();
		ManagerGame.instance.AudioStopBGM();
		ManagerGame.instance.AudioPlayOneShot(_ArrSounds[1]);

		HideSliceBox();

		_ObjBgTop.SetActive(false);


		// The reveal is staggered: the delay starts at 0.1 and grows by 0.05 at each odd index, so
		// pieces 0 to 3 uncover at 0.1, 0.15, 0.15 and 0.2. The cap of 1.9 keeps every reveal
		// before the result popup at 2.0. Only pieces the player placed are in these lists.
		float clearEffectTime = 0.1f;
		if (_PlayMode == 1) // Easy
		{
			for (int i = 0; i < _LstClearSliceEasy.Count; i++)
			{
				if (i % 2 > 0)
				{
					clearEffectTime += 0.05f;
				}

				if (clearEffectTime >= 1.9f)
				{
					clearEffectTime = 1.9f;
				}

				_LstClearSliceEasy[i].HideCover(clearEffectTime);
			}
		}
		else // Normal
		{
			for (int i = 0; i < _LstClearSlice.Count; i++)
			{
				if (i % 2 > 0)
				{
					clearEffectTime += 0.05f;
				}

				if (clearEffectTime >= 1.9f)
				{
					clearEffectTime = 1.9f;
				}

				_LstClearSlice[i].HideCover(clearEffectTime);
			}
		}

		// The effect sits at z -2, in front of the pieces at z -1, on the Foreground sorting
		// layer, and it is destroyed after 3 seconds.
		GameObject effClear = Instantiate(_PF_EFF_CLEAR, new Vector3(0.0f, 0.0f, -2.0f), Quaternion.identity);		
		effClear.GetComponentInChildren<ParticleRenderer>().sortingLayerName = "Foreground";
		Vector3 pos = effClear.transform.position;
		pos.z = -2.0f;
		effClear.transform.localPosition = pos;

		Destroy(effClear, 3.0f);

		// Invoked by method name, so renaming GameResult breaks this without a compile error; the
		// 2 second delay runs on scaled time.
		Invoke("GameResult", 2.0f);
	}

	void GameOver()
	{
		_GS = GameStatus.GAME_OVER;
	}

	void GameResult()
	{
		_GS = GameStatus.GAME_RESULT;

		
		// The last score is always saved; the high score only when it is beaten.
		ManagerGame.instance.SetLastScore(_MissionNumber, _Score);
		
		int highScore = ManagerGame.instance.GetHighScore(_MissionNumber);

		if (_Score > highScore)
		{
			ManagerGame.instance.SetHighScore(_MissionNumber, _Score);
		}

		// The new score is reported now, or marked pending for the next leaderboard view while
		// signed out.
		this.GetComponent<ManagerGpgsScript>().UpdateGPGsScore(_Score);

		_PopupResult.SetActive(true);


		// Hides Next on the final mission, matching the bound checked in OnBtnNextPlay.
		if ((_MissionNumber + 1) > ManagerGame.instance.GetMaxMissionCnt())
		{
			_ObjBtnNextPlay.SetActive(false);
		}

		_TxtTime.fontSize += 10;
	}


	/// <summary>
	/// Builds the board slots row by row, numbering them from 0 in that order. Pieces are numbered
	/// in the same order, so slot N is the target of piece N. In easy mode incCnt 2 halves the
	/// counts and doubles the spacing, giving 20 slots; slot 5 is row 1, column 1, at x = -2.4 +
	/// 1.6 = -0.8 and y = 3.6 - 1.6 = 2.0.
	/// </summary>
	void InitSlot()
	{
		_LstSlot.Clear();

		int incCnt = 1;
		if (_PlayMode == 1) // Easy
		{
			incCnt = 2;
		}
		else // Normal
		{
			incCnt = 1;
		}

		int slotNumber = 0;

		for (int i = 0; i < _MAX_SLOT_ROW_CNT/incCnt; i++)
		{
			for(int j = 0 ; j < _MAX_SLOT_COL_CNT/incCnt; j++)
			{
				GameObject slotClone = null;
				if (_PlayMode == 1) // Easy
				{
					slotClone = Instantiate(_PF_SLOT_EASY);
				}
				else // Normal
				{
					slotClone = Instantiate(_PF_SLOT);
				}
				slotClone.transform.SetParent(_GroupSlot.transform);

				Vector3 pos = slotClone.transform.position;
				pos.x = _POS_START_SLOT_X + (j * _SLOT_SIZE_W_H * incCnt);
				pos.y = _POS_START_SLOT_Y - (i * _SLOT_SIZE_W_H * incCnt);
				slotClone.transform.position = pos;

				Slot script = slotClone.GetComponent<Slot>();
				script._SlotNumber = slotNumber;
				_LstSlot.Add(script);

				slotNumber++;
			}
		}
	}

	void InitSlice()
	{
		if (_PlayMode == 1) // Easy
		{
			InitSliceEasy();
		}
		else // Normal
		{
			// The atlas is set on the prefab before cloning, so each clone is created with this
			// mission's collection.
			int atlasNum = _MissionNumber / 25;
			_PF_SLICE.GetComponent<Slice>()._SpriteBG.Collection = _AtlasCollections[atlasNum];

			_LstSlice.Clear();

			int sliceNumber = 0;

			for (int i = 0; i < _MAX_SLOT_ROW_CNT; i++)
			{
				for(int j = 0 ; j < _MAX_SLOT_COL_CNT; j++)
				{	
					GameObject sliceClone = Instantiate(_PF_SLICE);
					
					sliceClone.transform.SetParent(_GroupSlice.transform);

					Slice script = sliceClone.GetComponent<Slice>();
					script._SliceNum = sliceNumber; 

					bool isClearSlice = false;
					if (i == 0 || j == 0 || j == (_MAX_SLOT_COL_CNT-1) || i == (_MAX_SLOT_ROW_CNT-1)) // row 혹은 col의 맨처음과 맨 마지막은 정답 조각을 오브젝트로 생성 하여 고정 한다.
					{
						// Border pieces are locked, uncovered and parented to this manager rather
						// than to the piece group. They never enter _LstSlice, so they are neither
						// dragged nor counted; 32 of the 80 cells are border.
						sliceClone.transform.SetParent(this.gameObject.transform);
						script._IsMoveComplete = true;
						script._SpriteCover.gameObject.SetActive(false);

						_LstSlot[sliceNumber]._SlotNumber = sliceNumber;
						isClearSlice = true;
					}
					else
					{
						sliceClone.transform.SetParent(_GroupSlice.transform);
					}

					// Every piece starts on its own slot's position; inner pieces are then hidden
					// until the tray moves them into view.
					sliceClone.transform.position = _LstSlot[sliceNumber].transform.position;

					Vector3 pos = sliceClone.transform.position;
					// z -1 keeps pieces in front of the slots.
					pos.z = -1.0f;
					sliceClone.transform.position = pos;


					// The name combines the mission and the one-based cell, so mission 3 and cell
					// index 9 give mission_03_slice_10.
					string spriteName = string.Format("mission_{0:00}_slice", _MissionNumber) + string.Format("_{0:00}", (sliceNumber+1));


					int spriteId = script._SpriteBG.GetSpriteIdByName(spriteName);
					script._SpriteBG.SetSprite(spriteId);

					if (isClearSlice == false)
					{
						script.gameObject.SetActive(false);
						_LstSlice.Add(script);
					}

					sliceNumber++;
				}
			}
		}
	}

	/// <summary>
	/// Builds 20 easy pieces, one for each 2x2 block of the 8x10 image, numbered in the same
	/// row-major order as the easy slots. A piece's four sprites are its top-left, top-right,
	/// bottom-left and bottom-right cells. For block row i = 2 and column j = 4 the cells are 20,
	/// 21, 28 and 29, loaded as sprites _21, _22, _29 and _30.
	/// </summary>
	void InitSliceEasy()
	{
		int atlasNum = _MissionNumber / 25;

		// The easy prefab must hold at least four background sprites.
		for(int i = 0; i < 4; i++)
		{
			_PF_SLICE_EASY.GetComponent<SliceEasy>()._ArrSpriteBG[i].Collection = _AtlasCollections[atlasNum];
		}

		_LstSliceEasy.Clear();

		int sliceNumber = 0;

		for (int i = 0; i < _MAX_SLOT_ROW_CNT; i+=2)
		{
			for(int j = 0 ; j < _MAX_SLOT_COL_CNT; j+=2)
			{	
				GameObject sliceClone = Instantiate(_PF_SLICE_EASY);					
				sliceClone.transform.SetParent(_GroupSlice.transform);

				SliceEasy script = sliceClone.GetComponent<SliceEasy>();
				script._SliceNum = sliceNumber; 

				sliceClone.transform.position = _LstSlot[sliceNumber].transform.position;

				Vector3 pos = sliceClone.transform.position;
				pos.z = -1.0f;
				sliceClone.transform.position = pos;

				
				for(int index = 0; index < 4; index++)
				{
					int cellNumber = 0;

					if (index == 0)
						cellNumber = (j + (i * _MAX_SLOT_COL_CNT));
					else if (index == 1)
						cellNumber = (j + (i * _MAX_SLOT_COL_CNT)) + 1;
					else if (index == 2)
						cellNumber = (j + ((i+1)*_MAX_SLOT_COL_CNT));
					else if (index == 3)
						cellNumber = (j + ((i+1)*_MAX_SLOT_COL_CNT))+1;

					string strSpriteName = string.Format("mission_{0:00}_slice", _MissionNumber) + string.Format("_{0:00}", (cellNumber+1));
					int spriteId = script._ArrSpriteBG[index].GetSpriteIdByName(strSpriteName);
					script._ArrSpriteBG[index].SetSprite(spriteId);
				}

				script.gameObject.SetActive(false);
				_LstSliceEasy.Add(script);

				sliceNumber++;
			}
		}
	}



	/// <summary>
	/// Rebuilds the tray: it hides every pending piece, then shows up to ten randomly chosen ones
	/// at the tray positions. The page only decides how many pieces fill the tray: with 43 pending,
	/// pages 1 to 4 show ten and page 5 shows three. Which pieces appear is drawn afresh from the
	/// whole list on each call, so the tray reshuffles after every correct drop or page change.
	/// </summary>
	void InitSliceBox()
	{
		if (_PlayMode == 1) // Easy
		{
			InitSliceBoxEasy();
		}
		else // Normal
		{
			_TxtMesh_SliceBoxCnt.text = _LstSlice.Count.ToString();


			if (_LstSlice.Count == 0)
				return;

			// Update Page Number
			int maxPageCnt = (_LstSlice.Count/10);
			// Ceiling division, so 43 pieces give 4 + 1 = 5 pages.
			if (_LstSlice.Count % 10 > 0)
			{
				maxPageCnt++;
			}

			// Steps back only one page, which covers a single drop emptying the last page.
			if (_SliceBoxPageNum > maxPageCnt)
				_SliceBoxPageNum--;

			int sliceIndex = (_SliceBoxPageNum - 1) * 10;

			List<int> lstRndNumber = new List<int>();


			for (int i = 0; i < _LstSlice.Count; i++)
			{
				_LstSlice[i].gameObject.SetActive(false);
				lstRndNumber.Add(i);
			}

			for (int i = 0; i < _MAX_SLICE_BOX_ROW_CNT; i++)
			{
				for (int j = 0; j < _MAX_SLICE_BOX_COL_CNT; j++)
				{
					if (sliceIndex >= _LstSlice.Count)
						break;

					// Drawing from lstRndNumber and then removing the entry keeps any piece from
					// being shown twice.
					int rndIndex = Random.Range(0, lstRndNumber.Count);
					int rndNumber = lstRndNumber[rndIndex];
					lstRndNumber.RemoveAt(rndIndex);

					_LstSlice[rndNumber].gameObject.SetActive(true);
					Vector3 pos = _LstSlice[rndNumber].gameObject.transform.position;
					pos.x = _POS_START_SLICE_BOX_X + (j * _SLICE_BOX_WIDTH);
					pos.y = _POS_START_SLICE_BOX_Y - (i * _SLICE_BOX_HEIGHT);
					_LstSlice[rndNumber].gameObject.transform.position = pos;

					sliceIndex++;
				}
			}
		}

	}

	/// <summary>
	/// Works like InitSliceBox with three pieces per page in a single row spaced two tray widths
	/// apart; with width 0.9 and origin -1.8 they sit at x = -1.8, 0 and 1.8.
	/// </summary>
	void InitSliceBoxEasy()
	{
		_TxtMesh_SliceBoxCnt.text = _LstSliceEasy.Count.ToString();

		if (_LstSliceEasy.Count == 0)
			return;

		// Update Page Number
		int maxPageCnt = (_LstSliceEasy.Count/3);
		if (_LstSliceEasy.Count % 3 > 0)
		{
			maxPageCnt++;
		}

		if (_SliceBoxPageNum > maxPageCnt)
			_SliceBoxPageNum--;

		int sliceIndex = (_SliceBoxPageNum - 1) * 3;

		List<int> lstRndNumber = new List<int>();


		for (int i = 0; i < _LstSliceEasy.Count; i++)
		{
			_LstSliceEasy[i].gameObject.SetActive(false);
			lstRndNumber.Add(i);
		}

		for (int i = 0; i < 3; i++)
		{
			if (sliceIndex >= _LstSliceEasy.Count)
				break;

			int rndIndex = Random.Range(0, lstRndNumber.Count);
			int rndNumber = lstRndNumber[rndIndex];
			lstRndNumber.RemoveAt(rndIndex);

			_LstSliceEasy[rndNumber].gameObject.SetActive(true);
			Vector3 pos = _LstSliceEasy[rndNumber].gameObject.transform.position;
			pos.x = _POS_START_SLICE_BOX_X + (i * _SLICE_BOX_WIDTH * 2);
			pos.y = _POS_START_SLICE_BOX_Y;
			_LstSliceEasy[rndNumber].gameObject.transform.position = pos;

			sliceIndex++;					
		}
	}

	/// <summary>
	/// Places 5 random pieces, or 3 in easy mode, as free hints. Each one is locked, shown,
	/// uncovered after 0.1 seconds and snapped to the slot carrying its number. It is then removed
	/// from the pending list so it cannot be drawn again. The lists must hold at least that many
	/// pieces.
	/// </summary>
	void InitHint()
	{
		if (_PlayMode == 1) // Easy
		{
			for (int index = 0; index < 3; index++)
			{
				int rndNumber = Random.Range(0, _LstSliceEasy.Count);
					
				var slice = _LstSliceEasy[rndNumber];

				slice._IsMoveComplete = true;

				slice.gameObject.SetActive(true);
				slice.HideCover(0.1f);

				Vector3 slotPos = _LstSlot[slice._SliceNum].gameObject.transform.position;
				Vector3 sliceCurPos = slice.gameObject.transform.position;
				sliceCurPos.x = slotPos.x;
				sliceCurPos.y = slotPos.y;

				slice.gameObject.transform.position = sliceCurPos;

				_LstSliceEasy.RemoveAt(rndNumber);
				
			}
		}
		else // Normal
		{
			for (int index = 0; index < 5; index++)
			{
				int rndNumber = Random.Range(0, _LstSlice.Count);
					
				var slice = _LstSlice[rndNumber];

				slice._IsMoveComplete = true;

				slice.gameObject.SetActive(true);
				slice.HideCover(0.1f);

				Vector3 slotPos = _LstSlot[slice._SliceNum].gameObject.transform.position;
				Vector3 sliceCurPos = slice.gameObject.transform.position;
				sliceCurPos.x = slotPos.x;
				sliceCurPos.y = slotPos.y;

				slice.gameObject.transform.position = sliceCurPos;

				_LstSlice.RemoveAt(rndNumber);
				
			}
		}
	}


	/// <summary>
	/// Waits one second before the first tick, so each resume also delays a second. Normal mode,
	/// starting at 700000, reaches 0 after 700 ticks.
	/// </summary>
	IEnumerator PlayTimeLoop()
	{
		float delayTime = 1.0f;
		yield return new WaitForSeconds(delayTime);

		while (_GS == GameStatus.GAME_PLAY)
		{
			_PlayTime++;
			_Score -= 1000;
			// For 0 the pattern prints nothing, and negative scores, which easy mode can reach,
			// print with a leading minus.
			_TxtTime.text = string.Format("{0:#,###}", _Score);

			// Hard mode ends the round at zero; easy keeps counting.
			if (_Score <= 0 && _PlayMode != 1)
			{
				// Only changes the state: the loop stops at its next check, and CheckSlot refuses
				// further drops.
				GameOver();
			}

			yield return new WaitForSeconds(delayTime);

		}
	}


	public bool GetIsGamePlay()
	{
		if (_GS == GameStatus.GAME_PLAY)
			return true;

		return false;
	}


	public void ShowSliceBox()
	{
		_ObjSliceBox.SetActive(true);
	}

	public void HideSliceBox()
	{
		_ObjSliceBox.SetActive(false);
	}


	void UpdateUiSliceClearCnt()
	{
		_TxtClearSliceCnt.text = "Clear "+_ClearSliceCnt + "/" + _MissionSliceCnt;
	}

	/// <summary>
	/// Called when a normal piece is released. It tests the piece's centre against every slot's
	/// BoxCollider2D and accepts only a slot whose number equals the piece's. An overlapping wrong
	/// slot keeps the search going, and no match returns false, which sends the piece back. On a
	/// match, a still-pending piece is scored, locked, removed and the tray rebuilt before the
	/// clear check. The piece is then snapped to the slot and true is returned.
	/// </summary>
	public bool CheckSlot(Slice slice)
	{
		bool isCorrectSlot = false;

		if (GetIsGamePlay() == false)
			return isCorrectSlot;

		Vector2 worldPoint = new Vector2();
		worldPoint.x = slice.gameObject.transform.position.x;
		worldPoint.y = slice.gameObject.transform.position.y;

		for (int i=0; i < _LstSlot.Count; i++)
		{
			if (_LstSlot[i].gameObject.GetComponent<BoxCollider2D>().OverlapPoint(worldPoint) == true)
			{
				if (_LstSlot[i]._SlotNumber == slice._SliceNum)
				{
					for(int index = 0; index < _LstSlice.Count; index++)
					{
						if (_LstSlot[i]._SlotNumber == _LstSlice[index]._SliceNum)
						{
							ManagerGame.instance.AudioPlayOneShot(_ArrSounds[0]);
							
							_ClearSliceCnt++;
							_LstClearSlice.Add(slice);

							slice._IsMoveComplete = true;

							// Removal must come before InitSliceBox so that the tray and page
							// count leave this piece out.
							_LstSlice.RemoveAt(index);

							InitSliceBox();

							UpdateUiSliceClearCnt();
							
							if (_ClearSliceCnt == _MissionSliceCnt)
							{
								GameClear();
							}
							
							break;
						}
					}
					
					Vector3 sliceNowPos = slice.gameObject.transform.position;
					sliceNowPos.x = _LstSlot[i].gameObject.transform.position.x;
					sliceNowPos.y = _LstSlot[i].gameObject.transform.position.y;
					slice.gameObject.transform.position = sliceNowPos;					
					

					return true;
				}
				
			}
		}

		return isCorrectSlot;
	}

	/// <summary>
	/// Mirrors CheckSlot for easy pieces, using _LstSliceEasy, _LstClearSliceEasy and the easy
	/// tray.
	/// </summary>
	public bool CheckSlotEasy(SliceEasy slice)
	{
		bool isCorrectSlot = false;

		if (GetIsGamePlay() == false)
			return isCorrectSlot;

		Vector2 worldPoint = new Vector2();
		worldPoint.x = slice.gameObject.transform.position.x;
		worldPoint.y = slice.gameObject.transform.position.y;

		for (int i=0; i < _LstSlot.Count; i++)
		{
			if (_LstSlot[i].gameObject.GetComponent<BoxCollider2D>().OverlapPoint(worldPoint) == true)
			{
				if (_LstSlot[i]._SlotNumber == slice._SliceNum)
				{
					for(int index = 0; index < _LstSliceEasy.Count; index++)
					{
						if (_LstSlot[i]._SlotNumber == _LstSliceEasy[index]._SliceNum)
						{
							ManagerGame.instance.AudioPlayOneShot(_ArrSounds[0]);
							
							_ClearSliceCnt++;
							_LstClearSliceEasy.Add(slice);

							slice._IsMoveComplete = true;

							_LstSliceEasy.RemoveAt(index);

							InitSliceBoxEasy();

							UpdateUiSliceClearCnt();
							
							if (_ClearSliceCnt == _MissionSliceCnt)
							{
								GameClear();
							}
							
							break;
						}
					}
					
					Vector3 sliceNowPos = slice.gameObject.transform.position;
					sliceNowPos.x = _LstSlot[i].gameObject.transform.position.x;
					sliceNowPos.y = _LstSlot[i].gameObject.transform.position.y;
					slice.gameObject.transform.position = sliceNowPos;					

					return true;
				}
				
			}
		}

		return isCorrectSlot;
	}


	/// <summary>
	/// Page 1 is the lowest page; InitSliceBox chooses the tray for the current mode.
	/// </summary>
	public void OnBtnSliceBoxLeftClick()
	{
		if (_SliceBoxPageNum > 1)
		{
			_SliceBoxPageNum--;
			InitSliceBox();
		}
	}

	/// <summary>
	/// Uses the same ceiling division as the tray code and does nothing while the list is empty.
	/// </summary>
	public void OnBtnSliceBoxRightClick()
	{
		int maxPageCnt = 0;

		if (_PlayMode == 1) // Easy
		{
			if (_LstSliceEasy.Count == 0)
				return;

			maxPageCnt = (_LstSliceEasy.Count/3);
			if (_LstSliceEasy.Count % 3 > 0)
			{
				maxPageCnt++;
			}
		}
		else // Normal
		{
			if (_LstSlice.Count == 0)
				return;

			maxPageCnt = (_LstSlice.Count/10);
			if (_LstSlice.Count % 10 > 0)
			{
				maxPageCnt++;
			}
		}

		if (_SliceBoxPageNum < maxPageCnt)
		{
			_SliceBoxPageNum++;
			InitSliceBox();
		}
	}

	/// <summary>
	/// Ignored unless the game is playing, so holding the Android back key in Update pauses only
	/// once.
	/// </summary>
	public void OnBtnPause()
	{
		if ( _GS != GameStatus.GAME_PLAY )
				return;

		GamePause();
		HideSliceBox();
		_PopupPause.SetActive(true);
	}

	/// <summary>
	/// Restores timeScale because a pause leaves it at 0 and the value carries into the next scene.
	/// </summary>
	public void OnBtnHome()
	{
		Time.timeScale = 1.0f;
		SceneManager.LoadScene("SceneMain");
	}

	public void OnBtnResume()
	{
		// GameResume sets timeScale back to 1 and starts a new timer coroutine.
		GameResume();
		ShowSliceBox();
		_PopupPause.SetActive(false);
	}

	/// <summary>
	/// Reloads the current scene by build index; Start then rebuilds the round from the mode and
	/// level stored in ManagerGame.
	/// </summary>
	public void OnBtnReplay()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	public void OnBtnRank()
	{
		this.GetComponent<ManagerGpgsScript>().OnShowGPGsRank(_MissionNumber);
	}

	/// <summary>
	/// Advances the level and the main menu page, four missions per page rounded up. Mission 5
	/// gives 5 / 4 = 1, plus 1 for the remainder, so page 2; mission 8 also gives page 2.
	/// </summary>
	public void OnBtnNextPlay()
	{

		if ( (_MissionNumber + 1) <= ManagerGame.instance.GetMaxMissionCnt())
		{
			_MissionNumber++;

			int pageNum = _MissionNumber / 4;
			if (_MissionNumber % 4 > 0)
			{
				pageNum++;
			}

			ManagerGame.instance.SetNowMainPageNum(pageNum);
			ManagerGame.instance.SetNowPuzzleLevel(_MissionNumber);

			SceneManager.LoadScene("ScenePlay");
		}
	}
}
