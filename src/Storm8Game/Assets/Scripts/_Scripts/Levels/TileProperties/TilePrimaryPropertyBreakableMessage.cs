/*
 * Describes a breakable tile by its hit count and color, compares and hashes by both, and supplies
 * boss-toss image names and a cached RecipeAmountMessage key for recipe goals.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
  [ProtoContract]
  public class TilePrimaryPropertyBreakableMessage : ProtobufMessage, IRecipeType
  {
    [ProtoMember(1)]
    public int count;

    [ProtoMember(2)]
    public Tile.Color color;

    const int NUM_COLORS = 7;
    /// <summary>
    /// Lazily filled cache holding one recipe key per color index.
    /// </summary>
    RecipeAmountMessage[] _recipeAmountMessages;

    public TilePrimaryPropertyBreakableMessage()
    {
      color = Tile.Color.None;
    }

    public TilePrimaryPropertyBreakableMessage(TilePrimaryPropertyBreakableMessage other)
    {
      color = other.color;
      count = other.count;
    }

    public RecipeAmountMessage RecipeAmountMessage
    {
      get
      {
        // The cast must fall within 0 to 6, or indexing the array throws.
        int colorIndex = (int)color;

        if (_recipeAmountMessages == null)
          _recipeAmountMessages = new RecipeAmountMessage[NUM_COLORS];

        // The cached key holds only the type and color, not the count, so tiles of one color but
        // different counts share it.
        if (_recipeAmountMessages[colorIndex] == null)
        {
          _recipeAmountMessages[colorIndex] = new RecipeAmountMessage();
          _recipeAmountMessages[colorIndex].tilePrimaryPropertyType = TilePrimaryPropertyType.Breakable;
          _recipeAmountMessages[colorIndex].tileColor = color;
        }

        return _recipeAmountMessages[colorIndex];
      }
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      TilePrimaryPropertyBreakableMessage test = obj as TilePrimaryPropertyBreakableMessage;
      if ((object)test == null)
        return false;

      if (count != test.count || color != test.color)
        return false;

      return true;
    }

    public override int GetHashCode()
    {
      int hash = 0;
      // For count 2 and a color converting to 3: 0*397^2 gives 2, then 2*397 is 794, and 794^3 is
      // 793.
      hash = (hash * 397) ^ count;
      hash = (hash * 397) ^ (System.Convert.ToInt32(color));
      return hash;
    }

    public string BossTossImage()
    {
      string image_name;
      switch (color)
      {
      case Tile.Color.Color1:
      case Tile.Color.Color2:
      case Tile.Color.Color3:
      case Tile.Color.Color4:
      case Tile.Color.Color5:
      case Tile.Color.Color6:
        // For example, count 2 with a color converting to 3 gives colbreakable_col3_2.png.
        image_name = string.Format("colbreakable_col{0}_{1}.png", (int)color, count);
        break;

      default:
        // Any other color ignores the color value: count 2 gives breakable2_texture.png.
        image_name = string.Format("breakable{0}_texture.png", count);
        break;
      }

      return image_name;
    }
  }
}
