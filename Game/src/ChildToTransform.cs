/*
 * Moves this object under Transform_ at Start and zeroes its local position and rotation.
 */
using UnityEngine;


	public class ChildToTransform : MonoBehaviour
	{
		public Transform Transform_;
		// Use this for initialization
		void Start ()
		{
			transform.parent = Transform_;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler(Vector3.zero);
		
		}
	}
