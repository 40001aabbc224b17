/*
 * Holds a serialized reference to an animations GameObject, with no behavior.
 */
using UnityEngine;


public class TrackableEventHandler : MonoBehaviour {

    [SerializeField] public GameObject animations;

}
