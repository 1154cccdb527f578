/*
 * Holds a particle file name together with a special tile type, both set by the constructor.
 */
namespace Belsavel.Game {
public class ParticleDescriptor {
	public string fileName;
	public SpecialTileType specialTileType;

	public ParticleDescriptor (string fileName_, SpecialTileType specialTileType_)
	{
		fileName = fileName_;
		specialTileType = specialTileType_;
	}
}
}
