/*
 * Debug hooks that unlock all levels through an API request while the loading scene shows, force a
 * win or loss in the running level, and additively load the environment selection scene.
 */
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Levels;
using UnityEngine;

namespace Belsavel.Game
{
public class AppDebugActions : DebugActions
{
    public void UnlockLevels()
    {
        Singleton<StormAPI>.Instance.PerformRequest<UnlockAllLevelsMessage>((IAPIRequestObserver)this);
        Singleton<SceneLoader>.Instance.ShowLoadingScene();
    }
    
    public void WinButtonPressed(bool bypassEndGameBonus)
    {
        Singleton<AppGameController>.Instance.CompleteGoal(bypassEndGameBonus);
    }
    
    public void LoseButtonPressed()
    {
        Singleton<AppGameController>.Instance.UseAllMoves();
    }
    
    public void ChageEnvironmentButtonPressed()
    {
        Application.LoadLevelAdditive("SelectEnvironment");
    }

    public void UnblockIAPTransactions()
    {
    }
}
}
