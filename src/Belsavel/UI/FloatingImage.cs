/*
 * Static helpers that create an Image prefab through the main view manager at a world point, at a
 * screen point, or over a transform that it then keeps following. Setup runs inside the creation
 * callback. Setup sets any TweenController to play, loads the named sprite asynchronously and
 * activates the object, and MoveToBottom is called when moveToBottom is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.UI {

public static class FloatingImage {
    /// <summary>
    /// Only this variant adds a FollowTransformUIObject aimed at targetTransform and passes the
    /// finished Image to callback. It spawns at the target's position at the moment of the call.
    /// </summary>
    public static void PopupImageFollower(string prefabName, Transform targetTransform, string imageName, bool moveToBottom = false, Action<Image> callback = null)
    {
        ViewManagerRegistry.MainViewManager.CreateAtWorldPoint<Image>(prefabName, targetTransform.position, imageObj => {
            HandleSetupImage(imageObj, imageName);

            if (moveToBottom) {
                ViewManagerRegistry.MainViewManager.MoveToBottom(imageObj.gameObject);
            }

            var followUIObject = imageObj.gameObject.GetOrAddComponent<FollowTransformUIObject>();
            followUIObject.TargetTransform = targetTransform;

            if (callback != null) {
                callback(imageObj);
            }
        });
    }

	public static void PopupImageAtWorldPoint(string prefabName, Vector3 worldPoint, string imageName, bool moveToBottom = false)
	{
		ViewManagerRegistry.MainViewManager.CreateAtWorldPoint<Image>(prefabName, worldPoint, imageObj => {
			HandleSetupImage(imageObj, imageName);

			if (moveToBottom) {
				ViewManagerRegistry.MainViewManager.MoveToBottom(imageObj.gameObject);
			}
		});
	}

	public static void PopupImageAtScreenPoint(string prefabName, Vector3 screenPoint, string imageName, bool moveToBottom = false)
	{
		ViewManagerRegistry.MainViewManager.CreateAtScreenPoint<Image>(prefabName, screenPoint, imageObj => {
			HandleSetupImage(imageObj, imageName);

			if (moveToBottom) {
				ViewManagerRegistry.MainViewManager.MoveToBottom(imageObj.gameObject);
			}
		});
	}

    private static void HandleSetupImage(Image imageObj, string imageName)
    {
        var tween = imageObj.GetComponent<TweenController>();
        if (tween != null) {
            tween.Play = true;
        }
        imageObj.AsyncLoadSprite(imageName);
        imageObj.gameObject.SetActive(true);
    }
}

}
