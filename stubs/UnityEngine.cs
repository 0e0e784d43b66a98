// Stand-in for the Unity engine (UnityEngine): only the members the game calls. There is no
// renderer, audio, physics or device here; Engine below runs the frame loop in place of the player.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UniRx;

namespace UnityEngine {
  public class Object {
    string objName;
    internal bool destroyed;
    internal Action onDestroy;
    public string name {
      get { return this is Component c ? c.gameObject.name : objName; }
      set { if (this is Component c) c.gameObject.name = value; else objName = value; }
    }
    public static implicit operator bool (Object o) { return o != null && !o.destroyed; }
    /// <summary>
    /// Only a GameObject can be copied here, as a parentless tree; Unity also clones a lone
    /// component (with its object) or any other Object, where this cast throws.
    /// </summary>
    public static T Instantiate<T> (T original) where T : Object {
      var copy = ((GameObject) (Object) original).clone (null);
      copy.name += "(Clone)";
      return (T) (Object) copy;
    }
    public static void Destroy (Object obj, float t = 0) { Engine.destroys.Add ((Time.time + t, obj)); }
    internal virtual void destroy () { destroyed = true; onDestroy?.Invoke (); }
  }

  public class GameObject : Object {
    internal readonly List<Component> components = new List<Component> ();
    bool active = true;
    public Transform transform { get; private set; }
    public GameObject (string name, params Type[] types) {
      this.name = name;
      attach (new Transform ());
      foreach (var t in types) AddComponent (t);
    }
    public bool activeSelf { get { return active; } }
    public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
    public void SetActive (bool value) { active = value; refresh (); }
    public T AddComponent<T> () where T : Component { return (T) AddComponent (typeof (T)); }
    public Component AddComponent (Type type) {
      foreach (RequireComponent r in type.GetCustomAttributes (typeof (RequireComponent), true))
        if (GetComponent (r.type) == null) AddComponent (r.type);
      var c = (Component) Activator.CreateInstance (type);
      // Unity's serializer gives each serializable field an instance (lists, reactive properties).
      foreach (var f in type.GetFields (BindingFlags.Public | BindingFlags.Instance))
        if (f.GetValue (c) == null && f.FieldType.IsSerializable && !f.FieldType.IsAbstract && f.FieldType.GetConstructor (Type.EmptyTypes) != null)
          f.SetValue (c, Activator.CreateInstance (f.FieldType));
      attach (c);
      return c;
    }
    // A RectTransform takes the place of a new object's Transform.
    void attach (Component c) {
      c.gameObject = this;
      if (c is Transform t) { components.Remove (transform); transform = t; components.Insert (0, t); } else components.Add (c);
      if (c is MonoBehaviour b) Engine.behaviours.Add (b);
      refresh ();
    }
    public Component GetComponent (Type type) { return components.FirstOrDefault (type.IsInstanceOfType); }
    public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }
    // Awake once and OnEnable when the object becomes active in the hierarchy, OnDisable when it stops.
    internal void refresh () {
      bool on = activeInHierarchy && !destroyed;
      foreach (var b in components.OfType<MonoBehaviour> ().ToList ()) {
        if (on && !b.awoken) { b.awoken = true; b.call ("Awake"); }
        if (b.enabled != on && !b.destroyed) { b.enabled = on; b.call (on ? "OnEnable" : "OnDisable"); }
      }
      foreach (Transform child in transform.children.ToList ()) child.gameObject.refresh ();
    }
    internal GameObject clone (Transform parent) {
      var copy = new GameObject (name, transform.GetType ());
      copy.active = active;
      copy.transform.SetParent (parent);
      copy.transform.localPosition = transform.localPosition;
      copy.transform.localScale = transform.localScale;
      copy.transform.rotation = transform.rotation;
      foreach (var c in components.Where (c => !(c is Transform))) copy.attach (c.copy ());
      foreach (var child in transform.children) child.gameObject.clone (copy.transform);
      return copy;
    }
    internal override void destroy () {
      foreach (Transform child in transform.children.ToList ()) child.gameObject.destroy ();
      active = false;
      refresh ();
      transform.SetParent (null);
      foreach (var c in components.ToList ()) c.destroy ();
      base.destroy ();
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
    public T[] GetComponentsInChildren<T> () {
      return gameObject.components.OfType<T> ().Concat (transform.children.SelectMany (c => c.GetComponentsInChildren<T> ())).ToArray ();
    }
    internal Component copy () {
      // A shallow copy: the clone shares lists and other reference fields with the original,
      // whereas Unity's Instantiate gives the copy its own serialized lists.
      var c = (Component) MemberwiseClone ();
      c.onDestroy = null;
      if (c is MonoBehaviour b) b.awoken = b.enabled = b.started = false;
      return c;
    }
    internal override void destroy () {
      if (this is MonoBehaviour b) {
        Engine.behaviours.Remove (b);
        if (b.enabled) { b.enabled = false; b.call ("OnDisable"); }
      }
      gameObject.components.Remove (this);
      base.destroy ();
    }
  }

  public class Behaviour : Component { }

  public class MonoBehaviour : Behaviour {
    internal bool awoken, enabled, started;
    internal void call (string method) {
      GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke (this, null);
    }
    public void Invoke (string methodName, float time) { Engine.invokes.Add ((Time.time + time, this, methodName)); }
  }

  public class Transform : Component {
    internal readonly List<Transform> children = new List<Transform> ();
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    /// <summary>
    /// This transform's own rotation, not combined with any parent's, unlike Unity's world
    /// rotation.
    /// </summary>
    public Quaternion rotation = Quaternion.identity;
    public Transform parent { get; private set; }
    public int childCount { get { return children.Count; } }
    public Transform GetChild (int index) { return children[index]; }
    /// <summary>
    /// Matches a direct child's name only; Unity's Find also follows paths such as "a/b".
    /// </summary>
    public Transform Find (string n) { return children.FirstOrDefault (c => c.name == n); }
    public void SetParent (Transform p) {
      parent?.children.Remove (this);
      parent = p;
      p?.children.Add (this);
      gameObject.refresh ();
    }
    public Vector3 position {
      // Adds parent offsets only, ignoring parent rotation and scale, which Unity applies.
      get { return parent == null ? localPosition : parent.position + localPosition; }
      set { localPosition = parent == null ? value : value - parent.position; }
    }
    public Vector3 up { get { return rotation * Vector3.up; } }
    public Vector3 right { get { return rotation * Vector3.right; } }
    public Vector3 forward { get { return rotation * Vector3.forward; } }
  }

  public class RectTransform : Transform {
    public Vector2 pivot = new Vector2 (0.5f, 0.5f);
    public Vector2 sizeDelta;
    public Rect rect { get { return new Rect (-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
  }

  public static class RectTransformUtility {
    // An overlay canvas (no camera): the screen point less the rect's position.
    public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
      localPoint = new Vector2 (screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
      return true;
    }
  }

  public interface ICanvasRaycastFilter { bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera); }

  public class CanvasGroup : Component { public float alpha = 1; }
  public class Camera : Behaviour { }
  public class Material : Object {
    readonly Dictionary<string, Color> colors = new Dictionary<string, Color> ();
    public void SetColor (string property, Color color) { colors[property] = color; }
    public Color GetColor (string property) { return colors.GetValueOrDefault (property); }
  }
  public class Renderer : Component {
    Material instance;
    // Like Unity, each renderer gets its own material on first use.
    public Material material { get { return instance ??= new Material { name = name }; } }
  }
  public enum ForceMode { Impulse }
  public class Rigidbody : Component {
    public Vector3 force, torque;
    public void AddForce (Vector3 f, ForceMode mode) { force = force + f; }
    public void AddTorque (Vector3 t, ForceMode mode) { torque = torque + t; }
  }
  public class ParticleSystem : Component {
    public bool isPlaying;
    public void Play () { isPlaying = true; }
    public void Stop () { isPlaying = false; }
  }
  public static class AudioListener { public static float volume = 1; }
  public class AudioSource : Behaviour {
    /// <summary>
    /// Logs only while the listener volume is above 0, so muted play prints no sound lines; Unity
    /// plays the source regardless, just silently.
    /// </summary>
    public void Play () { if (AudioListener.volume > 0) Debug.Log ("sound: " + name); }
  }

  public class Texture : Object { public int width, height; }
  public class Texture2D : Texture {
    Color[] pixels;
    bool readable = true;
    public Texture2D (int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
    public void SetPixel (int x, int y, Color c) { pixels[y * width + x] = c; }
    public Color GetPixel (int x, int y) {
      if (!readable) throw new UnityException ("Texture '" + name + "' is not readable");
      return pixels[Mathf.Clamp (y, 0, height - 1) * width + Mathf.Clamp (x, 0, width - 1)];
    }
    public void Apply (bool updateMipmaps = true, bool makeNoLongerReadable = false) { readable = !makeNoLongerReadable; }
    public byte[] EncodeToPNG () {
      var bytes = new byte[width * height * 4];
      for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
          var c = pixels[(height - 1 - y) * width + x];
          int i = (y * width + x) * 4;
          bytes[i] = (byte) (c.r * 255); bytes[i + 1] = (byte) (c.g * 255); bytes[i + 2] = (byte) (c.b * 255); bytes[i + 3] = (byte) (c.a * 255);
        }
      var stream = new MemoryStream ();
      new StbImageWriteSharp.ImageWriter ().WritePng (bytes, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
      return stream.ToArray ();
    }
  }
  // The phone's camera is a device: its texture stays blank.
  public class WebCamTexture : Texture {
    public bool isPlaying;
    public void Play () { isPlaying = true; }
    public void Stop () { isPlaying = false; }
  }
  public static class ScreenCapture {
    /// <summary>
    /// Nothing is rendered, so this is a blank Screen.width × Screen.height texture, 1280 × 720 by
    /// default, not the drawn frame.
    /// </summary>
    public static Texture2D CaptureScreenshotAsTexture () { return new Texture2D (Screen.width, Screen.height); }
  }
  public class Sprite : Object {
    public Texture2D texture;
    public Rect textureRect;
    public Vector4 border;
  }

  public struct Vector2 {
    public float x, y;
    public Vector2 (float x, float y) { this.x = x; this.y = y; }
  }
  public struct Vector3 {
    public float x, y, z;
    public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 one = new Vector3 (1, 1, 1), up = new Vector3 (0, 1, 0), right = new Vector3 (1, 0, 0),
      forward = new Vector3 (0, 0, 1), back = new Vector3 (0, 0, -1);
    public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
  }
  public struct Vector4 {
    public float x, y, z, w;
    public Vector4 (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  }
  public struct Quaternion {
    public float x, y, z, w;
    public static Quaternion identity = new Quaternion { w = 1 };
    public static Vector3 operator * (Quaternion q, Vector3 v) {
      var u = new Vector3 (q.x, q.y, q.z);
      var t = cross (u, v) * 2;
      return v + t * q.w + cross (u, t);
    }
    static Vector3 cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
  }
  public struct Rect {
    public float x, y, width, height;
    public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
  }
  public struct Color {
    public float r, g, b, a;
    public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public static class Mathf {
    public static int FloorToInt (float f) { return (int) Math.Floor (f); }
    public static int Clamp (int value, int min, int max) { return Math.Clamp (value, min, max); }
  }
  public static class Random {
    /// <summary>
    /// Seeded with 0 and reseeded by Engine.Reset, so every run draws the same numbers; Unity seeds
    /// its generator differently at each start.
    /// </summary>
    internal static System.Random rng = new System.Random (0);
    public static int Range (int min, int max) { return rng.Next (min, max); }
    public static float Range (float min, float max) { return min + (float) rng.NextDouble () * (max - min); }
  }
  public static class Debug {
    public static void Log (object message) { Console.WriteLine (message); }
    public static void LogError (object message) { Console.WriteLine ("Error: " + message); }
  }
  public class UnityException : Exception { public UnityException (string message) : base (message) { } }

  public enum SystemLanguage { English, Russian, Unknown }
  public static class Application {
    public static string persistentDataPath = Environment.GetEnvironmentVariable ("GAME_DATA") ??
      Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "game");
    public static SystemLanguage systemLanguage {
      get {
        switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
          case "ru": return SystemLanguage.Russian;
          case "en": return SystemLanguage.English;
          default: return SystemLanguage.Unknown;
        }
      }
    }
    public static void OpenURL (string url) { Debug.Log ("open " + url); }
    /// <summary>
    /// Unity ends the player; here the flag stops Scene.Main's loop before it reads another line.
    /// </summary>
    public static void Quit () { Debug.Log ("quit"); Engine.quit = true; }
  }
  // Kept in a file under persistentDataPath, so a second start sees what the first saved.
  public static class PlayerPrefs {
    static Dictionary<string, int> values;
    static string file { get { return Path.Combine (Application.persistentDataPath, "prefs.txt"); } }
    static Dictionary<string, int> load () {
      return values ??= File.Exists (file) ? File.ReadAllLines (file).Select (l => l.Split ('=')).ToDictionary (p => p[0], p => int.Parse (p[1])) : new Dictionary<string, int> ();
    }
    static void save () {
      Directory.CreateDirectory (Application.persistentDataPath);
      File.WriteAllLines (file, values.Select (p => p.Key + "=" + p.Value));
    }
    public static int GetInt (string key, int defaultValue) { return load ().GetValueOrDefault (key, defaultValue); }
    /// <summary>
    /// Writes the file on every SetInt; Unity keeps changes in memory until PlayerPrefs.Save or
    /// quitting.
    /// </summary>
    public static void SetInt (string key, int value) { load ()[key] = value; save (); }
    public static void DeleteAll () { load ().Clear (); save (); }
  }
  public static class SleepTimeout { public const int NeverSleep = -1; }
  public static class Screen {
    public static int sleepTimeout, width = 1280, height = 720;
  }
  public enum KeyCode { Escape }
  public static class Input {
    internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode> ();
    public static bool GetKeyDown (KeyCode key) { return down.Contains (key); }
  }
  /// <summary>
  /// Fixed 1/60 s per frame; time moves only when Engine.Frame runs, not with the wall clock.
  /// </summary>
  public static class Time { public static float time, deltaTime = 1 / 60f; }

  [AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
  public class RequireComponent : Attribute { public Type type; public RequireComponent (Type type) { this.type = type; } }
  public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
  public class HideInInspector : Attribute { }
  public class ContextMenu : Attribute { public ContextMenu (string name) { } }
  public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

  // The host's part of the stand-in: what the player does around the scripts, one fixed frame at a time.
  public static class Engine {
    public static readonly TimeSpan frameSpan = TimeSpan.FromTicks (TimeSpan.TicksPerSecond / 60);
    public static bool quit;
    internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
    internal static List<(float time, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)> ();
    internal static List<(float time, Object target)> destroys = new List<(float, Object)> ();
    static int frameCount;

    // Drops the last scene and its timers, as when the game starts again.
    public static void Reset () {
      behaviours.Clear (); invokes.Clear (); destroys.Clear (); Input.down.Clear ();
      DG.Tweening.DOTween.tweens.Clear ();
      Scheduler.MainThread = new System.Reactive.Concurrency.HistoricalScheduler ();
      Random.rng = new System.Random (0);
      frameCount = 0; Time.time = 0; quit = false;
    }
    // Loads a scene built inactive under root: runs the load-time methods, then wakes the objects.
    public static void Load (GameObject root) {
      // Runs every marked method on each Load and before any Awake; Unity, at the attribute's
      // default timing, runs them once per start, after the first scene's Awake calls.
      foreach (var m in typeof (Engine).Assembly.GetTypes ().SelectMany (t => t.GetMethods (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        if (m.IsDefined (typeof (RuntimeInitializeOnLoadMethodAttribute))) m.Invoke (null, null);
      root.SetActive (true);
    }
    public static void Press (KeyCode key) { Input.down.Add (key); }
    public static void Frame () {
      Time.time = ++frameCount * Time.deltaTime;
      foreach (var b in behaviours.ToList ().Where (b => b.enabled && !b.destroyed)) {
        if (!b.started) { b.started = true; b.call ("Start"); }
        b.call ("Update");
      }
      Scheduler.MainThread.AdvanceBy (frameSpan);
      foreach (var i in invokes.Where (i => i.time <= Time.time).ToList ()) {
        invokes.Remove (i);
        if (!i.target.destroyed) i.target.call (i.method);
      }
      DG.Tweening.DOTween.update (Time.deltaTime);
      foreach (var d in destroys.Where (d => d.time <= Time.time).ToList ()) {
        destroys.Remove (d);
        if (!d.target.destroyed) d.target.destroy ();
      }
      Input.down.Clear ();
    }
    public static void Run (float seconds) {
      for (int i = Mathf.FloorToInt (seconds / Time.deltaTime + 0.5f); i > 0; i--) Frame ();
    }
  }
}
