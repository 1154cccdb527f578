/*
 * Keeps ingredient counts in data and mirrors them into the keys and values arrays for
 * serialization, dropping any entry whose count is not positive in both directions.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using ProtoBuf;

namespace Belsavel.Game
{
  [Belsavel.Core.Protobuf.ProtoContractTemplate]
  public class RecipeAmountToIntDictionaryMessage : ProtobufDictionary<RecipeAmountMessage, int>
  {
    public RecipeAmountToIntDictionaryMessage() : base() {}

    public RecipeAmountToIntDictionaryMessage(RecipeAmountToIntDictionaryMessage other) : base()
    {
      data = new Dictionary<RecipeAmountMessage, int>(other.data);
    }

    protected void AfterProtobufDeserialize()
    {
      data.Clear();

      if (keys == null || values == null)
        return;

      // Arrays of different lengths are cut to the shorter one; with 3 keys and 2 values, only the
      // first two pairs are read.
      int count = System.Math.Min(keys.Length, values.Length);

      for (int n=0; n<count; n++)
      {
        if (values[n] > 0)
          data.Update(keys[n], values[n]);
      }

      data.CopyTo(out keys, out values);
    }

    protected void BeforeProtbufSerialize()
    {
      // The keys are gathered first because removing from a Dictionary while enumerating it
      // throws.
      List<RecipeAmountMessage> itemsToRemove = new List<RecipeAmountMessage>();

      foreach (KeyValuePair<RecipeAmountMessage, int> pair in data)
      {
        if (pair.Value <= 0)
          itemsToRemove.Add(pair.Key);
      }

      foreach(RecipeAmountMessage itemToRemove in itemsToRemove)
      {
        data.Remove(itemToRemove);
      }

      data.CopyTo(out keys, out values);
    }
  }
}
