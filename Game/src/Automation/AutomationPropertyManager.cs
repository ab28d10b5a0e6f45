/*
 * Component declared to implement IAutomationPropertyManager, with only a do-nothing constructor.
 */
using UnityEngine;

namespace Automation
{
	public class AutomationPropertyManager : MonoBehaviour, IAutomationPropertyManager
	{
		public AutomationPropertyManager()
		{
			return;
		}
	}
}
