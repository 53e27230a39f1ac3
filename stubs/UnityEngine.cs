// Stand-in for the Unity engine (UnityEngine, its UI, SceneManagement and SocialPlatforms parts), which is not
// rebuilt here. It draws and plays nothing. It keeps the scenes' objects and calls the scripts as the engine does:
// Awake, Start, Update, coroutines, Invoke, delayed Destroy and the mouse events. Engine, at the end, is the
// host's side: it registers the scenes, passes input on and steps the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool _Destroyed;

		// Like the engine, a destroyed object compares equal to null.
		internal virtual bool Gone => _Destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.Gone, bNull = b is null || b.Gone;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();
		internal Object Copy() => (Object)MemberwiseClone();

		/// <summary>
		/// Only a GameObject can be copied here: passing a component throws an invalid cast. Unity
		/// clones the component's whole object and returns the copy's matching component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original);

		/// <summary>
		/// The rotation argument is ignored, unlike Unity, which applies it to the copy.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			((GameObject)(Object)copy).transform.position = position;
			return copy;
		}

		/// <summary>
		/// Only a GameObject can be destroyed here, and with no delay it goes at once. Unity also
		/// destroys components and always waits until after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj, float t = 0)
		{
			var go = (GameObject)obj;
			if (t > 0) {
				Engine.Timers.Add((go, Engine.Now + t, () => Engine.Kill(go)));
			} else {
				Engine.Kill(go);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target)._Kept = true;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> _Components = new List<Component>();
		internal bool _ActiveSelf = true, _Kept;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform { _GameObject = this };
			_Components.Add(transform);
			if (inScene) {
				Engine.Roots.Add(this);
			}
		}

		public bool activeSelf => _ActiveSelf;
		public bool activeInHierarchy => _ActiveSelf && (transform._Parent is null || transform._Parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			_ActiveSelf = value;
			Engine.Wake(this);
		}

		public T GetComponent<T>() => _Components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => _Components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) {
				return default;
			}
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.childCount; i++) {
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { _GameObject = this };
			_Components.Add(component);
			Engine.Wake(this);
			return component;
		}

		/// <summary>
		/// A '/' in the name is matched as a plain character here, while Unity reads it as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.Active().FirstOrDefault(go => go.name == name);
	}

	public class Component : Object
	{
		internal GameObject _GameObject;
		internal override bool Gone => _GameObject is null || _GameObject._Destroyed;
		public GameObject gameObject => _GameObject;
		public Transform transform => _GameObject.transform;
		public T GetComponent<T>() => _GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => _GameObject.GetComponents<T>();
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool _Awoken, _Started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { _Owner = this, _Routine = routine };
			Engine.Routines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines() => Engine.Routines.RemoveAll(co => co._Owner == this);

		public void Invoke(string methodName, float time) => Engine.Timers.Add((this, Engine.Now + time, () => Engine.Call(this, methodName)));
	}

	public class Coroutine
	{
		internal MonoBehaviour _Owner;
		internal IEnumerator _Routine;
		internal int _Frame;
		internal double _Due;

		// Runs to the next yield: null waits one frame, WaitForSeconds that much scaled time.
		internal void Step()
		{
			if (!_Routine.MoveNext()) {
				Engine.Routines.Remove(this);
				return;
			}
			_Frame = Engine.FrameCount;
			// Any other yielded value, a yielded Coroutine included, waits a single frame, whereas
			// Unity waits for a yielded coroutine to finish.
			_Due = Engine.Now + (_Routine.Current is WaitForSeconds wait ? wait._Seconds : 0);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float _Seconds;
		public WaitForSeconds(float seconds) { _Seconds = seconds; }
	}

	public class Transform : Component
	{
		internal Transform _Parent;
		internal readonly List<Transform> _Children = new List<Transform>();
		public Vector3 localPosition;

		/// <summary>
		/// Only the parents' positions are added, with no rotation or scale, which Unity's world
		/// position also applies.
		/// </summary>
		public Vector3 position {
			get => _Parent is null ? localPosition : _Parent.position + localPosition;
			set => localPosition = _Parent is null ? value : value - _Parent.position;
		}

		public int childCount => _Children.Count;
		public Transform GetChild(int index) => _Children[index];

		// Keeps the world position, as the engine's SetParent does by default.
		public void SetParent(Transform parent)
		{
			Vector3 world = position;
			if (_Parent is null) {
				Engine.Roots.Remove(gameObject);
			} else {
				_Parent._Children.Remove(this);
			}
			_Parent = parent;
			if (parent is null) {
				Engine.Roots.Add(gameObject);
			} else {
				parent._Children.Add(this);
			}
			position = world;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public struct Quaternion
	{
		public static Quaternion identity => new Quaternion();
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	}

	// Assets: named, nothing more.
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public static class Time
	{
		public static float timeScale = 1;
	}

	public static class Random
	{
		static readonly System.Random _Rng = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : _Rng.Next(min, max);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class HideInInspector : Attribute { }

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> _Held = new HashSet<KeyCode>(), _Down = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static bool GetKey(KeyCode key) => _Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => _Down.Contains(key);
	}

	// A plain orthographic camera at z -10 on a 720 x 1280 screen, 100 pixels a world unit.
	public class Camera
	{
		public static Camera main = new Camera();
		public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x - 360) / 100, (p.y - 640) / 100, p.z - 10);
		public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x * 100 + 360, p.y * 100 + 640, p.z + 10);
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size = new Vector2(1, 1);

		/// <summary>
		/// The box is centred on the object's position; Unity also applies the collider's offset
		/// and the object's rotation and scale.
		/// </summary>
		public bool OverlapPoint(Vector2 point)
		{
			Vector3 centre = transform.position;
			return Math.Abs(point.x - centre.x) <= size.x / 2 && Math.Abs(point.y - centre.y) <= size.y / 2;
		}
	}

	public class ParticleRenderer : Component
	{
		public string sortingLayerName = "Default";
	}

	// No sound device: it logs what it plays.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (clip is null) {
				return;
			}
			isPlaying = true;
			Debug.Log("[audio] " + gameObject.name + " plays " + clip.name);
		}

		public void Pause()
		{
			isPlaying = false;
			Debug.Log("[audio] " + gameObject.name + " pauses");
		}

		public void Stop()
		{
			isPlaying = false;
			Debug.Log("[audio] " + gameObject.name + " stops");
		}

		public void PlayOneShot(AudioClip clip) => Debug.Log("[audio] " + gameObject.name + " one shot " + clip.name);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory and Engine.Reset clears them, unlike Unity, which keeps them
		/// between runs.
		/// </summary>
		internal static readonly Dictionary<string, int> _Values = new Dictionary<string, int>();
		public static void SetInt(string key, int value) => _Values[key] = value;
		public static int GetInt(string key, int defaultValue) => _Values.TryGetValue(key, out int value) ? value : defaultValue;
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "jigsaw");

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.Quit = true;
		}
	}

	public static class Social
	{
		public static ISocialPlatform Active;
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
	}

	/// <summary>
	/// The host's side. Scenes are registered in build order with a builder each; Frame steps one frame of
	/// 1/64 s: mouse events, Start, Update, coroutines, invokes and delayed destroys, then a pending scene load.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 64;
		public static bool Quit;
		internal static readonly List<GameObject> Roots = new List<GameObject>();
		internal static readonly List<Coroutine> Routines = new List<Coroutine>();
		internal static readonly List<(Object Owner, double Due, Action Act)> Timers = new List<(Object, double, Action)>();
		static readonly List<(string Name, Action Build)> _Scenes = new List<(string, Action)>();
		static readonly Dictionary<(Type, string), MethodInfo> _Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static double Now;
		internal static int FrameCount;
		internal static int? _PendingScene;
		internal static Scene _ActiveScene;
		static bool _Building, _MouseHeld, _MouseWasHeld;
		static GameObject _MouseTarget;

		public static void Reset()
		{
			foreach (var go in Roots.ToList()) {
				Kill(go);
			}
			_Scenes.Clear();
			Routines.Clear();
			Timers.Clear();
			PlayerPrefs._Values.Clear();
			Input._Held.Clear();
			Input._Down.Clear();
			Now = FrameCount = 0;
			Time.timeScale = 1;
			_PendingScene = null;
			_MouseHeld = _MouseWasHeld = Quit = false;
			_MouseTarget = null;
		}

		public static void AddScene(string name, Action build) => _Scenes.Add((name, build));
		internal static int SceneIndex(string name) => _Scenes.FindIndex(s => s.Name == name);

		// A prefab: an asset, outside every scene, so not found, woken or updated.
		public static GameObject Prefab(string name) => new GameObject(name, false);

		public static void Mouse(float x, float y, bool held)
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
			_MouseHeld = held;
		}

		public static void Key(KeyCode key)
		{
			Input._Held.Add(key);
			Input._Down.Add(key);
		}

		// True while a scene load waits or a behaviour has not started yet.
		public static bool Busy => _PendingScene != null || Behaviours().Any(b => !b._Started);

		public static void Frame()
		{
			FrameCount++;
			Now += FrameTime * Time.timeScale;
			MouseEvents();
			foreach (var b in Behaviours()) {
				if (!b._Started && !b.Gone) {
					b._Started = true;
					Call(b, "Start");
				}
			}
			foreach (var b in Behaviours()) {
				if (b._Started && !b.Gone && b.gameObject.activeInHierarchy) {
					Call(b, "Update");
				}
			}
			foreach (var co in Routines.ToList()) {
				if (!Routines.Contains(co) || co._Frame == FrameCount || co._Due > Now) {
					continue;
				}
				if (co._Owner.Gone || !co._Owner.gameObject.activeInHierarchy) {
					Routines.Remove(co);
				} else {
					co.Step();
				}
			}
			var due = Timers.Where(t => t.Due <= Now).ToList();
			Timers.RemoveAll(t => t.Due <= Now);
			foreach (var t in due) {
				if (!t.Owner.Gone) {
					t.Act();
				}
			}
			Input._Held.Clear();
			Input._Down.Clear();
			if (_PendingScene is int index) {
				_PendingScene = null;
				Load(index);
			}
		}

		static void MouseEvents()
		{
			if (_MouseHeld && !_MouseWasHeld) {
				Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				_MouseTarget = Active().Where(go => go.GetComponent<BoxCollider2D>() is BoxCollider2D box && box.OverlapPoint(new Vector2(p.x, p.y)))
					.OrderBy(go => go.transform.position.z).FirstOrDefault();
				Send(_MouseTarget, "OnMouseDown");
			} else if (_MouseHeld) {
				Send(_MouseTarget, "OnMouseDrag");
			} else if (_MouseWasHeld) {
				Send(_MouseTarget, "OnMouseUp");
				_MouseTarget = null;
			}
			_MouseWasHeld = _MouseHeld;
		}

		static void Send(GameObject go, string message)
		{
			if (go is null || go._Destroyed) {
				return;
			}
			foreach (var b in go.GetComponents<MonoBehaviour>()) {
				Call(b, message);
			}
		}

		static void Load(int index)
		{
			if (index < 0 || index >= _Scenes.Count) {
				Debug.Log("Scene " + index + " is not in the build");
				return;
			}
			foreach (var go in Roots.Where(go => !go._Kept).ToList()) {
				Kill(go);
			}
			_ActiveScene = new Scene { name = _Scenes[index].Name, buildIndex = index };
			_Building = true;
			_Scenes[index].Build();
			_Building = false;
			foreach (var go in Roots.ToList()) {
				Wake(go);
			}
		}

		// Calls a message by name, private or public, as the engine does.
		internal static void Call(MonoBehaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!_Methods.TryGetValue(key, out var method)) {
				for (var t = b.GetType(); method == null && t != null; t = t.BaseType) {
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				_Methods[key] = method;
			}
			method?.Invoke(b, null);
		}

		// An object with its active descendants, parents first; nothing when it is itself inactive.
		static void Collect(GameObject go, List<GameObject> into)
		{
			if (go._ActiveSelf) {
				into.Add(go);
				foreach (var child in go.transform._Children) {
					Collect(child.gameObject, into);
				}
			}
		}

		internal static List<GameObject> Active()
		{
			var active = new List<GameObject>();
			foreach (var root in Roots) {
				Collect(root, active);
			}
			return active;
		}

		static List<MonoBehaviour> Behaviours() => Active().SelectMany(go => go._Components.OfType<MonoBehaviour>()).ToList();

		// Awake, once, for each behaviour of an active object in a loaded scene.
		internal static void Wake(GameObject go)
		{
			Transform root = go.transform;
			while (root._Parent is not null) {
				root = root._Parent;
			}
			if (_Building || !Roots.Contains(root.gameObject) || !go.activeInHierarchy) {
				return;
			}
			var woken = new List<GameObject>();
			Collect(go, woken);
			foreach (var child in woken) {
				foreach (var b in child._Components.OfType<MonoBehaviour>().ToList()) {
					if (!b._Awoken && !child._Destroyed) {
						b._Awoken = true;
						Call(b, "Awake");
					}
				}
			}
		}

		internal static void Kill(GameObject go)
		{
			if (go._Destroyed) {
				return;
			}
			if (go.transform._Parent is null) {
				Roots.Remove(go);
			} else {
				go.transform._Parent._Children.Remove(go.transform);
			}
			MarkDestroyed(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go._Destroyed = true;
			foreach (var child in go.transform._Children) {
				MarkDestroyed(child.gameObject);
			}
		}

		// A deep copy: references inside the copied hierarchy point at the copies, the rest stay.
		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			foreach (var component in map.Values.OfType<Component>()) {
				for (var t = component.GetType(); t != null; t = t.BaseType) {
					foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = field.GetValue(component);
						if (value is Object o && map.TryGetValue(o, out var mapped)) {
							field.SetValue(component, mapped);
						} else if (value is Object[] array) {
							var copied = (Object[])array.Clone();
							for (int i = 0; i < copied.Length; i++) {
								if (copied[i] is not null && map.TryGetValue(copied[i], out mapped)) {
									copied[i] = mapped;
								}
							}
							field.SetValue(component, copied);
						}
					}
				}
			}
			Wake(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(parent is null ? go.name + "(Clone)" : go.name, parent is null) { _ActiveSelf = go._ActiveSelf };
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.transform._Parent = parent;
			parent?._Children.Add(copy.transform);
			copy.transform.localPosition = go.transform.localPosition;
			foreach (var component in go._Components.Skip(1)) {
				// Every field is copied, private and unserialized ones included, where Unity
				// copies only serialized fields into the clone.
				var c = (Component)component.Copy();
				c._GameObject = copy;
				if (c is MonoBehaviour b) {
					b._Awoken = b._Started = false;
				}
				copy._Components.Add(c);
				map[component] = c;
			}
			foreach (var child in go.transform._Children) {
				CopyTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Button : MonoBehaviour
	{
		public Image image => GetComponent<Image>();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
		/// <summary>
		/// All roots are returned, including objects kept by DontDestroyOnLoad, whereas Unity moves
		/// those into a scene of their own.
		/// </summary>
		public GameObject[] GetRootGameObjects() => Engine.Roots.ToArray();
	}

	// Loads at the end of the frame: every object but those kept by DontDestroyOnLoad goes, the new scene is built.
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine._PendingScene = Engine.SceneIndex(sceneName);
		public static void LoadScene(int sceneBuildIndex) => Engine._PendingScene = sceneBuildIndex;
		public static Scene GetActiveScene() => Engine._ActiveScene;
	}
}
