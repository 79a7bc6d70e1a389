// Stands in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass). The stand-in runs on a
// desktop host with no Java VM, so, as the engine off Android, a call into Java fails with AndroidJavaException.
using System;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_ClassName;
		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
		protected Exception NoJava(string member) { return new AndroidJavaException("No Java VM on this platform: " + m_ClassName + "." + member); }
		public void Call(string methodName, params object[] args) { throw NoJava(methodName); }
		public T Call<T>(string methodName, params object[] args) { throw NoJava(methodName); }
		public void CallStatic(string methodName, params object[] args) { throw NoJava(methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(methodName); }
		public T Get<T>(string fieldName) { throw NoJava(fieldName); }
		public void Set<T>(string fieldName, T val) { throw NoJava(fieldName); }
		public T GetStatic<T>(string fieldName) { throw NoJava(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
