/*
 * Draws one corner piece of the board border by pointing a quad's texture coordinates at one cell
 * of a 4×4 atlas. A four-bit corner mask records which neighbouring slots are playable;
 * BorderDirection names each of the 16 masks and uvMap gives each its cell. UpdateUVsForDirection
 * swaps in a copied quad mesh with new UVs, and UpdateMaterial sets the material.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using UnityEngine;


namespace Belsavel.Game {
	public class BorderTile : MonoBehaviour {

		[Flags]
		public enum BorderCorner {
			None		= 0,
			TopLeft		= 1 << 0,
			TopRight	= 1 << 1,
			BottomRight	= 1 << 2,
			BottomLeft	= 1 << 3
		}

		/// <summary>
		/// Null (-1) is not a mask; it is the starting state, so the first update always applies.
		/// </summary>
		public enum BorderDirection {
			Null		= -1,
			None 		= 0,
			UpRight 	= BorderCorner.TopLeft,
			RightDown 	= BorderCorner.TopRight,
			Right 		= BorderCorner.TopLeft | BorderCorner.TopRight,
			DownLeft 	= BorderCorner.BottomRight,
			DownRightUpLeft = BorderCorner.TopLeft | BorderCorner.BottomRight,
			Down 		= BorderCorner.TopRight | BorderCorner.BottomRight,
			DownRight 	= BorderCorner.TopLeft | BorderCorner.TopRight | BorderCorner.BottomRight,
			LeftUp 		= BorderCorner.BottomLeft,
			Up 			= BorderCorner.TopLeft | BorderCorner.BottomLeft,
			RightUpLeftDown = BorderCorner.TopRight | BorderCorner.BottomLeft, 
			RightUp 	= BorderCorner.TopLeft | BorderCorner.TopRight | BorderCorner.BottomLeft, 
			Left		= BorderCorner.BottomLeft | BorderCorner.BottomRight, 
			UpLeft 		= BorderCorner.TopLeft | BorderCorner.BottomLeft | BorderCorner.BottomRight, 
			LeftDown 	= BorderCorner.TopRight | BorderCorner.BottomLeft | BorderCorner.BottomRight, 
			Fill 		= BorderCorner.TopLeft | BorderCorner.TopRight | BorderCorner.BottomRight | BorderCorner.BottomLeft
		}

		/// <summary>
		/// Each rect covers a quarter of the texture in width and height; None and Fill map to the
		/// same cell.
		/// </summary>
		public static Dictionary<int, Rect> uvMap = new Dictionary<int, Rect>{
			{(int)BorderDirection.None, new Rect(0.25f, 0.5f, 0.25f, 0.25f)},
			{(int)BorderDirection.UpRight, new Rect(0f, 0.75f, 0.25f, 0.25f)},
			{(int)BorderDirection.RightDown, new Rect(0.5f, 0.75f, 0.25f, 0.25f)},
			{(int)BorderDirection.Right, new Rect(0.25f, 0.75f, 0.25f, 0.25f)},
			{(int)BorderDirection.DownLeft, new Rect(0.5f, 0.25f, 0.25f, 0.25f)},
			{(int)BorderDirection.DownRightUpLeft, new Rect(0.75f, 0.5f, 0.25f, 0.25f)},
			{(int)BorderDirection.Down, new Rect(0.5f, 0.5f, 0.25f, 0.25f)},
			{(int)BorderDirection.DownRight, new Rect(0.5f, 0f, 0.25f, 0.25f)},
			{(int)BorderDirection.LeftUp, new Rect(0f, 0.25f, 0.25f, 0.25f)},
			{(int)BorderDirection.Up, new Rect(0f, 0.5f, 0.25f, 0.25f)},
			{(int)BorderDirection.RightUpLeftDown, new Rect(0.75f, 0.75f, 0.25f, 0.25f)},
			{(int)BorderDirection.RightUp, new Rect(0.75f, 0f, 0.25f, 0.25f)},
			{(int)BorderDirection.Left, new Rect(0.25f, 0.25f, 0.25f, 0.25f)},
			{(int)BorderDirection.UpLeft, new Rect(0.25f, 0f, 0.25f, 0.25f)},
			{(int)BorderDirection.LeftDown, new Rect(0f, 0f, 0.25f, 0.25f)},
			{(int)BorderDirection.Fill, new Rect(0.25f, 0.5f, 0.25f, 0.25f)}
		};

		Mesh _mesh;
		Mesh QuadMesh{
			get{
				if (_mesh == null) {
					// Gets the built-in quad's mesh by creating a temporary primitive, copying its
					// mesh and destroying the primitive; cached per component.
					GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
					_mesh = GameObject.Instantiate<Mesh> (go.GetComponentInChildren<MeshFilter> ().mesh);
					GameObject.Destroy(go);                   
				}
				return _mesh;
			}
		}

		MeshRenderer _renderer;
		MeshRenderer Renderer {
			get{
				if ( _renderer == null && gameObject != null ){
					_renderer = gameObject.GetComponentInChildren<MeshRenderer> ();
				}
				return _renderer;
			}
		}

		BorderDirection _direction = BorderDirection.Null;

		public int X{ get; set; }
		public int Y{ get; set; }


		public void UpdateUVsForDirection(BorderDirection direction){
			// An unchanged direction returns early without allocating a mesh; the stored direction
			// is updated even when the map has no entry.
			if (_direction != direction) {
				_direction = direction;
			} else {
				return;
			}
			if ( !uvMap.ContainsKey((int)direction) ){
				return;
			}
			Rect uvs = uvMap [(int)direction];
			// Works on a fresh copy so the cached quad stays untouched. The four UVs are the
			// rect's corners ordered bottom-left, top-right, bottom-right, top-left.
			Mesh mesh = Instantiate<Mesh> (QuadMesh); 
			mesh.uv = new Vector2[]{
				new Vector2 (uvs.x, uvs.y),
				new Vector2 (uvs.x + uvs.width, uvs.y + uvs.height), 
				new Vector2 (uvs.x + uvs.width, uvs.y), 
				new Vector2 (uvs.x, uvs.y + uvs.height)};
			gameObject.GetComponentInChildren<MeshFilter> ().mesh = mesh;
		}


		public void UpdateMaterial(string materialName){
			if (Renderer == null) {
				return;
			}
			MaterialLoader.LoadMaterialOnObjectWithRenderer (gameObject, materialName, Renderer);
		}
	}
}
