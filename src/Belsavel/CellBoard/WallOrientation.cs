/*
 * Protobuf-serializable wall orientation, with X stored as 0 and Z as 1.
 */
using ProtoBuf;

namespace Belsavel.CellBoard
{
	[ProtoContract]
	public enum WallOrientation
	{
		[ProtoEnum]
		X = 0,
		[ProtoEnum]
		Z = 1
	}
}
