/*
 * Describes a board item as a protobuf message, along with its entity records and a dictionary
 * type keyed by Int32. Most fields are plain serialized values. Income, parts, entities and flags
 * are held in private fields and reached through properties. Income is passed through a static
 * hook list on each read. The two arrays are replaced with empty ones when first read. Several
 * properties read and write single bits of one flags integer. The helpers for size, tile count,
 * sale state and currency are computed from the raw fields on every call.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Currency;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContract]
	public class CellBoardItemMessage : ProtobufMessage
	{	
		/// <summary>
		/// Income passes its raw value through this static list on every read. Whatever is assigned
		/// here therefore changes Income for every instance at once.
		/// </summary>
		public static HookList<CellBoardItemMessage, int> incomeHooks = new NullHookList<CellBoardItemMessage, int>();
		
		[ProtoMember(1)]
		public int category = 0;
		
		[ProtoMember(2)]
		public int subCategory = 0;
		
		[ProtoMember(3)]
		public int width = 0;

		[ProtoMember(4)]
		public int height = 0;
		
		[ProtoMember(5)]
		public string[] behaviours = null; 
		
		[ProtoMember(6)]
		public int maturity = 0;

		[ProtoMember(7)]
		public int minLevel = 0;

		/// <summary>
		/// The serialized name stays "income" while the field is private. Outside this class, the
		/// value can only be read through the hooked Income property.
		/// </summary>
		[ProtoMember(8, Name="income")]
		int _income = 0;
		public int Income
		{
			get
			{
				return incomeHooks.Apply(this, this._income);
			}
		}

		[ProtoMember(9)]
		public int sellingPrice = 0;
		
		[ProtoMember(10)]
		public string thumbnail = null;
		
		[ProtoMember(11)]
		public int cost = 0;

		[ProtoMember(12)]
		public int favorCost = 0;

		/// <summary>
		/// When the message carries no parts, Parts swaps the null for an empty array and keeps it.
		/// Callers can then iterate without a null check.
		/// </summary>
		[ProtoMember(13, Name="parts")]
		ItemPartMessage[] _parts = null;
		public ItemPartMessage[] Parts
		{
			get
			{
				if(this._parts == null)
				{
					this._parts = new ItemPartMessage[0];
				}
				
				return this._parts;
			}
		}
		
		[ProtoMember(14)]
		public int requirementItemId = 0;
		
		[ProtoMember(15)]
		public int group = 0;
		
		[ProtoMember(16)]
		public int subgroup = 0;

		[ProtoMember(17)]
		public RewardItemMessage rewardItem = null;

		/// <summary>
		/// Private bit field that is read and written only through IsLoot, IsStorable,
		/// IsNonSellable and IsNonMovable. Each of these uses its own mask.
		/// </summary>
		[ProtoMember(18)]
		int flags = 0;

	    [ProtoMember(19)]
		public int buildMaturity = 0;

		[ProtoMember(20)]
		public int presaleCost = 0;

		[ProtoMember(21)]
		public string prefabName = null;

		[ProtoMember(22)]
		public int buildFertilizeCost = 0;

		[ProtoMember(23)]
		public int maxAllowed = 0;

		[ProtoMember(24)]
		public int storageType = 0;

		[ProtoMember(25)]
		public string interactiveThumbnail = null;

		[ProtoMember(26, Name="entities")]
		EntityMessage[] _entities = null;
		public EntityMessage[] Entities
		{
			get
			{
				if(this._entities == null)
				{
					this._entities = new EntityMessage[0];
				}
				
				return this._entities;
			}
		}

		[ProtoMember(27)]
		public int itemId = 0;

		[ProtoMember(28)]
		public long releaseStartTime = 0;

		[ProtoMember(29)]
		public long releaseEndTime = 0;

		[ProtoMember(30)]
		public bool isLimitedTimeItem = false;

		/// <summary>
		/// The tag is 10000, not the next number in sequence. IsStorage is true exactly when this
		/// message is present.
		/// </summary>
		[ProtoMember(10000)]
		public StorageItemMessage storage = null;

		/// <summary>
		/// The serialized width and height are passed through ServerToClientVector as x and z, and
		/// each result is rounded to the nearest int. A new IntVector2 is built on each read.
		/// </summary>
		public IntVector2 Size
		{
			get
			{
				Vector3 clientSize = CellBoardExtensions.ServerToClientVector(new Vector3((float)width, 0f, (float)height));
				return IntVector2.Of(Mathf.RoundToInt(clientSize.x), Mathf.RoundToInt(clientSize.z));
			}
		}

		/// <summary>
		/// Reads and writes only the 0x4 mask of flags. The other flag properties use their own
		/// masks in the same integer.
		/// </summary>
		public bool IsLoot
		{
			get
			{
				return BitManipulationUtils.GetBitValueForFlag(this.flags, 0x0000000000000004);
			}
			set
			{
				this.flags = BitManipulationUtils.SetBitValueForFlag(this.flags, 0x0000000000000004, value);
			}
		}
		
		public bool IsStorable
		{
			get
			{
				return BitManipulationUtils.GetBitValueForFlag(this.flags, 0x0000000000000008);
			}
			set
			{
				this.flags = BitManipulationUtils.SetBitValueForFlag(this.flags, 0x0000000000000008, value);
			}
		}

		public bool IsNonSellable
		{
			get
			{
				return BitManipulationUtils.GetBitValueForFlag(this.flags, 0x0000000000800000);
			}
			set
			{
				this.flags = BitManipulationUtils.SetBitValueForFlag(this.flags, 0x0000000000800000, value);
			}
		}

		public bool IsNonMovable
		{
			get
			{
				return BitManipulationUtils.GetBitValueForFlag(this.flags, 0x0000000001000000);
			}
			set
			{
				this.flags = BitManipulationUtils.SetBitValueForFlag(this.flags, 0x0000000001000000, value);
			}
		}
		
		/// <summary>
		/// True only when a presale price is set and differs from cost. With cost 100, a
		/// presaleCost of 80 gives true, while 0 or 100 gives false.
		/// </summary>
		public Boolean IsOnSale
		{ 
			get
			{
				return presaleCost != 0 && presaleCost != cost;
			}
		}

		public bool IsStorage
		{
			get
			{
				return storage != null;
			}
		}
		
		public bool IsOnBoardItem
		{
			get
			{
				return false;
			}
		}

		public bool IsLootCash
		{
			get
			{
				return (rewardItem != null && rewardItem.rewardType == RewardItemMessage.ItemRewardType.ITEM_REWARD_TYPE_LOOT_CASH);
			}
		}

		public bool IsLootExp
		{
			get
			{
				return (rewardItem != null && rewardItem.rewardType == RewardItemMessage.ItemRewardType.ITEM_REWARD_TYPE_LOOT_EXP);
			}
		}

		public bool IsLootFavor
		{
			get
			{
				return (rewardItem != null && rewardItem.rewardType == RewardItemMessage.ItemRewardType.ITEM_REWARD_TYPE_LOOT_FAVOR);
			}
		}

		/// <summary>
		/// Multiplies width/120 by height/120 in floating point and rounds up. For example, width
		/// 240 and height 180 give 2 × 1.5 = 3, and width 130 and height 120 give 1.083…, which
		/// rounds up to 2.
		/// </summary>
		public int getTileCount()
		{
			return Mathf.CeilToInt(((float) this.width / 120f) * ((float) this.height / 120f));
		}
		
		/// <summary>
		/// Any favorCost above zero selects favor points, whatever cost holds. A favorCost of zero
		/// or less falls back to cash.
		/// </summary>
		public CurrencyManager.CurrencyType GetCurrencyType()
		{
			if (this.favorCost > 0)
			{
				return CurrencyManager.CurrencyType.FAVORPOINTS;
			}
			
			return CurrencyManager.CurrencyType.CASH;
		}

		/// <summary>
		/// Uses the same test as GetCurrencyType, so the two always agree. With favorCost 5 and
		/// cost 200, this returns 5; with favorCost 0, it returns 200.
		/// </summary>
		public int GetCurrencyCost()
		{
			if (this.favorCost > 0)
			{
				return this.favorCost;
			}
			return this.cost;
		}
	}

	/// <summary>
	/// A protobuf dictionary template with Int32 keys and untyped object values.
	/// </summary>
	[Serializable]
	[ProtoContractTemplate(true)]
	public class EntityDictionaryMessage : ProtobufDictionary<Int32, System.Object>
	{
		public EntityDictionaryMessage()
		{
		}
	}

	/// <summary>
	/// A serialized entity record with an id, a prefab name and a list of names to copy.
	/// </summary>
	[Serializable]
	[ProtoContract]
	public class EntityMessage : ProtobufMessage
	{	
		[ProtoMember(1)]
		public int entityId;

		[ProtoMember(2)]
		public string archetypePrefabName;

		/// <summary>
		/// The initializer means a newly constructed entity starts with an empty array rather than
		/// null.
		/// </summary>
		[ProtoMember(3, IsRequired = false)] 
		public string[] gameObjectNamesToCopy = new string[0];
	}
}
