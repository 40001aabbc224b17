/*
 * Sizes the cells of a GridLayoutGroup to fill its RectTransform, recomputed on Awake, on enable
 * and whenever the rect's size changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils
{
    internal class GridHelper : MonoBehaviour
    {
        public int rows = -1;
        public bool squareCells;

        private GridLayoutGroup _grid;
        private RectTransform _rect;
        private Vector2 _size;

        private void Init()
        {
            _grid = GetComponent<GridLayoutGroup>();
            _rect = GetComponent<RectTransform>();
        }


        private void OnEnable()
        {
            OnSizeChanged();
        }

        private void Awake()
        {
            // Init must run first, as OnSizeChanged and the later OnEnable read the components it
            // caches.
            Init();
            OnSizeChanged();
        }


        private void OnSizeChanged()
        {
            var padding = _grid.padding;
            // Width is the space left after padding and spacing, split across constraintCount
            // columns, e.g. 1000 wide with padding 10 each side, 4 columns and spacing 20 gives
            // (1000 - 20 - 60) / 4 = 230.
            var width = (_rect.rect.width - padding.left - padding.right -
                         (_grid.constraintCount - 1) * _grid.spacing.x) / _grid.constraintCount;

            // Square cells copy the width; a negative rows keeps the current cell height;
            // otherwise height is split across rows the same way.
            var height = squareCells ? width : rows < 0
                ? _grid.cellSize.y
                : (_rect.rect.height - padding.top - padding.bottom -
                   (rows - 1) * _grid.spacing.y) / rows;
            _grid.cellSize = new Vector2(width, height);
        }

        private void Update()
        {
            if (_size == _rect.rect.size) return;
            OnSizeChanged();
            _size = _rect.rect.size;
        }
    }
}
