// Stand-in for the Unity engine (UnityEngine, its UI, Analytics and EventSystems): only the members that the
// game, the example and the tests call. It renders nothing: what a player would see or hear is printed, a line
// each, and the host (example/) runs the frames. Positions ignore scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool mDestroyed;

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object obj) {
            return !ReferenceEquals(obj, null) && !obj.mDestroyed;
        }

        // As with a prefab: the whole hierarchy is copied, and references inside it lead to the copy.
        public static GameObject Instantiate(GameObject original, Transform parent) {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, parent, copies);
            foreach (Object component in copies.Values) {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        object value = field.GetValue(component);
                        if (value is Object reference && copies.TryGetValue(reference, out Object copied)) {
                            field.SetValue(component, copied);
                        } else if (value is UI.Button.ButtonClickedEvent) {
                            field.SetValue(component, new UI.Button.ButtonClickedEvent());
                        }
                    }
                }
            }
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies) {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent, false);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.mComponents) {
                if (!(component is Transform)) {
                    Component copied = (Component)component.MemberwiseClone();
                    copy.mComponents.Add(copied);
                    copies[component] = copied;
                }
            }
            foreach (Transform child in original.transform) {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        public static void Destroy(Object obj) {
            // Destruction is immediate here, and the object leaves its parent at once, whereas
            // Unity defers it to the end of the current frame.
            obj.mDestroyed = true;
            if (obj is GameObject gameObject) {
                gameObject.transform.SetParent(null, false);
                GameObject.sAll.Remove(gameObject);
                gameObject.mComponents.ForEach(component => component.mDestroyed = true);
                foreach (Transform child in gameObject.transform) {
                    Destroy(child.gameObject);
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object {
            // Unity skips inactive objects, but this loop also returns components of inactive and
            // parentless ones.
            foreach (GameObject gameObject in GameObject.sAll) {
                T found = gameObject.GetComponent<T>();
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
    }

    public class GameObject : Object {
        internal static List<GameObject> sAll = new List<GameObject>();
        internal List<Component> mComponents = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            sAll.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public void SetActive(bool value) {
            // Here this only sets a flag; Unity also calls OnEnable or OnDisable on the object's
            // behaviours.
            activeSelf = value;
        }

        /// <summary>
        /// Unlike Unity, adding a behaviour calls neither Awake nor OnEnable on it.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            mComponents.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component component in mComponents) {
                if (component is T found) {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>() {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// Unity's overload without includeInactive leaves out inactive objects, but this one
        /// collects from them as well.
        /// </summary>
        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found) {
            foreach (Component component in mComponents) {
                if (component is T match) {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform) {
                child.gameObject.Collect(found);
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
    }

    public class Transform : Component {
        List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public Vector3 position {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 TransformPoint(Vector3 point) {
            return position + point;
        }

        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 worldPosition = position;
            parent?.mChildren.Remove(this);
            parent = newParent;
            parent?.mChildren.Add(this);
            if (worldPositionStays) {
                position = worldPosition;
            }
        }

        public IEnumerator GetEnumerator() {
            return mChildren.ToArray().GetEnumerator();
        }
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 a, Vector2 b) {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static float Distance(Vector3 a, Vector3 b) {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString() {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct Rect {
        public float width, height;
    }

    public class Sprite : Object {
        public Rect rect;
    }

    public static class Mathf {
        public static float Min(float a, float b) {
            return Math.Min(a, b);
        }
    }

    public static class Random {
        static System.Random mRandom = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) {
            return mRandom.Next(minInclusive, maxExclusive);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message) {
            Console.WriteLine("warning: " + message);
        }
    }

    public enum KeyCode { None, Escape, P }

    public static class Input {
        // Set by the host for the frame in which the key goes down.
        public static KeyCode keyDown;

        public static bool GetKeyDown(KeyCode key) {
            return key == keyDown;
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public float volume = 1;
        // The stand-in has no clock: a clip plays until the host says it ended.
        public bool isPlaying;

        public void PlayOneShot(AudioClip clip, float volumeScale) {
            // volumeScale is ignored, so the printed volume is the source's alone, while Unity
            // plays at volume times volumeScale.
            Console.WriteLine("sound " + clip.name + " volume " + volume);
            isPlaying = true;
        }
    }

    public class Animation : Behaviour {
        /// <summary>
        /// This does nothing, whereas Unity plays the default clip.
        /// </summary>
        public void Play() {
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static event Action quitting;

        public static void OpenURL(string url) {
            Console.WriteLine("url " + url);
        }

        public static void Quit() {
            Console.WriteLine("quit");
            quitting?.Invoke();
        }
    }

    public class AndroidJavaObject {
        internal string mName;

        /// <summary>
        /// This only prints the call and returns the type's default, whereas Unity invokes the Java
        /// method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) {
            Console.WriteLine("android " + mName + "." + methodName + "(" + string.Join(", ", args) + ")");
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) {
            mName = className;
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() {
            T field = new T();
            field.mName = mName + "." + fieldName;
            return field;
        }
    }

    // Kept in a file beside the program, so that a second run sees what the first one saved.
    public static class PlayerPrefs {
        static string mPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> mPrefs;

        static Dictionary<string, string> Prefs() {
            if (mPrefs == null) {
                mPrefs = new Dictionary<string, string>();
                if (File.Exists(mPath)) {
                    foreach (string line in File.ReadAllLines(mPath)) {
                        string[] pair = line.Split('\t');
                        mPrefs[pair[0]] = pair[1];
                    }
                }
            }
            return mPrefs;
        }

        public static string GetString(string key, string defaultValue) {
            return Prefs().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) {
            Prefs()[key] = value;
        }

        public static void DeleteAll() {
            Prefs().Clear();
        }

        /// <summary>
        /// Unity also writes PlayerPrefs to disk when the application quits, but here they reach
        /// the file only through Save.
        /// </summary>
        public static void Save() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Prefs()) {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(mPath, lines);
        }
    }
}

namespace UnityEngine.UI {
    public class Button : Behaviour {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent {
            List<Action> mCalls = new List<Action>();

            public void AddListener(Action call) {
                mCalls.Add(call);
            }

            public void RemoveAllListeners() {
                mCalls.Clear();
            }

            public void Invoke() {
                foreach (Action call in mCalls.ToArray()) {
                    call();
                }
            }
        }
    }

    public class Image : Behaviour {
        public Sprite sprite;
        /// <summary>
        /// Unity clamps fillAmount to 0..1 when it is set, but this field keeps any value.
        /// </summary>
        public float fillAmount = 1;
    }

    public class Outline : Behaviour {
    }
}

namespace UnityEngine.Analytics {
    public static class Analytics {
        public static void CustomEvent(string customEventName) {
            Console.WriteLine("analytics " + customEventName);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            Console.WriteLine("analytics " + customEventName + " " + string.Join(", ", eventData));
        }
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public Vector2 position;
    }

    public interface IDragHandler {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler {
        void OnEndDrag(PointerEventData eventData);
    }
}
