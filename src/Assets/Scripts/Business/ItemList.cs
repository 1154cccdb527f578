/*
 * A concrete item list over the general item message type; it adds nothing to the base class's
 * lookups.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.GameContext;

namespace Belsavel.Items
{
	public class ItemList : BaseItemList<IItemMessage, ItemList>
	{	
		#region API
		
		public ItemList() : base()
		{
		}
		
		#endregion
	}
}
