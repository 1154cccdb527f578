/*
 * Points the object along a fixed serialized direction, with BillboardManager driving
 * UpdateBillboard as it does for camera billboards. It registers in OnEnable and also in Awake
 * when AutoRegister is set; the manager's set ignores the repeat. Without AutoRegister, it also
 * orients itself once in Start.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public class FaceDirection : MonoBehaviour, IBillboard
    {
        [SerializeField]
        private Vector3 _direction;
        private Camera _mainCamera;

        [SerializeField]
        private bool _autoRegister = true;

        public Vector3 Direction
        {
            get;
            set;
        }

        public bool AutoRegister
        {
            get
            {
                return _autoRegister;
            }
        }

        void Awake()
        {
            if (AutoRegister)
            {
                BillboardManager.Instance.RegisterBillboard(this);
            }
        }

        void Start()
        {
            if (!AutoRegister)
            {
                UpdateBillboard();
            }
        }

        void OnEnable()
        {
            BillboardManager.Instance.RegisterBillboard(this);
            _mainCamera = Camera.main;
        }

        void OnDisable()
        {
            BillboardManager.Instance.UnregisterBillboard(this);
        }

        void OnDestroy()
        {
            BillboardManager.Instance.UnregisterBillboard(this);
        }

        public void UpdateBillboard()
        {
            if (gameObject == null)
            {
                return;
            }

            // The camera is only checked for presence: it gates the update, but the facing itself
            // ignores the camera.
            if (_mainCamera == null || !gameObject.activeInHierarchy)
            {
                return;
            }

            Vector3 v = (transform.position + _direction);
            // LookAt toward the position plus _direction aligns the forward axis with _direction
            // in world space.
            transform.LookAt(v);
        }
        
        void RegisterNow()
        {
            BillboardManager.Instance.RegisterBillboard(this);
        }

        void UnregisterNow()
        {
            BillboardManager.Instance.UnregisterBillboard(this);
        }
    }
}
