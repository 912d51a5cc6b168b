// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, MonoBehaviour, coroutines,
// Instantiate's copy of serialized fields, and Engine, the player loop that the host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

	public class Object
	{
		internal bool destroyed_;
		public virtual string name { get; set; }

		// As in Unity, a destroyed Object equals null.
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed_; }
		/// <summary>
		/// Unity's Equals treats a destroyed Object as equal to null. Here Equals compares
		/// references only, so only == and != see destroyed objects as null.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal virtual Object Clone() { return (Object)MemberwiseClone(); }
		public static T Instantiate<T>(T original) where T : Object { return (T)original.Clone(); }
		public static void DontDestroyOnLoad(Object target) { (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.keep_ = true; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components_ = new List<Component>();
		internal bool keep_, asset_, active_ = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			Engine.objects_.Add(this);
			foreach (Type t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
		}

		public bool activeSelf { get { return active_; } }
		public bool activeInHierarchy { get { return active_ && !asset_ && !destroyed_ && (transform.parent_ == null || transform.parent_.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active_ == value) return;
			bool was = activeInHierarchy;
			active_ = value;
			if (!was && activeInHierarchy) Engine.Wake(this);
			else if (was && !activeInHierarchy) Engine.Sleep(this);
		}

		internal Component Attach(Component c) { c.go_ = this; components_.Add(c); return c; }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			Serializer.InitEmpty(c);
			Engine.Wake(this);
			return c;
		}
		public T GetComponent<T>() { foreach (Component c in components_) if (c is T t) return t; return default(T); }
		internal override Object Clone() { return Serializer.Clone(this, new Dictionary<Object, Object>()); }
	}

	public class Component : Object
	{
		internal GameObject go_;
		public GameObject gameObject { get { return go_; } }
		public Transform transform { get { return go_.transform; } }
		public string tag { get { return go_.tag; } set { go_.tag = value; } }
		public override string name { get { return go_.name; } set { go_.name = value; } }
		public T GetComponent<T>() { return go_.GetComponent<T>(); }
		internal override Object Clone()
		{
			var map = new Dictionary<Object, Object>();
			Serializer.Clone(go_, map);
			return map[this];
		}
	}

	/// <summary>
	/// enabled is a plain field here, so setting it calls no OnEnable or OnDisable, unlike Unity's
	/// Behaviour.enabled property.
	/// </summary>
	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool awake_, onEnable_, started_;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(Engine.Call(this, methodName) as IEnumerator); }
		public void Invoke(string methodName, float time) { Engine.invokes_.Add(new Coroutine { owner_ = this, method_ = methodName, wakeAt_ = Time.time_ + time }); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner_;
		internal IEnumerator routine_;
		internal string method_;
		internal double wakeAt_;
		internal int frame_;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds_;
		public WaitForSeconds(float seconds) { seconds_ = seconds; }
	}

	// What Unity's serializer does for the scripts: which fields it keeps, and Instantiate's copy of them.
	public static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> fields_ = new Dictionary<Type, FieldInfo[]>();

		public static FieldInfo[] Fields(Type type)
		{
			if (!fields_.TryGetValue(type, out FieldInfo[] list))
			{
				var found = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component); t = t.BaseType)
					found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)));
				fields_[type] = list = found.ToArray();
			}
			return list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Here any struct counts, marked [Serializable] or not, and a [Serializable] class
			// type never does, so Instantiate neither copies nor fills such class fields. Unity
			// serializes custom structs and classes only when they are marked [Serializable].
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		}

		// A new component's serialized arrays, lists and strings are empty, not null.
		internal static void InitEmpty(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
				if (f.GetValue(c) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
					f.SetValue(c, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		}

		internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = Copy(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform))
					foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(pair.Value, Remap(f.GetValue(from), map));
			Engine.Wake(copy);
			return copy;
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.tag = source.tag;
			go.active_ = source.active_;
			go.transform.CopyFrom(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components_.Where(c => !(c is Transform)))
				map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in source.transform.children_)
				Copy(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		// References into the copied hierarchy point at the copies.
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : value;
			if (value is Array array)
			{
				Array result = (Array)array.Clone();
				for (int i = 0; i < result.Length; i++) result.SetValue(Remap(array.GetValue(i), map), i);
				return result;
			}
			if (value is IList list)
			{
				var result = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) result.Add(Remap(item, map));
				return result;
			}
			return value;
		}
	}

	// The player loop. The host registers the scenes, builds the prefabs, and runs the frames.
	public static class Engine
	{
		internal static readonly List<GameObject> objects_ = new List<GameObject>();
		internal static readonly List<Coroutine> routines_ = new List<Coroutine>();
		internal static readonly List<Coroutine> invokes_ = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes_ = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods_ = new Dictionary<(Type, string), MethodInfo>();
		static int building_, frame_;
		internal static string nextScene_;

		public static readonly List<string> Errors = new List<string>();
		public static string Scene { get; private set; }
		public static bool Quit { get; internal set; }
		public static IEnumerable<GameObject> Objects { get { return objects_.Where(o => !o.asset_ && !o.destroyed_).ToList(); } }

		// A new start of the program: nothing of the last run stays.
		public static void Reset()
		{
			foreach (GameObject go in objects_) Destroy(go);
			objects_.Clear();
			routines_.Clear();
			invokes_.Clear();
			scenes_.Clear();
			Resources.assets_.Clear();
			Errors.Clear();
			Time.time_ = Time.fixedTime_ = Time.unscaledTime_ = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1f;
			Input.Clear();
			// Unity seeds Random differently on each start. Here every run starts from seed 0, so
			// a run's draws repeat exactly.
			Random.InitState(0);
			// Unity reports the device's language; here it is always English.
			Application.systemLanguage = SystemLanguage.English;
			Scene = nextScene_ = null;
			Quit = false;
		}

		// Objects made inside Build run nothing until the build ends, as a scene's objects before it is loaded.
		public static void Build(Action build)
		{
			building_++;
			try { build(); }
			finally { building_--; }
		}

		public static void AddScene(string name, Action build) { scenes_[name] = build; }

		public static void Frame(float dt)
		{
			frame_++;
			Time.unscaledTime_ += dt;
			double end = Time.time_ + dt * Time.timeScale;
			Starts();
			while (Time.fixedTime_ + 0.02 <= end + 1e-6)
			{
				Time.time_ = Time.fixedTime_ += 0.02;
				Time.deltaTime = 0.02f;
				Broadcast("FixedUpdate");
				Physics.Step(0.02f);
			}
			Time.time_ = end;
			Time.deltaTime = dt * Time.timeScale;
			Starts();
			Broadcast("Update");
			foreach (Coroutine c in invokes_.ToList())
				if (Time.time_ >= c.wakeAt_ && invokes_.Remove(c)) Call(c.owner_, c.method_);
			foreach (Coroutine c in routines_.ToList())
				if (c.frame_ != frame_ && Time.time_ >= c.wakeAt_ && routines_.Contains(c)) Step(c);
			Broadcast("LateUpdate");
			Input.EndFrame();
			if (nextScene_ != null) Load();
		}

		// The components of type T on the active objects of the loaded scene.
		internal static List<T> Active<T>()
		{
			return objects_.Where(o => o.activeInHierarchy).SelectMany(o => o.components_.OfType<T>()).ToList();
		}

		static void Starts()
		{
			foreach (MonoBehaviour mb in Active<MonoBehaviour>())
				if (!mb.started_ && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					mb.started_ = true;
					Call(mb, "Start");
				}
		}

		internal static void Broadcast(string method)
		{
			foreach (MonoBehaviour mb in Active<MonoBehaviour>())
				if (mb.started_ && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, method);
		}

		internal static void Send(GameObject go, string method, object arg)
		{
			foreach (MonoBehaviour mb in go.components_.OfType<MonoBehaviour>().ToList())
				if (mb.enabled && go.activeInHierarchy) Call(mb, method, arg);
		}

		internal static void Wake(GameObject go)
		{
			if (building_ > 0 || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.components_.OfType<MonoBehaviour>().ToList())
			{
				if (!mb.awake_)
				{
					mb.awake_ = true;
					Call(mb, "Awake");
				}
				if (!mb.onEnable_ && mb.enabled && go.activeInHierarchy)
				{
					mb.onEnable_ = true;
					Call(mb, "OnEnable");
				}
			}
			foreach (Transform child in go.transform.children_.ToList()) Wake(child.gameObject);
		}

		internal static void Sleep(GameObject go)
		{
			foreach (MonoBehaviour mb in go.components_.OfType<MonoBehaviour>().Where(m => m.onEnable_).ToList())
			{
				mb.onEnable_ = false;
				routines_.RemoveAll(r => r.owner_ == mb);
				Call(mb, "OnDisable");
			}
			foreach (Transform child in go.transform.children_.ToList()) Sleep(child.gameObject);
		}

		internal static void MarkAsset(GameObject go)
		{
			go.asset_ = true;
			foreach (Transform child in go.transform.children_) MarkAsset(child.gameObject);
		}

		static void Destroy(GameObject go)
		{
			go.destroyed_ = true;
			foreach (Component c in go.components_) c.destroyed_ = true;
			foreach (Transform child in go.transform.children_) Destroy(child.gameObject);
		}

		// At the end of the frame: all that DontDestroyOnLoad does not keep goes, and the new scene comes.
		static void Load()
		{
			string name = nextScene_;
			nextScene_ = null;
			// Unlike Unity, objects removed by a scene load get no OnDisable or OnDestroy call.
			foreach (GameObject go in objects_.Where(o => o.transform.parent_ == null && !o.keep_ && !o.asset_).ToList()) Destroy(go);
			objects_.RemoveAll(o => o.destroyed_);
			routines_.RemoveAll(r => r.owner_.destroyed_);
			invokes_.RemoveAll(r => r.owner_.destroyed_);
			Scene = name;
			Build(scenes_[name]);
			foreach (GameObject go in objects_.Where(o => o.transform.parent_ == null).ToList()) Wake(go);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner_ = owner, routine_ = routine };
			if (routine == null) return c;
			routines_.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.frame_ = frame_;
			bool more = false;
			try { more = c.routine_.MoveNext(); }
			catch (Exception e) { Report(e); }
			if (!more) routines_.Remove(c);
			else c.wakeAt_ = c.routine_.Current is WaitForSeconds wait ? Time.time_ + wait.seconds_ : 0;
		}

		// Callbacks and the methods named to Invoke and StartCoroutine are found by name, private ones too.
		internal static object Call(Component target, string method, params object[] args)
		{
			if (!methods_.TryGetValue((target.GetType(), method), out MethodInfo mi))
			{
				for (Type t = target.GetType(); mi == null && t != null; t = t.BaseType)
					mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == method);
				methods_[(target.GetType(), method)] = mi;
			}
			if (mi == null || mi.GetParameters().Length != args.Length) return null;
			try { return mi.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}

		// As in Unity, an exception in a script is logged and the frame goes on.
		public static void Report(Exception e)
		{
			Errors.Add(e.ToString());
			Console.Error.WriteLine(e);
		}
	}
}
