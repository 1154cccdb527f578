/*
 * Singleton that clears every scene object, then loads a configurable loading scene.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public class SceneLoader : Singleton<SceneLoader>
    {
        public string loadingScene = "LoginScene";

        public void ShowLoadingScene()
        {
            GameObjectExtensions.DestroyAllObjectsInScene();
            Application.LoadLevel(loadingScene);
        }
    }
}
