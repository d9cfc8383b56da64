/*
 * Serializable per-wheel record pairing a WheelCollider with its visual transforms, offset and
 * role flags.
 */
using UnityEngine;

namespace EVP
{
	[System.Serializable]
	public class Wheel
	{
		public WheelCollider wheelCollider;
		public Transform wheelTransform;
		public Transform caliperTransform;
		public bool steer;
		public bool drive;
		public bool handbrake;
		public bool brake = true;
		public Vector3 visualOffset = new Vector3();
	}
}
