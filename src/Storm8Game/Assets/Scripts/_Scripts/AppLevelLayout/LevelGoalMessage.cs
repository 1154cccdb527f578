/*
 * Groups one level's goal: levelType selects which of the four sub-goals applies, and all four are
 * created empty so that none is null after construction.
 */
using Belsavel.Levels;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class LevelGoalMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public LevelType levelType;

    [ProtoMember(2)]
    public GoalRecipeMessage recipe;

    [ProtoMember(3)]
    public GoalGlassMessage glass;

    [ProtoMember(4)]
    public GoalDropMessage drop;

    [ProtoMember(5)]
    public GoalBossMessage boss;

    public LevelGoalMessage() : base()
    {
      recipe = new GoalRecipeMessage();
      glass = new GoalGlassMessage();
      drop = new GoalDropMessage();
      boss = new GoalBossMessage();
    }

    public LevelGoalMessage(LevelGoalMessage other) : this()
    {
      levelType = other.levelType;

      // Only the sub-goal matching levelType is copied from other; the other three stay the empty
      // instances from this(), so a copy never carries data from inactive sub-goals. A level type
      // not listed here copies none of them.
      switch(levelType)
      {
      case LevelType.Glass: glass = new GoalGlassMessage(other.glass); break;
      case LevelType.Recipe: recipe = new GoalRecipeMessage(other.recipe); break;
      case LevelType.Drop: drop = new GoalDropMessage(other.drop); break;
	    case LevelType.Boss: boss = new GoalBossMessage(other.boss); break;
      }
    }
  }
}
