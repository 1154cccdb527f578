/*
 * Turns an object about its local y axis toward a target angle at rotationSpeed degrees per second
 * and sends OnObjectRotated when it arrives. A call made while already turning adds to the pending
 * target instead of the current angle. A speed of zero or less jumps straight to the target.
 */
using UnityEngine;

namespace Belsavel.InputHandling
{
	public class RotatableObject : MonoBehaviour
	{
		public float rotationSpeed = 720f;

		private float _targetAngle;
		private bool _rotating;

		public float TargetAngle
		{
			get { return _targetAngle; }
		}

		public void RotateObject(int degrees)
		{
			if (!_rotating)
			{
				_targetAngle = transform.localEulerAngles.y;
			}
			// Repeat keeps the target in [0, 360); e.g. 350 + 90 = 440 wraps to 80.
			_targetAngle = Mathf.Repeat(_targetAngle + degrees, 360f);
			_rotating = true;
			if (rotationSpeed <= 0f)
			{
				SnapToTarget();
			}
		}

		public void SnapToTarget()
		{
			// With no rotation pending there is nothing to apply, and no extra OnObjectRotated is
			// sent.
			if (!_rotating)
			{
				return;
			}
			_rotating = false;
			ApplyRotation(_targetAngle);
		}

		void Update()
		{
			if (!_rotating)
			{
				return;
			}
			float current = transform.localEulerAngles.y;
			float step = rotationSpeed * Time.deltaTime;
			// DeltaAngle takes the shorter way round; e.g. from 350 toward 80 it is +90, so at 720
			// degrees per second and a 0.02 s frame the step is 14.4 and next is 364.4.
			float next = current + Mathf.Clamp(Mathf.DeltaAngle(current, _targetAngle), -step, step);
			// Within 0.01 degrees the turn ends and lands exactly on the target.
			if (Mathf.Abs(Mathf.DeltaAngle(next, _targetAngle)) < 0.01f)
			{
				_rotating = false;
				next = _targetAngle;
			}
			ApplyRotation(next);
		}

		private void ApplyRotation(float angle)
		{
			Vector3 euler = transform.localEulerAngles;
			transform.localRotation = Quaternion.Euler(euler.x, angle, euler.z);
			// The message goes out only once the turn has finished, not on every frame.
			if (!_rotating)
			{
				SendMessage("OnObjectRotated", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
