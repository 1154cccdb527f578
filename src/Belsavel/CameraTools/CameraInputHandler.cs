using UnityEngine;

namespace Belsavel.CameraTools
{
	public class CameraInputHandler : MonoBehaviour
	{
		public Vector3 groundPlaneNormal = Vector3.up;
		public Vector3 groundPlanePoint = Vector3.zero;

		public bool Raycast(Ray ray, out Vector3 hitPoint)
		{
			Plane groundPlane = new Plane(groundPlaneNormal, groundPlanePoint);
			float enter;
			if (groundPlane.Raycast(ray, out enter))
			{
				hitPoint = ray.GetPoint(enter);
				return true;
			}
			hitPoint = ray.origin;
			return false;
		}
	}
}
