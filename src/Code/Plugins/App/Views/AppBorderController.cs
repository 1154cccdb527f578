/*
 * Builds the border around the playable area from a grid of corner pieces, one per vertex of the
 * slot grid, so (Width+1) by (Height+1) pieces. SetupForLevel sets Width and Height before the
 * grid is first touched, because the lazy BorderTiles property sizes and instantiates it on first
 * access. Each vertex gets a corner mask from the normal slots around it and a material chosen by
 * level type. Clear destroys the pieces and drops the grid so the next level rebuilds it at its
 * own size.
 */
using System;
using Belsavel.Core.Protobuf;
using Belsavel.Unity;
using Belsavel.Unity.Messages;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Puzzle;
using Belsavel.Puzzle.Animation;
using Belsavel.Unity.Extensions;
using Belsavel.Unity.Utils;
using Belsavel.StaticData;
using Belsavel.Game;
using Belsavel.Levels;


namespace Belsavel.Game {
	public class AppBorderController : MonoBehaviour {

		Transform _borderTileParent;
		Transform BorderTileParent{
			get{
				if ( _borderTileParent == null ){
					// Looked up by scene object name on first use, then cached.
					_borderTileParent = GameObject.Find ("Border").transform;
				}
				return _borderTileParent;
			}
		}

		static Transform _borderTilePrefab;
		static Transform BorderTilePrefab{
			get{
				if (_borderTilePrefab == null) {
					_borderTilePrefab = Resources.Load<Transform>("Prefabs/TileBorder");
				}
				return _borderTilePrefab;
			}
		}

		[SerializeField] int _width;
		public int Width{ get { return _width; } set { _width = value; } }
		[SerializeField] int _height;
		public int Height{ get { return _height; } set { _height = value; } }

		Vector3 _worldOffset = new Vector3(
			-4.5f + AppBoardController.board_offset.x,
			-4.5f + AppBoardController.board_offset.y,
			0f);

		BorderTile[,] _borderTiles;
		BorderTile[,] BorderTiles{
			get{
				if (_borderTiles == null) {
					// Sized from Width and Height at first access; later size changes take effect
					// only after Clear.
					_borderTiles = new BorderTile[Height+1, Width+1];
					for ( int y = 0; y <= Height; y++ ){
						for (int x = 0; x <= Width; x++){
							_borderTiles[y, x] = MakeBorderTile(x, y);
						}
					}
				}
				return _borderTiles;
			}
		}


		public void SetupForLevel(ILevelDataMessage levelData, IPuzzleBoard board){
			AppLevelDataMessage appLevelData = (AppLevelDataMessage)levelData;
 
			Width = board.Width;
			Height = board.Height;


			// Each normal slot sets a different corner bit on each of its four vertices, indexed
			// [y, x]. Example: slots at (0,0) and (1,0) share vertex [0,1], which gets TopRight
			// from the first and TopLeft from the second, 3 = Right.
			int[,] tileBrdgingInfos = new int[Height + 1, Width + 1];

			foreach(AppTileSlotMessage slotMessage in appLevelData.appLevel.slots){
				int x = slotMessage.tileSlot.x;
				int y = slotMessage.tileSlot.y;
				TileSlot.Type type = slotMessage.type;
				if (type == TileSlot.Type.Normal) {
					tileBrdgingInfos[y, x] += (int)BorderTile.BorderCorner.TopLeft;
					tileBrdgingInfos[y, x + 1] += (int)BorderTile.BorderCorner.TopRight;
					tileBrdgingInfos[y + 1, x + 1] += (int)BorderTile.BorderCorner.BottomRight;
					tileBrdgingInfos[y + 1, x] += (int)BorderTile.BorderCorner.BottomLeft;
				}
			}

			string borderTileMaterialName = "border_tile_material_"+((int)appLevelData.appLevel.goal.levelType);

			int yMax = tileBrdgingInfos.GetUpperBound (0);
			int xMax = tileBrdgingInfos.GetUpperBound (1);
			// The row index goes into SetupBorderTile's x parameter first, matching the [y, x]
			// layout of BorderTiles.
			for (int i = 0; i <= yMax; i++) {
				for (int j = 0; j <= xMax; j++) {
					SetupBorderTile(i, j, borderTileMaterialName, (BorderTile.BorderDirection)tileBrdgingInfos[i, j]);
				}
			}
		}

		private BorderTile MakeBorderTile(int x, int y){
			Transform borderTileTransform = (Instantiate (BorderTilePrefab, WorldPositionFromGamePosition (x, y), Quaternion.identity)) as Transform;
			BorderTile borderTile = borderTileTransform.gameObject.GetComponent<BorderTile> ();
			borderTile.X = x;
			borderTile.Y = y;
			borderTileTransform.gameObject.name = "BorderTile (" + x + "," + y + ")";
			borderTileTransform.SetParent (BorderTileParent, false);
			return borderTile;
		}

		private void SetupBorderTile(int x, int y, string materialName, BorderTile.BorderDirection direction){
			BorderTiles [x, y].UpdateMaterial (materialName);
			BorderTiles [x, y].UpdateUVsForDirection (direction);
		}

		private void DestroyBorderTile(int x, int y){
			GameObject.Destroy (BorderTiles [x, y]);
		}

		public Vector3 WorldPositionFromGamePosition(int x, int y){
			// Y is flipped so row 0 is drawn at the top: with Height 9, row 0 sits at 9 plus the
			// offset.
			return new Vector3 (x + _worldOffset.x, Height - y + _worldOffset.y, 0);
		}

		public void Clear() {
			if (_borderTiles != null) {
				int[,] tileBrdgingInfos = new int[Height + 1, Width + 1];
				int yMax = tileBrdgingInfos.GetUpperBound (0);
				int xMax = tileBrdgingInfos.GetUpperBound (1);
				for (int i = 0; i <= yMax; i++) {
					for (int j = 0; j <= xMax; j++) {
						DestroyBorderTile (i, j);
					}
				}
				_borderTiles = null;
			}
			if (_borderTileParent != null) {
				// Also destroys every remaining child of the parent object.
				foreach (Transform transform in _borderTileParent) {
					GameObject.Destroy (transform.gameObject);
				}
			}
		}
	}
}
