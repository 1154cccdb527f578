/*
 * The concrete expansion list whose Instance the sign and expansion behaviours query by id.
 */
using Belsavel.Core;

using UnityEngine;

namespace Belsavel.CellBoard
{
	public class SharedExpansionList : ExpansionList<IExpansionMessage, SharedExpansionList>
	{
		public SharedExpansionList() {}
	}
}
