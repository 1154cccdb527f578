/*
 * Looks up wall blocks by world position, grid position or x/z pair together with a rotation. It
 * also has a projected lookup and checks wall-deco placement for a grid object.
 */
using Belsavel.Core;
using UnityEngine;

namespace Belsavel.CellBoard
{
	public interface IWallDecoDataSource
	{
		WallBlock GetWallWithCoordinates(Vector3 pos, Quaternion rotation);
		WallBlock GetWallWithCoordinates(IntVector2 gridPosition, Quaternion rotation);
		WallBlock GetWallWithCoordinates(float x, float z, Quaternion rotation);
		WallBlock GetProjectedWallWithCoordinates(Vector3 pos, Quaternion rotation);
		bool IsWallDecoPlacementValid(IGridObject gridObject);
	}
}
