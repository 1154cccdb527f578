/*
 * Starts a user expansion by building its message from the current time plus Maturity. It stores
 * the message, registers it with the board feature model and queues a start change event.
 */
using Belsavel.CellBoard;
using Belsavel.CellBoard.ChangeEvents;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;

namespace Belsavel.Expansion
{
	public class AppExpansionModel : ExpansionModel
	{
		public AppExpansionModel(IExpansionMessage expansionMessage, IExpansionFeatureDatasource datasource) : base(expansionMessage, datasource)
		{
		}

		public override void StartUserExpansion()
		{
			// The time passed is the current TimeUtils.Now plus Maturity; for example, a Now of
			// 1000 and a Maturity of 3600 give 4600.
			SetupNewUserExpansion(new UserExpansionMessage(ExpansionId, TimeUtils.Now + Maturity));
		}

		/// <summary>
		/// The datasource must be a BoardExpansionFeatureModel, or the cast throws. The message is
		/// stored before the change event is queued, so the model already holds it when the event
		/// is sent.
		/// </summary>
		protected override void SetupNewUserExpansion(UserExpansionMessage newUserExpansion)
		{
			_userExpansion = newUserExpansion;
			((BoardExpansionFeatureModel)_datasource).AddUserExpansion(newUserExpansion);
			ChangeEventController.Instance.AddChangeEvent(new StartExpansionChangeEventMessage(ExpansionId));
		}
	}
}
