/*
 * Plays a double rainbow particle effect between two swapped slots and removes itself once its
 * particles have died. The prefab loads asynchronously into the new object, and until it arrives
 * _loadingParticles keeps both Update and ShouldDestroy from finishing. ShouldDestroy reports true
 * 3.5 seconds after the load. Update destroys the object on its own as soon as no particle system
 * is alive.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Game
{
	public class BoardAnimationSpecialSwapTwoTypeDestroyers : MonoBehaviour, IBoardAnimation
	{
		public static readonly float animationDuration = 3.5f;
		
		private bool _loadingParticles = false;
		private float _endTime = 0;
		private ParticleSystem[] _particleSystems = new ParticleSystem[0];

		public static BoardAnimationSpecialSwapTwoTypeDestroyers MakeObject(TileSlot slot1, TileSlot slot2)
		{
			GameObject newGameObject = new GameObject ("SpecialSwapTwoTypeDestroyers");
			BoardAnimationSpecialSwapTwoTypeDestroyers script = newGameObject.GetOrAddComponent<BoardAnimationSpecialSwapTwoTypeDestroyers>() as BoardAnimationSpecialSwapTwoTypeDestroyers;
			Vector3 position;

			string prefabName = null;
			// The effect is placed on the lower-X slot for a horizontal pair, or on the lower-Y
			// slot otherwise. For example, slots at x 3 and x 2 in the same row use slot2 and the
			// horizontal prefab. Identical coordinates fall to the last branch.
			if (slot1.X < slot2.X) {
				position = slot1.transform.position;
				prefabName = "DOUBLE_RAINBOW_H";
			} else if (slot1.X > slot2.X) {
				position = slot2.transform.position;
				prefabName = "DOUBLE_RAINBOW_H";
			} else if (slot1.Y < slot2.Y) {
				position = slot1.transform.position;
				prefabName = "DOUBLE_RAINBOW_V";
			} else {
				position = slot2.transform.position;
				prefabName = "DOUBLE_RAINBOW_V";
			}

			newGameObject.transform.position = position;

			string assetName = AssetRegistry.Instance.GetAssetName (prefabName);
			// With no asset name nothing loads, _endTime stays 0 and the particle array stays
			// empty. ShouldDestroy is then true at once, and Update destroys the object on its
			// first frame.
			if (!string.IsNullOrEmpty(assetName)) {
				script._loadingParticles = true;
				PrefabLoader.InstantiateOnObject(newGameObject, assetName, delegate(GameObject loadedObject) {
					script._loadingParticles = false;
					script._particleSystems = loadedObject.GetComponentsInChildren<ParticleSystem>();
					script._endTime = Time.time + animationDuration;
				});
			}

			return script;
		}

		void Update() {
			if (_loadingParticles) {
				return;
			}

			foreach (var candidate in _particleSystems) {
				if (candidate.IsAlive()) {
					return;
				}
			}

			Destroy(gameObject);
		}

        /// <summary>
        /// Disabling the object also destroys it.
        /// </summary>
        void OnDisable ()
        {
            Destroy(gameObject);
        }

		public bool ShouldDestroy()
		{
			if (_loadingParticles) {
				return false;
			}

			if (Time.time < _endTime) {
				return false;
			}

			return true;
		}

		public void StartAnimation()
		{
		}

		public void Destroy()
		{
		}
	}
}
