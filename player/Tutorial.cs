// The Unity player's part: the prefabs an in-game tutorial's steps load by name (dialog, arrow, spotlight).
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		private static void RegisterTutorialPrefabs()
		{
			RegisterNamedPrefab("TutorialDialog", BuildTutorialDialog);
			RegisterNamedPrefab("tutorial_arrow", () => Picture(null, "tutorial_arrow", null).gameObject);
			RegisterNamedPrefab("tutorial_spotlight", BuildTutorialSpotlight);
		}

		// The tutorial's text with its okay button, which hides the dialog (TutorialComponentDialog goes on when it has hidden).
		private static GameObject BuildTutorialDialog()
		{
			GameObject popup = View<Popup>("TutorialDialog");
			Font(popup, "Body", "");
			Press(popup, "OkayButton", "Okay", popup.GetComponent<Popup>(), "Hide");
			return popup;
		}

		// The shade over the screen with its hole, as TutorialComponentSpotlight draws it in the image.
		private static GameObject BuildTutorialSpotlight()
		{
			GameObject popup = View<Popup>("tutorial_spotlight");
			popup.AddComponent<Image>();
			return popup;
		}
	}
}
