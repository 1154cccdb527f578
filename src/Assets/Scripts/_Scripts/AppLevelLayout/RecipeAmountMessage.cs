/*
 * Describes one goal ingredient by five enum fields and maps it to image and particle names.
 * Equality and hashing use all five fields, so two separately built instances with the same fields
 * find the same entry when used as keys, as in RecipeAmountToIntDictionaryMessage. IngredientImage
 * tries the primary type, then the glass type, then the slot type, and returns the first match or
 * null.
 */
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class RecipeAmountMessage : Belsavel.Core.Protobuf.ProtobufMessage
  {
    [ProtoMember(1)]
    public TilePrimaryPropertyType tilePrimaryPropertyType;

    [ProtoMember(2)]
    public Tile.Color tileColor;

    [ProtoMember(3)]
    public DropIngredientType dropIngredientType;

    [ProtoMember(4)]
    public GlassType glassType;
    
    [ProtoMember(5)]
    public TileSlotPropertyType tileSlotPropertyType;

    /// <summary>
    /// Leaves every enum at its default value of zero.
    /// </summary>
    public RecipeAmountMessage() {}

    /// <summary>
    /// Copies all five fields, so otherRecipe must be non-null.
    /// </summary>
    public RecipeAmountMessage(RecipeAmountMessage otherRecipe) : base()
    {
      tilePrimaryPropertyType = otherRecipe.tilePrimaryPropertyType;
      tileColor = otherRecipe.tileColor;
      dropIngredientType = otherRecipe.dropIngredientType;
      glassType = otherRecipe.glassType;
      tileSlotPropertyType = otherRecipe.tileSlotPropertyType;
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      RecipeAmountMessage other = obj as RecipeAmountMessage;

      if ((object)other == null)
        return false;

      // Matching properties
      if (tilePrimaryPropertyType != other.tilePrimaryPropertyType)
        return false;

      if (tileColor != other.tileColor)
        return false;

      if (dropIngredientType != other.dropIngredientType)
        return false;

      if (glassType != other.glassType)
        return false;

      if (tileSlotPropertyType != other.tileSlotPropertyType)
        return false;

      return true;
    }

    public override int GetHashCode()
    {
      int hash = 0;
      // Each step multiplies the running hash by 397 and XORs in the next field: if tileColor
      // converts to 1 and the other four fields to 0, the steps give 0, 1, 397, 157609 and
      // 62570773. Larger values wrap in the default unchecked context.
      hash = (hash * 397) ^ System.Convert.ToInt32(tilePrimaryPropertyType);
      hash = (hash * 397) ^ System.Convert.ToInt32(tileColor);
      hash = (hash * 397) ^ System.Convert.ToInt32(dropIngredientType);
      hash = (hash * 397) ^ System.Convert.ToInt32(glassType);
      hash = (hash * 397) ^ System.Convert.ToInt32(tileSlotPropertyType);
      return hash;
    }

    public string IngredientImage()
    {
      // The primary type wins, so a message with both a matched primary type and a glass type gets
      // the primary image.
      switch (tilePrimaryPropertyType)
      {
      case TilePrimaryPropertyType.Breakable:
        return TilePrimaryPropertyBreakable.IngredientImage(tileColor);
      case TilePrimaryPropertyType.Chargeable:
        return TilePrimaryPropertyChargeable.IngredientImage();
      case TilePrimaryPropertyType.Colored:
        return TilePrimaryPropertyColored.IngredientImage(tileColor);
      case TilePrimaryPropertyType.Deadweight:
        return TilePrimaryPropertyDeadweight.IngredientImage();
      case TilePrimaryPropertyType.DropIngredient:
        return TilePrimaryPropertyDropIngredient.IngredientImage(dropIngredientType);
      case TilePrimaryPropertyType.Splitter:
        return TilePrimaryPropertySplitter.IngredientImage();
      case TilePrimaryPropertyType.Spreadable:
		    return TilePrimaryPropertySpreadable.IngredientImage();
      case TilePrimaryPropertyType.SpreadablePlus:
        return TilePrimaryPropertySpreadablePlus.IngredientImage();
			case TilePrimaryPropertyType.Burrow:
				return TilePrimaryPropertyBurrow.IngredientImage();
      }

      // Reached only when the primary type matched none of the cases above.
      switch (glassType)
      {
      case GlassType.Rectangle:
		    return "collectible_rectangle_fly.png";
      case GlassType.Square:
		    return "collectible_square_fly.png";
      }

      // Slot types other than Trapped and WallRight fall through to null.
      switch (tileSlotPropertyType)
      {
      case TileSlotPropertyType.Trapped:
        return TileSlotPropertyTrapped.IngredientImage();
      case TileSlotPropertyType.WallRight:
        return TileSlotPropertyWall.IngredientImage();
      }

      return null;
    }

    public string IngredientImageUI()
    {
      // Only the glass types have a separate UI image; every other ingredient gets null.
      switch(glassType)
      {
      case GlassType.Rectangle:
        return "collectible_rectangle_ui.png";
      case GlassType.Square:
        return "collectible_square_ui.png";
      }

      return null;
    }

    public string LandingParticleName()
    {
      // Only Colored and DropIngredient pick a specific name from the color or the ingredient
      // type; unmatched colors, other drop types and every other primary type fall back to
      // COLLECT_SPLASH_0.
      switch (tilePrimaryPropertyType)
      {
      case TilePrimaryPropertyType.Colored:
        {
          switch (tileColor)
          {
          case Tile.Color.Color1:
            return "COLLECT_SPLASH_1";
          case Tile.Color.Color2:
            return "COLLECT_SPLASH_2";
          case Tile.Color.Color3:
            return "COLLECT_SPLASH_3";
          case Tile.Color.Color4:
            return "COLLECT_SPLASH_4";
          case Tile.Color.Color5:
            return "COLLECT_SPLASH_5";
          case Tile.Color.Color6:
            return "COLLECT_SPLASH_6";
          default:
            break;
          }
        }
        // Leaves the outer switch so that an unmatched color reaches the fallback return.
        break;

      case TilePrimaryPropertyType.DropIngredient:
        {
          switch (dropIngredientType)
          {
          case DropIngredientType.Type1:
            return "drop_ingredient1_collect";
          case DropIngredientType.Type2:
            return "drop_ingredient2_collect";
          case DropIngredientType.Type3:
            return "drop_ingredient3_collect";
          case DropIngredientType.Type4:
            return "drop_ingredient4_collect";
          }
        }
        break;
      }

      return "COLLECT_SPLASH_0";
    }
  }
}
