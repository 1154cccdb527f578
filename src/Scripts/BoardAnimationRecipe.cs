/*
 * Flies a recipe ingredient image along an AnimationBezierCurve to its recipe view, then credits
 * the recipe amount and plays a landing particle. StartAnimation waits the delay and pops the
 * image, and the popup callback starts the flight and FinishAnimationAfterDelay. UpdateGameRecipe
 * credits the win condition and sets the flag that ShouldDestroy checks first. The static set of
 * landing particle names is shared by every instance, so only one landing particle per name is
 * started at a time, and OnDestroy releases the name.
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
	public class BoardAnimationRecipe : MonoBehaviour, IBoardAnimation
	{
		private static readonly float _animationDuration = 1f;
		/// <summary>
		/// This set is shared across instances. A name is added when a landing particle starts and
		/// removed when its owner is destroyed.
		/// </summary>
		private static HashSet<string> _playingLandingParticles = new HashSet<string>();

		private RecipeAmountMessage _recipeAmountMessage;
		private IAppWinCondition _winCondition;
		private bool _recipeUpdated;
		private AnimationBezierCurve _animation;
		private Vector3 _endPosition;
		private float _delay;
		private string _recipeImageName;
		private Vector2 _size;
		private RectTransform _recipeIngredientView;
		private RectTransform _flyingIngredientView;
		private GameObject _flyingParticle;	
		private GameObject _landingParticle;	
		private GameObject _flyingImage;
		private string _landingParticleName;
		private string _flyingParticleName;
		private bool _waitingForLandingParticle;
		private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
		
		public static BoardAnimationRecipe MakeObject(RecipeAmountMessage message, Vector3 startPosition, RectTransform recipeIngredientView,
		                                              IAppWinCondition winCondition, float delay)
		{
			var newObject = new GameObject ("FlyingRecipeObject");
			newObject.AddComponent<BoardAnimationRecipe>();
			newObject.AddComponent<AnimationBezierCurve>();
			newObject.transform.position = startPosition;
			
			var canvas         = recipeIngredientView.GetComponentInParent<Canvas>();
			var screenPosition = canvas.worldCamera.WorldToScreenPoint (recipeIngredientView.position);
			var endPosition    = Camera.main.ScreenToWorldPoint (screenPosition);
			endPosition.z = 0;
			
			var script = newObject.GetComponent<BoardAnimationRecipe>();
			script._recipeAmountMessage = new RecipeAmountMessage (message);
			script._winCondition        = winCondition;
			script._animation           = newObject.GetComponent<AnimationBezierCurve>();
			script._endPosition         = endPosition;
			script._delay               = delay;
			script._recipeImageName     = message.IngredientImage ();
			script._recipeIngredientView = recipeIngredientView;
			script._flyingParticleName = AssetRegistry.Instance.GetAssetName("COLLECT_TRAIL_0");
			return script;
		}

		void OnDestroy()
		{
			if (_flyingParticle != null) {
				Destroy (_flyingParticle);
			}
			if (_landingParticle != null) {
				Destroy (_landingParticle);
			}
			// The flying image sits under the recipe view, not under this object. It is handed
			// back to the pool under the name used for the popup, with a limit of 20.
			if ((_flyingImage != null) && (Singleton<ObjectPool>.Instance != null)) {
				Singleton<ObjectPool>.Instance.AddObject(_flyingImage, "FlyingTileImage", 20);
				_flyingImage = null;
			}
			_playingLandingParticles.Remove (_landingParticleName);
		}

		public bool ShouldDestroy()
		{
			if (!_recipeUpdated) {
				return false;
			} else if (_waitingForLandingParticle) {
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
		    StartCoroutine(StartAnimationAfterDelay());
		}
		
		private IEnumerator StartAnimationAfterDelay()
		{
			yield return new WaitForSeconds(_delay);

			// Popup Tile image
			var name = "FlyingTileImage";
			FloatingImage.PopupImageFollower(
				name,
				gameObject.transform,
				_recipeImageName, false,
				delegate(UnityEngine.UI.Image imageObj) {
					// Giving it new scale and size
					if ((_recipeIngredientView == null) || (imageObj == null)) {
						UpdateGameRecipe();
						return;
					}
					imageObj.transform.SetParent(_recipeIngredientView, false);
					// The flying image takes the target view's size, so it matches the view it
					// lands on.
					imageObj.rectTransform.sizeDelta = _recipeIngredientView.rect.size;
					_flyingIngredientView = imageObj.transform as RectTransform;
					_flyingImage = imageObj.gameObject;

					_animation.StartAnimation (_endPosition, _animationDuration, 0f);
					StartCoroutine (FinishAnimationAfterDelay ());
				}
			);
		}
		
		private IEnumerator FinishAnimationAfterDelay()
		{
			yield return new WaitForSeconds (_animationDuration);

			// The message's particle name is resolved through the asset registry, and a null
			// result means no landing particle.
			_landingParticleName = AssetRegistry.Instance.GetAssetName (_recipeAmountMessage.LandingParticleName ());
			// If another instance is already playing this particle, this one skips it and credits
			// the recipe without one.
			if (_landingParticleName != null && !_playingLandingParticles.Contains(_landingParticleName)) {
				_playingLandingParticles.Add(_landingParticleName);
				_waitingForLandingParticle = true;
				PrefabLoader.InstantiateOnObject (gameObject, _landingParticleName, delegate (GameObject obj) {
					_waitingForLandingParticle = false;
					_landingParticle = obj;
					AddParticle(obj);
					// reset landing-particle as poolable
					var oneShot = obj.GetComponent<OneShotParticle>();
					if (oneShot != null) {
						oneShot.shouldPool = true;
						oneShot.limit = 10;
						oneShot.prefabName = _landingParticleName;
					}
				});
			}
			// The recipe is credited right away, not after the landing particle has loaded.
			UpdateGameRecipe ();
		}

		private void UpdateGameRecipe() {
			_winCondition.UpdateForRecipeAmountMessage (_recipeAmountMessage);
			AppGameController.TriggerPuzzleGameUpdated ();
			_recipeUpdated = true;
		}

		private void AddParticle(GameObject obj) {
			if (obj == null) {
				return;
			}

			_particleSystems.AddRange (obj.GetComponentsInChildren<ParticleSystem> ());

			// Particles loaded before the flying image exists are tracked but keep their current
			// parent.
			if (_flyingIngredientView == null) {
				return;
			}
			
			obj.transform.SetParent (_flyingIngredientView, false);
		}

		public void Destroy()
		{
			// return flying particle to pool
			if ((_flyingParticle != null) && (Singleton<ObjectPool>.Instance != null) &&
					Singleton<ObjectPool>.Instance.AddObject(_flyingParticle, _flyingParticleName, 10)) {
				_flyingParticle = null;
			}
			Destroy (gameObject);
		}
	}
}
