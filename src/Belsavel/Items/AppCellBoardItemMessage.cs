/*
 * Protobuf message pairing an ItemMessage (field 1) with its CellBoardItemMessage (field 2). It
 * exposes both parts and passes currency type and cost through to the cell-board part.
 */
using System;
using ProtoBuf;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Currency;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContract]
	public class AppCellBoardItemMessage : ProtobufMessage, ICellBoardItemMessage
	{
		[ProtoMember(1)]
		public ItemMessage baseItem = new ItemMessage();

		[ProtoMember(2)]
		public CellBoardItemMessage cellBoardItem = new CellBoardItemMessage();

		public ItemMessage BaseItem
		{
			get { return baseItem; }
		}

		public CellBoardItemMessage CellBoardItem
		{
			get { return cellBoardItem; }
		}

		/// <summary>
		/// False whenever UserInfo is unavailable. Otherwise true at or above the item's minLevel,
		/// or below it if the user has unlocked this item's key.
		/// </summary>
		public bool IsUnlocked
		{
			get { return UserInfo.IsAvailable() && (UserInfo.Instance.Level >= cellBoardItem.minLevel || UserInfo.Instance.HasUnlockedItem(baseItem.ItemKey)); }
		}

		public CurrencyManager.CurrencyType GetCurrencyType()
		{
			return cellBoardItem.GetCurrencyType();
		}

		public int GetCurrencyCost()
		{
			return cellBoardItem.GetCurrencyCost();
		}
	}
}
