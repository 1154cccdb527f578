/*
 * Flies an ingredient image from a board position to its recipe ingredient view, then credits the
 * recipe amount to the win condition. MakeObject builds the object with its AnimationFish and
 * turns the UI target into a world position. StartAnimation waits the delay, pops the image,
 * attaches a trail particle and starts the flight, and UpdateGameRecipe runs once the flight time
 * is over. Each frame, Update copies the animation's scale and rotation onto the image.
 * ShouldDestroy holds the object until the recipe is credited and every collected particle system
 * has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;
using Belsavel.Utility;
using Belsavel.UI;

namespace Belsavel.Game
{
	public class BoardAnimationFish : MonoBehaviour, IBoardAnimation
	{
		private static readonly float _anticipationDuration = 1.2f;
		private static readonly float _animationDuration = 1.3f;

		private RecipeAmountMessage _recipeAmountMessage;
		private IAppWinCondition _winCondition;
		private bool _recipeUpdated;
		private AnimationFish _animation;
		private Vector3 _endPosition;
		private float _delay;
		private string _recipeImageName;
		private RectTransform _recipeIngredientView;
		private Image _flyingFishImage;
		private GameObject _flyingFishView;
		private GameObject _flyingParticle;
		private GameObject _landingParticle;

		private int _width = 2;
		private int _height = 1;
		private float _scaleFactor = 1f;
		private float _endScaleFactor = 1f;
		private float _scaleTweakToToneDownAnimation = 1f;
		private float _sizeTweakToMatchBoardAndScreenSize = 1f;
		private Vector2 _slotScreenSize;
		private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
		private Quaternion _flyingFishRotation = Quaternion.identity;
		
		public static BoardAnimationFish MakeObject(RecipeAmountMessage message, Vector3 startPosition, RectTransform recipeIngredientView,
		                                                   IAppWinCondition winCondition, float delay, int width = 1, int height = 1)
		{
			var newObject = new GameObject ("FlyingFishObject");
			newObject.AddComponent<BoardAnimationFish>();
			newObject.AddComponent<AnimationFish> ();
			newObject.transform.position = startPosition;
			
			// The target view sits on a canvas with its own camera. Its position goes to screen
			// space through that camera, then back to world space through the main camera, with z
			// flattened to 0.
			var canvas = recipeIngredientView.GetComponentInParent<Canvas>();
			var screenPosition = canvas.worldCamera.WorldToScreenPoint (recipeIngredientView.position);
			var endPosition = Camera.main.ScreenToWorldPoint (screenPosition);
			endPosition.z = 0;
			
			var script = newObject.GetComponent<BoardAnimationFish>();
			script._recipeAmountMessage = new RecipeAmountMessage (message);
			script._winCondition        = winCondition;
			script._animation = newObject.GetComponent<AnimationFish> ();
			script._endPosition = endPosition;
			script._delay = delay;
			script._width = width;
			script._height = height;
			script._recipeImageName = message.IngredientImage ();
			script._recipeIngredientView = recipeIngredientView;
			// The canvas scale factor is kept so that pixel sizes can later be turned into canvas
			// units.
			script._scaleFactor = canvas.scaleFactor;
			return script;
		}

		void Update()
		{
			// There is nothing to drive until the popup callback has supplied the image.
			if ((_flyingFishImage == null) || (_animation == null)) {
				return;
			}

			if (_animation.IsAnimating) {
				if (_animation.IsFlying) {
					// While flying, the scale moves linearly from 1 to _endScaleFactor: with
					// _endScaleFactor 0.5 and TimeParameter 0.5 the image is at 0.75. The fixed
					// 270-degree turn for non-square pieces is applied on top of the animation's
					// rotation.
					float scale = 1f + (_endScaleFactor - 1f) * _animation.TimeParameter;
					Vector3 currentScale = new Vector3 (scale, scale, scale);
					_flyingFishImage.rectTransform.localScale = currentScale;
					_flyingFishImage.rectTransform.localRotation = _animation.Rotation * _flyingFishRotation;
				} else {
					_flyingFishImage.rectTransform.localScale = _animation.Scale;
					_flyingFishImage.rectTransform.localRotation = _animation.Rotation;
				}
			} else {
				// Once the animation stops, the image is hidden, not destroyed.
				_flyingFishImage.enabled = false;
			}
		}

		/// <summary>
		/// The particles may be reparented under the flying image, which sits under the recipe view
		/// rather than under this object, so they are destroyed explicitly.
		/// </summary>
		void OnDestroy()
		{
			if (_flyingParticle != null) {
				Destroy (_flyingParticle);
			}
			if (_landingParticle != null) {
				Destroy (_landingParticle);
			}
		}

		/// <summary>
		/// Particle systems destroyed elsewhere show up as null and are skipped. An empty list
		/// means the object may go as soon as the recipe is credited.
		/// </summary>
		public bool ShouldDestroy()
		{
			if (!_recipeUpdated) {
				return false;
			} else {
				foreach (var candidate in _particleSystems) {
					if (candidate == null) {
						continue;
					} else if (candidate.IsAlive ()) {
						return false;
					}
				}
				return true;
			}		
		}

		public void StartAnimation()
		{
			_recipeUpdated = false;
			StartCoroutine (StartAnimationAfterDelay ());
		}
		
		private IEnumerator StartAnimationAfterDelay()
		{
			yield return new WaitForSeconds(_delay);

			float maxSize = Mathf.Max (_width, _height);
			// This is the screen-space size of one world unit, used as the pixel size of one board
			// slot.
			_slotScreenSize = Camera.main.WorldToScreenPoint (Vector3.one) - Camera.main.WorldToScreenPoint (Vector3.zero);
			FloatingImage.PopupImageFollower(
				"FlyingFishImage",
				gameObject.transform,
				_recipeImageName, false,
				delegate(UnityEngine.UI.Image imageObj) {
					// Giving it new scale and size
					imageObj.transform.SetParent(_recipeIngredientView, false);

					//Resizing the Icons to look better.
					_endScaleFactor = 1f * _sizeTweakToMatchBoardAndScreenSize / maxSize;
					// The longer side is always laid out horizontally, so width 1 and height 2
					// give size (2, 1). Dividing by the canvas scale factor turns pixels into
					// canvas units: a 100x100-pixel slot on a canvas scaled by 2 makes a 2x1 piece
					// 100x50.
					Vector2 size = _height <= _width ? new Vector2 (_width, _height) : new Vector2 (_height, _width);
					Vector2 scaled = Vector2.Scale (size, _slotScreenSize / _scaleFactor);
					imageObj.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, scaled.x);
					imageObj.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scaled.y);
					_flyingFishImage = imageObj;
				}
			);

			var prefabName = AssetRegistry.Instance.GetAssetName("COLLECT_TRAIL_FISH");
			PrefabLoader.InstantiateOnObject (gameObject, prefabName, delegate(GameObject obj) {
				_flyingParticle = obj;
				AddParticle(obj);
				FollowTransformUIObject follow = obj.GetOrAddComponent<FollowTransformUIObject>() as FollowTransformUIObject;
				follow.TargetTransform = this.gameObject.transform;
			});

			// Larger pieces get a smaller animation scale: maxSize 1 gives 2 and maxSize 2 gives
			// 1. _endScaleFactor likewise shrinks by 1/maxSize.
			_scaleTweakToToneDownAnimation = 2f / maxSize;
			GlassType type = GlassType.Rectangle;
			// Non-square pieces use the rectangle glass and are turned 270 degrees about z in
			// Update.
			if (_width == _height) {
				type = GlassType.Square;
			} else {
				_flyingFishRotation = Quaternion.Euler(0f, 0f, 270f);
			}
			_animation.StartAnimation (_endPosition, _animationDuration, _anticipationDuration, _scaleTweakToToneDownAnimation, type);
			// Crediting is timed from here rather than read from the animation's own state.
			StartCoroutine (UpdateGameRecipe ());
		}
		
		private IEnumerator UpdateGameRecipe()
		{
			// Waits for the whole anticipation plus the flight, 1.2 + 1.3 = 2.5 seconds.
			yield return new WaitForSeconds (_anticipationDuration + _animationDuration);
			
			var landingParticleName = _recipeAmountMessage.LandingParticleName();
			// With a landing particle, _recipeUpdated is set only once that particle has loaded,
			// so ShouldDestroy can see its particle systems. Without one, the flag is set at once.
			if (landingParticleName != null) {
				PrefabLoader.InstantiateOnObject(gameObject, landingParticleName, delegate(GameObject obj) {
					_landingParticle = obj;
					AddParticle(obj);
					_recipeUpdated = true;

					// reset landing-particle as poolable
					var oneShot = obj.GetComponent<OneShotParticle>();
					if (oneShot != null) {
						// The landing particle is marked poolable under its prefab name, with a
						// pool limit of 10.
						oneShot.shouldPool = true;
						oneShot.limit = 10;
						oneShot.prefabName = landingParticleName;
					}
				});
			} else {
				_recipeUpdated = true;
			}
			// The win condition is updated right after the landing load is requested, without
			// waiting for that load to finish.
			_winCondition.UpdateForRecipeAmountMessage (_recipeAmountMessage);
			AppGameController.TriggerPuzzleGameUpdated ();
		}

		private void AddParticle(GameObject obj) {
			if (obj == null) {
				return;
			}

			_particleSystems.AddRange (obj.GetComponentsInChildren<ParticleSystem> ());

			// Particles loaded before the image exists are still tracked for ShouldDestroy but
			// keep their current parent.
			if (_flyingFishImage == null) {
				return;
			}
			
			obj.transform.SetParent (_flyingFishImage.transform, false);
		}

		/// <summary>
		/// Destroying the game object also runs OnDestroy, which removes both particles.
		/// </summary>
		public void Destroy()
		{
			Destroy (gameObject);
		}
	}
}
