/*
 * Holds a drop level's target count for each ingredient plus a minAmount. The copy constructor
 * builds a new dictionary but reuses the same RecipeAmountMessage key objects, as
 * RecipeAmountToIntDictionaryMessage's copy constructor shows.
 */
using Belsavel.Levels;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class GoalDropMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public RecipeAmountToIntDictionaryMessage amounts;

    [ProtoMember(2)]
    public int minAmount;

    public GoalDropMessage()
      : base()
    {
      amounts = new RecipeAmountToIntDictionaryMessage();
    }

    public GoalDropMessage(GoalDropMessage other)
      : base()
    {
      amounts = new RecipeAmountToIntDictionaryMessage(other.amounts);
      minAmount = other.minAmount;
    }
  }
}
