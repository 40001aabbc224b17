/*
 * Shows collected beads against the required total from PlatformerSettings, and plays an Animator
 * trigger when beads are added or removed. Each call refreshes the text first.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace UI
{
    public class BeadProgress : Singleton<BeadProgress>
    {
        public int debugCount = 6;
        public Text progressText;
        /// <summary>
        /// Read from PlatformerSettings on every access, not stored here.
        /// </summary>
        private int currentCount => Singleton<PlatformerSettings>.I.AllBeads;

        Animator _anim;

        void Start()
        {
            _anim = GetComponent<Animator>();
            UpdateView();
        }

        public void UpdateView()
        {
            progressText.text = $"{currentCount} / {Singleton<PlatformerSettings>.I.needBeads}";
        }

        public void ShowAddAnim()
        {
            UpdateView();
            _anim.SetTrigger("Add");
        }

        public void ShowRemoveAnim()
        {
            UpdateView();
            _anim.SetTrigger("Remove");
        }
    }
}
