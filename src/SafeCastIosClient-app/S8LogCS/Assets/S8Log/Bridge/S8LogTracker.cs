/*
 * Base tracker that creates its own track data objects and sends them through an optional
 * Category. LogWithTrackData checks that the category exists and has info enabled, then asks the
 * subclass for the ordered field list. It wraps that list in a native message with the category's
 * schema hash and extended-info flag, sends the message, and then deletes it.
 */
using System;
using System.Collections.Generic;

namespace Belsavel.S8Log {
  public abstract class S8LogTracker {
    public Category category;

    public abstract List<string> SchemaKeyArray { get; }

    public abstract bool UseExtendedTrackId { get; }

    public abstract Type TrackDataClass { get; }

    public abstract List<string> ConstructArrayWithTrackData(S8LogTrackData trackData);

    protected S8LogTracker() {
    }

    public T CreateTrackData<T>() where T: S8LogTrackData {
      // Instantiates TrackDataClass rather than T, so the cast throws if the two do not match.
      var trackData = (T)Activator.CreateInstance(TrackDataClass);
      trackData.Tracker = this;
      return trackData;
    }

    protected bool IsTrackingEnabled() {
      if (category == null)
        return false;

      return category.IsInfoEnabled;
    }

    protected void SendLog(List<string> logs) {
      if (category == null)
        return;

      var logMessage = Singleton<S8Logger>.Instance.GetLogMessage(logs, category.SchemaMd5, category.UsesExtendedInfo);
      category.SendInfo(logMessage);
      Singleton<S8Logger>.Instance.DeleteMessage(logMessage);
    }

    public void LogWithTrackData(S8LogTrackData trackingObject) {
      if (IsTrackingEnabled())
        SendLog(ConstructArrayWithTrackData(trackingObject));
    }
  }
}
