/*
 * Declares the TestFootballStrike Unity component with only a do-nothing constructor.
 */
using UnityEngine;

namespace Automation
{
	public class TestFootballStrike : MonoBehaviour
	{
		public TestFootballStrike()
		{
			return;
		}
	}
}
