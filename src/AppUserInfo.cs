/*
 * Game-context model over AppUserInfoMessage exposing a count of declined Facebook-connect
 * prompts; each write is stored in the message and announced through the change-event controller.
 */
namespace Belsavel.Game
{
	using Belsavel.Core;
    using Belsavel.Core.Context;  
    using Belsavel.Levels;
    using Belsavel.Puzzle.User;
   	using Belsavel.Social;
	using Belsavel.Items;
    using Belsavel.Core.ChangeEvents;
	using Belsavel.Game.ChangeEvents;
    using Belsavel.Currency;
    using Belsavel.Economy;
    using Belsavel.Energy;
    using Belsavel.Boosts;
    
    
	public class AppUserInfo : GameContextModel<AppUserInfoMessage, AppUserInfo>
    {   
        public int NumberOfTimesDeclinedFBConnect
        {
            get
            {
                return Data.numberOfTimesDeclinedFBConnect;
            }
            set
            {
                // Every assignment queues one change event, including an assignment of the value
                // already stored.
                Data.numberOfTimesDeclinedFBConnect = value;
                
                DeclinedFBConnectChangeEventMessage changeMessage = new DeclinedFBConnectChangeEventMessage();
                ChangeEventController.Instance.AddChangeEvent(changeMessage);
            }
        }
    }
}
