/*
 * Raises an object smoothly above baseY when it is created and drops it back when it is destroyed.
 * A coroutine advances a 0–1 progress value by deltaTime × liftSpeed each frame, maps it through
 * liftCurve, and notifies a listener once the lift completes.
 */
using UnityEngine;
using System.Collections;

namespace Belsavel.CellBoard
{
	public class CellLiftEffect : MonoBehaviour
	{	
		public AnimationCurve liftCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		public float liftAmount = 0.3f;
		public float liftSpeed = 9f;
		public float baseY = 0f;
		
		public GameObject listener = null;

		private bool _lifting = false;
		private float _lerp = 0f;

		private void Awake()
		{
			LiftObject();
		}
		
		void OnDestroy ()
		{
			DropObject();
		}

		private void LiftObject()
		{
			StartCoroutine(SmoothLift());
		}
		
		private void DropObject()
		{
			// Clearing _lifting stops a lift that is still running, and progress 0 puts the object
			// back at baseY.
			_lifting = false;
			_lerp = 0f;
			
			UpdateTransform();			
		}

		private void UpdateTransform()
		{
			gameObject.transform.position = new Vector3(gameObject.transform.position.x,
														baseY + liftCurve.Evaluate(_lerp) * liftAmount,
														gameObject.transform.position.z);
		}

		private IEnumerator SmoothLift()
		{
			_lerp = 0f;
			_lifting = true;
			
			while (_lerp < 1f)
			{
				if (!_lifting) { break; }
								
				// With liftSpeed 9, progress reaches 1 after about a ninth of a second of frame
				// time.
				_lerp = Mathf.Clamp(_lerp + Time.deltaTime * liftSpeed, 0f, 1f);
				
				UpdateTransform();
								
				if (_lerp >= 1f)
				{
					HandleLiftFinished();
				}

				yield return new WaitForEndOfFrame();
			}
						
			UpdateTransform();

			yield return null;
		}
		
		private void HandleLiftFinished()
		{
			// Falls back to this object when no listener is set; DontRequireReceiver means a
			// missing handler is not an error.
			GameObject gameObjectListen = listener ?? gameObject;
			gameObjectListen.SendMessage("OnCellLiftFinished", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
