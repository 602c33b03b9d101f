// Stand-in for the Unity engine's Android bridge. There is no Android here: every call answers
// its default, and a Java object asked for is a blank one of the same class, so call chains go on.
// A call without a result is logged. The push plug-in's RegisterID answers a frame later with a
// registration id, sent to the named object's method as the plug-in's UnitySendMessage would.
using System;
using System.Collections;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		string m_class;
		public AndroidJavaObject(string className, params object[] args) { m_class = className; }
		internal AndroidJavaObject() { }
		T Default<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject { m_class = m_class } : default(T); }
		public void Call(string methodName, params object[] args)
		{
			Debug.Log("Android " + m_class + "." + methodName + "(" + string.Join(", ", args) + ")");
			GameObject receiver = methodName == "RegisterID" && m_class == "com.galnevex.plugin.GcmPlugin" ? GameObject.Find((string)args[1]) : null;
			if (receiver != null)
				receiver.GetComponent<MonoBehaviour>().StartCoroutine(Answer(receiver, (string)args[2], Guid.NewGuid().ToString("N")));
		}
		static IEnumerator Answer(GameObject receiver, string methodName, string value)
		{
			yield return null;
			receiver.SendMessage(methodName, value);
		}
		public T Call<T>(string methodName, params object[] args) { return Default<T>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(); }
		public T GetStatic<T>(string fieldName) { return Default<T>(); }
		public void Dispose() { }
		public override string ToString() { return m_class; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
