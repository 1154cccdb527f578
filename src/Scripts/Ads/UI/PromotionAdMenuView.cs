/*
 * Gives a PromotionAdMenuViewController the serialized cell size and makes it the table view's
 * data source, setting the size first; as a PromotionAdsLauncher it also provides app launching on
 * the menu dialog's object.
 */
using Belsavel.Core;
using Belsavel.UI;
using UnityEngine;
using UnityEngine.UI;


namespace Belsavel.Ads.UI
{
    public class PromotionAdMenuView : PromotionAdsLauncher, IConfigurable<PromotionAdMenuViewController>
    {
        [SerializeField]
        private VerticalTableView _tableView;

        [SerializeField] 
        private Vector2 _cellSize;
        
        private PromotionAdMenuViewController _controller;
        
        public void Configure(PromotionAdMenuViewController inputController)
        {
            _controller = inputController;
            _controller.cellSize = _cellSize;
            _tableView.DataSource = _controller;
        }
    }
}
