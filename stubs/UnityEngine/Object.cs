// Stand-in for the Unity engine, not the engine: only the members that this game's scripts, the
// example and the tests call, with a player loop that runs frames in place of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int _nextId;
		readonly int _id = ++_nextId;
		internal bool destroyed;
		public virtual string name { get; set; }

		public int GetInstanceID() { return _id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return _id; }
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>
		/// Destruction happens at once here, children and components first, whereas Unity defers
		/// Destroy until the end of the current frame.
		/// </summary>
		public static void Destroy(Object o) {
			if(!o)
				return;
			if(o is GameObject g){
				foreach(Transform child in g.transform.children.ToArray())
					Destroy(child.gameObject);
				foreach(Component c in g.components.ToArray())
					Destroy(c);
				g.transform.parent = null;
				PlayerLoop.objects.Remove(g);
			}else if(o is Component c){
				if(c is MonoBehaviour)
					PlayerLoop.Send(c, "OnDestroy");
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}

		/// <summary>
		/// Copies only a GameObject's name, layer, tag and active flag, with no components,
		/// children or "(Clone)" suffix; Unity clones the whole hierarchy and also accepts a
		/// component.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			GameObject g = original as GameObject;
			GameObject copy = new GameObject(g.name){ layer = g.layer, tag = g.tag };
			copy.SetActive(g.activeSelf);
			return copy as T;
		}

		public static T[] FindObjectsOfType<T>() where T : Component {
			return PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public int layer;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject(string name = "New Game Object") {
			this.name = name;
			transform = AddComponent<Transform>();
			PlayerLoop.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			// Awake is sent even when the object is inactive; Unity waits until the object is
			// first active.
			if(c is MonoBehaviour)
				PlayerLoop.Send(c, "Awake");
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		internal List<Routine> routines = new List<Routine>();

		public void StartCoroutine(IEnumerator routine) {
			Routine r = new Routine{ steps = routine };
			if(r.Step())
				routines.Add(r);
		}
	}

	internal class Routine {
		public IEnumerator steps;
		public float wait;

		public bool Step() {
			if(!steps.MoveNext())
				return false;
			WaitForSeconds w = steps.Current as WaitForSeconds;
			wait = w != null ? w.seconds : 0;
			return true;
		}
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class HideInInspector : Attribute { }

	public class Transform : Component {
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Vector3 position {
			get { return _parent != null ? _parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation {
			get { return _parent != null ? _parent.rotation * localRotation : localRotation; }
			set { localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}
		// Nothing is rendered, so the matrix that DrawMesh takes carries nothing.
		public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4(); } }

		// The world position stays where it was.
		public void SetParent(Transform p) {
			Vector3 world = position;
			if(_parent != null)
				_parent.children.Remove(this);
			_parent = p;
			if(p != null)
				p.children.Add(this);
			position = world;
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent != null ? _parent.TransformPoint(local) : local;
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = Quaternion.Inverse(localRotation) * ((_parent != null ? _parent.InverseTransformPoint(p) : p) - localPosition);
			return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
		}

		/// <summary>
		/// Matches only a direct child's name; Unity's Find also takes a slash-separated path.
		/// </summary>
		public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }

		/// <summary>
		/// Searches inactive children too, while Unity's default skips them.
		/// </summary>
		public new T GetComponentInChildren<T>() {
			T found = GetComponent<T>();
			foreach(Transform child in children)
				if(found == null)
					found = child.GetComponentInChildren<T>();
			return found;
		}
	}

	/// <summary>
	/// Plays the engine's part: runs frames over the scene's objects and empties the scene.
	/// </summary>
	public static class PlayerLoop {
		internal static List<GameObject> objects = new List<GameObject>();

		// One frame: Start before a behaviour's first Update, then Update, then the coroutines.
		public static void RunFrame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach(MonoBehaviour b in Live())
				if(Runs(b) && !b.started){
					b.started = true;
					Send(b, "Start");
				}
			foreach(MonoBehaviour b in Live())
				if(Runs(b) && b.started)
					Send(b, "Update");
			foreach(MonoBehaviour b in Live())
				foreach(Routine r in b.routines.ToArray())
					if(b && b.gameObject.activeInHierarchy && (r.wait -= deltaTime) <= 0 && !r.Step())
						b.routines.Remove(r);
		}

		public static void Clear() {
			foreach(GameObject g in objects.ToArray())
				Object.Destroy(g);
			Time.time = 0;
		}

		static List<MonoBehaviour> Live() { return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList(); }
		static bool Runs(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

		// Message methods are found by name, whatever their access.
		internal static void Send(object target, string message) {
			for(Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType){
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if(m != null){
					m.Invoke(target, null);
					return;
				}
			}
		}
	}
}
