/*
 * Forwards automation-label commands to static methods of a Java bindings class on Android through
 * AndroidJavaClass. Init uses the no-argument NativeCall. The create, remove, connected and
 * disconnected methods pass one client id through the params overload. GetGlobalId uses the
 * generic overload to read a string back. Each call opens the class, makes one static call and
 * disposes the handle when its using block ends.
 */
using UnityEngine;

public class GlobalIdNativeLabelJavaImplementation : MonoBehaviour, GlobalIdNativeLabelImplementationInterface
{
	/// <summary>
	/// The NativeCall methods repeat this class name as inline literals, so the constant and those
	/// literals must be changed together.
	/// </summary>
	private const string JAVA_BINDINGS_CLASS = "com.norronor.automationLabelLib.AutomationLabelBindings";
	private const string _Init = "Init";
	private const string _CreateAutomationLabel = "CreateAutomationLabel";
	private const string _GetGlobalId = "GetGlobalId";
	private const string _SetConnected = "SetConnected";
	private const string _SetDisconnected = "SetDisconnected";
	private const string _RemoveAutomationLabel = "RemoveAutomationLabel";

	public GlobalIdNativeLabelJavaImplementation()
	{
		return;
	}

	public void Init()
	{
		this.NativeCall("Init");
		return;
	}

	public void CreateAutomationLabel(int clientId)
	{
		this.NativeCall("CreateAutomationLabel", new object[] { clientId });
		return;
	}

	public void RemoveAutomationLabel(int clientId)
	{
		this.NativeCall("RemoveAutomationLabel", new object[] { clientId });
		return;
	}

	public void SetConnected(int clientId)
	{
		this.NativeCall("SetConnected", new object[] { clientId });
		return;
	}

	public void SetDisconnected(int clientId)
	{
		this.NativeCall("SetDisconnected", new object[] { clientId });
		return;
	}

	/// <summary>
	/// Returns the Java GetGlobalId result after CallStatic&lt;string&gt; converts it; the empty
	/// array sends it down the zero-argument branch.
	/// </summary>
	public string GetGlobalId()
	{
		return this.NativeCall<string>("GetGlobalId", new object[0]);
	}

	private void NativeCall(string methodName)
	{
		using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.automationLabelLib.AutomationLabelBindings"))
		{
			bindingsClass.CallStatic(methodName, new object[0]);
		}
		return;
	}

	/// <summary>
	/// Forwards only args[0]. Every public caller passes exactly one client id, and an empty args
	/// array would throw IndexOutOfRangeException.
	/// </summary>
	private void NativeCall(string methodName, params object[] args)
	{
		using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.automationLabelLib.AutomationLabelBindings"))
		{
			bindingsClass.CallStatic(methodName, new object[] { args[0] });
		}
		return;
	}

	/// <summary>
	/// Zero arguments are sent as an empty array; any other count forwards only args[0], and any
	/// further arguments are dropped.
	/// </summary>
	private ReturnType NativeCall<ReturnType>(string methodName, params object[] args)
	{
		using (AndroidJavaClass bindingsClass = new AndroidJavaClass("com.norronor.automationLabelLib.AutomationLabelBindings"))
		{
			if (args.Length == 0)
			{
				return bindingsClass.CallStatic<ReturnType>(methodName, new object[0]);
			}
			return bindingsClass.CallStatic<ReturnType>(methodName, new object[] { args[0] });
		}
	}
}
