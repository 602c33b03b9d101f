// Stand-in for the Unity engine: the player loop. Lifecycle messages by name, SendMessage,
// Invoke, coroutines, Instantiate, Destroy, scene loading and the filling of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives the player loop for the objects it registers. Frame advances time and input, calls
	/// Start once for each enabled behaviour, and runs FixedUpdate in capped fixed steps; then come
	/// Update, due invokes, ready coroutines and LateUpdate, and last the due destroys and any
	/// pending level load. Messages are found by name through reflection and cached per type, and a
	/// returned enumerator becomes a coroutine. While s_suspend is above zero, objects built by
	/// Instantiate or CreateSceneObjects get no Awake or OnEnable until their fields are copied or
	/// filled. Fill and MakeChild stand in for scene and prefab files, making child objects for
	/// empty reference fields as EngineHost's tables direct.
	/// </summary>
	internal static class Runtime
	{
		internal static int s_assetMode, s_suspend;
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<GameObject> s_assets = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static string s_pendingLevel;
		internal static AsyncOperation s_pendingOp;
		static float s_fixedAcc;
		const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		class InvokeEntry { public MonoBehaviour mb; public string name; public float due, rate; public bool dead; }

		internal static void Register(GameObject go) { (go.m_asset ? s_assets : s_objects).Add(go); }
		internal static void Attach(GameObject go, Component c)
		{
			c.m_go = go;
			go.m_components.Add(c);
			if (c is MonoBehaviour mb && !go.m_asset)
				s_behaviours.Add(mb);
		}

		internal static Component AddComponent(GameObject go, Type t, bool awake)
		{
			if (t == typeof(Transform))
				return go.transform;
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.m_Type0) == null)
					AddComponent(go, rc.m_Type0, awake);
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(go, c);
			if (awake && c is MonoBehaviour mb && s_suspend == 0 && go.activeInHierarchy)
				AwakeEnable(mb);
			return c;
		}

		internal static Array Collect(GameObject go, Type type, bool includeInactive, bool children)
		{
			List<Component> list = new List<Component>();
			if (includeInactive || (go.m_asset ? go.m_activeSelf : go.activeInHierarchy))
				Collect(go, type, includeInactive, children, list);
			return Typed(type, list);
		}
		static Array Typed<T>(Type type, List<T> list)
		{
			Array a = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++)
				a.SetValue(list[i], i);
			return a;
		}
		static void Collect(GameObject go, Type type, bool includeInactive, bool children, List<Component> list)
		{
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c))
					list.Add(c);
			if (children)
				foreach (Transform t in go.transform.m_children)
					if (includeInactive || t.m_go.m_activeSelf)
						Collect(t.m_go, type, includeInactive, true, list);
		}

		internal static Object[] Find(Type type, bool all)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in all ? s_objects.Concat(s_assets) : s_objects)
			{
				if (go.m_destroyed || !(all || go.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(go))
					list.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c))
						list.Add(c);
			}
			return (Object[])Typed(type, list);
		}

		internal static IEnumerable<GameObject> Roots() { return s_objects.Where(go => !go.m_destroyed && go.transform.m_parent == null); }

		// --- messages ---------------------------------------------------------------------------

		static MethodInfo[] Methods(Type t, string name)
		{
			if (s_methods.TryGetValue((t, name), out MethodInfo[] ms))
				return ms;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				foreach (MethodInfo m in b.GetMethods(Members))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			return s_methods[(t, name)] = list.ToArray();
		}

		// Calls the method by name whatever its access; a returned enumerator runs as a coroutine.
		internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo m0 = null, m1 = null;
			foreach (MethodInfo m in Methods(mb.GetType(), name))
				if (m.GetParameters().Length == 0) m0 = m; else m1 = m;
			MethodInfo call = hasArg && m1 != null && (arg == null || m1.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) ? m1 : m0;
			if (call == null)
				return false;
			try
			{
				object r = call.Invoke(mb, call == m1 ? new[] { arg } : null);
				if (r is IEnumerator e)
					StartCoroutine(mb, e, name);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException);
			}
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, int direction)
		{
			bool found = false;
			List<GameObject> targets = new List<GameObject>();
			if (direction > 0)
				foreach (Transform c in Collect(go, typeof(Transform), false, true))
					targets.Add(c.m_go);
			else
				for (Transform t = go.transform; t != null; t = direction < 0 ? t.m_parent : null)
					targets.Add(t.m_go);
			foreach (GameObject g in targets)
				if (g.activeInHierarchy)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && !mb.m_destroyed)
							found |= Send(mb, name, arg, hasArg);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// --- lifecycle --------------------------------------------------------------------------

		static void AwakeEnable(MonoBehaviour mb)
		{
			if (mb.m_destroyed)
				return;
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_go.activeInHierarchy)
			{
				mb.m_onEnabled = true;
				Send(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb, bool stopCoroutines)
		{
			mb.m_onEnabled = false;
			if (stopCoroutines)
				StopCoroutines(mb, null);
			Send(mb, "OnDisable");
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				if (c is MonoBehaviour mb)
					AwakeEnable(mb);
			}
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.m_go.m_activeSelf && t.m_parent == go.transform && go.activeInHierarchy)
					Activate(t.m_go);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && mb.m_onEnabled)
					Disable(mb, true);
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.m_go.m_activeSelf)
					Deactivate(t.m_go);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_activeSelf == value)
				return;
			bool was = go.activeInHierarchy;
			go.m_activeSelf = value;
			HierarchyChanged(go, was);
		}

		internal static void HierarchyChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || s_suspend > 0)
				return;
			if (now)
				Activate(go);
			else
				Deactivate(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (s_suspend > 0 || mb.m_go == null || !mb.m_go.activeInHierarchy)
				return;
			if (mb.m_enabled)
				AwakeEnable(mb);
			else if (mb.m_onEnabled)
				Disable(mb, false);
		}

		// --- destroy ----------------------------------------------------------------------------

		// A new player run in the same process (tests): every object goes, with what waits on them.
		internal static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null)
					DestroyNow(go);
			s_invokes.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_pendingLevel = null;
			PlayerPrefs.Forget();
		}

		internal static void Destroy(Object o, float t)
		{
			if (!ReferenceEquals(o, null))
				s_destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_destroyed)
				return;
			// A Transform stands for its whole GameObject in this stub, unlike Unity, which
			// refuses to destroy a Transform component and logs an error.
			if (o is Transform tr)
				o = tr.m_go;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy)
					Deactivate(go);
				Kill(go);
				if (go.transform.m_parent != null)
					go.transform.m_parent.m_children.Remove(go.transform);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb && mb.m_onEnabled)
					Disable(mb, true);
				Kill(c);
				c.m_go.m_components.Remove(c);
			}
			else
				o.m_destroyed = true;
		}

		static void Kill(Object o)
		{
			if (o is GameObject go)
			{
				foreach (Transform t in go.transform.m_children.ToArray())
					Kill(t.m_go);
				foreach (Component c in go.m_components.ToArray())
					Kill(c);
			}
			else if (o is MonoBehaviour mb)
			{
				StopCoroutines(mb, null);
				CancelInvoke(mb, null);
				if (mb.m_awoken)
					Send(mb, "OnDestroy");
			}
			o.m_destroyed = true;
		}

		// --- invoke and coroutines --------------------------------------------------------------

		internal static void Invoke(MonoBehaviour mb, string name, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			foreach (InvokeEntry e in s_invokes)
				if (e.mb == (object)mb && (name == null || e.name == name))
					e.dead = true;
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			return s_invokes.Exists(e => !e.dead && e.mb == (object)mb && (name == null || e.name == name));
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo m = Methods(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? Methods(mb.GetType(), name).FirstOrDefault();
			if (m == null)
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return new Coroutine { m_done = true };
			}
			IEnumerator e;
			try
			{
				e = (IEnumerator)m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException);
				return new Coroutine { m_done = true };
			}
			return StartCoroutine(mb, e, name);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { m_owner = mb, m_name = name };
			if (routine == null || !mb.m_go.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				co.m_done = true;
				return co;
			}
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator e = co.m_stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					co.m_done = true;
					break;
				}
				if (co.m_done)
					break;
				if (!more)
				{
					co.m_stack.Pop();
					co.m_done = co.m_stack.Count == 0;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested)
				{
					co.m_stack.Push(nested);
					continue;
				}
				co.m_wait = y;
				co.m_frame = Time.frameCount;
				if (y is WaitForSeconds w)
					co.m_due = Time.time + w.m_seconds;
				break;
			}
		}

		static bool Ready(Coroutine co)
		{
			switch (co.m_wait)
			{
			case WaitForSeconds _: return Time.time >= co.m_due;
			case Coroutine c: return c.m_done;
			case WWW www: return www.isDone;
			case AsyncOperation op: return op.isDone;
			// Any other yielded value, null included, resumes on the next frame after Update in
			// this stub, whereas Unity resumes some yield instructions, such as those waiting for
			// the end of the frame or for a fixed step, at other points in the frame.
			default: return true;
			}
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_coroutines)
				if (co.m_owner == (object)mb && (match == null || match(co)))
					co.m_done = true;
		}

		// --- Instantiate ------------------------------------------------------------------------

		static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.m_go;
			if (src == null)
				return original.CloneRaw();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			s_suspend++;
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			if (position != null)
			{
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c && !IsEngine(c.GetType()))
					foreach (FieldInfo f in SerializedFields(c.GetType()))
						if (TryCopy(f.GetValue(c), map, 0, out object v))
							f.SetValue(kv.Value, v);
			s_suspend--;
			if (root.activeInHierarchy)
				Activate(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { layer = src.layer, tag = src.tag, m_activeSelf = src.m_activeSelf };
			Transform st = src.transform, t = go.transform;
			map[src] = go;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform)
					continue;
				Component copy;
				if (IsEngine(c.GetType()))
				{
					copy = (Component)c.CloneRaw();
					copy.OnCloned();
				}
				else
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b)
					((Behaviour)copy).m_enabled = b.m_enabled;
				Attach(go, copy);
				map[c] = copy;
			}
			foreach (Transform ct in st.m_children)
				CopyTree(ct.m_go, t, map);
			return go;
		}

		// Public and [SerializeField] instance fields of the script classes (Unity's serialized fields).
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type b = type; b != null && !IsEngine(b); b = b.BaseType)
				chain.Insert(0, b);
			foreach (Type b in chain)
				foreach (FieldInfo f in b.GetFields(Members))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral)
						yield return f;
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			if (v == null || v is string)
				return true;
			if (v is Object o)
			{
				if (map.TryGetValue(o, out Object m))
					r = m;
				return true;
			}
			Type t = v.GetType();
			if (t.IsValueType)
				return true;
			if (depth > 7 || v is Delegate)
				return false;
			if (v is Array a)
			{
				if (a.Rank != 1)
					return false;
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					if (!TryCopy(a.GetValue(i), map, depth + 1, out object e))
						return false;
					na.SetValue(e, i);
				}
				r = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					if (!TryCopy(e, map, depth + 1, out object ce))
						return false;
					nl.Add(ce);
				}
				r = nl;
				return true;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || t.FullName.StartsWith("System.") || t.GetConstructor(Members & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null)
				return false;
			object copy = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in SerializedFields(t))
				if (TryCopy(f.GetValue(v), map, depth + 1, out object fv))
					f.SetValue(copy, fv);
			r = copy;
			return true;
		}

		// --- serialized field filling (stands in for the scene and prefab files) ------------------

		static readonly string[] s_libraries = { "UnityEngine", "NGUI", "Plugins" };
		static bool IsGameType(Type t) { return typeof(MonoBehaviour).IsAssignableFrom(t) && Array.IndexOf(s_libraries, t.Assembly.GetName().Name) < 0; }
		static bool IsEngineObject(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); }

		internal static void Fill(Component c, List<Component> scene, int depth, List<Type> path)
		{
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (EngineHost.Empty.Contains(c.GetType().Name + "." + f.Name))
					continue;
				Type ft = f.FieldType;
				object cur = f.GetValue(c);
				// A serialized array or list is never null after loading.
				if (cur == null && (ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
					f.SetValue(c, cur = ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
				if (ft.IsArray && IsEngineObject(ft.GetElementType()))
				{
					Array arr = cur as Array;
					if (!EngineHost.ArrayLengths.TryGetValue(c.GetType().Name + "." + f.Name, out int n) || (arr != null && arr.Length > 0 && arr.Cast<object>().All(x => x != null)))
						continue;
					Array na = Array.CreateInstance(ft.GetElementType(), n);
					for (int i = 0; i < n; i++)
						na.SetValue(MakeChild(c, f.Name + i, f.Name, ft.GetElementType(), scene, depth, path), i);
					f.SetValue(c, na);
				}
				else if (ft.IsArray && ft.GetElementType().IsValueType && ((Array)cur).Length == 0 && EngineHost.ArrayLengths.TryGetValue(c.GetType().Name + "." + f.Name, out int v))
					f.SetValue(c, Array.CreateInstance(ft.GetElementType(), v));
				else if (ft.IsArray && ft.GetElementType().IsDefined(typeof(SerializableAttribute), false) && ((Array)cur).Length == 0
					&& EngineHost.ArrayLengths.TryGetValue(c.GetType().Name + "." + f.Name, out int m))
				{
					Array na = Array.CreateInstance(ft.GetElementType(), m);
					for (int i = 0; i < m; i++)
						na.SetValue(MakeElement(c, f.Name + i, f.Name, ft.GetElementType(), scene, depth, path), i);
					f.SetValue(c, na);
				}
				else if (IsEngineObject(ft) && (cur == null || !(Object)cur))
				{
					List<Component> same = IsGameType(ft) ? scene.FindAll(ft.IsInstanceOfType) : null;
					if (same != null && same.Count == 1)
						f.SetValue(c, same[0]);
					else if (depth < 6 && (ft == typeof(GameObject) || !path.Contains(ft)) && !ft.IsAbstract)
						f.SetValue(c, MakeChild(c, f.Name, f.Name, ft, scene, depth, path));
				}
			}
		}

		static Object MakeChild(Component owner, string name, string field, Type type, List<Component> scene, int depth, List<Type> path)
		{
			if (type.IsAbstract)
				return null;
			// A prefab held by the field is an asset outside the scene, its clones the scene's.
			bool asset = EngineHost.Prefabs.Contains(owner.GetType().Name + "." + field);
			if (asset)
				s_assetMode++;
			GameObject go = new GameObject(name) { layer = owner.m_go.layer };
			if (!asset)
			{
				go.transform.m_parent = owner.transform;
				owner.transform.m_children.Add(go.transform);
			}
			Component c = type == typeof(GameObject) ? null : AddComponent(go, type, false);
			if (EngineHost.FieldComponents.TryGetValue(owner.GetType().Name + "." + field, out Type[] more))
				foreach (Type t in more)
					AddComponent(go, t, false);
			// A key can name the owner through the field that holds it: "PanelPopupShop.scroll.itemPrefab".
			string nested = path.Count > 1 ? path[path.Count - 2].Name + "." + owner.m_go.name + "." + field : "";
			if (EngineHost.FieldComponents.TryGetValue(nested, out more))
				foreach (Type t in more)
					AddComponent(go, t, false);
			for (Type b = type; b != null; b = b.BaseType)
				if (EngineHost.Inactive.Contains(b.Name))
					go.m_activeSelf = false;
			if (EngineHost.Inactive.Contains(owner.GetType().Name + "." + field) || EngineHost.Inactive.Contains(nested))
				go.m_activeSelf = false;
			foreach (Component k in go.m_components.ToArray())
				if (!IsEngine(k.GetType()))
					Fill(k, scene, depth + 1, new List<Type>(path) { type });
			if (asset)
				s_assetMode--;
			return c != null ? c : go;
		}

		// An element of a serializable class: one child object holds its GameObject and component fields.
		static object MakeElement(Component owner, string name, string field, Type type, List<Component> scene, int depth, List<Type> path)
		{
			object e = Activator.CreateInstance(type);
			GameObject go = (GameObject)MakeChild(owner, name, field, typeof(GameObject), scene, depth, path);
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (f.FieldType == typeof(GameObject))
					f.SetValue(e, go);
				else if (IsEngineObject(f.FieldType))
				{
					Component k = go.GetComponent(f.FieldType);
					if (k == null)
					{
						k = AddComponent(go, f.FieldType, false);
						if (!IsEngine(k.GetType()))
							Fill(k, scene, depth + 1, new List<Type>(path) { f.FieldType });
					}
					f.SetValue(e, k);
				}
			}
			return e;
		}

		internal static GameObject[] CreateSceneObjects(SceneObject[] roots)
		{
			s_suspend++;
			List<GameObject> made = new List<GameObject>();
			foreach (SceneObject r in roots)
			{
				GameObject go = new GameObject(r.Name);
				foreach (Type t in r.Components ?? Type.EmptyTypes)
					AddComponent(go, t, false);
				made.Add(go);
			}
			List<Component> scene = s_objects.Where(g => !g.m_destroyed).SelectMany(g => g.m_components).ToList();
			foreach (GameObject go in made)
				foreach (Component c in go.m_components.ToArray())
					if (!IsEngine(c.GetType()))
						Fill(c, scene, 0, new List<Type> { c.GetType() });
			if (EngineHost.BeforeAwake != null)
				EngineHost.BeforeAwake(made.ToArray());
			s_suspend--;
			foreach (GameObject go in made)
				if (go.activeInHierarchy)
					Activate(go);
			return made.ToArray();
		}

		// A prefab asset: an object holding the script named like the prefab, its fields filled.
		internal static GameObject MakePrefab(string name)
		{
			// A prefab whose component is named otherwise than its file is named in EngineHost.PrefabTypes.
			Type t = EngineHost.PrefabTypes.TryGetValue(name, out Type named) ? named : AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(x => x.Name == name && !x.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(x));
			s_assetMode++;
			// A prefab saved hidden is named in EngineHost.Inactive.
			GameObject go = new GameObject(name) { m_activeSelf = !EngineHost.Inactive.Contains(name) };
			if (t != null)
			{
				Component c = AddComponent(go, t, false);
				// The prefab's other components are named in EngineHost.FieldComponents under its name.
				if (EngineHost.FieldComponents.TryGetValue(name, out Type[] more))
					foreach (Type m in more)
						AddComponent(go, m, false);
				foreach (Component k in go.m_components.ToArray())
					if (!IsEngine(k.GetType()))
						Fill(k, new List<Component> { c }, 0, new List<Type> { k.GetType() });
			}
			s_assetMode--;
			if (EngineHost.PrefabMade != null)
				EngineHost.PrefabMade(go);
			return go;
		}

		// --- the frame --------------------------------------------------------------------------

		static void RunMessage(string name)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed && Methods(mb.GetType(), name).Length > 0)
					Send(mb, name);
		}

		internal static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_started && mb.m_onEnabled && !mb.m_destroyed)
				{
					mb.m_started = true;
					Send(mb, "Start");
				}
			s_fixedAcc = Math.Min(s_fixedAcc + Time.deltaTime, 0.34f);
			while (s_fixedAcc >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				s_fixedAcc -= Time.fixedDeltaTime;
				Time.s_inFixed = true;
				RunMessage("FixedUpdate");
				Time.s_inFixed = false;
				Physics.SendTriggers();
			}
			RunMessage("Update");

			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.dead || e.due > Time.time)
					continue;
				if (e.mb.m_destroyed)
				{
					e.dead = true;
					continue;
				}
				if (e.rate > 0f)
					e.due += e.rate;
				else
					e.dead = true;
				if (!Send(e.mb, e.name))
					Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
			}
			s_invokes.RemoveAll(e => e.dead);
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && co.m_frame < Time.frameCount && Ready(co))
					Step(co);
			s_coroutines.RemoveAll(co => co.m_done);

			RunMessage("LateUpdate");

			List<KeyValuePair<Object, float>> due = s_destroys.FindAll(kv => kv.Value <= Time.time);
			s_destroys.RemoveAll(kv => kv.Value <= Time.time);
			foreach (KeyValuePair<Object, float> kv in due)
				DestroyNow(kv.Key);
			LoadPendingLevel();
			s_objects.RemoveAll(go => go.m_destroyed);
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
		}

		static void LoadPendingLevel()
		{
			AsyncOperation op = s_pendingOp;
			if (s_pendingLevel == null)
				return;
			if (op != null && !op.allowSceneActivation)
			{
				op.m_progress = 0.9f;
				return;
			}
			string level = s_pendingLevel;
			s_pendingLevel = null;
			s_pendingOp = null;
			foreach (GameObject go in Roots().ToArray())
				if (!go.m_keep)
					DestroyNow(go);
			Application.s_loadedLevelName = level;
			if (EngineHost.SceneBuilder != null)
				EngineHost.SceneBuilder(level);
			// Every level load passes 0 to OnLevelWasLoaded in this stub, unlike Unity, which
			// passes the loaded level's index.
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_onEnabled && !mb.m_destroyed)
					Send(mb, "OnLevelWasLoaded", 0, true);
			if (op != null)
			{
				op.m_progress = 1f;
				op.m_done = true;
			}
		}

		internal static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_awoken && !mb.m_destroyed)
					Send(mb, "OnApplicationPause", paused, true);
		}
	}
}
