/*
 * Fades its object out through a CanvasGroup, then destroys it. At fadeSpeed 4, an alpha of 1
 * reaches zero in about a quarter of a second.
 */
using System.Collections;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.UI
{
	public class FadeOutAndSelfDestruct : MonoBehaviour
	{
		public float fadeSpeed = 4.0f;

		private CanvasGroup _canvasGroup;

		void Start()
		{
			_canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
			StartCoroutine(FadeAndDestroy());
		}

		IEnumerator FadeAndDestroy()
		{
			while (_canvasGroup.alpha > 0.0f) {
				_canvasGroup.alpha -= fadeSpeed*Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			Destroy(gameObject);
		}
	}
}
