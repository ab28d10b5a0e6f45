/*
 * Component declared to implement DeviceUniqueIdentifierImplementationInterface, with only a
 * do-nothing constructor.
 */
using UnityEngine;

public class DeviceUniqueIdentifierJavaImplementation : MonoBehaviour, DeviceUniqueIdentifierImplementationInterface
{
	public DeviceUniqueIdentifierJavaImplementation()
	{
		return;
	}
}
