// Stand-in for the game server behind api.php: the city-builder's change events applied to the user's board (data/cellboard), refused when the user can't afford them.
using System.Collections.Generic;
using System.Linq;
using Belsavel.CellBoard;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using Belsavel.Items;

namespace GameServer
{
	public partial class UserState
	{
		public BoardMessage Board
		{
			get
			{
				ProtobufMessage model;
				Models.TryGetValue("Board", out model);
				return model as BoardMessage;
			}
		}

		public CellBoardItemMessage CellBoardItem(int itemId)
		{
			ItemDictionaryMessage items = SystemModels.GetValueOrDefault("Items") as ItemDictionaryMessage;
			object item = null;
			items?.data.TryGetValue(itemId, out item);
			ICellBoardItemMessage cellBoardItem = item as ICellBoardItemMessage;
			return cellBoardItem != null ? cellBoardItem.CellBoardItem : null;
		}

		public ICellMessage Cell(ulong cellId)
		{
			return Board.cells.Cast<ICellMessage>().FirstOrDefault(c => c.BaseCell.cellId == cellId);
		}

		public int StoredCount(int itemId)
		{
			UserItemMessage stored = null;
			Board.userItems?.data.TryGetValue(itemId, out stored);
			return stored != null ? stored.count : 0;
		}

		// What a city-builder event did to the board, or null for an event this part does not know.
		private string ApplyCellBoard(string name, SelfDescribingProtobufMessage changeEvent, HashSet<string> changedModels)
		{
			string result;
			switch (name)
			{
				case "AddCellChangeEventMessage":
					AddCellChangeEventMessage add = Wire.Contained<AddCellChangeEventMessage>(changeEvent);
					result = Spend(CellBoardItem(add.itemId), changedModels);
					if (result == null)
					{
						result = AddCell(add.cellChangeEventMessage, add.itemId, add.targetX, add.targetZ, add.targetRotation);
						if (!Board.userPurchasedItems.Contains(add.itemId))
						{
							Board.userPurchasedItems.Add(add.itemId);
						}
					}
					break;
				case "UnstoreCellChangeEventMessage":
					UnstoreCellChangeEventMessage unstore = Wire.Contained<UnstoreCellChangeEventMessage>(changeEvent);
					result = Unstore(unstore.itemId, 1) ?? AddCell(unstore.cellChangeEventMessage, unstore.itemId, unstore.targetX, unstore.targetZ, unstore.targetRotation) + " from storage";
					break;
				case "MoveCellChangeEventMessage":
					MoveCellChangeEventMessage move = Wire.Contained<MoveCellChangeEventMessage>(changeEvent);
					ICellMessage moved = Cell(move.cellChangeEventMessage.cellId);
					if (moved == null)
					{
						result = "refused: no cell " + move.cellChangeEventMessage.cellId;
						break;
					}
					moved.BaseCell.x = move.targetX;
					moved.BaseCell.z = move.targetZ;
					moved.BaseCell.rotation = move.targetRotation;
					result = "cell " + moved.BaseCell.cellId + " to " + move.targetX + "," + move.targetZ + " rotation " + move.targetRotation;
					break;
				case "SellCellChangeEventMessage":
					ICellMessage sold = Cell(Wire.Contained<SellCellChangeEventMessage>(changeEvent).cellChangeEventMessage.cellId);
					if (sold == null)
					{
						result = "refused: no such cell";
						break;
					}
					UserInfo.cash += CellBoardItem(sold.BaseCell.itemId).sellingPrice;
					changedModels.Add("UserInfo");
					Board.RemoveCell(sold.BaseCell.cellId);
					result = "sold cell " + sold.BaseCell.cellId + " (item " + sold.BaseCell.itemId + "), cash " + UserInfo.cash;
					break;
				case "StoreCellChangeEventMessage":
					ICellMessage stored = Cell(Wire.Contained<StoreCellChangeEventMessage>(changeEvent).cellChangeEventMessage.cellId);
					if (stored == null)
					{
						result = "refused: no such cell";
						break;
					}
					Board.RemoveCell(stored.BaseCell.cellId);
					Store(stored.BaseCell.itemId, 1);
					result = "stored cell " + stored.BaseCell.cellId + " (item " + stored.BaseCell.itemId + "), " + StoredCount(stored.BaseCell.itemId) + " in storage";
					break;
				case "DiscardStoredItemChangeEventMessage":
					DiscardStoredItemChangeEventMessage discard = Wire.Contained<DiscardStoredItemChangeEventMessage>(changeEvent);
					result = Unstore(discard.itemId, discard.quantity) ?? "discarded " + discard.quantity + " of item " + discard.itemId + ", " + StoredCount(discard.itemId) + " left";
					break;
				case "FertilizeBuildingChangeEventMessage":
					FertilizeBuildingChangeEventMessage fertilize = Wire.Contained<FertilizeBuildingChangeEventMessage>(changeEvent);
					ICellMessage building = Cell(fertilize.cellChangeEventMessage.cellId);
					if (building == null || building.BaseCell.startTime <= fertilize.ChangeEventMessage.time)
					{
						result = "refused: no cell being built";
						break;
					}
					result = SpendCurrency(fertilize.proratedFertilizedCost, true, changedModels);
					if (result != null)
					{
						break;
					}
					building.BaseCell.startTime = fertilize.ChangeEventMessage.time;
					result = "cell " + building.BaseCell.cellId + " built for " + fertilize.proratedFertilizedCost + " gems, gems " + UserInfo.favorAmount;
					break;
				case "BuyAllItemsChangeEventMessage":
					BuyAllItemsChangeEventMessage buyAll = Wire.Contained<BuyAllItemsChangeEventMessage>(changeEvent);
					int gems = buyAll.itemIds.Select((itemId, i) => buyAll.quantities[i] * CellBoardItem(itemId).favorCost).Sum();
					result = SpendCurrency(gems, true, changedModels);
					if (result != null)
					{
						break;
					}
					for (int i = 0; i < buyAll.itemIds.Count; i++)
					{
						StoreOrCredit(buyAll.itemIds[i], buyAll.quantities[i], changedModels);
					}
					result = "bought " + string.Join(", ", buyAll.itemIds.Select((itemId, i) => buyAll.quantities[i] + "x item " + itemId)) + " for " + gems + " gems, gems " + UserInfo.favorAmount;
					break;
				case "UpgradeCellChangeEventMessage":
					UpgradeCellChangeEventMessage upgrade = Wire.Contained<UpgradeCellChangeEventMessage>(changeEvent);
					ICellMessage upgraded = Cell(upgrade.cellChangeEventMessage.cellId);
					CellBoardItemMessage next = CellBoardItem(upgrade.newItemId);
					if (upgraded == null || next == null || next.requirementItemId != upgraded.BaseCell.itemId)
					{
						result = "refused: no such upgrade";
						break;
					}
					if (UserInfo.cash < next.cost || next.Parts.Any(part => StoredCount(part.partId) < part.quantity))
					{
						result = "refused: the upgrade's cash or parts fall short";
						break;
					}
					UserInfo.cash -= next.cost;
					foreach (ItemPartMessage part in next.Parts)
					{
						Unstore(part.partId, part.quantity);
					}
					upgraded.BaseCell.itemId = upgrade.newItemId;
					upgraded.BaseCell.startTime = next.buildMaturity > 0 ? upgrade.ChangeEventMessage.time + next.buildMaturity : 0;
					changedModels.Add("UserInfo");
					result = "cell " + upgraded.BaseCell.cellId + " upgraded to item " + upgrade.newItemId + ", cash " + UserInfo.cash;
					break;
				default:
					return ApplyCellBoardEdit(name, changeEvent, changedModels) ?? ApplyCellBoardCraft(name, changeEvent, changedModels) ?? ApplyCellBoardLoot(name, changeEvent, changedModels);
			}
			if (result.StartsWith("refused"))
			{
				changedModels.UnionWith(new[] { "Board", "UserInfo" });
			}
			return result;
		}

		private string AddCell(CellChangeEventMessage cellEvent, int itemId, int x, int z, int rotation)
		{
			AppCellMessage cell = new AppCellMessage();
			cell.baseCell.cellId = cellEvent.cellId;
			cell.baseCell.itemId = itemId;
			cell.baseCell.x = x;
			cell.baseCell.z = z;
			cell.baseCell.rotation = rotation;
			int buildMaturity = CellBoardItem(itemId).buildMaturity;
			if (buildMaturity > 0)
			{
				cell.baseCell.startTime = cellEvent.ChangeEventMessage.time + buildMaturity;
			}
			Board.AddCell(cell);
			return "cell " + cell.baseCell.cellId + " (item " + itemId + ") at " + x + "," + z + " rotation " + rotation;
		}

		// Null when the user pays the item's price (cash or gems), else the refusal.
		private string Spend(CellBoardItemMessage item, HashSet<string> changedModels)
		{
			if (item == null)
			{
				return "refused: no such item";
			}
			return SpendCurrency(item.GetCurrencyCost(), item.favorCost > 0, changedModels);
		}

		private void Store(int itemId, int count)
		{
			if (Board.userItems == null)
			{
				Board.userItems = new UserItemDictionaryMessage();
			}
			Board.userItems.data[itemId] = new UserItemMessage(itemId, StoredCount(itemId) + count);
		}

		// Null when the storage holds that many, taken out, else the refusal.
		private string Unstore(int itemId, int count)
		{
			if (StoredCount(itemId) < count)
			{
				return "refused: " + StoredCount(itemId) + " of item " + itemId + " in storage";
			}
			Board.userItems.data[itemId] = new UserItemMessage(itemId, StoredCount(itemId) - count);
			return null;
		}
	}
}
