/*
 * Generic base for expansion lists that reads expansions from the keyed dictionary in its context
 * data.
 */
using Belsavel.Core;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public abstract class ExpansionList<TExpansionMessage, TSingleton> : GameContextModel<ExpansionDictionaryMessage, TSingleton> where TExpansionMessage : IExpansionMessage where TSingleton : MonoBehaviour
	{
		protected ExpansionList() {}
		
		public TExpansionMessage GetExpansionById(int expansionId) {
			if (!Data.data.ContainsKey(expansionId))
			{
				// An unknown id returns the default value, null for reference types, instead of
				// throwing.
				return default(TExpansionMessage);
			}
			
			return (TExpansionMessage)Data.data[expansionId];
		}

		public ICollection Expansions {
			get { 
				return Data.data.Values;
			}
		}
	}
}
