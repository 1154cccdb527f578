/*
 * Gives the player three links, to terms, privacy and help, each behind a confirmation dialog, and
 * opens the system browser only if the player confirms. All three handlers build the same
 * localized dialog: an attention title, a browser confirmation message and a continue label. They
 * differ only in the target passed to Application.OpenURL, which is a fixed web address for terms
 * and privacy and the help address from the shared constants singleton. Each dialog is presented
 * at once rather than queued behind other views.
 */
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;
using Belsavel.Core.AppConstants;

namespace Belsavel.Game.UI
{
    public class FAQView : MonoBehaviour
    {
        public void OpenTOSURL()
        {
            // The link is opened only inside the lambda passed as the sixth argument, so pressing
            // the button by itself never leaves the app.
            MessageViewController messageViewController = new MessageViewController(
                            Singleton<AppStrings>.Instance.StringForKey("GENERIC_WORD:ATTENTION"),
                            Singleton<AppStrings>.Instance.StringForKey("BROWSER:CONFIRMATION_MESSAGE"),
                            "MessageDialog",
                            Singleton<AppStrings>.Instance.StringForKey("GENERIC_WORD:CONTINUE"),
                            null,
                            () => {
                                // Runs from the dialog's callback, after the player taps continue,
                                // not when OpenTOSURL is called.
                                Application.OpenURL("http://www.gamestudio.example/terms");
                            },
                            null,
                            true);

            // Immediate presentation bypasses the ViewPresentationManager queue that the other
            // dialogs in this code push to.
            MessageViewController.Present(messageViewController, ViewPresentation.Immediate);
        }

        public void OpenPrivacyURL()
        {
            MessageViewController messageViewController = new MessageViewController(
                            Singleton<AppStrings>.Instance.StringForKey("GENERIC_WORD:ATTENTION"),
                            Singleton<AppStrings>.Instance.StringForKey("BROWSER:CONFIRMATION_MESSAGE"),
                            "MessageDialog",
                            Singleton<AppStrings>.Instance.StringForKey("GENERIC_WORD:CONTINUE"),
                            null,
                            () => {
                                Application.OpenURL("http://www.gamestudio.example/privacy");
                            },
                            null,
                            true);

            MessageViewController.Present(messageViewController, ViewPresentation.Immediate);
        }

        public void OpenHelpURL()
        {
            MessageViewController messageViewController = new MessageViewController(
                            Singleton<AppStrings>.Instance.StringForKey("GENERIC_WORD:ATTENTION"),
                            Singleton<AppStrings>.Instance.StringForKey("BROWSER:CONFIRMATION_MESSAGE"),
                            "MessageDialog",
                            Singleton<AppStrings>.Instance.StringForKey("GENERIC_WORD:CONTINUE"),
                            null,
                            () => {
                                // HelpUrl is read when the callback runs, not when the dialog is
                                // built, so a change to the shared constants while the dialog is
                                // open is still picked up.
                                Application.OpenURL(Singleton<SharedConstants>.Instance.HelpUrl);
                            },
                            null,
                            true);

            // Same presentation as the other two handlers; only the link target differs.
            MessageViewController.Present(messageViewController, ViewPresentation.Immediate);
        }
    }
}
