/*
 * Read-only lookup over the loaded coin package dictionary. Values are cast to the message type T
 * on access. Enumerating the list walks the dictionary's values.
 */
#pragma warning disable 108, 114, 219
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.CurrencyShop;
namespace Belsavel.CurrencyShop
{
	public abstract class CoinPackageList<T, S> : GameContextModel<CoinPackageDictionaryMessage, S> where T : ICoinPackageMessage where S : MonoBehaviour, IEnumerable
	{
		protected CoinPackageList()
		{
		}
		public T this[int itemId]
		{
			get
			{
				// The stored object is cast to T, so a value of another type throws
				// InvalidCastException.
				return (T)Data.data[itemId];
			}
		}
		public bool ContainsKey(int itemId)
		{
			return Data.data.ContainsKey(itemId);
		}
		/// <summary>
		/// Checks the key first and returns default(T), which is null for reference types, when the
		/// id is absent.
		/// </summary>
		public T LoadById(int itemId)
		{
			if (!Data.data.ContainsKey(itemId))
			{
				return default(T);
			}
			return this[itemId];
		}
		public IEnumerator GetEnumerator()
		{
			return CoinPackages.GetEnumerator();
		}
		public ICollection CoinPackages
		{
			get
			{
				return Data.data.Values;
			}
		}
	}
}
