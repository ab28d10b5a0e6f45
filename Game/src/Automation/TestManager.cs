/*
 * Declares the TestManager Unity component with only a do-nothing constructor.
 */
using UnityEngine;

namespace Automation
{
	public class TestManager : MonoBehaviour
	{
		public TestManager()
		{
			return;
		}
	}
}
