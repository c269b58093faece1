// Stand-in for the Unity engine, not the engine itself: the engine's components, with no rendering and no real physics.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Keeps its parameters; a trigger is a parameter set to true.
	/// </summary>
	public class Animator : Component {
		public bool enabled = true;
		Dictionary<string, object> parameters = new Dictionary<string, object> ();

		/// <summary>
		/// A trigger stays set here until overwritten; in Unity a transition that consumes it
		/// resets it.
		/// </summary>
		public void SetTrigger (string name) => parameters [name] = true;
		public void SetBool (string name, bool value) => parameters [name] = value;
		public void SetFloat (string name, float value) => parameters [name] = value;
		public bool GetBool (string name) => parameters.TryGetValue (name, out object value) && (bool)value;
		public float GetFloat (string name) => parameters.TryGetValue (name, out object value) ? (float)value : 0;
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		float end = -1;

		/// <summary>
		/// Playing ends after clip.length whatever the pitch; in Unity a higher pitch plays the
		/// clip faster.
		/// </summary>
		public bool isPlaying => Time.time < end;

		public void Play () {
			end = Time.time + clip.length;
			Debug.Log ($"plays {name} ({clip.name}, pitch {pitch:0.00})");
		}

		public void Stop () {
			if (isPlaying) {
				Debug.Log ($"stops {name}");
			}
			end = -1;
		}
	}

	public class Material : Object {
		public Color color = new Color (1, 1, 1, 1);
		internal Renderer owner;
	}

	/// <summary>
	/// materials gives the renderer's own copies, "(Instance)" added to their names, made once.
	/// </summary>
	public class Renderer : Component {
		public Material[] sharedMaterials = new Material[0];

		public Material[] materials {
			get {
				for (int i = 0; i < sharedMaterials.Length; i++) {
					if (sharedMaterials [i].owner != this) {
						sharedMaterials [i] = new Material { name = sharedMaterials [i].name + " (Instance)", color = sharedMaterials [i].color, owner = this };
					}
				}
				return (Material[])sharedMaterials.Clone ();
			}
			set => sharedMaterials = (Material[])value.Clone ();
		}

		public Material material => materials [0];
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public bool useGravity;
		public float mass = 1;
		Vector3 velocity;

		public void AddForce (Vector3 force) {
			if (!isKinematic) {
				velocity += force * (Time.deltaTime / mass);
			}
		}

		public void AddExplosionForce (float explosionForce, Vector3 explosionPosition, float explosionRadius) {
			Vector3 away = transform.position - explosionPosition;
			if (away.magnitude <= explosionRadius) {
				AddForce (away.normalized * (explosionForce * (1 - away.magnitude / explosionRadius)));
			}
		}

		public void MovePosition (Vector3 position) => transform.position = position;

		/// <summary>
		/// useGravity is never applied, so a freed body just keeps its velocity; Unity would also
		/// pull it down.
		/// </summary>
		internal override void Step () {
			if (!isKinematic) {
				transform.position += velocity * Time.deltaTime;
			}
		}
	}

	public class Collider : Component { }

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3 (1, 1, 1);
		public Bounds bounds => new Bounds { min = transform.position - size * 0.5f, max = transform.position + size * 0.5f };
	}

	public class Collision {
		public Vector3 relativeVelocity;
		public Collider collider;
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
		public Color color = new Color (1, 1, 1, 1);
	}
}
