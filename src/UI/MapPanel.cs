/*
 * Toggleable level map: each Show either closes an open map or loads the level's map sprite and
 * rebuilds markers for the player and, when allowed, active chests. The map can be dragged, and
 * opening it centres it on the player's marker. Awake must run first, since dragging and marker
 * placement use the rects and scaler it caches.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Object = UnityEngine.Object;

namespace UI
{
    public class MapPanel : UIPanel
    {

        [SerializeField]
        private MapZoom mapZoom;
        public Sprite chestMarker;
        public Sprite chestBGMarker;
        public Sprite grandpaMarker;
        public Sprite grandpaBGMarker;
        public Image mapImage;
        public MapMarker markerPrefab;
        public Transform markers;
        public Button mapButton;

        private EventTrigger _eventTrigger;
        private RectTransform _mapRect;
        private CanvasScaler _scaler;
        private bool isOpen;
        private RectTransform _rect;

        public void Awake()
        {
            _rect = GetComponent<RectTransform>();
            _mapRect = mapImage.GetComponent<RectTransform>();
            _scaler = GetComponentInParent<CanvasScaler>();
        }

        public void DragMap(BaseEventData data)
        {
            var pointerData = (PointerEventData) data;
            // Converts a screen-pixel drag delta to canvas reference units: reference 1920×1080 on
            // a 960×540 screen gives scale 2, so a 10-pixel drag moves the map 20 units.
            var scale = _scaler.referenceResolution /
                        new Vector2(Screen.width, Screen.height);
            _mapRect.anchoredPosition += pointerData.delta * scale;
        }

        public override void Show()
        {
            if (isOpen)
            {
                Hide();
                return;
            }

            base.Show();

            isOpen = true;
            mapImage.sprite = Singleton<AppManager>.I.currentLevelData.map;
            UpdateMarkers();
        }

        private void CreateMarker(Sprite sprite, Sprite bgSprite, Vector3 position, Vector3 eulerAngles,
            float scale = 1, bool needVisible = false)
        {
            var pos = Singleton<AppManager>.I.currentLevelData.GetUICoordinatesForMap(position, _mapRect.rect);
            var marker = Instantiate(markerPrefab, markers);
            marker.UpdateView(sprite, bgSprite, pos, eulerAngles, scale);

            // Shifts the map by the marker's centre relative to this panel, bringing the marker to
            // the panel's origin.
            if (needVisible)
            {
                var markerBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(_rect, marker.rect);
                var markerCenter = (Vector2) markerBounds.center;
                _mapRect.anchoredPosition -= markerCenter;
            }
        }

        private void UpdateMarkers()
        {
            // The existing first child's scale is read before DestroyChild, so the container needs
            // at least one child when this runs.
            var markerSale = markers.GetChild(0).localScale.x;
            markers.DestroyChild();
            var playerTransform = Singleton<GameManager>.I.player.transform;
            // The marker's Z rotation is the negated player yaw, so it turns with the player's
            // heading.
            CreateMarker(grandpaMarker, grandpaBGMarker, playerTransform.position,
                new Vector3(0, 0, -playerTransform.eulerAngles.y),
                markerSale, true);

            // Chests appear only if MapManager.showMapChest or AvailableChest is set, drawn at 70%
            // of the player marker's scale.
            if (Singleton<MapManager>.I.showMapChest || Singleton<PlatformerSettings>.I.AvailableChest)
                foreach (var chest in Singleton<LevelManager>.I.chests)
                    if (chest.gameObject.activeSelf)
                        CreateMarker(chestMarker, chestBGMarker, chest.transform.position, Vector3.zero,
                            markerSale * 0.7f);
        }

        public override void Hide()
        {
            isOpen = false;
            // Elasticity is zero during base.Hide and is reset to 0.1 afterwards.
            mapZoom.scrollRect.elasticity = 0f;
            base.Hide();
            mapZoom.scrollRect.elasticity = 0.1f;
        }
    }
}
