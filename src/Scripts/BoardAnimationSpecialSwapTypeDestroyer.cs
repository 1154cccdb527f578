/*
 * Flies a rainbow trail from a start position to a destination slot along an AnimationBezierCurve,
 * then turns the slot's tile into the given special type. ChangeType waits for the one-second
 * flight, swaps the tile's primary property, and sets the flag that ShouldDestroy reports.
 */
using System.Collections;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
	public class BoardAnimationSpecialSwapTypeDestroyer : MonoBehaviour, IBoardAnimation
	{
		public static readonly float animationDuration = 1f;
		
		private bool _typeChanged;
		private SpecialTileType _specialTileType;
		private TileSlot _destinationSlot;
		private AnimationBezierCurve _animation;

		public static BoardAnimationSpecialSwapTypeDestroyer MakeObject(Vector3 startPosition, TileSlot destinationSlot, SpecialTileType specialTileType)
		{
			var newObject = new GameObject ("FlyingSpecialSwap");
			newObject.AddComponent<BoardAnimationSpecialSwapTypeDestroyer>();
			newObject.AddComponent<AnimationBezierCurve>();
			newObject.transform.position = startPosition;

			// The trail and pop prefabs are loaded onto the object with no callback, so nothing
			// here tracks them.
			PrefabLoader.InstantiateOnObject(newObject, AssetRegistry.Instance.GetAssetName("RAINBOW_TRAIL"), null);
			PrefabLoader.InstantiateOnObject(newObject, AssetRegistry.Instance.GetAssetName("RAINBOW_POP"), null);

			var script = newObject.GetComponent<BoardAnimationSpecialSwapTypeDestroyer>();
			script._specialTileType = specialTileType;
			script._destinationSlot = destinationSlot;
			script._animation = newObject.GetComponent<AnimationBezierCurve>();
			return script;
		}

		public bool ShouldDestroy()
		{
			if (!_typeChanged) {
				return false;
			} else {
				return true;
			}		
		}

		public void StartAnimation()
		{
			_typeChanged = false;
			_animation.StartAnimation (_destinationSlot.transform.position, animationDuration, 0f);
			StartCoroutine (ChangeType());
		}

		private IEnumerator ChangeType()	
		{
			yield return new WaitForSeconds (animationDuration);

			// The new special keeps the tile's current color. A further second passes after the
			// swap before completion, so a special swap takes 2 seconds in total and a None swap
			// takes 1 second.
			if (_specialTileType != SpecialTileType.None) {
				var specialMessage = new TilePrimaryPropertySpecialMessage ();
				specialMessage.tileColor = _destinationSlot.TileObject.TileColor;
				specialMessage.specialType = _specialTileType;
					
				var special = new TilePrimaryPropertySpecial ();
				special.SetupWithMessage (specialMessage);
					
				_destinationSlot.TileObject.PrimaryProperty = special;
				yield return new WaitForSeconds(1f);
			}

			_typeChanged = true;
		}
		
		public void Destroy()
		{
			Destroy (gameObject);
		}
	}
}
