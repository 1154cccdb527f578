/*
 * An expansion sign that builds an AppExpansionModel and, when tapped, selects itself and opens
 * the shared ExpansionView for itself.
 */
using Belsavel.CellBoard;
using Belsavel.InputHandling;

namespace Belsavel.Expansion
{
	public class AppExpansionSignBehaviour : ExpansionSignBehaviour
	{
		protected override void LoadExpansionModel(IExpansionFeatureDatasource datasource)
		{
			ExpansionModel = new AppExpansionModel(ExpansionMessage, datasource);
		}

		private void OnObjectTapEnded(TappableObject tappableObject)
		{
			OnSelected();
			// When no ExpansionView is alive, the tap still selects the sign but opens no menu.
			if (ExpansionView.Instance != null)
			{
				ExpansionView.Instance.Show(this);
			}
		}
	}
}
