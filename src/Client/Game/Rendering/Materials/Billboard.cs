/*
 * Turns the object to match the camera's facing whenever BillboardManager calls UpdateBillboard.
 * It registers with the manager when enabled and unregisters when disabled or destroyed. With
 * autoInit set, each enable picks Camera.main and activates the billboard.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public class Billboard : MonoBehaviour, IBillboard
    {
        public Camera m_Camera;
        public bool isActive;
        public bool autoInit;

        void OnAwake()
        {
            Init();
        }

        void OnEnable()
        {
            Init();
        }

        void Init()
        {
            if(autoInit)
            {
                m_Camera = Camera.main;
                isActive = true;
            }
            BillboardManager.Instance.RegisterBillboard(this);
        }

        void OnDisable()
        {
            isActive = false;
            BillboardManager.Instance.UnregisterBillboard(this);
        }

        void OnDestroy()
        {
            isActive = false;
            BillboardManager.Instance.UnregisterBillboard(this);
        }

        public void UpdateBillboard()
        {
            if (gameObject == null)
            {
                return;
            }

            if (!isActive || m_Camera == null || !m_Camera.enabled)
            {
                return;
            }

            // Copies the camera's rotation rather than aiming at its position, so every billboard
            // shares one facing wherever it sits on screen.
            transform.LookAt(transform.position + m_Camera.transform.rotation * -Vector3.forward,
                                m_Camera.transform.rotation * Vector3.up);
        }
    }
}
