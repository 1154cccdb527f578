/*
 * Base class for an event that forwards itself to its attached tracker. Send does nothing when no
 * tracker is attached.
 */
namespace Belsavel.S8Log {
  public abstract class S8LogTrackData {
    protected S8LogTrackData() {
    }

    public S8LogTracker Tracker { get; set; }

    public void Send() {
      if (Tracker != null)
        Tracker.LogWithTrackData(this);
    }
  }
}
