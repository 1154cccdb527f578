/*
 * Holds the scene object names from a tutorial action message and finds components of a given type
 * on those objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Tutorials
{
  public class TutorialActionGameObjectInfo
  {
    private string[] _names;

    public TutorialActionGameObjectInfo(TutorialActionMessage message)
    {
      // A missing info or names array becomes an empty array, so lookups return an empty list.
      if (message.gameObjectInfo == null || message.gameObjectInfo.names == null)
      {
        _names = new string[0];
        return;
      }

      _names = message.gameObjectInfo.names;
    }

    /// <summary>
    /// Names that match no active object, or whose object lacks T, are skipped. The result keeps
    /// name order and may be shorter than the name list.
    /// </summary>
    public List<T> GetComponentList<T>() where T : Component
    {
      List<T> components = new List<T>();
      for (int i = 0; i < _names.Length; ++i)
      {
        GameObject gameObject = GameObject.Find(_names[i]);
        if (gameObject == null)
        {
          continue;
        }

        T component = gameObject.GetComponent<T>();
        if (component != null)
        {
          components.Add(component);
        }
      }

      return components;
    }
  }
}
