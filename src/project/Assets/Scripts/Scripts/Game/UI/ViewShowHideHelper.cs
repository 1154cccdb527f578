/*
 * Drives the show and hide sequence of a view GameObject and broadcasts each stage to subscribers.
 * DoShowView attaches the view to its parent ViewManager, raises show-begin and starts a coroutine
 * that waits one frame, blocks input and hands animation to an IViewShowHideDelegate component, or
 * completes at once when there is none. DoHideView cancels a pending show, raises hide-begin, and
 * plays the delegate's hide animation or completes immediately; completion detaches the view.
 * CurrentState follows these steps, and subscribers are kept in per-interface lists.
 */
using System;                  
using UnityEngine;             
using System.Collections;      
using System.Collections.Generic;
using Belsavel.UI;

namespace Belsavel.UI {

public class ViewShowHideHelper : MonoBehaviour {

    /// <summary>
    /// States in lifecycle order: Started from Start, Showing and Idle around a show, Hiding and
    /// Hidden around a hide, Dismissed only from ViewDismiss.
    /// </summary>
    public enum ViewState {
        ViewStateStarted,
        ViewStateShowing,
        ViewStateIdle,
        ViewStateHiding,
        ViewStateHidden,
        ViewStateDismissed
    }

    /* ---------------Session Control------------------ */

    public ViewState CurrentState
    {
        get
        {
            return _currentState;
        }
    }

    /* ------------------------------------------------ */

    public void DoShowView()
    {
        // The view is attached before show-begin fires, so subscribers already see it in the
        // manager.
        if (ParentViewManager != null)
        {
            ParentViewManager.AttachView(this.gameObject);
        }
        ViewShowBegin();
        // Runs the enumerator made in Awake or by the last DoHideView; a finished enumerator does
        // nothing when started again, so a second show without a hide in between runs no show
        // step.
        StartCoroutine(_showInternalCoroutine);
    }

    public void DoHideView()
    {
        // Stopping the pending show keeps it from completing after the hide, and a fresh
        // enumerator is prepared for the next DoShowView.
        if (_showInternalCoroutine != null)
        {
            StopCoroutine(_showInternalCoroutine);
        }
        _showInternalCoroutine = ShowInternal();

        ViewHideBegin();

        // Input stays blocked after the hide; only OnShowComplete turns it back on.
        SetInteractable(false);

        //only do the animation if the view is currently in the view

        if (ViewShowHideDelegate != null && ParentViewManager != null && ParentViewManager.IsViewAttached(this.gameObject))
        {
            ViewShowHideDelegate.BeginViewDelegateHide();
        }
        else
        {
            //If the view is hidden off to the side (not attach to parent), we don't need to fire off animation
            OnHideComplete();
        }
    }

    // Subscribing to view related events
    /* ------------------------------------------------ */

    public void Subscribe(IViewEventSubscriber subscriber)
    {
        // A subscriber implementing several event interfaces is added to each matching list;
        // subscribing the same object twice adds it twice, and null matches nothing.
        if (subscriber is IViewShowBeginSubscriber)
        {
            SubscribeViewEvent<IViewShowBeginSubscriber>(subscriber);
        }

        if (subscriber is IViewShowEndSubscriber)
        {
            SubscribeViewEvent<IViewShowEndSubscriber>(subscriber);
        }

        if (subscriber is IViewHideBeginSubscriber)
        {
            SubscribeViewEvent<IViewHideBeginSubscriber>(subscriber);
        }

        if (subscriber is IViewHideEndSubscriber)
        {
            SubscribeViewEvent<IViewHideEndSubscriber>(subscriber);
        }

        if (subscriber is IViewDismissSubscriber)
        {
            SubscribeViewEvent<IViewDismissSubscriber>(subscriber);
        }
    }

    public void Unsubscribe(IViewEventSubscriber subscriber)
    {
        if (subscriber != null)
        {
            foreach (List<IViewEventSubscriber> subscribers in _subscribers.Values)
            {
                // List.Remove drops only the first occurrence, so a double subscription needs two
                // Unsubscribe calls.
                subscribers.Remove(subscriber);
            }
        }
    }

    /* ------------------ PRIVATE STUFF FOLLOWS ------------------ */

    private void Awake()
    {
        _showInternalCoroutine = ShowInternal();        
    }

    private void Start()
    {
        _currentState = ViewState.ViewStateStarted;

        // Delegate callbacks are wired only here, so the delegate component must be on the object
        // by Start for its completion to reach OnShowComplete and OnHideComplete.
        if (ViewShowHideDelegate != null)
        {
            SetupViewShowHideDelegateCallbacks();
        }
    }

    private void SetupViewShowHideDelegateCallbacks()
    {
        ViewShowHideDelegate.OnViewDelegateShowComplete= new StateEventCallback(this.OnShowComplete);
        ViewShowHideDelegate.OnViewDelegateHideComplete = new StateEventCallback(this.OnHideComplete);
    }

    IEnumerator ShowInternal()
    {

        //because unity's action is super sluggish: 
        // Showing the view would require 
        //      view instantiation (by ViewLoader) -  
        //      configurate the view (by ViewLoader) - 
        //      then show animation inside the view script (if any)
        //
        // However, Isolating  "Instantiation"  as a step 1 would introduce unexpected delay
        // between configuration and show animation - therefore making the pop-up look weird
        //
        // This line below is minimum delay to make sure view is finished the previous steps: instantiation, configuration.
        // Without this line below, you would see the view's background fill for a sec before it shows the actual content.
        yield return null;

        // Input stays off during the show animation and is enabled in OnShowComplete.
        SetInteractable(false);

        if (ViewShowHideDelegate != null)
        {
            ViewShowHideDelegate.BeginViewDelegateShow();
        }
        else
        {
            OnShowComplete();
        }
    }

    void OnShowComplete()
    {
        SetInteractable(true);

        ViewShowEnd();
        // The view name is pushed as error-reporting context on show and removed on hide, with a
        // breadcrumb for each.
        BugsnagExtensions.Instance.PushContext(this.gameObject.name);
        BugsnagExtensions.Instance.LeaveBreadcrumb("Showing: " + this.gameObject.name);
    }

    void OnHideComplete()
    {
        if (ParentViewManager != null)
        {
            ParentViewManager.DetachView(this.gameObject);
        }
        ViewHideEnd();

        BugsnagExtensions.Instance.RemoveContext(this.gameObject.name);
        BugsnagExtensions.Instance.LeaveBreadcrumb("Hide: " + this.gameObject.name);
    }

    private void SetInteractable(bool interactable) 
    {
        if (CanvasGroup)
        {
            CanvasGroup.interactable = interactable;
        }
    }

    /// <summary>
    /// Creates and stores an empty list the first time an event type is requested, so later
    /// dispatches find the key.
    /// </summary>
    private List<IViewEventSubscriber> GetViewEventSubscribers<TViewEvent>()
        where TViewEvent : IViewEventSubscriber
    {
        List<IViewEventSubscriber> subscribers;
        if (!_subscribers.TryGetValue(typeof(TViewEvent), out subscribers))
        {
            subscribers = new List<IViewEventSubscriber>();
            _subscribers.Add(typeof(TViewEvent), subscribers);
        }

        return subscribers;
    }

    private void SubscribeViewEvent<TViewEvent>(IViewEventSubscriber observer)
        where TViewEvent : IViewEventSubscriber
    {
        var subscribers = GetViewEventSubscribers<TViewEvent>();

        subscribers.Add(observer);
    }

    private void ViewShowBegin()
    {
        _currentState = ViewState.ViewStateShowing;

        List<IViewEventSubscriber> subscribers;
        if (_subscribers.TryGetValue(typeof(IViewShowBeginSubscriber), out subscribers))
        {
            // Iterating a copy lets a subscriber unsubscribe or subscribe during its callback
            // without breaking the loop.
            foreach (IViewEventSubscriber iViewEventSubscriber in subscribers.ToArray())
            {
                var subscriber = (IViewShowBeginSubscriber)iViewEventSubscriber;

                subscriber.OnViewShowBegin(this.gameObject);
            }
        }
    }

    private void ViewShowEnd()
    {
        _currentState = ViewState.ViewStateIdle;

        List<IViewEventSubscriber> subscribers;
        if (_subscribers.TryGetValue(typeof(IViewShowEndSubscriber), out subscribers))
        {
            foreach (IViewEventSubscriber iViewEventSubscriber in subscribers.ToArray())
            {
                var subscriber = (IViewShowEndSubscriber)iViewEventSubscriber;

                subscriber.OnViewShowEnd(this.gameObject);
            }
        }
    }

    private void ViewHideBegin()
    {
        _currentState = ViewState.ViewStateHiding;

        List<IViewEventSubscriber> subscribers;
        if (_subscribers.TryGetValue(typeof(IViewHideBeginSubscriber), out subscribers))
        {
            foreach (IViewEventSubscriber iViewEventSubscriber in subscribers.ToArray())
            {
                var subscriber = (IViewHideBeginSubscriber)iViewEventSubscriber;

                subscriber.OnViewHideBegin(this.gameObject);
            }
        }
    }

    private void ViewHideEnd()
    {
        _currentState = ViewState.ViewStateHidden;

        List<IViewEventSubscriber> subscribers;
        if (_subscribers.TryGetValue(typeof(IViewHideEndSubscriber), out subscribers))
        {
            foreach (IViewEventSubscriber iViewEventSubscriber in subscribers.ToArray())
            {
                var subscriber = (IViewHideEndSubscriber)iViewEventSubscriber;

                subscriber.OnViewHideEnd(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Only sets Dismissed and notifies; attachment, interactivity and coroutines are left as they
    /// are.
    /// </summary>
    public void ViewDismiss()
    {
        _currentState = ViewState.ViewStateDismissed;

        List<IViewEventSubscriber> subscribers;
        if (_subscribers.TryGetValue(typeof(IViewDismissSubscriber), out subscribers))
        {
            foreach (IViewEventSubscriber iViewEventSubscriber in subscribers.ToArray())
            {
                var subscriber = (IViewDismissSubscriber)iViewEventSubscriber;

                subscriber.OnViewDismiss(this.gameObject);
            }
        }
    }

    private void OnApplicationQuit()
    {
        // Drops all subscriber references when the application quits.
        _subscribers.Clear();
    }
    
    /// <summary>
    /// Looked up with GetComponent on every access, not cached.
    /// </summary>
    private IViewShowHideDelegate ViewShowHideDelegate
    {
        get
        {
            return gameObject.GetComponent<IViewShowHideDelegate>();
        }
    }

    private CanvasGroup CanvasGroup
    {
        get
        {
            // Cached after the first successful lookup; with no CanvasGroup, SetInteractable does
            // nothing.
            if (_canvasGroup == null && gameObject != null)
            {
                _canvasGroup = gameObject.GetComponent<CanvasGroup>();
            }

            return _canvasGroup;
        }
    }

    private ViewManager ParentViewManager
    {
        get
        {
            // Searched again on each access until a manager is found, then cached.
            if (_parentViewManager == null)
            {
                _parentViewManager = ViewManager.GetParentViewManager(transform);
            }

            return _parentViewManager;
        }
    }
        

    /// <summary>
    /// Keyed by event interface type such as IViewShowEndSubscriber, each list holding subscribers
    /// in subscription order.
    /// </summary>
    private Dictionary<Type, List<IViewEventSubscriber>> _subscribers = new Dictionary<Type, List<IViewEventSubscriber>>();
    private CanvasGroup _canvasGroup;
    private ViewManager _parentViewManager;
    private ViewState _currentState;
    private IEnumerator _showInternalCoroutine;
}

}
