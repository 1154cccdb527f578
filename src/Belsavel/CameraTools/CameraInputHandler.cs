using UnityEngine;

namespace Belsavel.CameraTools
{
	//!Finds the points of the board the camera looks at
	public class CameraInputHandler : MonoBehaviour
	{
		//! Height of the board's ground plane
		public float groundHeight = 0.0f;

		//! Intersects a ray with the ground plane of the board
		public bool Raycast(Ray ray, out Vector3 groundPosition)
		{
			Plane groundPlane = new Plane(Vector3.up, new Vector3(0.0f, groundHeight, 0.0f));
			float enter;
			if (groundPlane.Raycast(ray, out enter))
			{
				groundPosition = ray.GetPoint(enter);
				return true;
			}

			groundPosition = Vector3.zero;
			return false;
		}
	}
}
