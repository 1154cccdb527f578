using UnityEngine;

namespace Belsavel.Core
{
    public static class CameraExtensions
    {
        // A paused camera stops rendering; the snapshot shown in front of it stands in for the scene
        public static void Pause(this Camera camera)
        {
            if (camera != null)
            {
                camera.enabled = false;
            }
        }

        public static void Resume(this Camera camera)
        {
            if (camera != null)
            {
                camera.enabled = true;
            }
        }
    }
}
