/*
 * Component declared to implement BrokerProtocolImplementationInterface, with only a do-nothing
 * constructor.
 */
using UnityEngine;

namespace Automation
{
	public class BrokerProtocolJavaImplementation : MonoBehaviour, BrokerProtocolImplementationInterface
	{
		public BrokerProtocolJavaImplementation()
		{
			return;
		}
	}
}
