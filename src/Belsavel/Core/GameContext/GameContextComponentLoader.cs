/*
 * Finds every IGameContextModel on this object and its active children, and calls
 * InitGameContextModel on each with the controller.
 */
using UnityEngine;

namespace Belsavel.Core.GameContext
{
    public class GameContextComponentLoader : MonoBehaviour
    {
        public void LoadComponents(GameContextController gcController)
        {
            foreach (IGameContextModel model in GetComponentsInChildren<IGameContextModel>())
            {
                model.InitGameContextModel(gcController);
            }
        }
    }
}
