/*
 * Gives typed read access to the game context's entity dictionary. The indexer casts an entry to
 * T, and LoadById returns default(T) for an unknown id. Unlike the item list's LoadById, it does
 * not first check whether Data is null.
 */
using UnityEngine;
using System.Collections;
using Belsavel.Core;
using Belsavel.Core.GameContext;


namespace Belsavel.Items
{
	public abstract class BaseEntityList<T, S> : GameContextModel<EntityDictionaryMessage, S> where T : IEntityMessage where S : MonoBehaviour
	{
		#region API
		
		protected BaseEntityList() : base()
		{
		}
		
		public T this[int entityId] 
		{
			get { return (T)Data.data[entityId]; }
		}
		
		public bool ContainsKey(int entityId)
		{
			return Data.data.ContainsKey(entityId);
		}
		
		public T LoadById(int entityId)
		{
			if (!Data.data.ContainsKey(entityId))
			{
				return default(T);
			}
			
			return this[entityId];
		}
		
		public ICollection Entities 
		{
			get { return Data.data.Values; }
		}
		#endregion
	}
}
