/// <summary>
/// Holds the shared "STARTUP" key string for tracking calls.
/// </summary>
public static class SharedTrackingKeys {
  public static string kStartupTrackingKey = "STARTUP";
}
