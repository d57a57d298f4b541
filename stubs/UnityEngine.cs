// Stand-in for the Unity engine's objects and player loop (UnityEngine), not Unity itself: only the
// members that the game's scripts, the example and the tests use. It keeps the live objects, calls
// the scripts' messages frame by frame in game time and runs their coroutines. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static T FindObjectOfType<T> () where T : Object {
			foreach (GameObject gameObject in GameObject.scene) {
				T found = gameObject.GetComponent<T>();
				if (found != null) {return found;}
			}
			return null;
		}

		/// <summary>
		/// Copies the original's game object with its components and child objects; references
		/// inside the copy that pointed into the original point at the copies.
		/// </summary>
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			GameObject copy = source.Copy(copies);
			foreach (Object clone in copies.Values) {
				if (clone is Component && !(clone is Transform)) {clone.PointAt(copies);}
			}
			copy.transform.position = position;
			return (T)copies[original];
		}

		internal Object Clone () {
			return (Object)MemberwiseClone();
		}

		void PointAt (Dictionary<Object, Object> copies) {
			for (Type type = GetType(); type != null; type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.GetValue(this) is Object value && copies.TryGetValue(value, out Object copy)) {
						field.SetValue(this, copy);
					}
				}
			}
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform { get; }

		/// <summary>
		/// inScene false makes an asset such as a prefab: it is neither found nor run, only copied.
		/// </summary>
		public GameObject (string name = "GameObject", bool inScene = true) {
			this.name = name;
			transform = AddComponent<Transform>();
			if (inScene) {scene.Add(this);}
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T();
			Add(component);
			return component;
		}

		void Add (Component component) {
			component.gameObject = this;
			components.Add(component);
		}

		public T GetComponent<T> () {
			foreach (Component component in components) {
				if (component is T found) {return found;}
			}
			return default(T);
		}

		internal GameObject Copy (Dictionary<Object, Object> copies) {
			GameObject copy = new GameObject(name);
			copies[this] = copy;
			copies[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			foreach (Component component in components) {
				if (component is Transform) {continue;}
				Component clone = (Component)component.Clone();
				copies[component] = clone;
				copy.Add(clone);
			}
			foreach (Transform child in transform.children) {
				child.gameObject.Copy(copies).transform.SetParent(copy.transform, false);
			}
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		Transform parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Transform GetChild (int index) {
			return children[index];
		}

		public void SetParent (Transform newParent, bool worldPositionStays = true) {
			Vector3 world = position;
			parent?.children.Remove(this);
			parent = newParent;
			newParent.children.Add(this);
			if (worldPositionStays) {position = world;}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void StartCoroutine (IEnumerator routine) {
			Engine.Run(routine);
		}
	}

	/// <summary>
	/// The player loop. Each frame: game time advances one step; Awake once and Start once on the
	/// behaviours that have not had them; Update; the coroutines whose wait is over; LateUpdate.
	/// Messages are found by name through the class chain, private ones too.
	/// </summary>
	public static class Engine {
		public const float step = 0.02f;
		static int frame;
		static HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>(), started = new HashSet<MonoBehaviour>();
		static List<IEnumerator> routines = new List<IEnumerator>();
		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// Empties the scene and the waiting coroutines, and sets game time back to 0.
		/// </summary>
		public static void Reset () {
			GameObject.scene.Clear();
			routines.Clear();
			awoken.Clear();
			started.Clear();
			frame = 0;
			Time.time = 0;
		}

		public static void Frames (int count) {
			for (int n = 0; n < count; n ++) {
				frame ++;
				Time.time = frame * step;
				Time.deltaTime = step;
				List<MonoBehaviour> live = new List<MonoBehaviour>();
				foreach (GameObject gameObject in GameObject.scene) {
					foreach (Component component in gameObject.components) {
						if (component is MonoBehaviour behaviour) {live.Add(behaviour);}
					}
				}
				foreach (MonoBehaviour behaviour in live) {
					if (awoken.Add(behaviour)) {Send(behaviour, "Awake");}
				}
				foreach (MonoBehaviour behaviour in live) {
					if (started.Add(behaviour)) {Send(behaviour, "Start");}
				}
				foreach (MonoBehaviour behaviour in live) {Send(behaviour, "Update");}
				foreach (IEnumerator routine in routines.ToArray()) {
					if (Ready(routine.Current)) {
						routines.Remove(routine);
						Run(routine);
					}
				}
				foreach (MonoBehaviour behaviour in live) {Send(behaviour, "LateUpdate");}
			}
		}

		internal static void Run (IEnumerator routine) {
			if (routine.MoveNext()) {routines.Add(routine);}
		}

		static bool Ready (object wait) {
			if (wait is WaitForSeconds seconds) {return Time.time >= seconds.due;}
			if (wait is WWW www) {return www.isDone;}
			return true;
		}

		static void Send (MonoBehaviour behaviour, string message) {
			Type type = behaviour.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method)) {
				for (Type owner = type; method == null && owner != typeof(MonoBehaviour); owner = owner.BaseType) {
					method = owner.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[(type, message)] = method;
			}
			method?.Invoke(behaviour, null);
		}
	}
}
