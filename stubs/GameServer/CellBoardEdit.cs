// Stand-in for the game server behind api.php: the city-builder's expansion, ground tile, wall tile and wall decoration change events applied to the user's board, refused when the user can't afford them.
using System.Collections.Generic;
using System.Linq;
using Belsavel.CellBoard;
using Belsavel.CellBoard.ChangeEvents;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using Belsavel.Game.ChangeEvents;

namespace GameServer
{
	public partial class UserState
	{
		// What an expansion, tile or wall decoration event did to the board, or null for an event this part does not know.
		private string ApplyCellBoardEdit(string name, SelfDescribingProtobufMessage changeEvent, HashSet<string> changedModels)
		{
			string result;
			switch (name)
			{
				case "StartExpansionChangeEventMessage":
					StartExpansionChangeEventMessage start = Wire.Contained<StartExpansionChangeEventMessage>(changeEvent);
					ExpansionMessage expansion = Expansion(start.expansionId);
					if (expansion == null || UserExpansion(start.expansionId) != null)
					{
						result = "refused: expansion " + start.expansionId + (expansion == null ? " unknown" : " already started");
						break;
					}
					if (Board.userExpansions == null)
					{
						Board.userExpansions = new UserExpansionDictionaryMessage();
					}
					Board.userExpansions.data[start.expansionId] = new UserExpansionMessage(start.expansionId, start.ChangeEventMessage.time + expansion.maturity);
					result = "expansion " + start.expansionId + " started, mature at " + Board.userExpansions.data[start.expansionId].matureTime;
					break;
				case "FertilizeExpansionChangeEventMessage":
					FertilizeExpansionChangeEventMessage fertilize = Wire.Contained<FertilizeExpansionChangeEventMessage>(changeEvent);
					UserExpansionMessage started = UserExpansion(fertilize.expansionId);
					if (started == null || started.completed || started.matureTime <= fertilize.ChangeEventMessage.time)
					{
						result = "refused: expansion " + fertilize.expansionId + " is not expanding";
						break;
					}
					if (fertilize.cost > Expansion(fertilize.expansionId).fertilizeCost || UserInfo.favorAmount < fertilize.cost)
					{
						result = "refused: speed-up costs " + fertilize.cost + " gems, the user has " + UserInfo.favorAmount;
						break;
					}
					UserInfo.favorAmount -= fertilize.cost;
					changedModels.Add("UserInfo");
					started.matureTime = fertilize.ChangeEventMessage.time;
					result = "expansion " + fertilize.expansionId + " sped up for " + fertilize.cost + " gems, gems " + UserInfo.favorAmount;
					break;
				case "PlaceGroundTileChangeEventMessage":
					PlaceGroundTileChangeEventMessage ground = Wire.Contained<PlaceGroundTileChangeEventMessage>(changeEvent);
					GroundBlockMessage block = Board.ground.groundBlocks.FirstOrDefault(g => g.x <= ground.x && ground.x < g.x + g.width && g.z <= ground.z && ground.z < g.z + g.height);
					if (block == null)
					{
						result = "refused: no ground at " + ground.x + "," + ground.z;
						break;
					}
					int tileX = (ground.x - block.x) / 120;
					int tileZ = (ground.z - block.z) / 120;
					int oldTile = block.GetTileId(tileX, tileZ);
					result = Take(ground.itemId, changedModels);
					if (result == null)
					{
						Store(oldTile, 1);
						block.SetTileId(tileX, tileZ, ground.itemId);
						result = "ground at " + ground.x + "," + ground.z + ": item " + ground.itemId + " for item " + oldTile + " (stored)";
					}
					break;
				case "PlaceWallTileChangeEventMessage":
					PlaceWallTileChangeEventMessage wallTile = Wire.Contained<PlaceWallTileChangeEventMessage>(changeEvent);
					WallMessage wall = Wall(wallTile.x, wallTile.z, wallTile.orientation);
					if (wall == null)
					{
						result = "refused: no wall at " + wallTile.x + "," + wallTile.z;
						break;
					}
					result = Take(wallTile.itemId, changedModels);
					if (result == null)
					{
						Store(wall.itemId, 1);
						result = "wall at " + wallTile.x + "," + wallTile.z + ": item " + wallTile.itemId + " for item " + wall.itemId + " (stored)";
						wall.itemId = wallTile.itemId;
					}
					break;
				case "AddWallDecoChangeEventMessage":
					AddWallDecoChangeEventMessage add = Wire.Contained<AddWallDecoChangeEventMessage>(changeEvent);
					result = Decorate(add.x, add.z, add.orientation, add.itemId) ?? Spend(CellBoardItem(add.itemId), changedModels) ?? Decorated(add.x, add.z, add.orientation, add.itemId);
					break;
				case "UnstoreWallDecoChangeEventMessage":
					UnstoreWallDecoChangeEventMessage unstore = Wire.Contained<UnstoreWallDecoChangeEventMessage>(changeEvent);
					result = Decorate(unstore.x, unstore.z, unstore.orientation, unstore.itemId) ?? Unstore(unstore.itemId, 1) ?? Decorated(unstore.x, unstore.z, unstore.orientation, unstore.itemId) + " from storage";
					break;
				case "MoveWallDecoChangeEventMessage":
					MoveWallDecoChangeEventMessage move = Wire.Contained<MoveWallDecoChangeEventMessage>(changeEvent);
					result = Decorate(move.newX, move.newZ, move.newOrientation, move.itemId) ?? Undecorate(move.x, move.z, move.orientation, move.itemId)
						?? Decorated(move.newX, move.newZ, move.newOrientation, move.itemId) + " from " + move.x + "," + move.z;
					break;
				case "StoreWallDecoChangeEventMessage":
					StoreWallDecoChangeEventMessage store = Wire.Contained<StoreWallDecoChangeEventMessage>(changeEvent);
					result = Undecorate(store.x, store.z, store.orientation, store.itemId);
					if (result == null)
					{
						Store(store.itemId, 1);
						result = "decoration " + store.itemId + " stored from the wall at " + store.x + "," + store.z;
					}
					break;
				case "SellWallDecoChangeEventMessage":
					SellWallDecoChangeEventMessage sell = Wire.Contained<SellWallDecoChangeEventMessage>(changeEvent);
					result = Undecorate(sell.x, sell.z, sell.orientation, sell.itemId);
					if (result == null)
					{
						UserInfo.cash += CellBoardItem(sell.itemId).sellingPrice;
						changedModels.Add("UserInfo");
						result = "decoration " + sell.itemId + " sold from the wall at " + sell.x + "," + sell.z + ", cash " + UserInfo.cash;
					}
					break;
				default:
					return null;
			}
			if (result.StartsWith("refused"))
			{
				changedModels.UnionWith(new[] { "Board", "UserInfo" });
			}
			return result;
		}

		private ExpansionMessage Expansion(int expansionId)
		{
			ExpansionDictionaryMessage expansions = SystemModels.GetValueOrDefault("Expansions") as ExpansionDictionaryMessage;
			object expansion = null;
			expansions?.data.TryGetValue(expansionId, out expansion);
			return (expansion as IExpansionMessage)?.BaseExpansion;
		}

		private UserExpansionMessage UserExpansion(int expansionId)
		{
			UserExpansionMessage expansion = null;
			Board.userExpansions?.data.TryGetValue(expansionId, out expansion);
			return expansion;
		}

		private WallMessage Wall(int x, int z, WallOrientation orientation)
		{
			return Board.walls.walls.FirstOrDefault(w => w.x == x && w.z == z && (w.rotation % 180 == 0 ? WallOrientation.X : WallOrientation.Z) == orientation);
		}

		// Null when the item is taken from storage or paid for, else the refusal.
		private string Take(int itemId, HashSet<string> changedModels)
		{
			return StoredCount(itemId) > 0 ? Unstore(itemId, 1) : Spend(CellBoardItem(itemId), changedModels);
		}

		// Null when the wall is there and bare, else the refusal.
		private string Decorate(int x, int z, WallOrientation orientation, int itemId)
		{
			WallMessage wall = Wall(x, z, orientation);
			return wall == null ? "refused: no wall at " + x + "," + z : wall.decoration != null ? "refused: the wall at " + x + "," + z + " has a decoration" : null;
		}

		private string Decorated(int x, int z, WallOrientation orientation, int itemId)
		{
			Wall(x, z, orientation).decoration = new WallDecorationMessage { itemId = itemId };
			return "decoration " + itemId + " on the wall at " + x + "," + z;
		}

		// Null when the wall held that decoration, now taken off, else the refusal.
		private string Undecorate(int x, int z, WallOrientation orientation, int itemId)
		{
			WallMessage wall = Wall(x, z, orientation);
			if (wall == null || wall.decoration == null || wall.decoration.itemId != itemId)
			{
				return "refused: no decoration " + itemId + " at " + x + "," + z;
			}
			wall.decoration = null;
			return null;
		}
	}
}
