/*
 * Runs the chest-lock dialog. Init binds the panel to a chest, makes that chest's lock the shared
 * LockController.Current, and sets OnCheckAnswer as the lock's answer callback. A correct answer
 * with enough beads spends the beads, grants a random tool and closes the panel. Hide restores
 * game input and releases the chest, so Init must run before Hide or either getter.
 */
using Platformer;

namespace UI
{
    internal class ChestPanel : UIPanel
    {
        private Game.Chest _currentChest;

        public void Init(Game.Chest chest)
        {
            _currentChest = chest;
            LockController.Current = chest.currentLock;
            LockController.Current.onCheckAnswer = OnCheckAnswer;
        }

        public override void Hide()
        {
            base.Hide();
            Singleton<GameManager>.I.SetInputActive(true);
            Singleton<CameraManager>.I.SetLightActive(false);
            _currentChest.DeInit();
            ShowCursor(false);
        }

        public int GetCorrectAnswer()
        {
            return _currentChest.currentLock.correctAnswer;
        }

        public LockController GetLock()
        {
            return _currentChest.currentLock;
        }

        private void OnCheckAnswer(bool isCorrect)
        {
            if (isCorrect && Singleton<PlatformerSettings>.I.AllBeads >= Singleton<PlatformerSettings>.I.needBeads)
            {
                Singleton<CardsManager>.I.OpenRandomTool();
                Singleton<PlatformerSettings>.I.RemoveForChest();
                // Unhooked before Hide so a later check on this lock no longer reaches this
                // handler.
                LockController.Current.onCheckAnswer = null;
                UnityEngine.Debug.Log("Правильный ответ");
                Hide();
                // TreasuresPanel is skipped for the last chest: with maxChest 3 and numChest 2,
                // the test 3 < 3 fails.
                if (Singleton<LevelManager>.I.numChest + 1 < Singleton<LevelManager>.I.maxChest)
                    Singleton<UIPanelManager>.I.Show<TreasuresPanel>();
                Singleton<LevelManager>.I.ObjectsOn();
            }
            else if (!isCorrect)
                UnityEngine.Debug.Log("Неправильный ответ");
            else if (Singleton<PlatformerSettings>.I.AllBeads < Singleton<PlatformerSettings>.I.needBeads)
                UnityEngine.Debug.Log("Нехватает косточек");
        }
    }
}
