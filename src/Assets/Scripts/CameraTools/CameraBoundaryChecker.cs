using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CameraTools
{
	//!Performs calculations to obtain the ground position in 3D space based off a point on the screen and determines on whether or not the resulting point is outside a predetermined boundary
	[RequireComponent(typeof(BoxCollider))]
	public class CameraBoundaryChecker : MonoBehaviour
	{
		//! Gameobject of the camera
		public Camera attachedCamera;
		//! Box collider which represents the ground boundary allowed for camera panning
		BoxCollider _groundCollider;
		//! Plane which is represented by the ground plane boundee
		Plane _groundPlane;

		//! Up vector transformed from the box collider's gameobject transform
		Vector3 _groundPlaneNormal;

		//! Range of height at maximum distance from the camera to the point of intersection between the camera & ground 
		[Range(1.0f, 100.000f)]
		public float cameraMaxHeight;

		//! Range of height at minimum distance from the camera to the point of intersection between the camera & ground 
		[Range(1.0f, 100.000f)]
		public float cameraMinHeight;

		//! How far is the camera above the ground (using forward vector of the camera)
		public float CameraHeight
		{
			get {
				Ray rayCameraForward = new Ray(attachedCamera.transform.position, attachedCamera.transform.forward);
				float cameraDistance = 0.0f;
				// This is the distance along the camera's forward axis to the ground plane, not a
				// vertical height. The return value is not checked, so the distance is used as
				// Unity reports it, including 0 when the ray is parallel to the plane.
				_groundPlane.Raycast(rayCameraForward, out cameraDistance);

				return cameraDistance;
			}
		}
		#region MonoBehaviour

		void Awake()
		{
			_groundCollider = gameObject.GetComponentInChildren<BoxCollider>();
			// Keeps max above min so that (height - min) / (max - min) in the motion states never
			// divides by zero. For example, min 10 and max 5 becomes min 10 and max 11.
			if(cameraMinHeight >= cameraMaxHeight)
			{
				cameraMaxHeight = cameraMinHeight + 1.0f;
			}
		}

		void Start()
		{
			// The normal follows the collider's rotation, and the plane passes through the box
			// centre. The ground is therefore the box's mid-height, not its bottom face.
			_groundPlaneNormal = _groundCollider.transform.TransformVector(Vector3.up);
			_groundPlane = new Plane(_groundPlaneNormal, _groundCollider.transform.TransformPoint(_groundCollider.center));
		}
		#endregion


		//! Calculates the 3D ground position using the camera's ray
		/*!
		 * \param screenPoint 2D position of a point on the screen i.e. a touch or an anchor on the screen
		 * 
		 * This is done by creating a ray from the 2D position of the screen to the plane that defines the ground of the board and calculating the distance between the camera (origin) and the ground boundary (end)
		 */
		public Vector3 GroundPositionFromScreenPoint(Vector2 screenPoint)
		{
			Ray boardRay = attachedCamera.ScreenPointToRay(screenPoint);
			float enter;
			_groundPlane.Raycast(boardRay, out enter);
			
			return boardRay.GetPoint(enter);
		}

		//! Uses previous camera location and current location to determine whether or not the point exists outside of the ground collider's box and adjusts the camera's path
		/*!
		 * \param targetPosition Target position calculated to move the camera to
		 * \param correctedPos Position outside of bounds of the ground box collider so that the camera doesn't move outside the boundaries of the ground
		 */
		public bool IsOutOfBounds(Vector3 targetPosition, out Vector3 correctedPos)
		{
			// Casts along the camera's forward axis from the candidate position, so the distance
			// is measured the same way CameraHeight measures it.
			Ray cameraFocusRay = new Ray(targetPosition, attachedCamera.transform.forward);
			float intersection;
			_groundPlane.Raycast(cameraFocusRay, out intersection);
			Vector3 groundPosition = cameraFocusRay.GetPoint(intersection);
			
			
			float correctedHeight = intersection;
			bool outOfBounds = false;
			
			// A height outside [min, max] counts as out of bounds even when the ground point lies
			// inside the box.
			if(intersection < cameraMinHeight)
			{
				correctedHeight = cameraMinHeight;
				outOfBounds = true;
			}
			else if(intersection > cameraMaxHeight)
			{
				correctedHeight = cameraMaxHeight;
				outOfBounds = true;
			}
			
			// The containment test runs in the collider's local space so that a rotated or scaled
			// box is tested against its own axes.
			Vector3 posInLocalSpace= _groundCollider.transform.InverseTransformPoint(groundPosition);
			if(!outOfBounds)
			{
				outOfBounds = !new Bounds(_groundCollider.center, _groundCollider.size).Contains(posInLocalSpace);
			}
			
			if(outOfBounds)
			{
				// ClosestPoint returns an inside point unchanged, so a height-only violation keeps
				// the ground point where it is.
				Vector3 pointInBounds = new Bounds(_groundCollider.center, _groundCollider.size).ClosestPoint(posInLocalSpace);
				Vector3 _cameraTargetPosition = _groundCollider.transform.TransformPoint(pointInBounds);
				// Backs off along forward by the clamped height. For example, a height of 120 with
				// max 100 puts the camera 100 units back from the ground point.
				correctedPos = _cameraTargetPosition - attachedCamera.transform.forward * correctedHeight;
			}
			else
			{
				correctedPos = targetPosition;
			}
			
			return outOfBounds;
		}
	}
}
