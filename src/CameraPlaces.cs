/*
 * Maps screen formats to camera places, serialized so the pairs can be edited, and looks up the
 * pair for a given format.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CameraPlaces
{
    [SerializeField] private List<RatioPlacePair> ratio2places = new List<RatioPlacePair>();

    public RatioPlacePair GetByRatio(ScreenFormat ratio)
    {
        for (int i = 0; i < ratio2places.Count; i++)
        {
            if (ratio2places[i].Ratio.Equals(ratio))
                return ratio2places[i];
        }

        // With no match, falls back to the first entry, but only when that entry and its Place
        // exist; otherwise returns null.
        return ratio2places.Count > 0 && ratio2places[0] != null && ratio2places[0].Place != null ? ratio2places[0] : null;
    }
}
