/*
 * Feeds a vertical table view with one row per usable promotion menu item and manages the menu
 * dialog's lifetime. Present queues ShowView, whose dialog-creation callback builds the row
 * configs from PromotionAds.Menu. It marks each config as installed or not through the dialog's
 * PromotionAdsLauncher, then configures the PromotionAdMenuView, which makes this controller the
 * table's data source. The table then asks for cells by index, and SetupRow binds each cell to its
 * config. On dismissal the cached row sprites are destroyed and the row list is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using Belsavel.UI;
using Belsavel.Core;
using System;

namespace Belsavel.Ads.UI
{
    public class PromotionAdMenuViewController : IViewEventSubscriber, ITableViewDataSource, IViewDismissSubscriber
    {
        private Dialog _dialog;
        /// <summary>
        /// Row configs, indexed in the same order as the table cells; set to null in OnViewDismiss.
        /// </summary>
        private List<PromotionAdMenuRowViewConfig> dataRows = new List<PromotionAdMenuRowViewConfig>();
        /// <summary>
        /// Filled by PromotionAdMenuView.Configure from its serialized value and returned for every
        /// row.
        /// </summary>
        public Vector2 cellSize;

        public class PromotionAdMenuRowViewConfig
        {
            public PromotionAdMenuViewController controller;
			
            public PromotionAdMenuItem adItem;

            /// <summary>
            /// Stored by a row view when it is disabled, so a reused cell can show the icon without
            /// downloading it again; destroyed in OnViewDismiss.
            /// </summary>
            public Sprite sprite;

            public bool installed;
	        
            public bool appInstalledByUser;
        }
		
        #region ITableViewDataSource
        
        int ITableViewDataSource.GetNumberOfCellsForTableView(TableViewBase tableView)
        {
            return dataRows.Count;
        }

        Vector2 ITableViewDataSource.GetSizeForCellInTableView(TableViewBase tableView, int index)
        {
            return cellSize;
        }

        GameObject ITableViewDataSource.GetCellForIndexInTableView(TableViewBase tableView, int index)
        {
            // The same name serves as the reuse key and as the prefab to load.
            string cellName = "S8NetworkRowView";
            GameObject cell = tableView.GetReusableCell(cellName);
            
            if (cell == null)
            {
                // A fresh cell is returned at once while the prefab loads onto it; SetupRow runs
                // only in the load callback, so the cell can be empty for a while.
                cell = new GameObject(cellName, typeof(RectTransform));
                PrefabLoader.InstantiateOnObject(cell, "S8NetworkRowView", 
                    (loadedObject) =>
                    {
                        SetupRow(cell, index);
                    });
            }else{
                SetupRow(cell, index);
            }
			
            return cell; 
        }
        #endregion
        
        #region Presentation
        
        public static void Present(PromotionAdMenuViewController controller, ViewPresentation type)
        {
            Singleton<ViewPresentationManager>.Instance.Push(controller.ShowView, type);
        }
        
        private void ShowView()
        {
            PromotionAdMenuViewController self = this;
            Snapshotter.MainCanvasSnapshotter.PauseAndDisplay();
            
            ViewManagerRegistry.MainViewManager.Create<Dialog>("S8NetworkDialog", 
                (dialog) => 
                {
                    _dialog = dialog;
                    if (Singleton<PromotionAds>.Instance.HasMenu)
                    {
                        foreach (PromotionAdMenuItem menuItem in Singleton<PromotionAds>.Instance.Menu.MenuItems)
                        {
                            // Items missing any text the row shows, or missing an icon URL, are
                            // left out, so row indices count only the items that are kept.
                            if (menuItem.Title == null || menuItem.Description == null || menuItem.InstallButtonText == null)
                            {
                                continue;
                            }
                            if (menuItem.IconImageUrl == null)
                            {
                                continue;
                            }
                            var launcher =_dialog.GetComponent<PromotionAdsLauncher>();
                            // Checked with launch false, so the app is only looked up and not
                            // started; each config also carries this controller so its row can
                            // send taps back to LaunchOrInstall.
                            dataRows.Add(new PromotionAdMenuRowViewConfig {controller = self, adItem = menuItem, installed = launcher.CheckAppInstalled(menuItem.AppHandler, false), appInstalledByUser = menuItem.AppInstalledByUser});
                        }
                    }

                    var menuView = dialog.gameObject.GetComponent<PromotionAdMenuView>();  
                    // Runs after the rows are built, so the table sees the full list once this
                    // controller becomes its data source.
                    menuView.Configure(this);
                    dialog.SubscribeToViewEvents(this);
                    dialog.GetOrAddComponent<AndroidBackDefaultHideBehavior>();
                    dialog.GetOrAddComponent<SnapshotRemovalBehavior>();
                    dialog.Show();
                });
        }
        
        #endregion Presentation

        
        #region Row View

        /// <summary>
        /// Initialize a row cell view with a new configuration.
        /// 
        /// We actually do not wipe text of cell views. Unlike their conversion counterparts, the ad cell views
        /// all have the same data members, just a different number of them. If there are enough cell views,
        /// all of them will be fully replenished anyway. If there aren't, we let the final views remain with some
        /// text from last configure of them, instead of blanking them.
        /// </summary>
        private void SetupRow(GameObject cell, int index)
        {
            if (cell == null || dataRows == null)
            {
                return;
            }
			
            // Inactive children are searched too, and the first row view found is the one that
            // gets configured.
            var adRowView = cell.GetComponentsInChildren<PromotionAdMenuRowView>(true).GetFirst();
            if (adRowView == null)
            {
                return;
            }
            
            var config = dataRows[index];

            adRowView.Configure(config);
        }
        
        #endregion
            
        #region Events

        public void LaunchOrInstall(PromotionAdMenuItem adMenuItem)
        {
            // The launcher shown here also hides the dialog after it launches the app or opens the
            // install URL.
            _dialog.GetComponent<PromotionAdsLauncher>().LaunchOrInstall(adMenuItem.AppHandler, adMenuItem.InstallUrl);
        }
        #endregion
        
        #region IViewDismissSubscriber implementation

        public void OnViewDismiss(GameObject view)
        {
            if (Singleton<ViewPresentationManager>.Instance != null)
            {
                Singleton<ViewPresentationManager>.Instance.Remove(ShowView);
            }
			
            _dialog.UnsubscribeToViewEvents(this);
            
            for (int i = 0; i < dataRows.Count; i++)
            {
                // Destroys each sprite that row views stored on the configs when they were
                // disabled.
                UnityEngine.Object.Destroy(dataRows[i].sprite);
            }
            dataRows.Clear();
            dataRows = null;
        }
        #endregion
    }
}
