/*
 * Game mode holding one static tile id shared by every instance.
 */
namespace Belsavel.GameModes
{
	public class WallEditMode : GameMode
	{
		public static int tileId;
	}
}
