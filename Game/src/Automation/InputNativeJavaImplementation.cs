/*
 * Sends native tap input on Android by calling static methods of a Java bindings class through
 * AndroidJavaClass. Tap logs a debug message and passes its x and y floats to the params
 * NativeCall overload. That overload chooses an argument array by count, opens the class, makes
 * the static call and disposes the handle when its using block ends. A separate generic overload
 * returns the Java result converted to ReturnType.
 */
using UnityEngine;

namespace Automation
{
	public class InputNativeJavaImplementation : MonoBehaviour, InputNativeImplementationInterface
	{
		/// <summary>
		/// The NativeCall methods repeat this class name as inline literals, so renaming the Java
		/// class means changing each of them as well.
		/// </summary>
		private const string JAVA_BINDINGS_CLASS = "com.norronor.inputNativeLib.InputNativeBindings";
		private const string _Tap = "Tap";

		public InputNativeJavaImplementation()
		{
			return;
		}

		public void Tap(float x, float y)
		{
			Debug.Log(LogTags.DEBUG + LogTags.SWEAR + " Tapping!!");
			this.NativeCall("Tap", new object[] { x, y });
			return;
		}

		private void NativeCall(string methodName)
		{
			using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
			{
				bindingsClass.CallStatic(methodName, new object[0]);
			}
			return;
		}

		/// <summary>
		/// Only counts from one to four are forwarded. With zero or more than four args every
		/// branch is skipped and no native call is made. Only the two-argument path logs the method
		/// name.
		/// </summary>
		private void NativeCall(string methodName, params object[] args)
		{
			if (args.Length == 1)
			{
				using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
				{
					bindingsClass.CallStatic(methodName, new object[] { args[0] });
				}
			}
			else if (args.Length == 2)
			{
				Debug.Log(LogTags.DEBUG + LogTags.SWEAR + " Calling native method: " + methodName);
				using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
				{
					bindingsClass.CallStatic(methodName, new object[] { args[0], args[1] });
				}
			}
			else if (args.Length == 3)
			{
				using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
				{
					bindingsClass.CallStatic(methodName, new object[] { args[0], args[1], args[2] });
				}
			}
			else if (args.Length == 4)
			{
				using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
				{
					bindingsClass.CallStatic(methodName, new object[] { args[0], args[1], args[2], args[3] });
				}
			}
			return;
		}

		/// <summary>
		/// Zero and one argument are forwarded as they are; any other count sends only args[0] and
		/// args[1], so a third argument is silently dropped.
		/// </summary>
		private ReturnType NativeCall<ReturnType>(string methodName, params object[] args)
		{
			if (args.Length == 0)
			{
				using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
				{
					return bindingsClass.CallStatic<ReturnType>(methodName, new object[0]);
				}
			}
			if (args.Length == 1)
			{
				using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
				{
					return bindingsClass.CallStatic<ReturnType>(methodName, new object[] { args[0] });
				}
			}
			using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.inputNativeLib.InputNativeBindings"))
			{
				return bindingsClass.CallStatic<ReturnType>(methodName, new object[] { args[0], args[1] });
			}
		}
	}
}
