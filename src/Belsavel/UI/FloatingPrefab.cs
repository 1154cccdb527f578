/*
 * Static helpers that create any prefab as a plain GameObject through the main view manager, at a
 * world point, at a screen point, or over a transform it then follows. Once created, its
 * TweenController, if present, is set to play, the object is activated, and it is passed to
 * MoveToBottom when moveToBottom is set.
 */
using UnityEngine;
using Belsavel.Core;
using Belsavel.UI;

namespace Belsavel.UI
{
    public static class FloatingPrefab
    {
        public static void PopupPrefabFollower(string prefabName, Transform targetTransform, bool moveToBottom = false)
        {
            // The follower starts at the target's position at the moment of the call and then
            // tracks it through FollowTransformUIObject, which by default destroys the object once
            // the target is missing or inactive.
            ViewManagerRegistry.MainViewManager.CreateAtWorldPoint(prefabName, targetTransform.position, (obj) => {
                HandleSetup(obj);
                if (moveToBottom) {
                    ViewManagerRegistry.MainViewManager.MoveToBottom(obj);
                }
                var followUIObject = obj.gameObject.GetOrAddComponent<FollowTransformUIObject>();
                followUIObject.TargetTransform = targetTransform;

            });
        }

        public static void PopupPrefabAtWorldPoint(string prefabName, Vector3 worldPoint, bool moveToBottom = false)
        {
            ViewManagerRegistry.MainViewManager.CreateAtWorldPoint(prefabName, worldPoint, (obj) => {
                HandleSetup(obj);

                if (moveToBottom) {
                    ViewManagerRegistry.MainViewManager.MoveToBottom(obj);
                }
            });
        }

        public static void PopupPrefabAtScreenPoint(string prefabName, Vector3 screenPoint, bool moveToBottom = false)
        {
            ViewManagerRegistry.MainViewManager.CreateAtScreenPoint(prefabName, screenPoint, (obj) => {
                HandleSetup(obj);

                if (moveToBottom) {
                    ViewManagerRegistry.MainViewManager.MoveToBottom(obj);
                }               
            });
        }

        private static void HandleSetup(GameObject gameObject)
        {
            var tween = gameObject.GetComponent<TweenController>();
            if (tween != null) {
                tween.Play = true;
            }       
            gameObject.SetActive(true);
        }
    }
}
