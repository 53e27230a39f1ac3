/*
 * Keeps one persistent game manager that other scripts reach through the static instance: it plays
 * music and sound effects, stores sound settings in PlayerPrefs and per-level progress through
 * ES2, and maps puzzle levels to leaderboard IDs. Awake settles the single instance and grabs the
 * AudioSource components, while Start fills the leaderboard list, so GetLeaderboardId works only
 * once Start has run. Saved values read back with a default when the key is absent, so a fresh
 * install sees level 1, page 1, easy mode and zero scores.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagerGame : MonoBehaviour
{
	public static ManagerGame instance;
	/// <summary>
	/// Filled in the order the AudioSource components sit on this GameObject; index 0 carries
	/// background music and index 1 plays sound effects.
	/// </summary>
	private AudioSource[] _Audio;

	// GPGs
	[HideInInspector]
	public bool _IsGPGsLoginSuccess = false;
	/// <summary>
	/// Index i holds the leaderboard of puzzle level i + 1; the 40 entries added in Start match the
	/// 40 returned by GetMaxMissionCnt.
	/// </summary>
	[HideInInspector]
	public List<string> _LstLeaderboardId;

	public static string TAG_CONFIG_BGM = "CONFIG_BGM";
	public static string TAG_CONFIG_SOUND = "CONFIG_SOUND";

	public void Awake() {
		// A manager arriving with a later scene finds the first one already set and destroys
		// itself, so only the first survives across scene loads.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}

		instance = this;

		DontDestroyOnLoad(gameObject);
		_Audio = GetComponents<AudioSource>();
	}

	void Start()
	{
		_LstLeaderboardId = new List<string>();
		_LstLeaderboardId.Add("LEADERBOARD_ID_01");	//	01
		_LstLeaderboardId.Add("LEADERBOARD_ID_02");	//	02
		_LstLeaderboardId.Add("LEADERBOARD_ID_03");	//	03
		_LstLeaderboardId.Add("LEADERBOARD_ID_04");	//	04
		_LstLeaderboardId.Add("LEADERBOARD_ID_05");	//	05
		_LstLeaderboardId.Add("LEADERBOARD_ID_06");	//	06
		_LstLeaderboardId.Add("LEADERBOARD_ID_07");	//	07
		_LstLeaderboardId.Add("LEADERBOARD_ID_08");	//	08
		_LstLeaderboardId.Add("LEADERBOARD_ID_09");	//	09
		_LstLeaderboardId.Add("LEADERBOARD_ID_10");	//	10
		_LstLeaderboardId.Add("LEADERBOARD_ID_11");	//	11
		_LstLeaderboardId.Add("LEADERBOARD_ID_12");	//	12
		_LstLeaderboardId.Add("LEADERBOARD_ID_13");	//	13
		_LstLeaderboardId.Add("LEADERBOARD_ID_14");	//	14
		_LstLeaderboardId.Add("LEADERBOARD_ID_15");	//	15
		_LstLeaderboardId.Add("LEADERBOARD_ID_16");	//	16
		_LstLeaderboardId.Add("LEADERBOARD_ID_17");	//	17
		_LstLeaderboardId.Add("LEADERBOARD_ID_18");	//	18
		_LstLeaderboardId.Add("LEADERBOARD_ID_19");	//	19
		_LstLeaderboardId.Add("LEADERBOARD_ID_20");	//	20
		_LstLeaderboardId.Add("LEADERBOARD_ID_21");	//	21
		_LstLeaderboardId.Add("LEADERBOARD_ID_22");	//	22
		_LstLeaderboardId.Add("LEADERBOARD_ID_23");	//	23
		_LstLeaderboardId.Add("LEADERBOARD_ID_24");	//	24
		_LstLeaderboardId.Add("LEADERBOARD_ID_25");	//	25
		_LstLeaderboardId.Add("LEADERBOARD_ID_26");	//	26
		_LstLeaderboardId.Add("LEADERBOARD_ID_27");	//	27
		_LstLeaderboardId.Add("LEADERBOARD_ID_28");	//	28
		_LstLeaderboardId.Add("LEADERBOARD_ID_29");	//	29
		_LstLeaderboardId.Add("LEADERBOARD_ID_30");	//	30
		_LstLeaderboardId.Add("LEADERBOARD_ID_31");	//	31
		_LstLeaderboardId.Add("LEADERBOARD_ID_32");	//	32
		_LstLeaderboardId.Add("LEADERBOARD_ID_33");	//	33
		_LstLeaderboardId.Add("LEADERBOARD_ID_34");	//	34
		_LstLeaderboardId.Add("LEADERBOARD_ID_35");	//	35
		_LstLeaderboardId.Add("LEADERBOARD_ID_36");	//	36
		_LstLeaderboardId.Add("LEADERBOARD_ID_37");	//	37
		_LstLeaderboardId.Add("LEADERBOARD_ID_38");	//	38
		_LstLeaderboardId.Add("LEADERBOARD_ID_39");	//	39
		_LstLeaderboardId.Add("LEADERBOARD_ID_40");	//	40
	}

	public void SetConfigBGM(int value) {
		PlayerPrefs.SetInt(TAG_CONFIG_BGM, value);

		// 바로 bgm 켜고 끄기
		if(value == 1) {
			// Skipping Play while music already runs keeps a repeated on-setting from restarting
			// the track.
			if(!_Audio[0].isPlaying) {
				_Audio[0].Play();
			}
		} else {	// 1이 아니면 소리 끄기. 
			_Audio[0].Pause();
		}
	}

	public int GetConfigBGM() {
		return PlayerPrefs.GetInt(TAG_CONFIG_BGM, 1);	// 기본값(default) : 1 
	}

	/**
	 * 효과음(Sound effect) 
	 * */
	public void SetConfigSound(int value) {
		PlayerPrefs.SetInt(TAG_CONFIG_SOUND, value);
	}

	public int GetConfigSound() {
		return PlayerPrefs.GetInt(TAG_CONFIG_SOUND, 1);
	}

	// -----------------------
	// UNITY Sound 관련 Code
	// -----------------------
	// bgm
	public void AudioPlayBGM(AudioClip clip)
	{
		// The clip is assigned even when music is off, so a later SetConfigBGM(1) starts this
		// track.
		_Audio[0].clip = clip;

		// 환경설정 음악 on일때 실행
		if (GetConfigBGM() == 1) {
			_Audio[0].Play();
		}
	}

	public void AudioStopBGM()
	{
		if (_Audio [0].isPlaying) {
			_Audio [0].Stop ();
		}
	}

	// sound effect
	public void AudioPlayOneShot(AudioClip clip)
	{
		// 환경설정 Sound상태 on일때 실행
		if (GetConfigSound() == 1) {
			// PlayOneShot on the second source lets effects overlap each other without touching
			// the music clip on the first.
			_Audio [1].PlayOneShot (clip);
		}
	}

	// --------------------
	// ES2 Save Load Data.
	// --------------------
	// 유저 재델을 위함.
	public void SetNowPuzzleLevel(int num) {
		ES2.Save<int>(num, "NOW_PUZZLE_LEVEL");
	}

	public int GetNowPuzzleLevel() {
		int ret = 1;		// default value
		if(ES2.Exists("NOW_PUZZLE_LEVEL")) {
			ret = ES2.Load<int>("NOW_PUZZLE_LEVEL");
		}

		return ret;
	}

	public void SetNowMainPageNum(int num) {
		ES2.Save<int>(num, "NOW_MAIN_PAGE_NUM");
	}

	public int GetNowMainPageNum() {
		int ret = 1;
		if(ES2.Exists("NOW_MAIN_PAGE_NUM")) {
			ret = ES2.Load<int>("NOW_MAIN_PAGE_NUM");
		}

		return ret;
	}

	public void SetLastScore(int puzzleLevel, int score) {
		// Keys are the level number followed by a suffix, e.g. level 3 is stored under
		// "3__LAST_SCORE", so each level keeps its own value.
		ES2.Save<int>(score, puzzleLevel + "__LAST_SCORE");
	}

	public int GetLastScore(int puzzleLevel) {
		// Zero means no score is saved; MissionCard treats a last score above 0 as a cleared
		// mission.
		int ret = 0;
		if(ES2.Exists(puzzleLevel + "__LAST_SCORE")) {
			ret = ES2.Load<int>(puzzleLevel + "__LAST_SCORE");
		}

		return ret;
	}

	public void SetHighScore(int puzzleLevel, int score) {
		ES2.Save<int>(score, puzzleLevel + "__HIGH_SCORE");
	}

	public int GetHighScore(int puzzleLevel) {
		int ret = 0;
		if(ES2.Exists(puzzleLevel + "__HIGH_SCORE")) {
			ret = ES2.Load<int>(puzzleLevel + "__HIGH_SCORE");
		}

		return ret;
	}

	public void SetPuzzleLevelStarCnt(int puzzleLevel, int cnt) {
		ES2.Save<int>(cnt, puzzleLevel + "__STAR_CNT");
	}

	public int GetPuzzleLevelStarCnt(int puzzleLevel) {
		int ret = 0;
		if(ES2.Exists(puzzleLevel + "__STAR_CNT")) {
			ret = ES2.Load<int>(puzzleLevel + "__STAR_CNT");
		}

		return ret;
	}

	public void SetPlayMode(int mode) {
		ES2.Save<int>(mode, "PLAY_MODE");
	}

	/**
	 * default PLAY_MODE : 1
	 * 1 : easy(game over X)
	 * 2 : hard(game over O)
	 * */	
	public int GetPlayMode() {
		int ret = 1;
		if(ES2.Exists("PLAY_MODE")) {
			ret = ES2.Load<int>("PLAY_MODE");
		}

		return ret;
	}
	
	/**
	 * max Mission cnt값 반환
	 * 최초 40 고정.
	 * */
	public int GetMaxMissionCnt() {
		return 40;
	}
	
	// puzzleLevel은 1부터시작. 변환을 해줘야함 leaderboardId는 0부터 시작
	public string GetLeaderboardId(int puzzleLevel) {
		// Level 1 reads index 0 and level 40 reads index 39, so valid levels run from 1 to 40.
		return _LstLeaderboardId[puzzleLevel - 1];
	}

	// now leaderboardId 반환
	public string GetNowLeaderboardId() {
		// Uses the saved current level, so callers must set that level first to target a different
		// board.
		return GetLeaderboardId(GetNowPuzzleLevel());
	}

	public void SetIsGPGsScoreUpload(int puzzleLevel, int value) {
		ES2.Save<int>(value, puzzleLevel + "__IsGPGsScoreUpload");
	}

	public int GetIsGPGsScoreUpload(int puzzleLevel) {
		// 1 marks a score reported successfully; 0, also the default, marks one still to send,
		// which ManagerGpgsScript retries when a leaderboard is opened.
		int ret = 0;
		if(ES2.Exists(puzzleLevel + "__IsGPGsScoreUpload")) {
			ret = ES2.Load<int>(puzzleLevel + "__IsGPGsScoreUpload");
		}

		return ret;
	}
}
