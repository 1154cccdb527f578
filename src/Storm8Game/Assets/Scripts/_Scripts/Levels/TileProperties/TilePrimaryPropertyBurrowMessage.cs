/*
 * Describes a burrow tile by state and priority, compares and hashes by both, and hands out a
 * lazily built RecipeAmountMessage key.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
  [ProtoContract]
  public class TilePrimaryPropertyBurrowMessage : ProtobufMessage, IRecipeType
  {
    [ProtoMember(1)]
    public int state;

    [ProtoMember(2)]
    public int priority;

    RecipeAmountMessage _recipeAmountMessage;

    public TilePrimaryPropertyBurrowMessage() { }

    public TilePrimaryPropertyBurrowMessage(TilePrimaryPropertyBurrowMessage other)
    {
      state = other.state;
      priority = other.priority;
    }

		public TilePrimaryPropertyBurrowMessage(int state, int priority)
		{
			this.state = state;
			this.priority = priority;
		}

    public RecipeAmountMessage RecipeAmountMessage
    {
      get
      {
        // The key sets only the Burrow type, so every burrow tile matches the same recipe entry
        // whatever its state or priority; separate instances build separate objects that still
        // compare equal.
        if (_recipeAmountMessage == null)
        {
          _recipeAmountMessage = new RecipeAmountMessage();
          _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Burrow;
        }

        return _recipeAmountMessage;
      }
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      TilePrimaryPropertyBurrowMessage test = obj as TilePrimaryPropertyBurrowMessage;
      if ((object)test == null)
        return false;

      if (state != test.state)
        return false;

      if (priority != test.priority)
        return false;

      return true;
    }

    public override int GetHashCode()
    {
      int hash = 0;
      // For state 1 and priority 2: 0*397^1 gives 1, then 1*397 is 397, and 397^2 is 399.
      hash = (hash * 397) ^ state;
      hash = (hash * 397) ^ priority;
      return hash;
    }
  }
}
