// A plain stand-in for the Unity engine: Object, GameObject, Component, Transform, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	// ------------------------------------------------------------

	public class Object
	{
		string object_name = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return object_name; }
			set { object_name = value; }
		}

		// False once destroyed, as in Unity.
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// Destruction happens at once here. Unity waits until the end of the frame. A destroyed
		/// component also stays in its object's component list here.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null) {
				Engine.DestroyTree(go);
			} else {
				obj.destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.kept = true;
		}

		// Clones the original's whole object tree; references inside the tree point at the clones.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, clones);
			foreach (KeyValuePair<Object, Object> pair in clones) {
				if (pair.Key is Component && !(pair.Key is Transform)) {
					CopyFields(pair.Key, pair.Value, clones);
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.AwakeAll();
			return clones[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> clones)
		{
			GameObject copy = new GameObject(source.name);
			copy.active_self = source.active_self;
			clones[source] = copy;
			clones[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					clones[c] = copy.AddComponent(c.GetType());
				}
			}
			foreach (Transform child in source.transform.children) {
				CloneTree(child.gameObject, clones).transform.SetParent(copy.transform);
			}
			return copy;
		}

		static void CopyFields(Object source, Object copy, Dictionary<Object, Object> clones)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (var f in t.GetFields(Engine.INSTANCE_MEMBERS | System.Reflection.BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(source);
					Object reference = value as Object;
					if (reference != null && clones.ContainsKey(reference)) {
						value = clones[reference];
					} else if (value is UnityEvent) {
						value = new UnityEvent(); // Not shared with the original.
					}
					f.SetValue(copy, value);
				}
			}
		}
	}

	// ------------------------------------------------------------

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active_self = true;
		internal bool kept; // Kept across loads (DontDestroyOnLoad).

		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			Engine.roots.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Engine.FillDefaults(c);
			return c;
		}

		public bool activeSelf { get { return active_self; } }

		internal bool active_in_hierarchy {
			get {
				Transform parent = transform.parent;
				return active_self && (parent == null || parent.gameObject.active_in_hierarchy);
			}
		}

		public void SetActive(bool value)
		{
			active_self = value;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components) {
				if (c is T) {
					return c as T;
				}
			}
			return null;
		}

		// Itself first, then active children, depth first.
		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			foreach (Transform child in transform.children) {
				if (found != null) {
					break;
				}
				if (child.gameObject.active_self) {
					found = child.gameObject.GetComponentInChildren<T>();
				}
			}
			return found;
		}

		// Active objects only.
		public static GameObject Find(string name)
		{
			foreach (GameObject root in Engine.roots) {
				GameObject found = FindActive(root, name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		static GameObject FindActive(GameObject go, string name)
		{
			if (!go.active_self) {
				return null;
			}
			if (go.name == name) {
				return go;
			}
			foreach (Transform child in go.transform.children) {
				GameObject found = FindActive(child.gameObject, name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}
	}

	// ------------------------------------------------------------

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return gameObject.GetComponentInChildren<T>();
		}
	}

	// ------------------------------------------------------------

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// A child by name, active or not.
		public Transform Find(string name)
		{
			// Only a direct child's exact name matches here. Unity also takes a path such as
			// "a/b".
			return children.Find(c => c.name == name);
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		/// <summary>
		/// worldPositionStays is ignored and position is left untouched. A null parent throws here,
		/// where Unity makes the object a root again.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (parent != null) {
				parent.children.Remove(this);
			} else {
				Engine.roots.Remove(gameObject);
			}
			parent = p;
			p.children.Add(this);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			rotation = turn * rotation;
			position = point + turn * (position - point);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	// ------------------------------------------------------------

	public class MonoBehaviour : Component
	{
		internal bool awoken;
		internal bool started;

		// Calls the method by name after that many seconds of game time, unless destroyed first.
		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time);
		}
	}
}
