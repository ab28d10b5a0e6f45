/*
 * Component declared to implement IAutomationProvider, with only a do-nothing constructor.
 */
using UnityEngine;

namespace Automation
{
	public class AutomationProvider : MonoBehaviour, IAutomationProvider
	{
		public AutomationProvider()
		{
			return;
		}
	}
}
