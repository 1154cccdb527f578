/*
 * Stores seen flags in PlayerPrefs under a key made of a type prefix plus the identifier, and
 * raises an event whenever a flag actually changes.
 */
using System;
using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core
{
  /// <summary>
  /// The private constructor limits this type to its two static prefix instances.
  /// </summary>
  public class SeenFlagType
  {
    private readonly string _name;
    private SeenFlagType(string name)
    {
      _name = name;
    }

    public static readonly SeenFlagType Item = new SeenFlagType("seenItem_");
    public static readonly SeenFlagType Quest = new SeenFlagType("seenQuest_");

    public override string ToString()
    {
      return _name;
    }
  }

  public static class SeenFlagManager
  {
    public static event Action<string, SeenFlagType, bool> OnSeenFlagChanged = delegate{};

    public static bool HasSeen(string identifier, SeenFlagType type)
    {
      // A key that was never set reads as 0, so anything never marked counts as unseen.
      return PlayerPrefs.GetInt(type.ToString() + identifier) != 0;
    }

    public static void MarkSeen(string identifier, SeenFlagType type, bool hasSeen = true)
    {
      // The write and the event are skipped when the flag already matches, so listeners hear only
      // real changes.
      if (HasSeen(identifier,type) != hasSeen)
      {
        PlayerPrefs.SetInt(type.ToString() + identifier, hasSeen ? 1 : 0);
        OnSeenFlagChanged(identifier, type, hasSeen);
      }
    }
  }
}
