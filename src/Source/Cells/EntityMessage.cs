/*
 * Holds an entity message; InitWithMessage is the only way to set it.
 */
using UnityEngine;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	public class EntityBehaviour : MonoBehaviour
	{
		public EntityMessage EntityMessage { get; private set; }
		
		public void InitWithMessage (EntityMessage entityMessage)
		{
			EntityMessage = entityMessage;
		}
	}
}
