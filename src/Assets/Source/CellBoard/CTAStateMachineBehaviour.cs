/*
 * Animator state behaviour that gets a child named CTA under the animator's object on entering its
 * state, shows the CTA for its state name there, and positions it; on exit it hides that CTA.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
  public class CTAStateMachineBehaviour : StateMachineBehaviour 
  {
    public string ctaStateName = string.Empty;
    public bool shouldLookForAnchor;
    public Vector3 ctaOffset;

    private CTABehaviour _cta;

    public override void OnStateEnter(Animator animator, 
                                      AnimatorStateInfo stateInfo, 
                                      int layerIndex)
    {
      if (string.IsNullOrEmpty(ctaStateName))
      {
        // An empty name falls back to this behaviour's class name, and the field keeps that value
        // afterwards.
        ctaStateName = GetType().Name;
      }
      
      var ctaObject = animator.transform.AddChild("CTA");
      _cta = ctaObject.gameObject.GetOrAddComponent<CTABehaviour>();
      
      _cta.ShowCTAForState(ctaStateName);

      if (shouldLookForAnchor)
      {
        // Uses the world position of the first TransformHolder found under the animator's object;
        // without one the position is left unchanged.
        SetCTAPosition(_cta.transform, animator.gameObject);
      }
   
      // Added in local space after anchoring, so the offset shifts the CTA away from the anchor.
      _cta.transform.localPosition += ctaOffset;
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      if (_cta != null)
      {
        _cta.HideCTA();
      }
    }

    private void SetCTAPosition(Transform ctaTransform, GameObject baseParent)
    {
      if (baseParent == null)
      {
        return;
      }
      
      var transformHolder = baseParent.GetComponentInChildren<TransformHolder>();

      if (transformHolder == null)
      {
        return;
      }

      ctaTransform.position = transformHolder.transformRef.position;
    }
  }
}
