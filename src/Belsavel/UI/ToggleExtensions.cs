using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.UI {
	public static class ToggleExtensions {
		// extensions to determine whether or not a toggle was touched
		private static bool wasTouched = true;

        /// <summary>
        /// Sets toggle.isOn to isOn ensuring that OnValueChanged is NOT called
        /// </summary>
        public static void SetIsOn(this Toggle toggle, bool isOn) {
			wasTouched = false;
			toggle.isOn = isOn;
			wasTouched = true;
		}

		/// <summary>
		/// Returns whether or not the toggle was touched
		/// EDGE CASE NOTE: This does not work if SetIsOn is called in OnValueChanged
		/// </summary>
		public static bool WasTouched(this Toggle toggle) {
			return wasTouched;
		}
	}
}
