/*
 * Asks TutorialManager to play tutorialId at Start and, only when that call returns true, attaches
 * a TutorialAppEventBehaviour tracking the same id.
 */
using UnityEngine;

namespace Belsavel.Tutorials
{
  public class PlayTutorialOnStart : MonoBehaviour
  {
    public int tutorialId;

    private void Start()
    {
      if (TutorialManager.Instance.PlayTutorial(tutorialId))
      {
        gameObject.AddComponent<TutorialAppEventBehaviour>().TrackedTutorialId = tutorialId;
      }
    }
  }
}
