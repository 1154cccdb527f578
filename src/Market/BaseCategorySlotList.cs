/*
 * Game-context model over an int-keyed slot dictionary. Its values are stored as object and cast
 * to T when read, so every stored value must be a T.
 */
using System.Collections;
using System.Collections.Generic;

using Belsavel.Core;

using UnityEngine;

namespace Belsavel.Market
{
    public abstract class BaseCategorySlotList<T, S> : GameContextModel<CategorySlotDictionaryMessage, S>
        where T : ICategorySlotMessage
        where S : MonoBehaviour
    {
        public T this[int categorySlotId]
        {
            get
            {
                return (T)Data.data[categorySlotId];
            }
        }

        public bool ContainsKey(int categorySlotId)
        {
            return Data.data.ContainsKey(categorySlotId);
        }

        /// <summary>
        /// The parameter is a dictionary key, not a position. A missing key gives default(T), which
        /// is null when T is an interface.
        /// </summary>
        public T LoadByIndex(int categoryIndex)
        {
            if (!Data.data.ContainsKey(categoryIndex))
            {
                return default(T);
            }
            return this[categoryIndex];
        }

        /// <summary>
        /// Appends to the caller's list without clearing it first.
        /// </summary>
        public void CopyCategorySlotsToList(List<T> list)
        {
            foreach (KeyValuePair<int, object> entry in Data.data)
            {
                list.Add((T)entry.Value);
            }
        }

        public ICollection CategorySlots
        {
            get
            {
                return Data.data.Values;
            }
        }
    }
}
