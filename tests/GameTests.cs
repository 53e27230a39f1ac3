/*
 * Runs the game as a player would: Program.Start opens it, Program.Command sends text commands
 * (press, drag, wait, key), and each test then checks scene objects, values saved through
 * ManagerGame and the console lines the game prints. Every test instance gets a fresh temporary
 * save folder and captured console in its constructor, and Dispose undoes both. The helpers build
 * on one another: Pieces reads the shown pieces, Tray keeps the ones still movable, Place drags
 * one onto the slot with its number, and ClearRound repeats that until the tray is empty.
 * StartRound carries a test from the main menu into a chosen mission.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs, each played through the host example's scenes and commands as a player would, with saves in a
/// temporary folder and the output read as the player reads it.
/// </summary>
public class GameTests : IDisposable
{
	/// <summary>
	/// Created as the field initializes, before the constructor runs, so each test has its own
	/// folder.
	/// </summary>
	private readonly string _Saves = Directory.CreateTempSubdirectory().FullName;
	private readonly StringWriter _Log = new StringWriter();
	private readonly TextWriter _Console = Console.Out;

	public GameTests()
	{
		// Set before Program.Start so the game reads and writes this test's folder, and every test
		// begins with no saved scores or mode.
		Application.persistentDataPath = _Saves;
		// Cleared so every test starts with the variable unset, whatever a test that set it left
		// behind.
		Environment.SetEnvironmentVariable("GPGS_SIGN_IN", null);
		// Captured so tests can look for the lines the game prints, such as sounds played and ads;
		// Log reads them back.
		Console.SetOut(_Log);
		// Tests call Program.Start again later to reopen the game with its saves kept.
		Program.Start();
	}

	public void Dispose()
	{
		Console.SetOut(_Console);
		Environment.SetEnvironmentVariable("GPGS_SIGN_IN", null);
		Directory.Delete(_Saves, true);
	}

	private string Log => _Log.ToString();
	/// <summary>
	/// Splitting gives one more part than there are matches: "a x b x" split on "x" gives three
	/// parts, so 2.
	/// </summary>
	private int Count(string text) => Log.Split(text).Length - 1;
	private static ManagerGame Game => ManagerGame.instance;
	private static GameObject Find(string name) => GameObject.Find(name);
	private static string Text(string name) => Find(name).GetComponent<Text>().text;
	/// <summary>
	/// Thousands separators and a leading minus are accepted under the invariant culture, so
	/// "650,000" gives 650000 and "-1,000" gives -1000 on any machine.
	/// </summary>
	private static int Score => int.Parse(Text("TxtTime"), NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
	/// <summary>
	/// Sprite names of the images on Card1 to Card4, in card order.
	/// </summary>
	private static string[] CardSprites => Enumerable.Range(1, 4).Select(i => Find("Card" + i).GetComponent<MissionCard>()._ImgChar.sprite.name).ToArray();

	private static void Run(params string[] commands)
	{
		foreach (string command in commands) {
			Program.Command(command);
		}
	}

	// From the main menu: picks the mode, pages to the mission and plays it.
	private static void StartRound(string mode, int mission)
	{
		Run("press Main OnBtnPlayMode" + mode + "Click");
		// The page text reads like "2 / 10"; its first word is the current page.
		int page = int.Parse(Text("TxtPage").Split(' ')[0]);
		// Integer division gives the page holding a mission: mission 7 gives 10 / 4 = 2, mission
		// 40 gives 43 / 4 = 10. Only one of the two loops runs.
		for (; page < (mission + 3) / 4; page++) {
			Run("press Main OnBtnRightClick");
		}
		for (; page > (mission + 3) / 4; page--) {
			Run("press Main OnBtnLeftClick");
		}
		// Position on the page: mission 7 gives 6 % 4 + 1 = 3, so Card3.
		Run("press Card" + ((mission - 1) % 4 + 1) + " OnBtnPlay");
	}

	// The pieces shown under SLICEs, hard or easy: each with the number of the slot it belongs on, and whether it
	// is fixed there (a hint or a placed piece).
	private static List<(Transform Piece, int Number, bool Fixed)> Pieces()
	{
		Transform slices = Find("SLICEs").transform;
		// Inactive children are skipped, so only the pieces on screen are listed. Hard pieces
		// carry Slice and easy ones SliceEasy; the pattern picks whichever is present.
		return Enumerable.Range(0, slices.childCount).Select(slices.GetChild).Where(piece => piece.gameObject.activeSelf)
			.Select(piece => piece.GetComponent<Slice>() is Slice slice
				? (piece, slice._SliceNum, slice._IsMoveComplete)
				: (piece, piece.GetComponent<SliceEasy>()._SliceNum, piece.GetComponent<SliceEasy>()._IsMoveComplete))
			.ToList();
	}

	/// <summary>
	/// The pieces not yet fixed, which are the ones a player can still drag.
	/// </summary>
	private static List<(Transform Piece, int Number)> Tray() => Pieces().Where(p => !p.Fixed).Select(p => (p.Piece, p.Number)).ToList();

	/// <summary>
	/// At the start of a round the only fixed pieces are the hints.
	/// </summary>
	private static int Hints => Pieces().Count(p => p.Fixed);

	private static Vector3 SlotPosition(int number)
	{
		Transform slots = Find("Slots").transform;
		// First throws when no slot has that number.
		return Enumerable.Range(0, slots.childCount).Select(slots.GetChild).First(s => s.GetComponent<Slot>()._SlotNumber == number).position;
	}

	/// <summary>
	/// Invariant formatting keeps decimals written with a dot; only x and y go into the command.
	/// </summary>
	private static void Drag(Vector3 from, Vector3 to) => Run(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));

	private static void Place((Transform Piece, int Number) piece) => Drag(piece.Piece.position, SlotPosition(piece.Number));

	// Places every piece left, then waits for the result popup.
	private static void ClearRound()
	{
		// The tray is read again each pass, since each placement fixes a piece and the tray can
		// show others. Drops must be accepted here (not paused, time left), as the tray only
		// shrinks when a piece is fixed.
		while (Tray().Count > 0) {
			Place(Tray()[0]);
		}
		// Two seconds let the result popup the tests look for appear.
		Run("wait 2");
	}

	[Fact]
	public void MainMenuPagesTenPagesOfFourMissionsWithMusic()
	{
		Assert.Equal("1 / 10", Text("TxtPage"));
		Assert.Equal(new[] { "card_01", "card_02", "card_03", "card_04" }, CardSprites);
		// The left button is dimmed to alpha 0.3 on the first page, and pressing it leaves the
		// page as is.
		Assert.Equal(0.3f, Find("BtnLeft").GetComponent<Image>().color.a);
		Run("press Main OnBtnLeftClick");
		Assert.Equal("1 / 10", Text("TxtPage"));

		Run("press Main OnBtnRightClick");
		Assert.Equal("2 / 10", Text("TxtPage"));
		Assert.Equal(new[] { "card_05", "card_06", "card_07", "card_08" }, CardSprites);
		Assert.Equal(1f, Find("BtnLeft").GetComponent<Image>().color.a);

		// From page 2, eight presses reach page 10 and the ninth checks it goes no further.
		for (int i = 0; i < 9; i++) {
			Run("press Main OnBtnRightClick");
		}
		Assert.Equal("10 / 10", Text("TxtPage"));
		Assert.Equal(new[] { "card_37", "card_38", "card_39", "card_40" }, CardSprites);
		Assert.Equal(0.3f, Find("BtnRight").GetComponent<Image>().color.a);

		AudioSource music = Find("ManagerGame").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("bgm_main", music.clip.name);
	}

	[Fact]
	public void MissionCardWithASavedScoreShowsItsCoverAndBestScore()
	{
		// Saved before Program.Start reopens the menu, so the cards read these scores.
		Game.SetLastScore(3, 650000);
		Game.SetHighScore(3, 680000);
		Program.Start();

		MissionCard done = Find("Card3").GetComponent<MissionCard>(), fresh = Find("Card1").GetComponent<MissionCard>();
		Assert.True(done._ImgCover.gameObject.activeSelf);
		Assert.Equal("680,000", done._TxtScore.text);
		Assert.False(fresh._ImgCover.gameObject.activeSelf);
		// A card without a saved score tints its image gray (90, 90, 90).
		Assert.Equal((Color)new Color32(90, 90, 90, 255), fresh._ImgChar.color);
		Assert.NotEqual(fresh._ImgChar.color, done._ImgChar.color);
	}

	[Fact]
	public void PlayModeIsSavedAndSwapsTheButtonSprites()
	{
		string[] Buttons() => new[] { Find("BtnEasy").GetComponent<Button>().image.sprite.name, Find("BtnHard").GetComponent<Button>().image.sprite.name };
		Assert.Equal(new[] { "easy_on", "hard_off" }, Buttons());

		Run("press Main OnBtnPlayModeHardClick");
		Assert.Equal(new[] { "easy_off", "hard_on" }, Buttons());
		// After reopening, the buttons show the mode read back from the saves: 2 for hard, 1 for
		// easy.
		Program.Start();
		Assert.Equal(new[] { "easy_off", "hard_on" }, Buttons());
		Assert.Equal(2, Game.GetPlayMode());

		Run("press Main OnBtnPlayModeEasyClick");
		Assert.Equal(new[] { "easy_on", "hard_off" }, Buttons());
		Assert.Equal(1, Game.GetPlayMode());
	}

	[Fact]
	public void ZoomInShowsTheMissionsSlicesFromItsAtlasUntilClosed()
	{
		Transform popup = Find("Main").GetComponent<ZoomInCard>()._POPUP_ZoomIn.transform;
		// Sprite names shown by the popup's children, in child order.
		string[] Slices() => Enumerable.Range(0, popup.childCount).Select(i => popup.GetChild(i).GetComponent<tk2dSprite>().CurrentSpriteName).ToArray();

		Run("press Card2 OnBtnZoomIn");
		Assert.Null(Find("UiMain"));
		Assert.Equal(Enumerable.Range(1, 80).Select(n => string.Format("mission_02_slice_{0:00}", n)), Slices());
		Run("press Main OnBtnClose");
		Assert.Equal(0, popup.childCount);
		Assert.False(popup.gameObject.activeSelf);
		Assert.NotNull(Find("UiMain"));

		// Six presses reach page 7, where Card1 holds mission 6 × 4 + 1 = 25.
		for (int i = 0; i < 6; i++) {
			Run("press Main OnBtnRightClick");
		}
		Run("press Card1 OnBtnZoomIn");
		Assert.Equal(Enumerable.Range(1, 80).Select(n => string.Format("mission_25_slice_{0:00}", n)), Slices());
		// Escape closes the popup the same way the close button does.
		Run("key Escape");
		Assert.Equal(0, popup.childCount);
		Assert.NotNull(Find("UiMain"));
	}

	[Fact]
	public void PlayFromACardSavesItAndOpensThatMission()
	{
		// Card3 on page 2 is mission 7; both level and page are saved, so Home returns to page 2.
		Run("press Main OnBtnRightClick", "press Card3 OnBtnPlay");
		Assert.Equal("ScenePlay", SceneManager.GetActiveScene().name);
		Assert.Equal(7, Game.GetNowPuzzleLevel());
		Assert.Equal(2, Game.GetNowMainPageNum());
		Assert.StartsWith("mission_07_slice_", Tray()[0].Piece.GetComponent<SliceEasy>()._ArrSpriteBG[0].CurrentSpriteName);

		Run("press Play OnBtnHome");
		Assert.Equal("SceneMain", SceneManager.GetActiveScene().name);
		Assert.Equal("2 / 10", Text("TxtPage"));
	}

	[Fact]
	public void HardRoundTakesPiecesOnlyOnTheirSlotsAndSavesTheResult()
	{
		// Higher than a round can earn from 700,000, so the last score takes the round's result
		// while the best stays 999000.
		Game.SetHighScore(1, 999000);
		StartRound("Hard", 1);
		Assert.Equal(80, Find("Slots").transform.childCount);
		Assert.Equal(5, Hints);
		Assert.Equal("43", Find("SliceBoxCnt").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("Clear 0/43", Text("TxtClear"));
		Assert.Equal("700,000", Text("TxtTime"));
		// Three seconds take 3,000 off, so the countdown runs at 1,000 a second.
		Run("wait 3");
		Assert.Equal("697,000", Text("TxtTime"));

		var piece = Tray()[0];
		Vector3 start = piece.Piece.position;
		// Slot 9, or 10 when the piece belongs on 9, is always a wrong slot; the piece goes back
		// and nothing counts.
		Drag(start, SlotPosition(piece.Number == 9 ? 10 : 9));
		Assert.Equal(start, piece.Piece.position);
		Assert.Equal("Clear 0/43", Text("TxtClear"));
		Place(piece);
		// Only x and y are compared; depth is left out.
		Assert.Equal((SlotPosition(piece.Number).x, SlotPosition(piece.Number).y), (piece.Piece.position.x, piece.Piece.position.y));
		Assert.Equal("Clear 1/43", Text("TxtClear"));
		Assert.Equal(1, Count("one shot piece"));

		ClearRound();
		Assert.Equal("Clear 43/43", Text("TxtClear"));
		Assert.Contains("one shot clear", Log);
		Assert.Equal("Foreground", Find("EffClear(Clone)").GetComponentInChildren<ParticleRenderer>().sortingLayerName);
		Assert.Null(Find("Cover"));
		Assert.NotNull(Find("PopupResult"));
		Assert.Equal(Score, Game.GetLastScore(1));
		Assert.Equal(999000, Game.GetHighScore(1));
		// The clear effect is gone a second later.
		Run("wait 1");
		Assert.Null(Find("EffClear(Clone)"));
	}

	[Fact]
	public void EasyRoundHasTwentySlotsOfTwoByTwoPieces()
	{
		StartRound("Easy", 1);
		Assert.Equal(20, Find("Slots").transform.childCount);
		Assert.Equal(3, Hints);
		Assert.Equal("Clear 0/17", Text("TxtClear"));
		Assert.Equal("300,000", Text("TxtTime"));

		var piece = Tray()[0];
		// Easy slot n covers a 2 by 2 block of the 8-wide slice grid, counted from 0: row n / 4,
		// column n % 4. For n = 5: 16 + 2 + 1 = 19, so slices 19, 20, 27 and 28.
		int topLeft = piece.Number / 4 * 16 + piece.Number % 4 * 2 + 1;
		Assert.Equal(new[] { topLeft, topLeft + 1, topLeft + 8, topLeft + 9 }.Select(n => string.Format("mission_01_slice_{0:00}", n)),
			piece.Piece.GetComponent<SliceEasy>()._ArrSpriteBG.Select(s => s.CurrentSpriteName));
		Vector3 start = piece.Piece.position;
		Drag(start, SlotPosition(piece.Number == 5 ? 6 : 5));
		Assert.Equal(start, piece.Piece.position);
		Place(piece);
		Assert.Equal("Clear 1/17", Text("TxtClear"));
		Assert.Equal(SlotPosition(piece.Number).x, piece.Piece.position.x);
	}

	[Fact]
	public void HardRoundEndsAtZeroWhileEasyCountsOn()
	{
		StartRound("Hard", 1);
		// After 700 seconds the countdown reaches zero, the text goes blank and stays so, and
		// drops are refused.
		Run("wait 700");
		Assert.Equal("", Text("TxtTime"));
		Run("wait 5");
		Assert.Equal("", Text("TxtTime"));
		var piece = Tray()[0];
		Vector3 start = piece.Piece.position;
		Place(piece);
		Assert.Equal(start, piece.Piece.position);
		Assert.Equal("Clear 0/43", Text("TxtClear"));

		Run("press Play OnBtnHome");
		StartRound("Easy", 1);
		// Easy keeps counting below zero: 301 seconds from 300,000 gives -1,000.
		Run("wait 301");
		Assert.Equal("-1,000", Text("TxtTime"));
	}

	[Fact]
	public void TrayPagesTenPiecesInHardModeAndThreeInEasy()
	{
		StartRound("Hard", 1);
		// Hard shows 10 pieces a page, so 43 pieces make five pages with 3 on the last; the fifth
		// press finds no further page.
		Assert.Equal(10, Tray().Count);
		Run("press Play OnBtnSliceBoxLeftClick");
		Assert.Equal(10, Tray().Count);
		for (int i = 0; i < 5; i++) {
			Run("press Play OnBtnSliceBoxRightClick");
		}
		Assert.Equal(3, Tray().Count);
		Run("press Play OnBtnSliceBoxLeftClick");
		Assert.Equal(10, Tray().Count);

		Run("press Play OnBtnHome");
		StartRound("Easy", 1);
		// Easy shows 3 a page, so 17 pieces leave 2 on the sixth page.
		Assert.Equal(3, Tray().Count);
		for (int i = 0; i < 5; i++) {
			Run("press Play OnBtnSliceBoxRightClick");
		}
		Assert.Equal(2, Tray().Count);
	}

	[Fact]
	public void PauseStopsTheCountdownAndDropsUntilResumed()
	{
		StartRound("Hard", 1);
		// While paused the countdown holds, the SliceBox is hidden and drops are refused.
		Run("press Play OnBtnPause", "wait 3");
		Assert.Equal("700,000", Text("TxtTime"));
		Assert.NotNull(Find("PopupPause"));
		Assert.Null(Find("SliceBox"));
		var piece = Tray()[0];
		Vector3 start = piece.Piece.position;
		Place(piece);
		Assert.Equal(start, piece.Piece.position);
		Assert.Equal("Clear 0/43", Text("TxtClear"));

		Run("press Play OnBtnResume", "wait 2");
		// After resuming, two seconds take 2,000 off.
		Assert.Equal("698,000", Text("TxtTime"));
		Assert.Null(Find("PopupPause"));
		Run("key Escape");
		Assert.NotNull(Find("PopupPause"));
		Run("press Play OnBtnHome");
		Assert.Equal("SceneMain", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void NextOpensTheFollowingMissionUntilTheLastAndReplayRestarts()
	{
		StartRound("Easy", 4);
		ClearRound();
		// With no best saved, a first clear makes the last score the best.
		Assert.Equal(Game.GetLastScore(4), Game.GetHighScore(4));
		Assert.NotNull(Find("BtnNext"));
		Run("press Play OnBtnNextPlay");
		Assert.Equal(5, Game.GetNowPuzzleLevel());
		Assert.Equal(2, Game.GetNowMainPageNum());
		Assert.StartsWith("mission_05_slice_", Tray()[0].Piece.GetComponent<SliceEasy>()._ArrSpriteBG[0].CurrentSpriteName);

		Run("press Play OnBtnHome");
		StartRound("Easy", 40);
		ClearRound();
		// Mission 40 is the last: there is no Next button and pressing Next stays on it.
		Assert.Null(Find("BtnNext"));
		Run("press Play OnBtnNextPlay");
		Assert.Equal(40, Game.GetNowPuzzleLevel());
		Assert.Equal("Clear 17/17", Text("TxtClear"));

		Run("press Play OnBtnReplay");
		Assert.Null(Find("PopupResult"));
		Assert.Equal("Clear 0/17", Text("TxtClear"));
		Assert.Equal("300,000", Text("TxtTime"));
		Assert.StartsWith("mission_40_slice_", Tray()[0].Piece.GetComponent<SliceEasy>()._ArrSpriteBG[0].CurrentSpriteName);
	}

	[Fact]
	public void LeaderboardReportsAnUnsentScoreBeforeShowingOnceSignedIn()
	{
		// With sign-in declined, the rank button neither opens the board nor marks the score sent.
		Environment.SetEnvironmentVariable("GPGS_SIGN_IN", "decline");
		Program.Start();
		Game.SetLastScore(2, 650000);
		Run("press Card2 OnBtnRank");
		Assert.DoesNotContain("leaderboard LEADERBOARD_ID_02", Log);
		Assert.Equal(0, Game.GetIsGPGsScoreUpload(2));

		Environment.SetEnvironmentVariable("GPGS_SIGN_IN", null);
		Run("press Card2 OnBtnRank");
		// The report line must come first: its index must be 0 or more and no later than the board
		// line.
		Assert.InRange(Log.IndexOf("score 650,000 to LEADERBOARD_ID_02 reported"), 0, Log.IndexOf("leaderboard LEADERBOARD_ID_02: 650,000"));
		Assert.Equal(1, Game.GetIsGPGsScoreUpload(2));
		Run("press Card3 OnBtnRank");
		// Mission 3 has no score, so the board is empty and its flag stays 0.
		Assert.Contains("leaderboard LEADERBOARD_ID_03: no scores", Log);
		Assert.Equal(0, Game.GetIsGPGsScoreUpload(3));

		// A better score after the first upload is reported too.
		StartRound("Hard", 2);
		ClearRound();
		string score = Text("TxtTime");
		Run("press Play OnBtnGPGsRankClick");
		Assert.InRange(Log.IndexOf("score " + score + " to LEADERBOARD_ID_02 reported"), 0, Log.IndexOf("leaderboard LEADERBOARD_ID_02: " + score));
		Assert.Equal(1, Game.GetIsGPGsScoreUpload(2));
	}

	[Fact]
	public void AdsShowABannerAndReloadTheInterstitialAfterItCloses()
	{
		// The banner is shown at start; showing before a request prints nothing about an
		// interstitial.
		Assert.Contains("[ads] banner ca-app-pub-0000000000000000/0000000000 shown at Top", Log);
		Run("press Admob onBtnAdShow");
		Assert.DoesNotContain("interstitial", Log);

		Run("press Admob onBtnAdRequest");
		// Showing a loaded interstitial also closes it and loads the next, so the next show needs
		// no request.
		Assert.Equal(1, Count("interstitial ca-app-pub-0000000000000000/1111111111 loaded"));
		Run("press Admob onBtnAdShow");
		Assert.Equal(1, Count("interstitial ca-app-pub-0000000000000000/1111111111 shown"));
		Assert.Equal(1, Count("interstitial ca-app-pub-0000000000000000/1111111111 closed"));
		Assert.Equal(2, Count("interstitial ca-app-pub-0000000000000000/1111111111 loaded"));
		Run("press Admob onBtnAdShow");
		Assert.Equal(2, Count("interstitial ca-app-pub-0000000000000000/1111111111 shown"));
	}

	[Fact]
	public void MusicAndSoundSettingsSilenceThem()
	{
		AudioSource music = Find("ManagerGame").GetComponent<AudioSource>();
		// Music off stays off across the scene change, although the play scene still sets its
		// clip.
		Run("press ManagerGame SetConfigBGM 0");
		Assert.False(music.isPlaying);
		StartRound("Hard", 1);
		Assert.StartsWith("bgm_play_", music.clip.name);
		Assert.False(music.isPlaying);
		Run("press ManagerGame SetConfigBGM 1");
		Assert.True(music.isPlaying);

		// With sound off a placement still counts but plays no sound.
		Run("press ManagerGame SetConfigSound 0");
		Place(Tray()[0]);
		Assert.Equal("Clear 1/43", Text("TxtClear"));
		Assert.DoesNotContain("one shot piece", Log);
		Run("press ManagerGame SetConfigSound 1");
		Place(Tray()[0]);
		Assert.Contains("one shot piece", Log);
	}

	[Fact]
	public void BackKeyOnTheMenuAsksBeforeQuitting()
	{
		// Escape on the menu opens the exit popup; No closes it, and only Yes sets Engine.Quit.
		Run("key Escape");
		Assert.NotNull(Find("PopupExit"));
		Run("press Main OnBtnExitNo");
		Assert.Null(Find("PopupExit"));
		Assert.False(Engine.Quit);
		Run("key Escape", "press Main OnBtnExitYes");
		Assert.True(Engine.Quit);
	}
}
