/*
 * Variant of the CTA that makes its object tappable and routes taps to a delegate given along with
 * the state.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
  public class CTATappableBehaviour : CTABehaviour
  {
    private ICTATap _tapDelegate;

    public float tapDetectionSize = 0.4f;
    
    public void ShowTappableCTAForState(string stateName, ICTATap del)
    {
      // Stored before showing because the responder is wired only once the load finishes.
      _tapDelegate = del;
      ShowCTAForState(stateName);
    }
    
    protected override void SetUpCTAGameObject(GameObject ctaObject)
    {
      base.SetUpCTAGameObject(ctaObject);
      
      _ctaObject.GetOrAddComponent<InputHandling.TappableObject>();
      var collider = _ctaObject.GetComponent<BoxCollider>();

      if (collider == null)
      {
        // Sized only when newly added; with the default 0.4 the box is 0.4 on each side, centred
        // 0.4 up, so its base sits at 0.2.
        collider = _ctaObject.AddComponent<BoxCollider>();

        collider.size = Vector3.one * tapDetectionSize;
        collider.center = Vector3.up * tapDetectionSize;
      }

      var responder = Core.GameObjectExtensions.GetOrAddComponent<CTATapResponder>(ctaObject);
      responder.OnTapDelegate = _tapDelegate;
    }
  }
}
