/*
 * Serialized pairing of a screen format with the Transform the camera moves to for that format.
 */
using UnityEngine;
using System;

[Serializable]
public class RatioPlacePair
{
    [SerializeField] private ScreenFormat ratio;
    [SerializeField] private Transform place;

    public ScreenFormat Ratio => ratio;
    public Transform Place => place;
}
