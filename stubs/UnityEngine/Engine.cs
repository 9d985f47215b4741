// A plain stand-in for the Unity engine: not a Unity class, but the few calls through which the
// host does the engine's part (the scene table, frames, the mouse, what is on screen).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FRAME_SECONDS = 0.05f;
		internal const BindingFlags INSTANCE_MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Root objects in hierarchy order, kept ones first; prefabs are not among them.
		public static readonly List<GameObject> roots = new List<GameObject>();

		class Pending
		{
			public MonoBehaviour target;
			public string method;
			public int frame;
		}

		static (string name, Action build)[] scenes;
		static List<Pending> invokes = new List<Pending>();
		static string level_to_load;
		static int frame;

		// True while an Invoke or a level load waits.
		public static bool busy { get { return invokes.Count > 0 || level_to_load != null; } }

		// ---------------------------------------------------------

		// Starts afresh at the named scene, as pressing Play with it open; no OnLevelWasLoaded.
		public static void Play((string name, Action build)[] scene_table, string name)
		{
			scenes = scene_table;
			foreach (GameObject root in roots.ToArray()) {
				DestroyTree(root);
			}
			invokes.Clear();
			level_to_load = null;
			Build(name);
		}

		// Takes an object out of every scene: a prefab, to be cloned by Instantiate.
		public static GameObject MakePrefab(GameObject go)
		{
			roots.Remove(go);
			return go;
		}

		// One frame: Start, Update, due Invokes, then a pending level load.
		public static void Frame(bool mouse_down)
		{
			frame++;
			Input.mouse_down = mouse_down;
			AwakeAll();
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour b in live) {
				if (b && b.gameObject.active_in_hierarchy && !b.started) {
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in live) {
				if (b && b.gameObject.active_in_hierarchy) {
					Call(b, "Update");
				}
			}
			foreach (Pending p in invokes.ToArray()) {
				if (p.frame <= frame) {
					invokes.Remove(p);
					if (p.target) {
						Call(p.target, p.method);
					}
				}
			}
			Input.mouse_down = false;
			if (level_to_load != null) {
				LoadNow();
			}
		}

		// ---------------------------------------------------------

		internal static void LoadLevel(string name)
		{
			level_to_load = name;
		}

		static void LoadNow()
		{
			string name = level_to_load;
			level_to_load = null;
			foreach (GameObject root in roots.ToArray()) {
				if (!root.kept) {
					DestroyTree(root);
				}
			}
			Build(name);
			foreach (MonoBehaviour b in LiveBehaviours()) {
				if (b) {
					Call(b, "OnLevelWasLoaded", Application.loadedLevel);
				}
			}
		}

		static void Build(string name)
		{
			int index = Array.FindIndex(scenes, s => s.name == name);
			if (index < 0) {
				Debug.LogError("Level '" + name + "' couldn't be loaded: it is not in the build.");
				return;
			}
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			scenes[index].build();
			AwakeAll();
		}

		// Awake once on each behaviour of the active objects, when it first is.
		internal static void AwakeAll()
		{
			foreach (MonoBehaviour b in LiveBehaviours()) {
				if (b && !b.awoken) {
					b.awoken = true;
					Call(b, "Awake");
				}
			}
		}

		// The behaviours of the active objects, in hierarchy order.
		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject root in roots) {
				Collect(root, live);
			}
			return live;
		}

		static void Collect(GameObject go, List<MonoBehaviour> live)
		{
			if (!go.active_self) {
				return;
			}
			foreach (Component c in go.components) {
				if (c is MonoBehaviour) {
					live.Add((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform.children) {
				Collect(child.gameObject, live);
			}
		}

		internal static void DestroyTree(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) {
				c.destroyed = true;
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				DestroyTree(child.gameObject);
			}
			if (go.transform.parent != null) {
				go.transform.parent.children.Remove(go.transform);
			}
			roots.Remove(go);
		}

		// ---------------------------------------------------------

		internal static void Invoke(MonoBehaviour target, string method, float seconds)
		{
			invokes.Add(new Pending {
				target = target, method = method, frame = frame + (int)Math.Round(seconds / FRAME_SECONDS)
			});
		}

		// Calls a message method, private or public, as Unity does; an exception is logged.
		static void Call(MonoBehaviour b, string method, params object[] args)
		{
			MethodInfo m = b.GetType().GetMethod(method, INSTANCE_MEMBERS);
			if (m == null) {
				return;
			}
			try {
				m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		// Unity's serialized defaults for a new component's null public fields.
		internal static void FillDefaults(object o)
		{
			foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				Type t = f.FieldType;
				if (f.GetValue(o) != null) {
					continue;
				}
				if (t == typeof(string)) {
					f.SetValue(o, string.Empty);
				} else if (t.IsArray) {
					f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				} else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(o, Activator.CreateInstance(t));
				} else if (t.IsClass && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)) {
					object value = Activator.CreateInstance(t);
					FillDefaults(value);
					f.SetValue(o, value);
				}
			}
		}
	}
}
