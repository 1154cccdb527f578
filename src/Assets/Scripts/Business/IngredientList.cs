/*
 * Keeps a dictionary of items whose cell-board category equals the INGREDIENTS category, keyed by
 * item id. The field is null until the first game context update that carries "Items". Each such
 * update replaces it with a dictionary built from that update's payload.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using Belsavel.Items;


namespace Belsavel.Items
{
	public class IngredientList : Singleton<IngredientList>
	{
		public Dictionary<int, ICellBoardItemMessage> ingredients;

		void Awake()
		{
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
		}
		
		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
			base.OnDestroy();
		}

	    void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (updatedKeys.ContainsKey("Items"))
			{
				ItemDictionaryMessage itemDictionary = (ItemDictionaryMessage)updatedKeys["Items"];

				// A new instance is built rather than the old one cleared, so a caller still
				// holding the previous dictionary keeps its contents.
				ingredients = new Dictionary<int, ICellBoardItemMessage>();
				foreach (object item in itemDictionary.data.Values)
				{
					ICellBoardItemMessage itemMessage = (ICellBoardItemMessage) item;
					if (itemMessage.CellBoardItem.category == (int)ItemCategory.INGREDIENTS)
					{
						// Assigning through the indexer means a repeated item id overwrites
						// instead of throwing.
						ingredients[itemMessage.BaseItem.itemId] = itemMessage;
					}
				}
			}
		}
	}
}
