/*
 * Calls a callback once after a delay in whole seconds, then destroys only this component. A setup
 * method stores the delay, clamped at zero, either directly or as expireTime minus TimeUtils.Now.
 * Start reads that stored delay to launch the coroutine, so setup must run before Start.
 */
using UnityEngine;
using System.Collections;
using Belsavel.Core;

namespace Belsavel.Core {
	public class Timer : MonoBehaviour {
		public delegate void OnExpire();
		
		private long _timeLeft;
		private OnExpire onExpire;
		private bool _isSet = false;
		
		private long ExpireTime {
			set {
				Delay = value - TimeUtils.Now;
			}
		}
		
		private long Delay
		{
			set {
				_timeLeft = value <= 0L ? 0L : value;
			}
		}
		
		public void SetupTimerWithDelay(long delay, OnExpire onExpire) {
			Delay = delay;
			this.onExpire = onExpire;
			_isSet = true;
		}
		
		public void SetupTimerWithExpireTime(long expireTime, OnExpire onExpire) {
			ExpireTime = expireTime;
			this.onExpire = onExpire;
			_isSet = true;
		}
		
		IEnumerator ExpireAfterDelay(long delay) {
			// A zero delay runs Expire at once, inside Start itself.
			if (delay != 0L) {
				yield return new WaitForSeconds(delay);
			}
			Expire();
		}
		
		void Start() {
			StartCoroutine(ExpireAfterDelay(_timeLeft));
		}
		
		void Expire() {
			// The callback is skipped when the component is inactive or disabled, but the
			// component is still destroyed.
			if(isActiveAndEnabled && onExpire != null) {
				onExpire();
			}
			
			Destroy(this);
		}
	}
}
