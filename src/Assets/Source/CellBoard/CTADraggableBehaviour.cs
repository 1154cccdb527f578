/*
 * Extends the CTA so that its object forwards taps, selection and drags to the host, and its
 * hiding waits while the object is held.
 */
using UnityEngine;
using System.Collections;
using Belsavel.Core;
using Belsavel.InputHandling;

namespace Belsavel.CellBoard
{
  public class CTADraggableBehaviour : CTABehaviour 
  {
    private TappableObject _tappableObject;
    private DragForwardingObject _dragForwarder;

    protected override void SetUpCTAGameObject(GameObject ctaObject)
    {
      base.SetUpCTAGameObject(ctaObject);
      _tappableObject = _ctaObject.GetOrAddComponent<TappableObject>();
      _tappableObject.listener = gameObject;

      var selectableObject = _ctaObject.GetOrAddComponent<SelectableObject>();
      selectableObject.listener = gameObject;

      _dragForwarder = _ctaObject.GetOrAddComponent<DragForwardingObject>();
      _dragForwarder.listener = gameObject;
      _dragForwarder.enabled = false;
    }
    
    protected override void HandleCTAsDisabled()
    {
      IsVisible = false;
      // Renderers go off at once, but the object stays active until a frame ends with the tappable
      // no longer held.
      StartCoroutine(DelayedDisable());
    }

    protected override void HandleCTAsEnabled()
    {
      // Cancels a pending DelayedDisable so it cannot deactivate the object after it is reshown.
      StopAllCoroutines();
      base.HandleCTAsEnabled();
      IsVisible = true;
    }
    
    private IEnumerator DelayedDisable()
    {
      // The do-while waits for at least one frame end, even when nothing is held.
      do
      {
        yield return new WaitForEndOfFrame();
      } while (_tappableObject.IsHolding);

      base.HandleCTAsDisabled();
    }
    
    private bool IsVisible
    {
      set 
      {
        if (_ctaObject != null)
        {
          foreach (var renderer in _ctaObject.GetComponentsInChildren<Renderer>())
          {
            renderer.enabled = value;
          }
        }
      }
    }
  }

}
