/*
 * Gives typed read access to the game context's item dictionary. The indexer casts a stored entry
 * to the item message type T. LoadById returns default(T) when the data or its dictionary is null,
 * or when the id is absent.
 */
using UnityEngine;
using System.Collections;
using Belsavel.Core;
using Belsavel.Core.GameContext;


namespace Belsavel.Items
{
	public abstract class BaseItemList<T, S> : GameContextModel<ItemDictionaryMessage, S> where T : IItemMessage where S : MonoBehaviour
	{
		#region API
		
		protected BaseItemList() : base()
		{
		}
		
		/// <summary>
		/// Unlike LoadById, this does no null or presence check before the lookup.
		/// </summary>
		public T this[int itemId] 
		{
			get { return (T)Data.data[itemId]; }
		}
		
		public bool ContainsKey(int itemId)
		{
			return Data.data.ContainsKey(itemId);
		}
		
		public T LoadById(int itemId)
		{
			if (Data == null || Data.data == null)
			{
				return default(T);
			}
			
			if (!Data.data.ContainsKey(itemId))
			{
				return default(T);
			}
			
			return this[itemId];
		}
		
		public ICollection Items 
		{
			get { return Data.data.Values; }
		}
		#endregion
	}
}
