/*
 * Keeps a set of AspectRatioFitters switching between fitting inside and enveloping their parent
 * as the screen size changes, in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils
{
    [ExecuteInEditMode]
    public class AspectRatioHelpers : MonoBehaviour
    {
        public AspectRatioFitter[] aspectRatioFitters;
        public Vector2 maxAspectRatioForEnvelop;

        private float currentAspect;

        private int _width;
        private int _height;

        private void Start()
        {
            UpdateView();
        }

        private void UpdateView()
        {
            _width = Screen.width;
            _height = Screen.height;
            currentAspect = _width / (float) _height;

            var maxAspectForEnvelop = maxAspectRatioForEnvelop.x / maxAspectRatioForEnvelop.y;

            foreach (var fitter in aspectRatioFitters)
            {
                // Fitters envelop only when the screen is at least as wide as
                // maxAspectRatioForEnvelop and not wider than the fitter's own ratio, e.g. with
                // 16:9 (1.78) a 1920x1080 screen envelops a 2.0 fitter but fits a 1.5 one.
                fitter.aspectMode =
                    currentAspect < maxAspectForEnvelop
                        ? AspectRatioFitter.AspectMode.FitInParent
                        : AspectRatioFitter.AspectMode.EnvelopeParent;

                if (currentAspect > fitter.aspectRatio)
                    fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            }
        }

        private void Update()
        {
            // Recomputes only when the screen's pixel size differs from the last one used.
            if (Screen.width != _width || Screen.height != _height)
                UpdateView();
        }
    }
}
