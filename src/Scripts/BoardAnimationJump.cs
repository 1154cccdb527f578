/*
 * Moves a loaded jumping piece from a start position to a destination slot with AnimationJump,
 * then optionally squeezes it away with AnimationSqueeze. WaitAnimation times each stage from the
 * stored durations. It fires the landed callback after the jump and the done callback at the very
 * end, after which ShouldDestroy reports true.
 */
using System.Collections;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
	public class BoardAnimationJump : MonoBehaviour, IBoardAnimation
	{
		private static readonly float JUMP_DURATION_RANGE_MIN = 0.5f;
		private static readonly float JUMP_DURATION_RANGE_MAX = 0.8f;
		private static readonly float SQUEEZE_DURATION = 0.5f;
	
		private bool _animationComplete;
		private TileSlot _destinationSlot;
		private AnimationJump _animation;
		private float _jumpDuration;
		private AnimationSqueeze _animationSqueeze;
		private float _squeezeDuration;
		private bool _rotate;
		private float _jumpHeight;
		private System.Action<GameObject> _animationDoneCallback;
		private System.Action<GameObject> _landedCallback;
		private GameObject _flyingPieceGameObject;

		public static BoardAnimationJump MakeObject(Vector3 startPosition, TileSlot destinationSlot, string materialName, bool squeeze, bool rotate, float jumpHeight,
		                                            System.Action<GameObject> landedCallback = null, System.Action<GameObject> animationDoneCallback = null)
		{
			var newObject = new GameObject ("JumpingTile");
			newObject.AddComponent<BoardAnimationJump>();
			newObject.AddComponent<AnimationJump> ();
			if (squeeze) {
				newObject.AddComponent<AnimationSqueeze> ();
			}
			newObject.transform.position = startPosition;

			// The piece prefab is loaded onto the new object, and the named material is put on the
			// first MeshRenderer found in its children.
			PrefabLoader.InstantiateOnObject(
			    newObject, 
				"jumping_piece",
				delegate(GameObject gameObject) {
					var renderer = gameObject.GetComponentInChildren<MeshRenderer>();
			        MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, materialName, renderer);
			    });

			var script = newObject.GetComponent<BoardAnimationJump>();
			script._destinationSlot = destinationSlot;
			script._animation = newObject.GetComponent<AnimationJump>();
			script._animationSqueeze = squeeze ? newObject.GetComponent<AnimationSqueeze>() : null;
			script._animationDoneCallback = animationDoneCallback;
			script._landedCallback = landedCallback;
			script._flyingPieceGameObject = newObject;
			// Each jump gets its own duration between 0.5 and 0.8 seconds, so jumps started
			// together land at slightly different times.
			script._jumpDuration = Random.Range (JUMP_DURATION_RANGE_MIN, JUMP_DURATION_RANGE_MAX);
			script._squeezeDuration = SQUEEZE_DURATION;
			script._rotate = rotate;
			script._jumpHeight = jumpHeight;
			return script;
		}

		public bool ShouldDestroy()
		{
			if (!_animationComplete) {
				return false;
			} else {
				return true;
			}		
		}

		public void StartAnimation()
		{
			_animationComplete = false;
			// The slot's position is read here, when the animation starts, not when the object was
			// made.
			_animation.StartAnimation (_destinationSlot.transform.position, _jumpDuration, _rotate, _jumpHeight);
			StartCoroutine (WaitAnimation ());
		}
		
		private IEnumerator WaitAnimation()
		{
			// With a squeeze, the total time is the jump plus 0.5 seconds, for example 0.6 + 0.5 =
			// 1.1. Without one, completion comes right after landing. Both callbacks receive the
			// root object, not the loaded prefab.
			yield return new WaitForSeconds(_jumpDuration);
			if (_landedCallback != null) {
				_landedCallback (_flyingPieceGameObject);
			}
			if (_animationSqueeze != null) {
				//anims the the treat vanishing
				_animationSqueeze.StartAnimation(_squeezeDuration);
				yield return new WaitForSeconds(_squeezeDuration);
			}
			_animationComplete = true;
			if (_animationDoneCallback != null) {
				_animationDoneCallback (_flyingPieceGameObject);
			}
		}

		public void Destroy()
		{
			Destroy (gameObject);
		}


	}
}
