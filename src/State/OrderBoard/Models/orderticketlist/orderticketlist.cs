/*
 * Game context model over OrderTicketListMessage that treats the ticket list as a queue: index 0
 * is the top, which can be peeked by id or removed and returned. GetTickets creates the list when
 * it is null.
 */
using System.Collections.Generic;

using Belsavel.Core;

namespace Belsavel.OrderBoard {
	public class OrderTicketList : GameContextModel<OrderTicketListMessage, OrderTicketList> {
		public OrderTicketList() {
		}

        /// <summary>
        /// Linear search returning the first ticket with a matching id, or null; it reads
        /// Data.tickets directly, so the list must not be null.
        /// </summary>
        private SingleOrderTicketMessage LoadById(string id) {
		    foreach (SingleOrderTicketMessage ticketMsg in Data.tickets) {
                if (id == ticketMsg.id) {
                    return ticketMsg;
                }
            }
            return null;
        }

        public List<SingleOrderTicketMessage> GetTickets() {
            if (Data.tickets == null) {
                Data.tickets = new List<SingleOrderTicketMessage>();
            }
            return Data.tickets;
        }

        public bool HasTickets() {
            return Data.tickets != null && Data.tickets.Count > 0;
        }

        public string PeekTopTicket() {
            return HasTickets() ? Data.tickets[0].id : null;
        }

        /// <summary>
        /// Returns null on a null or empty list instead of throwing.
        /// </summary>
        public SingleOrderTicketMessage PopTopTicket() {
            if (!HasTickets()) {
                return null;
            }
            SingleOrderTicketMessage ret = Data.tickets[0];
            Data.tickets.RemoveAt(0);
            return ret;
        }

        public int MinTickets {
            get { return Data.minTickets; }
        }
	}
}
