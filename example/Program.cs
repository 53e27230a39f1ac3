// The host example: it does the engine's part for the game's scripts. It builds the three scenes as the engine
// would load them from their scene files (art is blank: named placeholder sprites, clips and atlases), runs the
// frames and passes the player's typed commands on, one a line:
//   press OBJECT METHOD [NUMBER]   a button press: that public method of a component of the named active object
//   drag X1 Y1 X2 Y2               press the pointer at (X1, Y1) in world units, drag it to (X2, Y2), release
//   key NAME                       hold that key (Escape is the Android back key) for one frame
//   wait SECONDS                   run frames for that much game time
//   show                           print what a player would see
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Program
{
	/// <summary>
	/// Reads one command a line until standard input ends or a script calls Application.Quit, which
	/// sets Engine.Quit; the flag is checked before each read, so no further line is taken after a
	/// quit.
	/// </summary>
	public static void Main()
	{
		Start();
		string line;
		while (!Engine.Quit && (line = Console.ReadLine()) != null) {
			Command(line);
		}
	}

	/// <summary>
	/// Clears all engine state and registers the scenes in build order, so SceneMain is index 0 and
	/// ScenePlay index 2. LoadScene only asks for the load, and it happens at the end of a frame,
	/// so Settle must run before any command can find the scene's objects.
	/// </summary>
	public static void Start()
	{
		Engine.Reset();
		// Engine.Reset leaves Application.platform alone, so each start sets it itself.
		Application.platform = RuntimePlatform.Android;
		Engine.AddScene("SceneMain", BuildSceneMain);
		// ScenePlay is reached through this scene: its one object's script asks for ScenePlay when
		// it starts.
		Engine.AddScene("SceneProgress", () => Obj("Progress").AddComponent<ManagerSceneProgress>());
		Engine.AddScene("ScenePlay", BuildScenePlay);
		SceneManager.LoadScene("SceneMain");
		Settle();
	}

	public static void Command(string line)
	{
		// Words after the first are parsed as invariant-culture floats, with NaN for any that
		// fail, and allNumbers gates drag and wait: "wait 1.5" gives [1.5], while "wait soon"
		// gives [NaN] and falls to unknown command.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
		bool allNumbers = !numbers.Any(float.IsNaN);
		switch (words.FirstOrDefault()) {
			case "press" when words.Length == 3:
				Press(words[1], words[2], null);
				break;
			// The number is parsed as an int here, apart from numbers, so a fourth word such as
			// 2.5 fails both press cases and is reported as an unknown command.
			case "press" when words.Length == 4 && int.TryParse(words[3], out int number):
				Press(words[1], words[2], number);
				break;
			case "drag" when words.Length == 5 && allNumbers:
				// Five pointer samples at quarter steps, each in its own frame: the first frame
				// raises OnMouseDown, the next four OnMouseDrag, and the release set after the
				// loop is sent as OnMouseUp by Settle's frame. For example, drag 0 0 2 4 holds at
				// (0, 0), (0.5, 1), (1, 2), (1.5, 3) and (2, 4).
				for (int i = 0; i <= 4; i++) {
					Engine.Mouse(numbers[0] + (numbers[2] - numbers[0]) * i / 4, numbers[1] + (numbers[3] - numbers[1]) * i / 4, true);
					Engine.Frame();
				}
				Engine.Mouse(numbers[2], numbers[3], false);
				break;
			case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
				// The key stays in Input's sets only until the end of the next frame, which Settle
				// runs.
				Engine.Key(key);
				break;
			case "wait" when words.Length == 2 && allNumbers:
				// Rounds to whole frames of 1/64 s: wait 1 runs 64 frames, wait 0.005 runs none
				// (0.32 rounds to 0), and a negative time runs none. It returns without Settle, so
				// no extra frame is added.
				for (int n = (int)Math.Round(numbers[0] / Engine.FrameTime); n > 0; n--) {
					Engine.Frame();
				}
				return;
			// Printing changes nothing, so no frame is run.
			case "show":
				Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
				foreach (var go in SceneManager.GetActiveScene().GetRootGameObjects()) {
					Show(go, "  ");
				}
				return;
			// An empty or blank line has no words and runs no frame.
			case null:
				return;
			default:
				Console.WriteLine("unknown command: " + line);
				return;
		}
		// Every command that can change state ends here, so its input lands in a frame and any
		// scene load it starts has finished before the next command is read.
		Settle();
	}

	// Runs the frame the input falls in, and more while a scene is loading or its scripts have not started.
	static void Settle()
	{
		// Always runs at least one frame and at most ten: the count reaches 10 after the tenth
		// frame, so a scene that keeps loading or never settles cannot stall the host.
		int frames = 0;
		do {
			Engine.Frame();
		} while (Engine.Busy && ++frames < 10);
	}

	static void Press(string objectName, string methodName, int? number)
	{
		// Find sees only active objects in the scene, so a button on a hidden popup or on a prefab
		// cannot be pressed.
		GameObject go = GameObject.Find(objectName);
		if (go == null) {
			Console.WriteLine("no active object " + objectName);
			return;
		}
		// Components are tried in the order they were added. The first one with a public instance
		// method of that name is called if that method takes no parameter, or exactly one when a
		// number is given.
		foreach (var component in go.GetComponents<MonoBehaviour>()) {
			MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public);
			if (method != null && method.GetParameters().Length == (number == null ? 0 : 1)) {
				method.Invoke(component, number == null ? null : new object[] { number.Value });
				return;
			}
		}
		Console.WriteLine("no method " + methodName + (number == null ? "()" : "(int)") + " on " + objectName);
	}

	static void Show(GameObject go, string indent)
	{
		// An inactive object is skipped together with all its children, as the player would not
		// see them.
		if (!go.activeSelf) {
			return;
		}
		Vector3 p = go.transform.position;
		// World position, with up to two decimals and a zero printed as 0, for example (1.5, -2).
		string line = indent + go.name + string.Format(CultureInfo.InvariantCulture, " ({0:0.##;-0.##;0}, {1:0.##;-0.##;0})", p.x, p.y);
		if (go.GetComponent<Text>() is Text text) {
			line += " text \"" + text.text + "\"";
		}
		if (go.GetComponent<tk2dTextMesh>() is tk2dTextMesh mesh) {
			line += " text \"" + mesh.text + "\"";
		}
		if (go.GetComponent<Image>() is Image image) {
			line += " image " + image.sprite?.name + " " + image.color;
		}
		if (go.GetComponent<tk2dSprite>() is tk2dSprite sprite) {
			line += " sprite " + sprite.CurrentSpriteName;
		}
		foreach (var audio in go.GetComponents<AudioSource>()) {
			line += " audio " + audio.clip?.name + (audio.isPlaying ? " playing" : " silent");
		}
		Console.WriteLine(line);
		for (int i = 0; i < go.transform.childCount; i++) {
			Show(go.transform.GetChild(i).gameObject, indent + "  ");
		}
	}

	/// <summary>
	/// Runs while Engine is building the scene, so no Awake is called until every field below is
	/// filled in; the load then wakes all the roots.
	/// </summary>
	static void BuildSceneMain()
	{
		var manager = Obj("ManagerGame");
		manager.AddComponent<ManagerGame>();
		// GetComponents returns components in the order they were added, so a script reading both
		// sources gets music first and effects second.
		manager.AddComponent<AudioSource>();	// music
		manager.AddComponent<AudioSource>();	// effects
		Obj("Admob").AddComponent<AdmobScript>();

		var main = Obj("Main");
		var sceneMain = main.AddComponent<ManagerSceneMain>();
		var zoomInCard = main.AddComponent<ZoomInCard>();
		var playMode = main.AddComponent<UiPlayMode>();
		main.AddComponent<ManagerGpgsScript>();

		var ui = Obj("UiMain");
		sceneMain._ArrMissionCard = new MissionCard[4];
		for (int i = 0; i < 4; i++) {
			// A 2 x 2 grid: for i = 0 to 3, x is -1.5, 1.5, -1.5, 1.5 and y is 2, 2, -2, -2.
			var card = Obj("Card" + (i + 1), ui, -1.5f + 3 * (i % 2), 2 - 4 * (i / 2)).AddComponent<MissionCard>();
			card._ImgChar = Obj("Char", card.gameObject).AddComponent<Image>();
			card._ImgCover = Obj("Cover", card.gameObject).AddComponent<Image>();
			// The score is a child of the cover, so deactivating the cover also hides the score.
			card._TxtScore = Obj("Score", card._ImgCover.gameObject, 0, -1.5f).AddComponent<Text>();
			sceneMain._ArrMissionCard[i] = card;
		}
		// card_01 to card_40, with index 0 holding card_01.
		sceneMain._ArrSpriteCard = Enumerable.Range(1, 40).Select(n => Asset<Sprite>(string.Format("card_{0:00}", n))).ToArray();
		sceneMain._TxtPage = Obj("TxtPage", ui, 0, -5).AddComponent<Text>();
		sceneMain._ImgBtnLeft = Obj("BtnLeft", ui, -2.5f, -5).AddComponent<Image>();
		sceneMain._ImgBtnRight = Obj("BtnRight", ui, 2.5f, -5).AddComponent<Image>();
		playMode._BtnPlayModeEasy = Obj("BtnEasy", ui, -1, 5).AddComponent<Button>();
		playMode._BtnPlayModeHard = Obj("BtnHard", ui, 1, 5).AddComponent<Button>();
		playMode._BtnPlayModeEasy.gameObject.AddComponent<Image>();
		playMode._BtnPlayModeHard.gameObject.AddComponent<Image>();
		playMode._ArrBtnPlayModeBg = new[] { "easy_off", "easy_on", "hard_off", "hard_on" }.Select(Asset<Sprite>).ToArray();
		sceneMain._ArrSounds = new[] { Asset<AudioClip>("bgm_main") };
		// Popups start inactive, so Find and show pass over them until a script activates them.
		sceneMain._PopupExit = Obj("PopupExit", active: false);

		zoomInCard._UI_MAIN = ui;
		zoomInCard._POPUP_ZoomIn = Obj("PopupZoomIn", active: false);
		// A prefab is never in the scene's roots, so it is not woken or updated, and a scene load
		// does not destroy it.
		zoomInCard._PF_ZOOM_IN_SLICE = Engine.Prefab("ZoomInSlice");
		zoomInCard._PF_ZOOM_IN_SLICE.AddComponent<tk2dSprite>();
		zoomInCard._AtlasCollections = MissionAtlases();
	}

	static void BuildScenePlay()
	{
		Obj("Slots");
		Obj("SLICEs");
		var play = Obj("Play");
		var game = play.AddComponent<ManagerScenePlayClasic>();
		play.AddComponent<ManagerGpgsScript>();
		game._TxtTime = Obj("TxtTime", null, 0, 5.6f).AddComponent<Text>();
		game._TxtClearSliceCnt = Obj("TxtClear", null, 0, 5).AddComponent<Text>();
		game._ObjBgTop = Obj("BgTop", null, 0, 5.3f);
		game._ObjSliceBox = Obj("SliceBox", null, 0, -5.2f);
		// As a child of SliceBox, it sits at (2.9, -4.6) in the world.
		game._TxtMesh_SliceBoxCnt = Obj("SliceBoxCnt", game._ObjSliceBox, 2.9f, 0.6f).AddComponent<tk2dTextMesh>();
		game._PopupPause = Obj("PopupPause", active: false);
		game._PopupResult = Obj("PopupResult", active: false);
		game._ObjBtnNextPlay = Obj("BtnNext", game._PopupResult, 1, -2);

		// Slot colliders are 0.8 units square for the normal slots and 1.6 for the easy ones.
		game._PF_SLOT = SlotPrefab("Slot", 0.8f);
		game._PF_SLOT_EASY = SlotPrefab("SlotEasy", 1.6f);
		var covers = new tk2dSpriteCollectionData { name = "covers", spriteNames = new[] { "slice_cover" } };

		game._PF_SLICE = Engine.Prefab("Slice");
		var slice = game._PF_SLICE.AddComponent<Slice>();
		// MouseEvents tests the pointer against this box, so a press picks up a slice only within
		// 0.4 units of its centre on each axis.
		game._PF_SLICE.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
		slice._SpriteBG = Obj("BG", game._PF_SLICE).AddComponent<tk2dSprite>();
		slice._SpriteCover = Obj("Cover", game._PF_SLICE).AddComponent<tk2dSprite>();
		slice._SpriteCover.Collection = covers;
		// The cover uses index 0 of the covers atlas, which is slice_cover.
		slice._SpriteCover.SetSprite(0);

		// Quarters: top-left, top-right, bottom-left, bottom-right.
		game._PF_SLICE_EASY = Engine.Prefab("SliceEasy");
		var sliceEasy = game._PF_SLICE_EASY.AddComponent<SliceEasy>();
		game._PF_SLICE_EASY.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
		sliceEasy._ArrSpriteBG = new tk2dSprite[4];
		sliceEasy._ArrSpriteCover = new tk2dSprite[4];
		for (int i = 0; i < 4; i++) {
			// i = 0 to 3 gives (-0.4, 0.4), (0.4, 0.4), (-0.4, -0.4) and (0.4, -0.4): each quarter
			// is the centre of a 0.8 square inside the 1.6 box.
			float x = i % 2 == 0 ? -0.4f : 0.4f, y = i < 2 ? 0.4f : -0.4f;
			sliceEasy._ArrSpriteBG[i] = Obj("BG" + (i + 1), game._PF_SLICE_EASY, x, y).AddComponent<tk2dSprite>();
			sliceEasy._ArrSpriteCover[i] = Obj("Cover" + (i + 1), game._PF_SLICE_EASY, x, y).AddComponent<tk2dSprite>();
			sliceEasy._ArrSpriteCover[i].Collection = covers;
			sliceEasy._ArrSpriteCover[i].SetSprite(0);
		}

		game._PF_EFF_CLEAR = Engine.Prefab("EffClear");
		Obj("Particles", game._PF_EFF_CLEAR).AddComponent<ParticleRenderer>();
		game._ArrSounds = new[] { Asset<AudioClip>("piece"), Asset<AudioClip>("clear") };
		game._ArrBGM = new[] { Asset<AudioClip>("bgm_play_1"), Asset<AudioClip>("bgm_play_2") };
		game._AtlasCollections = MissionAtlases();
	}

	/// <summary>
	/// The new object starts at the world origin, so SetParent keeps it there. Setting
	/// localPosition afterwards makes x and y offsets from the parent. If active is false, the
	/// object's behaviours are not woken until a script activates it.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent.transform);
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	static GameObject SlotPrefab(string name, float size)
	{
		GameObject slot = Engine.Prefab(name);
		slot.AddComponent<Slot>();
		slot.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		return slot;
	}

	/// <summary>
	/// An asset here is only a name, which show prints.
	/// </summary>
	static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

	// The scripts pick atlas mission / 25: the first holds missions 01 to 24, the second 25 to 40, 80 slices each.
	static tk2dSpriteCollectionData[] MissionAtlases() => new[] { MissionAtlas(1, 24), MissionAtlas(25, 40) };

	/// <summary>
	/// Names run mission by mission: MissionAtlas(1, 24) holds 24 x 80 = 1920 names, and index 80
	/// is mission_02_slice_01. The second atlas holds 16 x 80 = 1280.
	/// </summary>
	static tk2dSpriteCollectionData MissionAtlas(int first, int last) => new tk2dSpriteCollectionData {
		name = "missions_" + first + "_" + last,
		spriteNames = (from mission in Enumerable.Range(first, last - first + 1)
			from slice in Enumerable.Range(1, 80)
			select string.Format("mission_{0:00}_slice_{1:00}", mission, slice)).ToArray()
	};
}
