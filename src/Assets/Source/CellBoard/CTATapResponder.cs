/*
 * Passes the end of a tap on its object to the assigned ICTATap delegate.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
  public class CTATapResponder : MonoBehaviour
  {
    public ICTATap OnTapDelegate;
    
    public void OnObjectTapEnded()
    {
      OnTapDelegate.OnCTATap();
    }

    public bool IsActive()
    {
      return true;
    }
  }
}
