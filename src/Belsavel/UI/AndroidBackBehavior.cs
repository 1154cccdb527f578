/*
 * Base component that registers its back-key handler with the manager while enabled and removes it
 * when disabled. Subclasses decide what pressing back does.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public abstract class AndroidBackBehavior : MonoBehaviour
	{
		void OnEnable()
		{
			AndroidBackButtonManager.Instance.AndroidBackButtonPressedStack += OnAndroidBackButtonPressed;
		}

		void OnDisable()
		{
			// Instance would create a new manager object, while IsInstantiated only looks for an
			// existing one.
			if( AndroidBackButtonManager.IsInstantiated() )
			{
				AndroidBackButtonManager.Instance.AndroidBackButtonPressedStack -= OnAndroidBackButtonPressed;
			}
		}

		protected abstract void OnAndroidBackButtonPressed();
	}
}
