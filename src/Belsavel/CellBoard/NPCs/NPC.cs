using System;
using UnityEngine;

namespace Belsavel.CellBoard.NPCs
{
	public class NPC : MonoBehaviour
	{
		public static event Action<GameObject> NPCDeSpawned = delegate {};
		public static event Action<NPC> GameObjectDestroyedEvent = delegate {};

		void OnDisable()
		{
			NPCDeSpawned(gameObject);
		}

		void OnDestroy()
		{
			GameObjectDestroyedEvent(this);
		}
	}
}
