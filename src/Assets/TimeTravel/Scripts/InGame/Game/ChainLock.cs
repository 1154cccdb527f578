/*
 * Shows a lock with a remaining count; MakeLock builds it at runtime and UpdateCount updates it.
 * The lock visuals come from a prefab loaded onto the new object, and the count text is looked up
 * lazily among its children once that prefab exists.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using Belsavel.Core;

namespace Belsavel.Game {
	
	public class ChainLock : MonoBehaviour {
		
		public ChainLockMessage message;
		
		private TextMeshPro _countText;
		private TextMeshPro CountText {
			get
			{
				if (_countText == null)
				{
					_countText = GetComponentInChildren<TextMeshPro>();
				}
				return _countText;
			}
		}
		
		public static ChainLock MakeLock(ChainLockMessage msg, Vector3 position) 
		{
			var lockPrefab = new GameObject("Lock");
			lockPrefab.transform.position = position;
			lockPrefab.AddComponent<ChainLock> ();
			var lockObj = lockPrefab.GetComponent<ChainLock> ();
			lockObj.message = new ChainLockMessage(msg);
			// The count is captured now, so the load callback shows the count as it was at
			// creation. A color value of 2, for example, loads the prefab path lock_2.
			var counting = msg.count;
			var lockPath = string.Format("lock_{0}", (int)msg.color);
			PrefabLoader.InstantiateOnObject(lockPrefab, lockPath, 
			(loadedObject) => 
			{
				if (lockObj != null && lockObj.CountText != null) 
				{
					lockObj.CountText.text = counting.ToString ();
				}
			});
			return lockObj;
		}
		
		public void UpdateCount(int newCount, float delay)
		{
			// The stored count changes at once and is clamped at zero, so -3 becomes 0; the text
			// only catches up after the delay.
			message.count = System.Math.Max(newCount, 0);

			StartCoroutine(RefreshCountAfterDelay(delay));
		}
		
		private IEnumerator RefreshCountAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			RefreshCount();
		}
		
		private void RefreshCount ()
		{
			if (CountText == null)
			{
				return;
			}
			CountText.text = message.count.ToString ();
		}
	}
}
