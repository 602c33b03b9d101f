// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour) and the attributes the game's scripts carry. Runtime.cs holds the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Models the engine's object graph in memory. Object gives each instance an id and a destroyed
	/// flag, which make == and bool treat destroyed objects as null. GameObject owns its component
	/// list and one Transform, while Component, Behaviour and MonoBehaviour pass lookups, messages,
	/// invokes and coroutines on to Runtime. Creating a GameObject registers it with Runtime as a
	/// scene object, or as an asset while Runtime is in asset mode, and activeInHierarchy walks up
	/// through the parents.
	/// </summary>
	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return m_id; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { bool la = Alive(a), lb = Alive(b); return la && lb ? ReferenceEquals(a, b) : la == lb; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		internal Object CloneRaw() { Object o = (Object)MemberwiseClone(); o.m_id = ++s_nextId; return o; }

		public static Object Instantiate(Object original) { return Runtime.Instantiate(original, null, Quaternion.identity); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Instantiate(original, null, Quaternion.identity); }
		public static void Destroy(Object obj) { Runtime.Destroy(obj, 0f); }
		public static void DestroyObject(Object obj) { Runtime.Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.m_keep = true;
		}
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Runtime.Find(type, false); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])Runtime.Find(typeof(T), false); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true, m_asset, m_keep;
		readonly Transform m_transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_asset = Runtime.s_assetMode > 0;
			m_transform = new Transform();
			Runtime.Attach(this, m_transform);
			Runtime.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return !m_destroyed && !m_asset && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy); } }
		public void SetActive(bool value) { Runtime.SetActive(this, value); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Runtime.AddComponent(this, componentType, true); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T[] GetComponents<T>() { return (T[])Runtime.Collect(this, typeof(T), true, false); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type) { Array a = Runtime.Collect(this, type, false, true); return a.Length > 0 ? (Component)a.GetValue(0) : null; }
		public T[] GetComponentsInChildren<T>() { return (T[])Runtime.Collect(this, typeof(T), false, true); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return (T[])Runtime.Collect(this, typeof(T), includeInactive, true); }

		public void SendMessage(string methodName, object value) { Runtime.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver, 0); }
		public void SendMessage(string methodName, SendMessageOptions options) { Runtime.SendMessage(this, methodName, null, false, options, 0); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Runtime.SendMessage(this, methodName, value, true, options, 0); }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public static GameObject Find(string name)
		{
			// Only exact names match in this stub, unlike Unity, which reads a name containing '/'
			// as a path through the hierarchy.
			foreach (GameObject go in Runtime.s_objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		/// <summary>
		/// A tag that no object carries gives an empty array here, unlike Unity, which throws when
		/// the tag is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Runtime.s_objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		public bool CompareTag(string t) { return m_go.tag == t; }
		internal virtual void OnCloned() { }

		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_go.SendMessage(methodName, value, options); }

		public Camera camera { get { return m_go.camera; } }
		public Collider collider { get { return m_go.collider; } }
		public Animation animation { get { return m_go.animation; } }
		public Rigidbody rigidbody { get { return m_go.rigidbody; } }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (this is MonoBehaviour mb)
					Runtime.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && m_go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		public bool useGUILayout = true;

		public void Invoke(string methodName, float time) { Runtime.Invoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Runtime.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return Runtime.IsInvoking(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value) { return Runtime.StartCoroutine(this, methodName, value, true); }
		public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, co => co.m_name == methodName); }
		public void StopAllCoroutines() { Runtime.StopCoroutines(this, null); }
	}
}
