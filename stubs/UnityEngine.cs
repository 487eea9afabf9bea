// Stand-in for the Unity engine: the members the counting scene and its start call, and a player loop.
// It renders nothing and makes no sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {

		public static void DontDestroyOnLoad (GameObject target) {
			target.kept = true;
		}
	}

	public class GameObject : Object {
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal bool kept;
		readonly List<Component> components = new ();

		/// <summary>
		/// The name is ignored in this stub, whereas Unity stores it as the object's name.
		/// </summary>
		public GameObject (string name) {
			transform = AddComponent<Transform> ();
		}

		public T AddComponent<T> () where T : Component, new () {
			T component = new T { gameObject = this };
			components.Add (component);
			if (component is MonoBehaviour behaviour)
				PlayerLoop.behaviours.Add (behaviour);
			return component;
		}

		public T GetComponent<T> () where T : Component {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public void SetActive (bool value) {
			// Only the flag changes in this stub, whereas Unity also stops updating the behaviours
			// of an inactive object.
			activeSelf = value;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Transform : Component {
		// uniform, as DOScale (float) sets it
		public float localScale = 1f;
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public static void print (object message) {
			Console.Error.WriteLine (message);
		}

		public void Invoke (string methodName, float time) {
			PlayerLoop.invokes.Add ((this, methodName, Time.time + time));
		}

		// Unity calls Awake, Start and the updates by name, private or not
		internal void Call (string methodName) {
			GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
		}
	}

	public static class PlayerLoop {
		internal static readonly List<MonoBehaviour> behaviours = new ();
		internal static readonly List<(MonoBehaviour behaviour, string methodName, float time)> invokes = new ();

		public static void Step () {
			MonoBehaviour[] running = behaviours.ToArray ();
			foreach (MonoBehaviour behaviour in running.Where (behaviour => !behaviour.started)) {
				behaviour.started = true;
				behaviour.Call ("Awake");
				behaviour.Call ("Start");
			}
			foreach (MonoBehaviour behaviour in running)
				behaviour.Call ("FixedUpdate");
			foreach (MonoBehaviour behaviour in running)
				behaviour.Call ("Update");
			foreach (var due in invokes.Where (invoke => invoke.time <= Time.time).ToArray ()) {
				invokes.Remove (due);
				due.behaviour.Call (due.methodName);
			}
			Time.time += Time.deltaTime;
		}

		internal static void Unload () {
			behaviours.RemoveAll (behaviour => !behaviour.gameObject.kept);
			invokes.RemoveAll (invoke => !behaviours.Contains (invoke.behaviour));
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Every step in this stub takes a fixed 0.02 s, whereas Unity's deltaTime varies from
		/// frame to frame.
		/// </summary>
		public const float deltaTime = 0.02f;
	}

	public static class Random {

		// max itself is never drawn
		public static int Range (int min, int max) {
			return System.Random.Shared.Next (min, max);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public class AudioClip {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		float endTime;

		public bool isPlaying => Time.time < endTime;

		public void Play () {
			endTime = clip == null ? 0f : Time.time + clip.length;
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
		public int fontSize;
		public Color color;
	}
}

namespace UnityEngine.SceneManagement {

	public static class SceneManager {
		public static string loadedScene;

		public static void LoadScene (string sceneName) {
			// The scene changes at once in this stub, whereas Unity completes the load in a later
			// frame.
			loadedScene = sceneName;
			PlayerLoop.Unload ();
		}
	}
}
