// Stand-in for the Unity engine's Android bridge. There is no Android here: every call answers
// its default, and a Java object asked for is a blank one, so call chains go on.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		internal AndroidJavaObject() { }
		static T Default<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Default<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(); }
		public T Get<T>(string fieldName) { return Default<T>(); }
		public T GetStatic<T>(string fieldName) { return Default<T>(); }
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
