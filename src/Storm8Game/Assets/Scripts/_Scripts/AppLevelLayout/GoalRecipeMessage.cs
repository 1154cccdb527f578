/*
 * Holds a recipe level's required count for each ingredient in tileAmounts; the copy constructor
 * gives the copy its own dictionary, though the RecipeAmountMessage keys are the same objects.
 */
using Belsavel.Levels;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class GoalRecipeMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public RecipeAmountToIntDictionaryMessage tileAmounts;

    public GoalRecipeMessage()
      : base()
    {
      tileAmounts = new RecipeAmountToIntDictionaryMessage();
    }

    public GoalRecipeMessage(GoalRecipeMessage other)
      : base()
    {
      tileAmounts = new RecipeAmountToIntDictionaryMessage(other.tileAmounts);
    }
  }
}
