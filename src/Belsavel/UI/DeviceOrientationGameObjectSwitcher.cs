using Belsavel.Core;
using Belsavel.UI;
using UnityEngine;

namespace Belsavel.UI
{
    ///<summary>
    ///  Switches between two sets of game objects depending on device orientation.
    ///  This can be used to have two completely different UIs in the same view,
    ///  with the correct one being displayed depending on device orientation.
    ///</summary>
    public class DeviceOrientationGameObjectSwitcher : MonoBehaviour
    {
        [SerializeField]  GameObject _landscapeObject;
        [SerializeField]  GameObject _portraitObject;

        private void Awake()
        {
            // The current orientation is applied right after subscribing, so the correct object
            // shows before any change event arrives.
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged += OnDeviceOrientationChanged;

            OnDeviceOrientationChanged();
        }

        private void OnDestroy()
        {
            // Unsubscribe so the singleton stops calling into a destroyed component.
            Singleton<DeviceOrientationEventManager>.Instance.DeviceOrientationChanged -= OnDeviceOrientationChanged;
        }

        private void OnDeviceOrientationChanged()
        {
            // After Awake, exactly one of the two objects is active.
            if (Core.DeviceUtils.IsGamePortraitOrientation()) {
                _portraitObject.SetActive(true);
                _landscapeObject.SetActive(false);
            } else {
                _portraitObject.SetActive(false);
                _landscapeObject.SetActive(true);
            }
        }
    }
}
