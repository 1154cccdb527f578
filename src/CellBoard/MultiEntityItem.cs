using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Items;

namespace Belsavel.CellBoard
{
	/**
	 * Adds an entity to the parent cell.
	 * This component should listen to cells/cellItems that are instantiated, attaching the entity to the CellItem
	 * so that it can be found an manipulated later.
	 */
	public class MultiEntityItem : MonoBehaviour
	{
		private Cell 		_cell;
		public 	Action		EntityItemsLoaded 	= delegate(){};

		private Cell Cell {
			get {
				// The component is fetched lazily and fetched again after Unity reports the cached
				// one destroyed.
				if (_cell == null) {
					_cell = gameObject.GetComponent<Cell>();
				}
				return _cell;
			}
		}

		public Dictionary<int,EntityBehaviour> EntityMap		{get;private set;}

		void Awake() {
			if (Cell != null) {
				// Without a Cell on this object, no load event is ever handled.
				Cell.CellItemLoaded += new Cell.CellCallback(HandleCellItemLoaded);
			}
		}

		void OnDestroy() {
			if (Cell != null) {
				// A new delegate with the same target and method compares equal, so this removes
				// the handler added in Awake.
				Cell.CellItemLoaded -= new Cell.CellCallback(HandleCellItemLoaded);
			}
		}

		public void InitializeWithEntities(EntityMessage[] entities) {
			HashSet<int> usedEntityIds = new HashSet<int>();

			foreach (EntityMessage entityMessage in entities) {
				usedEntityIds.Add(entityMessage.entityId);
			}

			// Entities whose id is missing from the new message list are destroyed. Destroy is
			// deferred, so the dictionary is not changed while its keys are enumerated.
			if (EntityMap != null) {
				// Remove entities that don't exist.
				foreach (int entityId in EntityMap.Keys) {
					if (!usedEntityIds.Contains(entityId)) {
						GameObject.Destroy(EntityMap[entityId].gameObject);
					}
				}
			}

			// Create new entities.

			var oldEntityMap = EntityMap;
			// Surviving ids keep their existing behaviour; only ids not seen before get a new
			// object.
			EntityMap = new Dictionary<int, EntityBehaviour>();

			foreach (EntityMessage entityMessage in entities) {
				if (oldEntityMap == null || !oldEntityMap.ContainsKey(entityMessage.entityId)) {

					GameObject entityItem = null;
					EntityBehaviour entityBehaviour = null;

					// A missing prefab still yields an empty GameObject, so every listed id ends
					// up with an entity.
					UnityEngine.Object entityPrefab = Resources.Load(entityMessage.archetypePrefabName);

					if (entityPrefab != null) {
						entityItem = (GameObject)Instantiate(entityPrefab, gameObject.transform.position, gameObject.transform.rotation);
					} else {
						entityItem = new GameObject();
						entityItem.transform.position = gameObject.transform.position;
						entityItem.transform.rotation = gameObject.transform.rotation;
					}

					// Entities live under this object, so they go with it when it is destroyed.
					entityItem.transform.parent = gameObject.transform;

					entityBehaviour = entityItem.GetOrAddComponent<EntityBehaviour>();
					entityBehaviour.InitWithMessage(entityMessage);

					EntityMap[entityMessage.entityId] = entityBehaviour;
				} else {
					EntityMap[entityMessage.entityId] = oldEntityMap[entityMessage.entityId];
				}
			}
		}

		private void HandleCellItemLoaded(Cell sender) {

			CellItem cellItem = sender.item;

			// Requires InitializeWithEntities to have run first; EntityMap is null until then.
			foreach (int key in EntityMap.Keys) {
				EntityBehaviour entityBehaviour = EntityMap[key];

				// For each entity check for a child in the prefab and attach it to the entityItem transform.
				GameObject entityFromTile = cellItem.gameObject.FindRecursively("entity_" + key);

				// Copy things from the cell entity to our entity 
				if (entityFromTile != null) {
					Collider origCollider = entityFromTile.GetComponent<Collider>();

					if (origCollider != null) {
						PrefabMerge.CopyComponent<Collider>(origCollider, entityBehaviour.gameObject);
						// The collider is copied to the entity and disabled on the tile, so only
						// the entity's copy takes hits.
						origCollider.enabled = false;

						// These need to be copied so that the placement of the entity is done correctly, since we want the entity
						// itself to retain its higher level info.
						entityBehaviour.transform.position = origCollider.gameObject.transform.position;
						entityBehaviour.transform.rotation = origCollider.gameObject.transform.rotation;
						// lossyScale is assigned as localScale. This reproduces the tile's world
						// scale only while the entity's parents are unscaled.
						entityBehaviour.transform.localScale = origCollider.gameObject.transform.lossyScale;
					} 

					// Move the named children from the cell's entity to our entity.
					foreach (string s in entityBehaviour.EntityMessage.gameObjectNamesToCopy) {
						Transform currentChild = entityBehaviour.transform.FindChild(s);
						Transform childInCell = entityFromTile.transform.FindChild(s);

						// If the new entity lacks a child with this name, move the one from the cell over; otherwise destroy the one in the cell.
						if (childInCell != null) {
							if (currentChild == null) {
								// Reparenting moves the child out of the tile and into the entity.
								childInCell.parent = entityBehaviour.transform;
							} else {
								GameObject.Destroy(childInCell.gameObject);
							}

						}
					}
				}
			}

			// Raised once, after every entity has been handled.
			EntityItemsLoaded();
		}
	}
}
