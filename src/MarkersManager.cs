/*
 * Keeps two direction markers under a shared parent: one points at a chest, the other at the
 * nearest active collectable. The collect marker is retargeted when the component is enabled and
 * then every five seconds. It prefers collectables that are not of the Witch type and uses Witch
 * ones only when nothing else is active. Markers are created on first need from a prefab, placed
 * at the parent's origin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class MarkersManager : Singleton<MarkersManager>
{
    public PlayerMarker markerPrefab;
    public Transform markersTransform;
    PlayerMarker _chestMarker;
    PlayerMarker _collectMarker;

    public void UpdateChest(Transform chest)
    {
        if (_chestMarker == null)
        {
            Destroy(_chestMarker);
            _chestMarker = CreateMarker();
        }
        _chestMarker.UpdateChest(chest);
    }

    public PlayerMarker CreateMarker()
    {
        var marker = Instantiate(markerPrefab, markersTransform);
        marker.transform.localPosition = Vector3.zero;
        return marker;
    }

    public void UpdateBeadsTarget()
    {
        // Only collectables whose object is active are considered.
        var noOffBeads = LevelManager.I.beads.Where(item => item.gameObject.activeSelf).ToList();
        var beads = noOffBeads.Where(item => item.typeBead != TypeCollectable.Witch).ToList();

        var nearestFirst = GetNearBead(beads.Any() ? beads : noOffBeads);


        if (_collectMarker == null)
        {
            _collectMarker = CreateMarker();
        }
        // With an empty list FirstOrDefault gives null, which hides the marker.
        _collectMarker.UpdateCollect(nearestFirst.FirstOrDefault());
    }

    public void SetActive(bool flag)
    {
        markersTransform.gameObject.SetActive(flag);
    }

    static List<CollectItem> GetNearBead(List<CollectItem> beads)
    {
        var player = GameManager.I.player;

        // Sorts by straight-line distance to the player, nearest first.
        return beads.OrderBy(item => Vector3.Distance(item.transform.position, player.transform.position)).ToList();
    }

    float _timer;
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= 5f)
        {
            // The timer is reset to zero rather than reduced by five, so any overshoot past five
            // seconds is dropped.
            _timer = 0;
            UpdateBeadsTarget();
        }
    }
    private void OnEnable()
    {
        UpdateBeadsTarget();
    }
}
