/*
 * Pools a configured list of prefabs over time and reports progress as PrefabPooler calls back.
 * Settings come from the inspector unless gcPreloadKey names an entry in PrefabPreloadInfoMap, in
 * which case Start overwrites them before the coroutine begins. The coroutine spreads the pool
 * requests over amortizeOverMiliseconds. HandlePrefabPooled counts callbacks until the total
 * requested count is reached.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.Initialization
{

public class PrefabPreloader : MonoBehaviour, IProgressNotifier
{
    public bool preloadPrefabsOnStart = true;

    public string gcPreloadKey;

    public int amortizeOverMiliseconds = 5000;

    public int delayMiliseconds;

    public PreloadedPrefabEntry[] preloadedPrefabs;

    private int _prefabCount;

    private int _prefabsLoaded;

    private PrefabLoader _prefabLoader;

    public event Action<IProgressNotifier, float> ProgressUpdatedEvent = (a,b) => {};

    public event Action<IProgressNotifier> ProgressCompleteEvent = (a) => {};

    private void Start()
    {
        TryLoadSettingsFromGameContext();

        if (preloadPrefabsOnStart)
        {
            PreloadPrefabs();
        }
    }

    private void TryLoadSettingsFromGameContext()
    {
        // Inspector values stay as they are when no key is set or the map has no info for that
        // key.
        if (string.IsNullOrEmpty(gcPreloadKey))
        {
            return;
        }

        PrefabPreloadInfo preloadInfo = PrefabPreloadInfoMap.Instance.GetPreloadInfo(gcPreloadKey);
        if (preloadInfo == null)
        {
            return;
        }

        preloadedPrefabs = preloadInfo.PreloadedPrefabEntries;
        amortizeOverMiliseconds = preloadInfo.AmortizeOverMiliseconds;
        delayMiliseconds = preloadInfo.DelayMiliseconds;
    }

    public void PreloadPrefabs()
    {
        StartCoroutine(PreloadPrefabsAmortized());
    }

    private System.Collections.IEnumerator PreloadPrefabsAmortized()
    {
        _prefabCount = GetTotalPreloadCount();

        // With nothing to pool, progress jumps straight to 1 and completion fires at once, so
        // listeners are not left waiting.
        if (_prefabCount <= 0)
        {
            ProgressUpdatedEvent(this, 1f);
            ProgressCompleteEvent(this);
            yield break;
        }

        if (delayMiliseconds > 0)
        {
            yield return new WaitForSeconds(delayMiliseconds * 0.001f);
        }

        // This is the time budget per instance. For example, 5000 ms over 100 instances gives 50
        // ms, so an entry of 20 waits 1 second before the next entry is requested. A zero or
        // negative budget issues all entries without waiting.
        float totalMsPerPrefab = amortizeOverMiliseconds / (float)_prefabCount;

        for (int i = 0; i < preloadedPrefabs.Length; i ++)
        {
            PreloadedPrefabEntry preloadEntry = preloadedPrefabs[i];
            PrefabPooler.PoolPrefabBatched(preloadEntry.name, preloadEntry.preloadedAmount, HandlePrefabPooled);

            if (totalMsPerPrefab > 0)
            {
                yield return new WaitForSeconds(totalMsPerPrefab * preloadEntry.preloadedAmount * 0.001f);
            }
        }
    }

    private void HandlePrefabPooled(int index, bool success)
    {
        if (!success)
        {
            Console.PrintWarning("Couldn't pre-load object! wtf.");
        }

        UpdateProgress();
    }

    private int GetTotalPreloadCount()
    {
        int count = 0;
        for (int i = 0; i < preloadedPrefabs.Length; i ++)
        {
            count += preloadedPrefabs[i].preloadedAmount;
        }

        return count;
    }

    /// <summary>
    /// Failed pools also count here. Completion fires only when the number of callbacks equals
    /// _prefabCount, the sum of all preloadedAmount values.
    /// </summary>
    private void UpdateProgress()
    {
        _prefabsLoaded++;
        ProgressUpdatedEvent(this, (float)_prefabsLoaded / _prefabCount);
        if (_prefabsLoaded == _prefabCount)
        {
            ProgressCompleteEvent(this);
        }
    }
}

}
