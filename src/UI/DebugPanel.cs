/*
 * Developer panel for tuning graphics and moving the player. On Show it syncs the quality dropdown
 * and view-distance slider with the current values. It reveals the chest and trap cracking buttons
 * only when those panels are present, labelled with their correct answers. The other actions call
 * straight into GameManager, LevelManager, CardsManager and PlatformerSettings to save, load,
 * teleport, add beads or finish the level.
 */
using System.Linq;
using AR.Utils;
using Platformer;
using Saves;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace UI
{
    internal class DebugPanel : UIPanel
    {
        public Dropdown qualityDropdown;
        public Slider viewDistanceSlider;
        public Toggle vSyncToggle;
        public GameObject savesButtons;

        public int startHideIndex;
        public Transform content;

        public InputField xInputField;
        public InputField yInputField;
        public InputField zInputField;
        public Text crackChestButtonText;
        public Text crackTrapButtonText;
        private BeadsAnimator _beadsAnimator;
        private static Transform PlayerTransform => Singleton<GameManager>.I.player.transform;

        public override void Show()
        {
            base.Show();
            qualityDropdown.value = QualitySettings.GetQualityLevel();
            viewDistanceSlider.value = Singleton<GameManager>.I.CinemachineFreeLook.m_Lens.FarClipPlane;
            UpdateVisibility();

            // Both crack buttons start hidden; each is turned back on below only if its panel is
            // found.
            crackChestButtonText.transform.parent.gameObject.SetActive(false);
            crackTrapButtonText.transform.parent.gameObject.SetActive(false);
            
            if (Singleton<UIPanelManager>.I.CheckPanel<ChestPanel>())
            {
                var chestPanel = Singleton<UIPanelManager>.I.GetPanel<ChestPanel>();
                crackChestButtonText.text =
                    $"Решить сундук ({chestPanel.GetCorrectAnswer()})";
                crackChestButtonText.transform.parent.gameObject.SetActive(true);
            }

            if (Singleton<UIPanelManager>.I.CheckPanel<TrapPanel>())
            {
                var trapPanel = Singleton<UIPanelManager>.I.GetPanel<TrapPanel>();
                crackTrapButtonText.text =
                    $"Решить ловушку ({trapPanel.GetCorrectAnswer()})";
                crackTrapButtonText.transform.parent.gameObject.SetActive(true);
            }
        }

        public void ChangeQualityLevel()
        {
            if (QualitySettings.GetQualityLevel() != qualityDropdown.value)
                QualitySettings.SetQualityLevel(qualityDropdown.value);
        }

        public void ChangeViewDistance()
        {
            Singleton<GameManager>.I.CinemachineFreeLook.m_Lens.FarClipPlane = viewDistanceSlider.value;
        }

        public void ChangeVSync(bool flag)
        {
            // vSyncCount 1 waits for every screen refresh; targetFrameRate -1 removes any explicit
            // frame-rate cap.
            QualitySettings.vSyncCount = flag ? 1 : 0;
            Application.targetFrameRate = -1;
        }

        public void Save()
        {
            Singleton<GameManager>.I.SaveGame();
        }

        public void Load()
        {
            Singleton<GameManager>.I.LoadGame();
            Hide();
        }

        public void Reset()
        {
            Singleton<GameManager>.I.ResetSave();
        }

        public void PlayerToPosition()
        {
            // Empty fields are filled with "0" so float.Parse gets a number; any other non-numeric
            // text still makes Parse throw.
            if (string.IsNullOrEmpty(xInputField.text)) xInputField.text = "0";
            if (string.IsNullOrEmpty(yInputField.text)) yInputField.text = "0";
            if (string.IsNullOrEmpty(zInputField.text)) zInputField.text = "0";

            ToPosition(new Vector3(float.Parse(xInputField.text), float.Parse(yInputField.text),
                float.Parse(zInputField.text)));
        }

        public void PlayerToStart()
        {
            // The start point is one unit above the world origin.
            ToPosition(Vector3.up);
        }

        public void PlayerToChest()
        {
            // Picks the first active chest in list order and places the player two units above it;
            // if no chest is active, nothing happens.
            var chestTransform = Singleton<LevelManager>.I.chests
                .FirstOrDefault(chest => chest.gameObject.activeSelf)
                ?.transform;

            if (chestTransform != null)
                ToPosition(chestTransform.position + Vector3.up * 2);
        }

        public void AddBeads()
        {
            // Adds 30 beads directly and plays the bead-gain animation.
            Singleton<PlatformerSettings>.I.AllBeads += 30;
            Singleton<BeadProgress>.I.ShowAddAnim();
        }

        private static void ToPosition(Vector3 position)
        {
            PlayerTransform.position = position;
            // Velocity is zeroed so the player does not carry momentum into the new position.
            PlayerTransform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        private void UpdateVisibility()
        {
            for (int i = startHideIndex; i < content.childCount; i++)
            {
                // Every child from startHideIndex on shares one condition: it is shown for a super
                // user, in the Windows editor, or when no Session instance exists.
                var active = Utils.TestHelper.IsSuperUser ||
                             Application.platform == RuntimePlatform.WindowsEditor || Singleton<Session>.I == null;
                content.GetChild(i).gameObject.SetActive(active);
            }
        }

        public void CrackChest()
        {
            var chestPanel = Singleton<UIPanelManager>.I.GetPanel<ChestPanel>();
            var chestLock = chestPanel.GetLock();
            // Spins the lock to the right number and stops any coroutines this panel started
            // earlier. The check then runs 1.5 seconds later through LockController.Current, which
            // ChestPanel.Init set.
            chestLock.AnimateNumber(chestPanel.GetCorrectAnswer());
            StopAllCoroutines();
            this.Invoke(() =>
            {
                LockController.Current.CheckAnswer();
            }, 1.5f);
        }

        public void CrackTrap()
        {
            var trapPanel = Singleton<UIPanelManager>.I.GetPanel<TrapPanel>();
            // Types the correct answer into the trap's field and submits it as a player would.
            trapPanel.inputField.text = trapPanel.GetCorrectAnswer().ToString();
            trapPanel.OnSubmit();
        }
        public void CompleteLevel()
        {
            // numChest becomes the last chest index, so the next chest solved in ChestPanel counts
            // as the final one and shows no TreasuresPanel.
            Singleton<LevelManager>.I.numChest = Singleton<LevelManager>.I.maxChest - 1;
            Singleton<CardsManager>.I.OpenRandomTool();

            // Every card of the current world is marked owned, if that world has an entry.
            if (Singleton<CardsManager>.I.playerCards.ContainsKey(Singleton<AppManager>.I.CurrentWorldIndex))
            {
                var cards = Singleton<CardsManager>.I.playerCards[Singleton<AppManager>.I.CurrentWorldIndex];
                for (int i = 0; i < cards.Length; i++)
                    cards[i] = true;
            }

            Singleton<LevelManager>.I.ObjectsOn();
        }
    }
}
