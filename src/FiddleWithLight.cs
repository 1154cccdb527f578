/*
 * Animates the Light on the same GameObject by moving interp back and forth between 0 and 1 on
 * each Update call. That value blends the Light's color from color1 to color2 and also drives how
 * far the Light rotates. Awake caches the Light, so this component needs one on its GameObject.
 */
using UnityEngine;

namespace Belsavel.Core
{
    // FiddleWithLight
    //
    // Swings a Light back and forth between two colors while rotating it.
    public class FiddleWithLight : MonoBehaviour
    {
        private const float PI = 3.14159f;

        [SerializeField]
        private Color color1;
        [SerializeField]
        private Color color2;
        [SerializeField]
        private Vector3 angle1;
        [SerializeField]
        private Vector3 angle2;

        private Light _lightRef;
        private float interp;
        private bool up = true;

        private void Awake()
        {
            _lightRef = gameObject.GetComponent<Light>();
        }

        private void Update()
        {
            if (up)
            {
                interp += 0.008f;
            }
            else
            {
                interp -= 0.008f;
            }

            // The direction flips only after interp has left the range, so it overshoots a little,
            // for example to 1.008. Mathf.Lerp clamps t, so the color holds at its endpoint for
            // that frame.
            if (interp > 1f && up)
            {
                up = false;
            }
            else if (interp < 0f && !up)
            {
                up = true;
            }

            // Only r, g and b are blended, so alpha stays at the default of 0.
            Color lightColor = default(Color);
            lightColor.r = Mathf.Lerp(color1.r, color2.r, interp);
            lightColor.g = Mathf.Lerp(color1.g, color2.g, interp);
            lightColor.b = Mathf.Lerp(color1.b, color2.b, interp);
            _lightRef.color = lightColor;

            if (up)
            {
                // The rotation is applied on every Update call and scaled by interp, so the Light
                // turns fastest near interp 1. It is negated while interp is falling.
                _lightRef.transform.Rotate(interp * 0.2f, interp * 0.4f, interp * 0.4f);
            }
            else
            {
                _lightRef.transform.Rotate(-interp * 0.2f, -interp * 0.4f, -interp * 0.4f);
            }
        }
    }
}
