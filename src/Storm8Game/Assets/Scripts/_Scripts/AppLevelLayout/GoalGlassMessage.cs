/*
 * Holds a glass level's target count for each ingredient plus collectiblesToAdd, a map keyed by
 * glass descriptor. Both constructors create new objects for each map, so a copied goal does not
 * share the amounts dictionary with its source.
 */
using Belsavel.Levels;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class GoalGlassMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public RecipeAmountToIntDictionaryMessage amounts;

    [ProtoMember(2)]
    public GlassDescriptorToIntDictionaryMessage collectiblesToAdd;

    public GoalGlassMessage()
      : base()
    {
      amounts = new RecipeAmountToIntDictionaryMessage();
      collectiblesToAdd = new GlassDescriptorToIntDictionaryMessage();
    }

    public GoalGlassMessage(GoalGlassMessage other)
      : base()
    {
      amounts = new RecipeAmountToIntDictionaryMessage(other.amounts);
      collectiblesToAdd = new GlassDescriptorToIntDictionaryMessage(other.collectiblesToAdd);
    }
  }
}
