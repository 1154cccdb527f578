/*
 * Shows one call-to-action object per host for a named state. The state name is looked up for a
 * prefab name, a PrefabLoader component added to the host loads it, and the result is parented
 * under a container child or the host itself. A static flag and two static events let every
 * instance be hidden or reshown at once. Each instance subscribes while showing and unsubscribes
 * on hide or destroy.
 */
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
  public class CTABehaviour : MonoBehaviour 
  {
    public const string kCTAContainerName = "CTAContainer";

    public static event System.Action CTAsDisabled = delegate {};
    public static event System.Action CTAsEnabled = delegate {};

    protected GameObject _ctaObject;
    private string _currentCTAState;
    private string _prefabName;

    private PrefabLoader _instantiator;

    /// <summary>
    /// Shared by every instance; while set, ShowCTAForState records the state but builds nothing,
    /// and a finished load discards its object.
    /// </summary>
    private static bool _disabled;
    
    public static void DisableCTAs()
    {
      _disabled = true;
      CTAsDisabled();
    }
    
    public static void EnableCTAs()
    {
      _disabled = false;
      CTAsEnabled();
    }
    
    private void OnDestroy()
    {
      RemoveListeners();
      Destroy(_instantiator);
      Destroy(_ctaObject);
    }

    public void ShowCTAForState(string stateName)
    {
      // Subscribing here means a CTA requested while disabled still hears EnableCTAs and gets
      // built then.
      AddListeners();
      
      if (!string.IsNullOrEmpty(_currentCTAState) && _ctaObject != null)
      {
        Destroy(_ctaObject);
        _ctaObject = null;
      }
      
      if (_instantiator != null)
      {
        _instantiator.StopAllCoroutines();
      }

      // The state is stored even when disabled or when the lookup fails, so RefreshContainer and
      // HandleCTAsEnabled can retry it later.
      _currentCTAState = stateName;

      if (_disabled)
      {
        return;
      }

      if (!string.IsNullOrEmpty(_currentCTAState))
      {
        _prefabName = CTAInfo.Instance.PrefabNameForState(_currentCTAState);
        // A state with no mapped prefab shows nothing.
        if (_prefabName == null)
        {
          return;
        }
        ConstructGameObject();
      }
    }

    public void RefreshContainer()
    {
      // With no object yet, for example after a disabled show, this re-runs the whole show path
      // for the stored state; a null or empty state builds nothing.
      if (_ctaObject == null)
      {
        ShowCTAForState(_currentCTAState);
        return;
      }

      // The container is searched anywhere below the host; if it is absent, the object is parented
      // directly to the host.
      var containerTransform = transform.FindRecursively(kCTAContainerName);
      
      if (containerTransform != null)
      {
        _ctaObject.transform.parent = containerTransform;
        return;
      }
      
      _ctaObject.transform.parent = transform;
    }
    
    public void HideCTA()
    {
      RemoveListeners();

      if (_instantiator != null)
      {
        _instantiator.StopAllCoroutines();
      }
      
      _currentCTAState = null;
      _prefabName = null;
      Destroy(_ctaObject);
      _ctaObject = null;
    }
    
    private void AddListeners()
    {
      // Removing first keeps repeated ShowCTAForState calls from stacking duplicate handlers on
      // the static events.
      RemoveListeners();

      CTAsEnabled += HandleCTAsEnabled;
      CTAsDisabled += HandleCTAsDisabled;
    }
    
    private void RemoveListeners()
    {
      CTAsEnabled -= HandleCTAsEnabled;
      CTAsDisabled -= HandleCTAsDisabled;
    }

    protected virtual void HandleCTAsDisabled()
    {
      if (_ctaObject == null)
        return;
      
      _ctaObject.SetActive(false);
    }
    
    protected virtual void HandleCTAsEnabled()
    {
      if (_ctaObject == null)
      {
        ShowCTAForState(_currentCTAState);
        return;
      }
      
      _ctaObject.SetActive(true);
    }
    
    protected virtual void SetUpCTAGameObject(GameObject ctaObject)
    {
      _ctaObject = ctaObject;
      
      RefreshContainer();
    }
    
    private void ConstructGameObject()
    {
      if (gameObject == null)
        return;

      if (_instantiator == null)
      {
        _instantiator = gameObject.AddComponent<PrefabLoader>();
      }
      _instantiator.InstantiateObject(_prefabName, (newObject) =>
      { 
        // Checked again because CTAs may have been disabled or this component deactivated during
        // the load; then the new object is destroyed instead of shown.
        if (!_disabled && isActiveAndEnabled)
        {
          SetUpCTAGameObject(newObject);
        }
        else
        {
          Destroy(newObject);
        }
        // The loader is removed after each completed load, so the next ConstructGameObject adds a
        // fresh one.
        Destroy(_instantiator);
        _instantiator = null;
      });
    }
  }
}
