/*
 * A protobuf dictionary mapping an int key to the items granted at a threshold. It also offers a
 * lazily built list of its entries ordered by ascending thresholdValue, using the value's
 * CompareTo rather than the key.
 */
using System;
using Belsavel.Core.Protobuf;
using System.Collections.Generic;
using ProtoBuf;
using Belsavel.Core.GameContext;


namespace Belsavel.Items
{
	[ProtoContractTemplate]
	[Serializable]
	public class ItemGrantScheduleMessage : ProtobufDictionary<int, ItemGrantsAtThresholdMessage>
	{
		List<KeyValuePair<int, ItemGrantsAtThresholdMessage>> _cachedSortedThresholdMessages;

		public ItemGrantScheduleMessage()
			: base()
		{
		}

		public List<KeyValuePair<int, ItemGrantsAtThresholdMessage>> SortedThresholdMessages
		{
			get
			{
				// just sorting, sens cache it
				if (_cachedSortedThresholdMessages == null)
				{
					// The list is built once and then reused. Nothing resets the cache, so entries
					// added to data afterwards do not appear.
					_cachedSortedThresholdMessages = new List<KeyValuePair<int, ItemGrantsAtThresholdMessage>>();
					foreach (var pair in data)
					{
						_cachedSortedThresholdMessages.Add(pair);
					}

					_cachedSortedThresholdMessages.Sort(CompareThresholds);
				}

				return _cachedSortedThresholdMessages;

			}
		}

		/// <summary>
		/// Keys play no part in the ordering; entries with equal threshold values compare as equal.
		/// </summary>
		int CompareThresholds(KeyValuePair<int, ItemGrantsAtThresholdMessage> a, KeyValuePair<int, ItemGrantsAtThresholdMessage> b)
		{
			return a.Value.CompareTo(b.Value);
		}
	}
}
