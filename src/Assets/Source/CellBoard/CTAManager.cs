/*
 * Maps a CTA state name to a prefab name from the model's data, returning null for unmapped
 * states.
 */
using Belsavel.Core;

namespace Belsavel.CellBoard
{
  public class CTAInfo : GameContextModel<CTAInfoMessage, CTAInfo> 
  {
    public string PrefabNameForState(string stateName)
    {
      string prefabName = null;
      Data.data.TryGetValue(stateName, out prefabName);
      return prefabName;
    }
  }
}
