/*
 * Tracks how many ask-for-help and gift app requests the player may still send or accept. It uses
 * four AppRequestModel instances built from the FacebookUserInfoMessage held in Data. Every
 * private model property rebuilds all four models whenever Data is a different object from the one
 * they were built from. Counts added through the On... methods therefore last only until Data is
 * replaced, and a missing message gives a default model.
 */
using Belsavel.Core;

namespace Belsavel.Social
{
    public class FacebookUserInfo : GameContextModel<FacebookUserInfoMessage, FacebookUserInfo>
    {
        /// <summary>
        /// The Data object the models were last built from, compared by reference to detect a new
        /// message.
        /// </summary>
        private FacebookUserInfoMessage _modelsData;
        private AppRequestModel _askForHelpSend;
        private AppRequestModel _askForHelpAccept;
        private AppRequestModel _giftSend;
        private AppRequestModel _giftAccept;

        public int NumAskForHelpSendRequestsAllowed
        {
            get { return NumAllowed(AskForHelpSend); }
        }

        public int NumAskForHelpAcceptRequestsAllowed
        {
            get { return NumAllowed(AskForHelpAccept); }
        }

        public int NumGiftSendRequestsAllowed
        {
            get { return NumAllowed(GiftSend); }
        }

        public int NumGiftAcceptRequestsAllowed
        {
            get { return NumAllowed(GiftAccept); }
        }

        /// <summary>
        /// Adds to the model's current amount; a negative count lowers it.
        /// </summary>
        public void OnAskForHelpSent(int count)
        {
            AskForHelpSend.CurrentAmount += count;
        }

        public void OnAskForHelpAccepted(int count)
        {
            AskForHelpAccept.CurrentAmount += count;
        }

        public void OnGiftsSent(int count)
        {
            GiftSend.CurrentAmount += count;
        }

        public void OnGiftsAccepted(int count)
        {
            GiftAccept.CurrentAmount += count;
        }

        private AppRequestModel AskForHelpSend
        {
            get { UpdateModels(); return _askForHelpSend; }
        }

        private AppRequestModel AskForHelpAccept
        {
            get { UpdateModels(); return _askForHelpAccept; }
        }

        private AppRequestModel GiftSend
        {
            get { UpdateModels(); return _giftSend; }
        }

        private AppRequestModel GiftAccept
        {
            get { UpdateModels(); return _giftAccept; }
        }

        /// <summary>
        /// Returns 0 once the limit is reached and the remaining room otherwise; for example,
        /// MaxLimit 10 and CurrentAmount 7 give 3.
        /// </summary>
        private static int NumAllowed(AppRequestModel model)
        {
            return model.HasReachedLimit ? 0 : model.MaxLimit - model.CurrentAmount;
        }

        private void UpdateModels()
        {
            // A null _askForHelpSend marks the first call, which builds the models even when Data
            // is null; after that, they are rebuilt only when Data changes by reference.
            if (_askForHelpSend != null && _modelsData == Data)
            {
                return;
            }

            _modelsData = Data;
            // A null Data, or a null sub-message, gives a default model built with the
            // parameterless constructor.
            _askForHelpSend = MakeModel(Data == null ? null : Data.askForHelpSend);
            _askForHelpAccept = MakeModel(Data == null ? null : Data.askForHelpAccept);
            _giftSend = MakeModel(Data == null ? null : Data.giftSend);
            _giftAccept = MakeModel(Data == null ? null : Data.giftAccept);
        }

        private static AppRequestModel MakeModel(AppRequestInfoMessage message)
        {
            return message == null ? new AppRequestModel() : new AppRequestModel(message);
        }
    }
}
