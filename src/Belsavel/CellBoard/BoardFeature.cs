/*
 * Base for board components: Awake marks the feature uninitialized, subscribes to game context
 * updates, then calls HandleAwake, and OnDestroy unsubscribes before HandleOnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Belsavel.Core.GameContext;
using System.Runtime;

namespace Belsavel.CellBoard
{
/// <summary>
/// Board feature.
/// 
/// </summary>
public abstract class BoardFeature : MonoBehaviour
{

	#region Properties

	protected bool Initialized
	{
		get;
		set;
	}

	#endregion

	#region Lifecycle

	private void Awake()
	{
		Initialized = false;
		GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;

		HandleAwake ();
	}

	private void OnDestroy()
	{
		GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;

		HandleOnDestroy ();
	}
		
	protected virtual void HandleAwake()
	{

	}

	protected virtual void HandleOnDestroy()
	{

	}

	#endregion

	private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
	{
		// The first update of any kind triggers ReloadData, and after that only updates carrying
		// the "Board" key do.
		if (updatedKeys.ContainsKey("Board") || !Initialized) {
			Initialized = true;
			ReloadData();
		}
	}

	protected abstract void ReloadData();
}

}
