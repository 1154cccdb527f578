/*
 * Shows an edit menu while the game mode chosen in the inspector, any GameMode subclass, is the
 * current one. The menu is labelled with the tile being placed and how many of that tile are in
 * storage. Update polls the manager every frame, and Done disables the chosen mode.
 */
using TypeReferences;
using UnityEngine;
using UnityEngine.UI;
using Belsavel.CellBoard;
using Belsavel.Items;

namespace Belsavel.GameModes
{
	public class EditModeView : MonoBehaviour
	{
		[ClassExtends(typeof(GameMode))]
		public ClassTypeReference gameMode;
		public GameObject menu;
		public Text label;

		void Awake()
		{
			menu.SetActive(false);
		}

		void Update()
		{
			// IsInstanceOfType also matches subclasses of the chosen type.
			bool current = GameModeManager.IsInstantiated() && gameMode.Type.IsInstanceOfType(GameModeManager.Instance.CurrentGameMode);
			if (current)
			{
				// Any mode other than GroundEditMode takes its tile id from WallEditMode.
				int tileId = gameMode.Type == typeof(GroundEditMode) ? GroundEditMode.tileId : WallEditMode.tileId;
				ICellBoardItemMessage tile = CellBoardItemList.Instance.LoadById(tileId);
				// Falls back to "item <id>" when the item list has no entry for the id.
				label.text = "Tap to place " + (tile != null ? tile.BaseItem.name : "item " + tileId) + ", " + BoardStorageManager.Instance.GetNumberInStorage(tileId) + " in storage";
			}
			// SetActive is called only when the state actually changes.
			if (menu.activeSelf != current)
			{
				menu.SetActive(current);
			}
		}

		public void Done()
		{
			GameModeManager.Instance.DisableGameMode(gameMode.Type);
		}
	}
}
