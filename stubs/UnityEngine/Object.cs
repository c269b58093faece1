// Stand-in for the Unity engine, not the engine itself: objects, components, their lifetime and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;
		internal virtual GameObject root => null;

		static bool Alive (Object o) => !(o is null) && !o.destroyed;
		public static bool operator == (Object a, Object b) => Alive (a) || Alive (b) ? ReferenceEquals (a, b) : true;
		public static bool operator != (Object a, Object b) => !(a == b);

		public static T Instantiate<T> (T original) where T : Object => Host.Clone (original, original.root.transform.position, original.root.transform.rotation);
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object => Host.Clone (original, position, rotation);
		public static void Destroy (Object obj, float t = 0) => Host.destroys.Add ((obj, Time.time + t));
		public static Object FindObjectOfType (Type type) => Host.live.FirstOrDefault (c => !c.destroyed && type.IsInstanceOfType (c));
	}

	public class GameObject : Object {
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal override GameObject root => this;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public static GameObject Find (string name) => Host.live.FirstOrDefault (c => c is Transform && !c.destroyed && c.name == name)?.gameObject;
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponentsInChildren<T> () => components.OfType<T> ().Concat (transform.children.SelectMany (child => child.gameObject.GetComponentsInChildren<T> ())).ToArray ();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name => gameObject.name;
		internal override GameObject root => gameObject;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T> ();

		public void SendMessage (string method, SendMessageOptions options) {
			foreach (var component in gameObject.components.ToArray ()) {
				Host.Call (component, method);
			}
		}

		internal virtual void Step () { }
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			// A child's world position is the parent's plus localPosition, ignoring the parent's
			// rotation and scale, which Unity applies; rotation here is likewise not inherited.
			get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform is null ? value : value - parentTransform.position;
		}

		/// <summary>
		/// Setting the parent keeps the world position.
		/// </summary>
		public Transform parent {
			get => parentTransform;
			set {
				Vector3 world = position;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				parentTransform?.children.Add (this);
				position = world;
			}
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine (string method, object value = null) => Host.Resume (this, (IEnumerator)Host.Call (this, method, value));
		public void StopCoroutine (string method) => Host.routines.RemoveAll (routine => routine.owner == this && routine.routine.GetType ().Name.StartsWith ("<" + method + ">"));
		public void Invoke (string method, float time) => Host.invokes.Add ((this, method, Time.time + time));
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	/// <summary>
	/// The host's part of the engine: loads built objects as a scene and steps frames of 1/50 s.
	/// </summary>
	public static class Host {
		internal static List<Component> live = new List<Component> ();
		internal static List<(Object obj, float time)> destroys = new ();
		internal static List<(MonoBehaviour owner, string method, float time)> invokes = new ();
		internal static List<(MonoBehaviour owner, IEnumerator routine, float time)> routines = new ();
		static int frame;

		/// <summary>
		/// Unloads the scene: every live object is destroyed.
		/// </summary>
		public static void Reset () {
			live.ForEach (component => component.destroyed = true);
			live.Clear ();
			destroys.Clear ();
			invokes.Clear ();
			routines.Clear ();
			frame = 0;
			Time.time = 0;
		}

		/// <summary>
		/// Objects loaded together wake together, after all their fields are set.
		/// </summary>
		public static void Load (params GameObject[] roots) => Wake (roots.SelectMany (root => root.GetComponentsInChildren<Component> ()));

		static void Wake (IEnumerable<Component> components) {
			var woken = components.ToList ();
			live.AddRange (woken);
			foreach (var component in woken.OfType<MonoBehaviour> ()) {
				Call (component, "Awake");
			}
		}

		public static void Run (float seconds) => Step ((int)Math.Round (seconds * 50));

		public static void Step (int frames = 1) {
			for (int f = 0; f < frames; f++) {
				Time.time = ++frame / 50f;
				live.RemoveAll (component => component.destroyed);
				foreach (var behaviour in live.OfType<MonoBehaviour> ().Where (behaviour => !behaviour.started).ToList ()) {
					behaviour.started = true;
					Call (behaviour, "Start");
				}
				// Each component gets exactly one FixedUpdate a frame, just before Update; Unity
				// runs FixedUpdate on its own timestep, zero or more times per frame.
				foreach (var component in live.ToList ().Where (component => !component.destroyed)) {
					component.Step ();
					Call (component, "FixedUpdate");
				}
				foreach (var component in live.ToList ().Where (component => !component.destroyed)) {
					Call (component, "Update");
				}
				foreach (var invoke in invokes.Where (invoke => invoke.time <= Time.time).ToList ()) {
					invokes.Remove (invoke);
					if (!invoke.owner.destroyed) {
						Call (invoke.owner, invoke.method);
					}
				}
				foreach (var routine in routines.Where (routine => routine.time <= Time.time).ToList ()) {
					routines.Remove (routine);
					Resume (routine.owner, routine.routine);
				}
				foreach (var destroy in destroys.Where (destroy => destroy.time <= Time.time).ToList ()) {
					destroys.Remove (destroy);
					Kill (destroy.obj);
				}
			}
		}

		internal static object Call (Component target, string method, object value = null) {
			if (!(target is MonoBehaviour)) {
				return null;
			}
			MethodInfo info = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return info?.Invoke (target, info.GetParameters ().Length == 0 ? null : new[] { value });
		}

		/// <summary>
		/// Steps a coroutine to its next yield; it stops with its object.
		/// </summary>
		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if (!owner.destroyed && routine.MoveNext ()) {
				// A yield of null resumes at the current time, so a coroutine started in Start or
				// Update runs its next part in that same frame's routine pass, while Unity waits
				// for the next frame.
				routines.Add ((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
			}
		}

		static void Kill (Object obj) {
			if (obj is GameObject gameObject) {
				foreach (var child in gameObject.transform.children.ToList ()) {
					Kill (child.gameObject);
				}
				gameObject.transform.parent = null;
				gameObject.components.ForEach (component => component.destroyed = true);
			} else if (obj is Component component) {
				component.gameObject.components.Remove (component);
			}
			obj.destroyed = true;
		}

		/// <summary>
		/// Clones a whole hierarchy: public fields copied, references into it (also in lists and arrays)
		/// re-pointed to the clone's own, private fields fresh; the clone wakes at once.
		/// </summary>
		internal static T Clone<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			var map = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);
			GameObject clone = Copy (original.root, null, map);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (var pair in map) {
				if (pair.Key is Component component && !(component is Transform)) {
					// Only public fields are copied; Unity's Instantiate also copies private
					// fields marked SerializeField.
					foreach (FieldInfo field in component.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
						field.SetValue (pair.Value, Map (field.GetValue (component), map));
					}
				}
			}
			Wake (clone.GetComponentsInChildren<Component> ());
			return (T)map [original];
		}

		static GameObject Copy (GameObject original, Transform parent, Dictionary<object, object> map) {
			// The copy keeps the original's name, whereas Unity appends (Clone) to the name of the
			// root it instantiates.
			var clone = new GameObject (original.name) { layer = original.layer };
			map [original] = clone;
			map [original.transform] = clone.transform;
			clone.transform.parent = parent;
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.rotation = original.transform.rotation;
			foreach (var component in original.components.Skip (1)) {
				var copy = (Component)Activator.CreateInstance (component.GetType ());
				copy.gameObject = clone;
				clone.components.Add (copy);
				map [component] = copy;
			}
			foreach (var child in original.transform.children) {
				Copy (child.gameObject, clone.transform, map);
			}
			return clone;
		}

		static object Map (object value, Dictionary<object, object> map) {
			if (value is Array array) {
				var copy = (Array)array.Clone ();
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue (Map (array.GetValue (i), map), i);
				}
				return copy;
			}
			if (value is IList list) {
				var copy = (IList)Activator.CreateInstance (list.GetType ());
				foreach (var item in list) {
					copy.Add (Map (item, map));
				}
				return copy;
			}
			return value != null && map.TryGetValue (value, out object mapped) ? mapped : value;
		}
	}
}
