/*
 * Keeps a UI object over a fixed world position. Each LateUpdate projects WorldPosition through
 * the main camera to the screen, maps that point onto the parent canvas plane with the canvas's
 * camera, and adds the offset.
 */
using UnityEngine;

namespace Belsavel.UI {

public class FollowWorldPositionUIObject : MonoBehaviour {
    Canvas _uiCanvas;
    RectTransform _canvasRect;
    [SerializeField] Vector3 _offset;

    public Vector3 WorldPosition
    {
        private get; set;
    }

    public Vector3 Offset
    {
        get { return _offset; }
        set { _offset = value; }
    }

    void Start()
    {
        _uiCanvas = GetComponentInParent<Canvas>();
        if (_uiCanvas != null) {
            _canvasRect = _uiCanvas.transform as RectTransform;
        }
    }

    void LateUpdate()
    {
        if (_uiCanvas == null) {
            _uiCanvas = GetComponentInParent<Canvas>();

            if (_uiCanvas != null) {
                _canvasRect = _uiCanvas.transform as RectTransform;
            }
        }

        // The canvas is looked up again while it is missing; if it is still not found, the object
        // destroys itself.
        if (_uiCanvas == null || _canvasRect == null) {
            GameObject.Destroy(gameObject);
            return;
        }

        Vector2 viewportPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, WorldPosition);
        Vector3 target;
        // If the point cannot be placed on the canvas plane, the object keeps its last position.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_canvasRect, viewportPosition,_uiCanvas.worldCamera, out target)) {
            transform.position = target + _offset;
        }
    }
}
}
