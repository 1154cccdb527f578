/*
 * Singleton that decides which tutorial may play, runs it and keeps the user's progress in step
 * with the game context and the server. PlayTutorial checks the gates, loads the tutorial from a
 * list model that is rebuilt when the context updates its tutorial key, and either resumes from
 * the saved step or starts fresh. Events from the playing tutorial update a progress model that
 * queues and flushes change events, then are raised again as static events. InitGameContextModel
 * creates both models, so it must run before any play.
 */
using Belsavel.Core;
using Belsavel.Core.Coroutines;
using Belsavel.Core.API;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.Tutorials;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Belsavel.Tutorials
{
  public class TutorialManager : Singleton<TutorialManager>, IGameContextModel
  {
    /// <summary>
    /// Each event starts with an empty handler, so raising it never meets a null delegate.
    /// </summary>
    public static event System.Action<int, int> TutorialAdvancedToStep = (a, b) => { };
    public static event System.Action<int> TutorialComplete = (a) => { };
    public static event System.Action<int> TutorialSkipped = (a) => { };

    /// <summary>
    /// Kept non-null when no tutorial runs, so members are called on it without null checks.
    /// </summary>
    private ITutorial _currentTutorial = new NullTutorial();
    private TutorialListModel _tutorialListModel;
    private UserProgressMapModel _userProgressMapModel;

    public bool disableTutorials;

    /// <summary>
    /// The GC processing after the API request is (probably) playing back our system change event messages.
    /// In this system, we grab the ID of the tutorial that we're going into, and it's stored in this tempporary variable
    /// for the edge case that the POST fails. If the POST fails, we clear the current tutorial. This means that we
    /// should wait for the syncOnce to complete, then auto-complete the tutorial we were doing due to the POST error.
    /// </summary>
    private int? _autocompleteTutorialIdAfterSyncError;

    public bool PlayTutorial(int tutorialId)
    {
      // A recorded sync error for this id turns the request into a skip. A skipped change event is
      // queued but not flushed here, the marker is cleared so the next request plays normally, and
      // false is returned; local progress is left as it was.
      if (_autocompleteTutorialIdAfterSyncError != null &&
          _autocompleteTutorialIdAfterSyncError.Value == tutorialId)
      {
        var message = new TutorialSkippedChangeEventMessage(tutorialId);
        ChangeEventController.Instance.AddChangeEvent(message);
        _autocompleteTutorialIdAfterSyncError = null;
        return false;
      }

      if (!CanPlayTutorial(tutorialId))
      {
        return false;
      }

      // Listeners are attached only after the gates pass, so a refused request leaves the current
      // tutorial in place.
      _currentTutorial = _tutorialListModel.LoadById(tutorialId);
      AddListeners();

      // Example: a saved record {Started, step 4} resumes through PlayFromStep(4) and returns its
      // result; any other state starts from the beginning and returns true.
      if (_userProgressMapModel.IsUserInTutorial(tutorialId))
      {
        int stepId = _userProgressMapModel.StepIdForTutorial(tutorialId);
        return _currentTutorial.PlayFromStep(stepId);
      }
      else
      {
        _currentTutorial.Play();
        return true;
      }
    }

    /// <summary>
    /// Gates in order: another tutorial already playing, an id missing from the loaded list, a
    /// tutorial already completed or skipped, and the disable flag. Any one of them returns false.
    /// </summary>
    bool CanPlayTutorial(int tutorialId)
    {
      if (IsUserInTutorial())
      {
        return false;
      }

      if (!_tutorialListModel.TutorialExists(tutorialId))
      {
        return false;
      }

      if (_userProgressMapModel.HasUserCompletedTutorial(tutorialId))
      {
        return false;
      }

      if (disableTutorials)
      {
        return false;
      }

      return true;
    }

    public bool IsUserInTutorial()
    {
      return _currentTutorial.IsPlaying();
    }

    void AddListeners()
    {
      _currentTutorial.TutorialAdvancedToStep += HandleTutorialAdvancedToStep;
      _currentTutorial.TutorialComplete += HandleTutorialComplete;
      _currentTutorial.TutorialSkipped += HandleTutorialSkipped;
    }

    void RemoveListeners()
    {
      _currentTutorial.TutorialAdvancedToStep -= HandleTutorialAdvancedToStep;
      _currentTutorial.TutorialComplete -= HandleTutorialComplete;
      _currentTutorial.TutorialSkipped -= HandleTutorialSkipped;
    }

    /// <summary>
    /// Local progress already holds the new step as Started, and has been flushed, by the time
    /// static listeners run.
    /// </summary>
    void HandleTutorialAdvancedToStep(ITutorial tutorial, ITutorialStep step)
    {
      _userProgressMapModel.UpdateTutorialProgress(tutorial.TutorialId, step.StepId);
      TutorialAdvancedToStep(tutorial.TutorialId, step.StepId);
    }

    /// <summary>
    /// Records the skip and resets the current tutorial, then raises the event with the id taken
    /// from the argument, because the field no longer holds it.
    /// </summary>
    void HandleTutorialSkipped(ITutorial tutorial)
    {
      _userProgressMapModel.SetTutorialSkipped(tutorial.TutorialId);
      _currentTutorial = new NullTutorial();
      RemoveListeners();
      TutorialSkipped(tutorial.TutorialId);
    }

    /// <summary>
    /// Same sequence as the skip handler, but it stores Completed and raises TutorialComplete.
    /// </summary>
    void HandleTutorialComplete(ITutorial tutorial)
    {
      _userProgressMapModel.SetTutorialComplete(tutorial.TutorialId);
      _currentTutorial = new NullTutorial();
      RemoveListeners();
      TutorialComplete(tutorial.TutorialId);
    }

    void Awake()
    {
      GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
      ChangeEventController.OnSyncError += HandleOnSyncError;
    }

    protected override void OnDestroy()
    {
      GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
      ChangeEventController.OnSyncError -= HandleOnSyncError;
      base.OnDestroy();
    }

    #region IGameContextModel implementation

    /// <summary>
    /// Creates two child objects, each holding a game context model: the tutorial list under
    /// "Tutorials" as system data and the user's progress under "TutorialProgress" as user data.
    /// Both models are optional.
    /// </summary>
    public void InitGameContextModel(GameContextController gcController)
    {
      GameObject contextObj = transform.AddChild("TutorialList");
      _tutorialListModel = contextObj.AddComponent<TutorialListModel>();
      _tutorialListModel.propertyName = "Tutorials";
      _tutorialListModel.optional = true;
      _tutorialListModel.InitGameContextModel(gcController);
      _tutorialListModel.cacheType = CacheDataType.System;

      GameObject userProgressObj = transform.AddChild("TutorialUserProgress");
      _userProgressMapModel = userProgressObj.AddComponent<UserProgressMapModel>();
      _userProgressMapModel.propertyName = "TutorialProgress";
      _userProgressMapModel.optional = true;
      _userProgressMapModel.InitGameContextModel(gcController);
      _userProgressMapModel.cacheType = CacheDataType.User;
    }

    void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
    {
      // Only updates that include the tutorial list key rebuild the map; the progress model reads
      // its Data directly and needs no rebuild.
      if (updatedKeys.ContainsKey(_tutorialListModel.propertyName))
      {
        _tutorialListModel.ReloadTutorials();
      }
    }

    void HandleOnSyncError(IAPIRequest request, ResponseMessage response)
    {
      // Records only a tutorial that is playing when the error arrives, and a later error replaces
      // the earlier id.
      if (IsUserInTutorial())
      {
        _autocompleteTutorialIdAfterSyncError = _currentTutorial.TutorialId;
      }
    }

    #endregion

    #region DEBUG

    /// <summary>
    /// Writes the step as Started before playing, so PlayTutorial resumes there; this also replaces
    /// a completed or skipped state. Example: (3, 2) stores {3: step 2, Started}, then calls
    /// PlayFromStep(2) if the gates pass.
    /// </summary>
    public void DebugPlayTutorial(int tutorialId, int stepId)
    {
      _userProgressMapModel.UpdateTutorialProgress(tutorialId, stepId);
      PlayTutorial(tutorialId);
    }

    public void DebugClearProgess()
    {
      // Clears only the local map; no change event is sent.
      _userProgressMapModel.ClearProgress();
    }

    public void DebugSkipCurrentTutorial()
    {
      _currentTutorial.Stop();
      _currentTutorial = new NullTutorial();
    }

    #endregion

    #region Models

    class TutorialListModel : GameContextModel<TutorialListMessage, TutorialListModel>
    {
      private Dictionary<int, Tutorial> _tutorialMap = new Dictionary<int, Tutorial>();

      /// <summary>
      /// Yields an empty sequence before any data arrives, so a reload at that point leaves the map
      /// empty.
      /// </summary>
      IEnumerable<TutorialMessage> TutorialList
      {
        get
        {
          if (Data == null || Data.values == null)
          {
            return new TutorialMessage[0] { };
          }

          return Data.values;
        }
      }

      public bool TutorialExists(int tutorialId)
      {
        return _tutorialMap.ContainsKey(tutorialId);
      }

      public ITutorial LoadById(int tutorialId)
      {
        if (!TutorialExists(tutorialId))
        {
          return new NullTutorial();
        }

        return _tutorialMap[tutorialId];
      }

      public void ReloadTutorials()
      {
        _tutorialMap.Clear();

        // Rebuilds from scratch; Dictionary.Add throws on a repeated id, so ids in the list must
        // be unique.
        foreach (TutorialMessage msg in TutorialList)
        {
          Tutorial tutorial = msg.MakeTutorial();
          _tutorialMap.Add(tutorial.TutorialId, tutorial);
        }
      }
    }

    class UserProgressMapModel : GameContextModel<UserTutorialProgressDictionaryMessage, UserProgressMapModel>
    {
      #region local

      /// <summary>
      /// With no data or no entry for the id, returns a fresh record holding only the id, and it is
      /// not stored until SaveProgress runs.
      /// </summary>
      UserTutorialProgressMessage LoadById(int tutorialId)
      {
        if (Data == null || Data.data == null || !Data.data.ContainsKey(tutorialId))
        {
          UserTutorialProgressMessage message = new UserTutorialProgressMessage();
          message.tutorialId = tutorialId;

          return message;
        }

        return Data.data[tutorialId];
      }

      void SaveProgress(UserTutorialProgressMessage progressMessage)
      {
        // Without loaded data the progress is not kept locally, though callers still send their
        // change event.
        if (Data == null || Data.data == null)
        {
          return;
        }

        Data.data[progressMessage.tutorialId] = progressMessage;
      }

      #endregion

      public bool IsUserInTutorial(int tutorialId)
      {
        var message = LoadById(tutorialId);
        return message.IsInProgress();
      }

      public int StepIdForTutorial(int tutorialId)
      {
        var message = LoadById(tutorialId);
        return message.stepId;
      }

      public bool HasUserCompletedTutorial(int tutorialId)
      {
        var message = LoadById(tutorialId);
        return message.IsCompletedOrSkipped();
      }

      /// <summary>
      /// Every progress write follows the same pattern: update the record, store it locally, queue
      /// the matching change event and flush it at once.
      /// </summary>
      public void UpdateTutorialProgress(int tutorialId, int stepId)
      {
        UserTutorialProgressMessage progressMessage = LoadById(tutorialId);
        progressMessage.stepId = stepId;
        progressMessage.State = TutorialProgressState.Started;

        SaveProgress(progressMessage);

        TutorialProgressUpdatedChangeEventMessage message = new TutorialProgressUpdatedChangeEventMessage(tutorialId, stepId);
        ChangeEventController.Instance.AddChangeEvent(message);
        ChangeEventController.Instance.FlushChangeEvents();
      }

      public void SetTutorialComplete(int tutorialId)
      {
        UserTutorialProgressMessage progressMessage = LoadById(tutorialId);
        progressMessage.State = TutorialProgressState.Completed;

        SaveProgress(progressMessage);

        TutorialCompletedChangeEventMessage message = new TutorialCompletedChangeEventMessage(tutorialId);
        ChangeEventController.Instance.AddChangeEvent(message);
        ChangeEventController.Instance.FlushChangeEvents();
      }

      public void SetTutorialSkipped(int tutorialId)
      {
        UserTutorialProgressMessage progressMessage = LoadById(tutorialId);
        progressMessage.State = TutorialProgressState.Skipped;

        SaveProgress(progressMessage);

        TutorialSkippedChangeEventMessage message = new TutorialSkippedChangeEventMessage(tutorialId);
        ChangeEventController.Instance.AddChangeEvent(message);
        ChangeEventController.Instance.FlushChangeEvents();
      }

      public void ClearProgress()
      {
        Data.data.Clear();
      }
    }

    #endregion
  }
}
