/*
 * Opens a lock puzzle when the player reaches the chest. It only opens when no chest panel is
 * showing, the chest is not blocked, and the settings allow chests. InitLock spawns a lock, hides
 * the placeholder, requests a sequence, shows the panel, turns off input and moves the camera to
 * the lock. SequenceCallback fills in the lock once the sequence arrives. _block stops the chest
 * from reopening until the player is more than 0.8 units away.
 */
using System;
using AR;
using AR.Utils;
using UI;
using UnityEngine;
using Platformer;

namespace Game
{
    public class Chest : MonoBehaviour
    {
        public Transform lockTransform;
        private bool _block;
        [NonSerialized] public LockController currentLock;
        [NonSerialized] public ChestState state;
        
        void Update()
        {
            if (_block && Vector3.Distance(transform.position, Singleton<GameManager>.I.player.transform.position) > 0.8f)
                _block = false;
        }
        
        public void OnPlayerEnter()      
        {
            if (!Singleton<UIPanelManager>.I.CheckPanel<ChestPanel>() && !_block &&
                Singleton<PlatformerSettings>.I.AvailableChest)
            {
                InitLock();
            }
        }
        
        private void InitLock()
        {
            // Any earlier lock is destroyed first, so only one lock exists per chest.
            if (currentLock != null)
                DeInit();
            currentLock = Instantiate(Singleton<GameManager>.I.lockPrefab, lockTransform.position, lockTransform.rotation, transform);
            lockTransform.gameObject.SetActive(false);
            GameManager.RequestSequence(SequenceCallback, -1);
            Singleton<UIPanelManager>.I.Show<ChestPanel>().Init(this);
            Singleton<GameManager>.I.SetInputActive(false, false);
            // Camera goes 0.072 units in front of the lock and 0.028 units above it, facing the
            // lock's rotation.
            Singleton<CameraManager>.I.ToPosition(currentLock.transform.position +
                                                currentLock.transform.forward * 0.072f + Vector3.up * 0.028f,
                                                currentLock.transform.eulerAngles);
            
            _block = true;
        }

        void SequenceCallback(SequenceResponse sequenceResponse)
        {
            currentLock.UpdateString(sequenceResponse.GetStringSeq());
            currentLock.correctAnswer = sequenceResponse.GetSum();

            // Random.Range with ints excludes its maximum, so a wrong answer falls between 99999
            // and 999998 and is redrawn until it differs from the correct sum.
            var wrongAnswer = currentLock.correctAnswer;
            while (wrongAnswer == currentLock.correctAnswer)
                wrongAnswer = UnityEngine.Random.Range(99999, 999999);

            currentLock.AnimateNumber(wrongAnswer);

            AppManager.SetCursorVisible(true);
            AppManager.SetCursorLock(CursorLockMode.None);
        }

        public void DeInit()
        {
            // Needs currentLock to be set; destroys the lock and brings back the placeholder.
            Destroy(currentLock.gameObject);
            lockTransform.gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            state = ChestState.Visible;
        }
        private void OnDisable()
        {
            state = ChestState.Hidden;
        } 
    }
}
