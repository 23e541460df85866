// Stand-in for the Unity engine: the bridge to Android's Java side. Each Java class stands here
// as the C# class of the same full name (see stubs/Android); its methods are called by name, and
// each call is printed for the host (a query only when its answer changes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal static Dictionary<string, string> mLastAnswers = new Dictionary<string, string>();
		protected object mTarget;

		internal AndroidJavaObject(object target) { mTarget = target; }

		public void Call(string method, params object[] args) { Invoke(method, args); }
		public T Call<T>(string method, params object[] args) { return (T)Invoke(method, args); }

		object Invoke(string method, object[] args)
		{
			MethodInfo m = mTarget.GetType().GetMethod(method);
			object result = m.Invoke(mTarget, args);
			string call = method + "(" + string.Join(", ", args) + ")";
			string line = "android: " + call + (m.ReturnType == typeof(void) ? string.Empty : " = " + result);
			string last;
			if (m.ReturnType == typeof(void) || !mLastAnswers.TryGetValue(call, out last) || last != line) Host.Print(line);
			mLastAnswers[call] = line;
			return result;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>
		/// An unknown class throws InvalidOperationException here; Unity throws
		/// AndroidJavaException.
		/// </summary>
		public AndroidJavaClass(string className)
			: base(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null)) { }

		public T GetStatic<T>(string fieldName)
		{
			object value = ((Type)mTarget).GetField(fieldName).GetValue(null);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)value;
		}
	}
}
