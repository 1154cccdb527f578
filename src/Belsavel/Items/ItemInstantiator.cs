/*
 * Loads item prefabs asynchronously through AssetManager and instantiates them as children of this
 * object, handing each result to a callback. Item ids map to prefab names through the cell-board
 * item list. A counter of running loads backs IsLoading.
 */
using System;
using System.Collections;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.Items
{
	public class ItemInstantiator : MonoBehaviour
	{
		[SerializeField]
		private bool _worldPositionStays;

		private int _loadsInProgress;

		public bool IsLoading
		{
			get { return _loadsInProgress > 0; }
		}

		public void InstantiateItem(int itemId, Action<GameObject> callback)
		{
			InstantiateItem(PrefabNameForItem(itemId), callback);
		}

		public void InstantiateItem(string prefabName, Action<GameObject> callback)
		{
			// An empty name starts no load and never invokes the callback.
			if (string.IsNullOrEmpty(prefabName))
			{
				return;
			}
			StartCoroutine(InstantiateItemAsync(prefabName, callback));
		}

		/// <summary>
		/// Stopped coroutines never reach their decrement, so the counter is reset here; otherwise
		/// IsLoading would stay true.
		/// </summary>
		public void StopLoading()
		{
			StopAllCoroutines();
			_loadsInProgress = 0;
		}

		public static string PrefabNameForItem(int itemId)
		{
			ICellBoardItemMessage itemInfo = Singleton<CellBoardItemList>.Instance.LoadById(itemId);
			if (itemInfo != null && !string.IsNullOrEmpty(itemInfo.CellBoardItem.prefabName))
			{
				return itemInfo.CellBoardItem.prefabName;
			}
			// Fallback when the item is unknown or has no prefab name, e.g. id 42 gives item_42.
			return "item_" + itemId;
		}

		private IEnumerator InstantiateItemAsync(string prefabName, Action<GameObject> callback)
		{
			_loadsInProgress++;
			var request = AssetManager.Instance.LoadAsset(prefabName + ".prefab");
			yield return StartCoroutine(request);
			_loadsInProgress--;

			GameObject obj = null;
			if (string.IsNullOrEmpty(request.Error))
			{
				var requestObject = request.Asset<GameObject>();
				if (requestObject != null)
				{
					obj = Instantiate(requestObject) as GameObject;
				}
			}

			// A failed or empty load still yields a bare GameObject named after the prefab, so the
			// callback always receives an object.
			if (obj == null)
			{
				obj = new GameObject(prefabName);
			}

			obj.transform.SetParent(transform, _worldPositionStays);

			if (callback != null)
			{
				callback(obj);
			}
		}
	}
}
