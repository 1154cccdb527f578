/*
 * Fills a text component from the app's localized string table when the object wakes, and switches
 * to a downgraded font where the shared constants require it.
 */
using UnityEngine;
using Belsavel.Core;
using AppConstants = Belsavel.Core.AppConstants;

namespace Belsavel.UI
{
	[ExecuteInEditMode]
	[AddComponentMenu("Belsavel/Text Utils/Localizable Text")]
	[RequireComponent(typeof(FontController))]
	public class LocalizableText : MonoBehaviour
	{
		public bool bypassLocalization;
		public bool dynamicTextRequiringLocalization;
		public string LocalizationKey;
		
		private FontController _fontController;
		private string _localizedText = null;

		public void Awake() {
			_fontController = gameObject.GetComponent<FontController>();
			_fontController.LinkComponents();

			if (bypassLocalization){
				return;
			}

			if(false == AppConstants.SharedConstants.IsAvailable()){
				return;
			}

			// Awake also runs in the editor, so font downgrades are limited to play mode. Dynamic
			// text is downgraded without any string lookup.
			if(Application.isPlaying && dynamicTextRequiringLocalization
					&& AppConstants.SharedConstants.Instance.IsFontsDowngradeRequired) {
				_fontController.DowngradeFont();
				return;
			}

			FetchLocalizedString();
			if(Application.isPlaying && false == string.IsNullOrEmpty(_localizedText)
					&& AppConstants.SharedConstants.Instance.IsFontsDowngradeRequired) {
				_fontController.DowngradeFont();
			}
			// An empty key stops here without a warning, after the fetch and any downgrade have
			// already run.
			if (0 == LocalizationKey.Length){
				return;
			}

			bool gotLocalizedText = AssignLocalizedTextOnTextComponent();
			if(false == gotLocalizedText) {
				Debug.LogWarning ("Localized Text not found for Key: " + LocalizationKey, gameObject);
			}

		}

		public bool HasValidKey() {
			bool hasKey = (LocalizationKey.Length > 1);
			return hasKey;
		}

		public void FetchLocalizedString() {
			_localizedText = null;
			_localizedText = Singleton<AppStrings>.Instance.StringForKey(LocalizationKey);
		}
		
		/// <summary>
		/// Returns true when localization is bypassed, so Awake logs no warning. Returns false when
		/// nothing was fetched, which leaves the existing text unchanged.
		/// </summary>
		public bool AssignLocalizedTextOnTextComponent() {
			if (bypassLocalization){
				return true;
			}

			if(string.IsNullOrEmpty(_localizedText)) {
				return false;
			}

			_fontController.text = _localizedText;
			
			return true;
		}
	}
}
