/*
 * Wraps an OrderSlotListMessage as a game context model, exposing its slots and letting callers
 * append one.
 */
using Belsavel.Core;

namespace Belsavel.OrderBoard {
	public class OrderSlotList : GameContextModel<OrderSlotListMessage, OrderSlotList> {
		public OrderSlotList() {
		}

        public SingleOrderSlotMessage[] Slots {
            get { return Data.slots ?? new SingleOrderSlotMessage[0]; }
        }
        
        /// <summary>
        /// Reallocates with one more element: three slots become four, the old ones copied to 0-2
        /// and msg placed at 3; a null array gives one slot.
        /// </summary>
        public void AddSlot(SingleOrderSlotMessage msg) {
            SingleOrderSlotMessage[] slots = Data.slots;
            int oldLength = slots != null ? slots.Length : 0;
            Data.slots = new SingleOrderSlotMessage[oldLength + 1];
            if (slots != null) {
                slots.CopyTo(Data.slots, 0);
            }
            Data.slots[oldLength] = msg;
        }
	}
}
