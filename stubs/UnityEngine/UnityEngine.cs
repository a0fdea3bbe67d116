// A plain stand-in for the Unity engine, not Unity itself: only the members that the game's scripts
// and the start (example/) call. Engine is not Unity's: it holds the loaded scene for the start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> scene = new List<GameObject>();
		public static Func<string, int> buildScene;
		internal static List<MonoBehaviour> unstarted = new List<MonoBehaviour>();

		// Each new script's Start, once, while it is in the scene.
		public static void runStarts() {
			while (unstarted.Count > 0) {
				MonoBehaviour m = unstarted[0];
				unstarted.RemoveAt(0);
				if (scene.Contains(m.gameObject)) m.send("Start");
			}
		}
	}

	public class Object {
		public virtual string name { get; set; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.active = source.active;
			copy.transform.position = position;
			foreach (Component c in source.components.Skip(1)) copy.add((Component)c.MemberwiseClone());
			return original is GameObject ? copy : copy.components[source.components.IndexOf((Component)original)];
		}

		public static void DontDestroyOnLoad(Object target) {
			(target as GameObject ?? ((Component)target).gameObject).kept = true;
		}

		public static implicit operator bool(Object o) {
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			return g == null ? o != null : !g.destroyed;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool kept, destroyed;
		public bool active = true;
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public static GameObject Find(string name) {
			return Engine.scene.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }
		public T AddComponent<T>() where T : Component, new() { return (T)add(new T()); }

		internal Component add(Component c) {
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour m) Engine.unstarted.Add(m);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		// A coroutine runs to its end here: each WWW is complete once made.
		public Coroutine StartCoroutine(IEnumerator routine) {
			while (routine.MoveNext()) { }
			return new Coroutine();
		}

		public Coroutine StartCoroutine(string methodName) {
			send(methodName);
			return new Coroutine();
		}

		internal void send(string message, params object[] args) {
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (method != null && method.Invoke(this, args) is IEnumerator routine) StartCoroutine(routine);
		}
	}

	public class Transform : Component {
		public Vector3 position;
		internal Transform parent;
		List<Transform> children = new List<Transform>();

		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) {
			parent?.children.Remove(this);
			parent = p;
			p.children.Add(this);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public class Coroutine { }
	public class Texture2D : Object { }

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class RenderSettings {
		public static float ambientIntensity = 1;
	}

	public static class Time {
		static Stopwatch clock = Stopwatch.StartNew();
		public static float time { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Application {
		public static event Action quitting;
		public static void Quit() { quitting?.Invoke(); }

		// Drops the scene but for the kept objects, builds the named one and tells every script its index.
		public static void LoadLevel(string name) {
			foreach (GameObject o in Engine.scene.Where(o => !o.kept).ToList()) {
				o.destroyed = true;
				Engine.scene.Remove(o);
			}
			int index = Engine.buildScene(name);
			foreach (GameObject o in Engine.scene.ToList())
				foreach (MonoBehaviour m in o.GetComponents<MonoBehaviour>()) m.send("OnLevelWasLoaded", index);
		}
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// POSTs the form at once; HttpClient takes the machine's http_proxy setting.
	public class WWW : IDisposable {
		static HttpClient client = new HttpClient();
		public string text = "", error;

		public WWW(string url, WWWForm form) {
			try {
				HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		public void Dispose() { }
	}
}

namespace UnityEngine.UI {
	public class InputField : Behaviour { public string text = ""; }
	public class Text : Behaviour { public string text = ""; }
	public class Slider : Behaviour { public float value; }
	public class RawImage : Behaviour { public Texture2D texture; }
}
