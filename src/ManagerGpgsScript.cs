/*
 * Connects the game to Google Play Games: each entry point builds a default client configuration,
 * activates the platform and authenticates, recording the result in ManagerGame's login flag.
 * UpdateGPGsScore reports a score to the leaderboard of ManagerGame's current puzzle level and
 * saves per level whether the report went through. The two leaderboard buttons resend a saved
 * score still marked unsent before opening the board.
 */
using UnityEngine;
using UnityEngine.UI;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class ManagerGpgsScript : MonoBehaviour
{
	private static PlayGamesClientConfiguration _GPGConfig;

	private void Start() {
		_GPGConfig = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(_GPGConfig);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success) => {
			if (success) {
				ManagerGame.instance._IsGPGsLoginSuccess = true;
			} else {
				ManagerGame.instance._IsGPGsLoginSuccess = false;
			}
		});
	}

	/// <summary>
	/// Both the leaderboard and the upload flag follow GetNowPuzzleLevel, so the caller sets the
	/// current level before calling; the flag inside the callback is written for whatever level is
	/// current when the report finishes.
	/// </summary>
	public void UpdateGPGsScore(int score) {
		// check GPGs login.
		// 로그인이 되어 있지 않으면 GpgsScoreUpload값을 0(로그인 실패)로 강제. (다음에 로그인시 score 올리기 위함. )
		if(ManagerGame.instance._IsGPGsLoginSuccess) {
			Social.ReportScore(score, ManagerGame.instance.GetNowLeaderboardId(), (bool success) => {
				if(success) {
					ManagerGame.instance.SetIsGPGsScoreUpload(ManagerGame.instance.GetNowPuzzleLevel(), 1);
				} else {
					ManagerGame.instance.SetIsGPGsScoreUpload(ManagerGame.instance.GetNowPuzzleLevel(), 0);
				}
			});
		} else {
			ManagerGame.instance.SetIsGPGsScoreUpload(ManagerGame.instance.GetNowPuzzleLevel(), 0);
		}
	}

	public void OnBtnMissionClick()
	{
	}

	public void OnShowGPGsRank(int missionNumber) {
		_GPGConfig = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(_GPGConfig);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success) => {
			if (success) {
				ManagerGame.instance._IsGPGsLoginSuccess = true;
				string leaderboardId = ManagerGame.instance.GetLeaderboardId(missionNumber);
				// A pending upload of a saved score is sent before showing the leaderboard, to this
				// mission's board; a mission not yet cleared posts nothing.
				if(ManagerGame.instance.GetIsGPGsScoreUpload(missionNumber) == 0 && ManagerGame.instance.GetLastScore(missionNumber) > 0) {
					// 점수가 구글플레이에 등록되어 있지 않다면 등록
					ManagerGame.instance.SetNowPuzzleLevel(missionNumber);
					UpdateGPGsScore(ManagerGame.instance.GetLastScore(missionNumber));
				}
				// The leaderboard opens right after the report is started, without waiting for its
				// result.
				PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
			}
		});
	}

	public void OnBtnGPGsRankClick() {
		_GPGConfig = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(_GPGConfig);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success) => {
			if (success) {
				ManagerGame.instance._IsGPGsLoginSuccess = true;
				string leaderboardId = ManagerGame.instance.GetNowLeaderboardId();

				// Same check as OnShowGPGsRank, but for the saved current level instead of a
				// passed mission number.
				if(ManagerGame.instance.GetIsGPGsScoreUpload(ManagerGame.instance.GetNowPuzzleLevel()) == 0 && ManagerGame.instance.GetLastScore(ManagerGame.instance.GetNowPuzzleLevel()) > 0) {
					// 점수가 구글플레이에 등록되어 있지 않다면 등록
					UpdateGPGsScore(ManagerGame.instance.GetLastScore(ManagerGame.instance.GetNowPuzzleLevel()));
				}
				PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId);
			}
		});
	}

	public void OnBtnRankDataTest() {
	}
}
