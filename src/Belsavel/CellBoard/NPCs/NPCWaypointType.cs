/*
 * Waypoint categories an NPC can target, with None as 0.
 */
namespace Belsavel.CellBoard.NPCs
{
	public enum NPCWaypointType
	{
		None = 0,
		Pantry = 1
	}
}
