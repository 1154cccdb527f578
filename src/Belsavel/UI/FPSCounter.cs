/*
 * Shows a frame-rate reading in a Text on the same object, in debug builds only; in other builds
 * the object is removed. Update sums one rate sample per frame and, every updateInterval seconds,
 * writes their average to the text and to FpsInfo, coloured red, yellow or green by threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using Belsavel.Core;

namespace Belsavel.UI
{
	public class FPSCounter : MonoBehaviour
	{
		public float updateInterval = 0.5F;

		private float _accum   = 0;
	    private int   _frames  = 0;
	    private float _timeLeft;
		private Text _guiText = null;
		private string _fpsInfo;

		void Awake()
		{
			if (!Debug.isDebugBuild) {
				GameObject.Destroy(gameObject);
				return;
			}

			_guiText = gameObject.GetOrAddComponent<Text>();
		}

	    void Start()
	    {
			if (!_guiText) {
				enabled = false;
				return;
			}

			_timeLeft = updateInterval;
			_fpsInfo = "N/A";
	    }

		public string FpsInfo {
			get
			{
				return _fpsInfo;
			}
		}

	    void Update()
	    {
	        _timeLeft -= Time.deltaTime;
	        // Each sample is timeScale/deltaTime, so at timeScale 1 a 20 ms frame adds 50.
	        _accum += Time.timeScale/Time.deltaTime;
	        ++_frames;

	        // Interval ended - update GUI text and start new interval
	        if( _timeLeft <= 0.0 )
	        {
	            // display two fractional digits (f2 format)
	            float fps = _accum/_frames;
				_fpsInfo = string.Format("{0:F2} FPS",fps);

				_guiText.text = _fpsInfo;
				if (fps < 10) {   // less than 10 fps
					_guiText.color = Color.red;
				} else if (fps < 30) { // less than 30 fps
					_guiText.color = Color.yellow;
				} else {   // anything decent
					_guiText.color = Color.green;
				}

	            _timeLeft = updateInterval;
	            _accum = 0.0F;
	            _frames = 0;
	        }
	    }
	}
}
