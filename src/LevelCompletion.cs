/*
 * Decides the end-of-level outcome for an AppPuzzleGame and hands it to
 * LevelCompletionViewController. DoLevelCompletion asks the game's win condition whether the goal
 * was reached. A win stops the background music, plays the win sound and picks a character
 * animation prefab by level type, while a loss passes no prefab. Both paths end in
 * ShowLevelCompletionUI, which copies level data, stars, score, replay, impossible-game and
 * win-condition values from the game into a new controller and presents it.
 */
using Belsavel.Audio;
using Belsavel.Boosts;
using Belsavel.Currency;
using Belsavel.Core;
using Belsavel.Game.ChangeEvents;
using Belsavel.Core.ChangeEvents;
using Belsavel.Game.Boosts;
using Belsavel.Core.Context;
using Belsavel.Levels;
using Belsavel.Items;
using Belsavel.UI;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    public class LevelCompletion
    {
        public AppPuzzleGame game;

        public const string BG_LEVEL_WIN = "bg_level_win.wav";
        
        /// <summary>
        /// The game must be non-null, because every outcome method reads from it.
        /// </summary>
        public LevelCompletion(AppPuzzleGame game)
        {
            this.game = game;
        }
        
        public void DoLevelCompletion()
        {
            bool win = game.WinCondition.ReachedGoal();

            if (win)
            {
                WinLevel();
            }
            else
            {
                LoseLevel();
            }
        }

        void WinLevel()
        {
            // show animation and prefab
            AudioController.Instance.StopBGMusic();
            AudioController.Instance.PlaySFX(BG_LEVEL_WIN, 1f, 0f);

            string prefabName = null;
            // Level types not listed leave prefabName null, the same value a loss passes.
            switch(game.GetLevelType())
            {
                case LevelType.Recipe:
                prefabName = "PenguinPostGameWin";
                break;
                case LevelType.Glass:
                prefabName = "CatPostGameWin";
                break;
                case LevelType.Boss:
                prefabName = "YetiPostGameWin";
                break;
                case LevelType.Drop:
                prefabName = "WalrusPostGameWin";
                break;
            }
            ShowLevelCompletionUI(prefabName, true);
        }

        void LoseLevel()
        {
            string nullPrefabName = null;
            ShowLevelCompletionUI(nullPrefabName, false);
            return;
        }

        /// <summary>
        /// Public, so it can be called directly with any prefab name and outcome, without the
        /// win-condition check in DoLevelCompletion.
        /// </summary>
        public void ShowLevelCompletionUI(string prefabName, bool won) 
        {
            LevelCompletionViewController controller = new LevelCompletionViewController();
            controller.appLevelData = game.levelData;
            controller.stars = game.ScoreCalculator.Stars;
            controller.levelWon = won;
            controller.score = game.ScoreCalculator.Score;
            controller.enableReplayButton = game.ReplayButtonEnabled();
            controller.levelCompleteAnimationPrefabName = prefabName;
            controller.impossibleGame = game.impossibleGame;
            controller.winCondition = game.WinCondition;
            LevelCompletionViewController.Present(controller);
        }

    }
}
