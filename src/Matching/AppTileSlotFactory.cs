/*
 * Creates board slots from a prefab under a shared parent found in the scene by name, and lets
 * callers show, hide or tear down that parent's slots. The prefab is loaded once and cached
 * statically, while the parent is looked up on first use.
 */
using Belsavel.Puzzle;
using UnityEngine;

namespace Belsavel.Game
{
	public class AppTileSlotFactory : ITileSlotFactory
	{
		private Transform _slotParent;
		private static Transform _tileSlotPrefab;

		public AppTileSlotFactory()
		{
		}
		
		/// <summary>
		/// The scene object named Slots must exist, or reading its transform throws.
		/// </summary>
		private Transform SlotParent
		{
			get
			{
				if (_slotParent == null)
				{
					_slotParent = GameObject.Find("Slots").transform;
				}
				
				return _slotParent;
			}
		}
		
		/// <summary>
		/// Static, so every factory instance shares the one loaded prefab.
		/// </summary>
		private static Transform TileSlotPrefab
		{
			get
			{
				if (_tileSlotPrefab == null)
				{
					_tileSlotPrefab = Resources.Load<Transform>("Prefabs/TileSlot");
				}
				
				return _tileSlotPrefab;
			}
		}
		
		public ITileSlot MakeTileSlot(Vector3 worldPosition, int x, int y)
		{
			Transform t = GameObject.Instantiate(TileSlotPrefab, worldPosition, Quaternion.identity) as Transform;
			TileSlot s = t.gameObject.GetComponent<TileSlot>();
			s.X = x;
			s.Y = y;
			// Names each object by grid position; for example, x=2 and y=5 give "TileSlot (2,5)".
			t.gameObject.name = "TileSlot (" + s.X + "," + s.Y + ")";
			t.SetParent(SlotParent);
			return s;
		}
		
		public void SetActive(bool value)
		{
			// Both this and Clear read the backing field, so they do nothing until SlotParent has
			// been read once.
			if (_slotParent != null)
			{
				_slotParent.gameObject.SetActive(value);
			}
		}
		
		public void Clear()
		{
			if (_slotParent != null)
			{
				foreach (Transform slotTransform in _slotParent)
				{
					TileSlot slot = slotTransform.gameObject.GetComponent<TileSlot>();
					slot.Reset();
					// Unity defers Destroy to the end of the frame, so the children remain
					// enumerable during this loop.
					GameObject.Destroy(slotTransform.gameObject);
				}
			}
		}
	}
}
