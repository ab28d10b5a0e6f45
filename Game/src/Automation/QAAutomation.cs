/*
 * Unity component that sets itself as the static Instance in Awake and returns the GameObject
 * stored in its private automationReference field.
 */
using UnityEngine;

namespace Automation
{
	public class QAAutomation : MonoBehaviour
	{
		public static QAAutomation Instance = null;
		public GameObject automationPrefab;
		private GameObject automationReference;

		public QAAutomation()
		{
			return;
		}

		private void Awake()
		{
			QAAutomation.Instance = this;
			return;
		}

		public GameObject GetAutomationReference()
		{
			return this.automationReference;
		}
	}
}
