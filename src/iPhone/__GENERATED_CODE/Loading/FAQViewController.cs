/*
 * Opens the help FAQ dialog straight away, with no queue. ShowView pauses the main canvas behind a
 * snapshot, then creates the "HelpFAQDialog" prefab and adds back-button hiding and snapshot
 * removal before showing it.
 */
using UnityEngine;
using Belsavel.UI;
using Belsavel.UI.Snapshotter;
using Belsavel.Core;
using Belsavel.Game;

namespace Belsavel.Game
{
    public class FAQViewController
    {
        public FAQViewController()
        {}
        
        public static void Present(FAQViewController controller)
        {
            controller.ShowView();
        }
        
        private void ShowView()
        {
            MainCanvasSnapshotter.PauseAndDisplay();
            ViewManagerRegistry.MainViewManager.Create<Dialog>("HelpFAQDialog", (dialog) => {
                dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                dialog.Show();
            });
        }
    }
}
