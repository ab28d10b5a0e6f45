using UnityEngine;

namespace Automation
{
	/// <summary>
	/// Declares the LuaScriptsManager Unity component with only a do-nothing constructor.
	/// </summary>
	public class LuaScriptsManager : MonoBehaviour
	{
		public LuaScriptsManager()
		{
			return;
		}
	}
}
