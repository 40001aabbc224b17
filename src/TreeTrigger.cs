/*
 * Clicking the tree plays its particle system and shakes it for a quarter second, then snaps it
 * back to its saved position.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TreeTrigger : Clickable {
    private const float shakeDelta = .04f;
    private Vector3 defaultPosition;
    private float shakeCounter;
    private ParticleSystem pSystem;

    protected override void Clicked(Component[] components) {
        if (components == null || components [0] != transform)
            return;

        Shake();
    }
    private void Start () {
        defaultPosition = transform.localPosition;
        pSystem = GetComponent<ParticleSystem> ();
    }
    private void Update () {
        if (shakeCounter > 0) {
            float deltaX = Random.Range(-shakeDelta, shakeDelta);
            float deltaY = Random.Range(-shakeDelta, shakeDelta);
            float deltaZ = Random.Range(-shakeDelta, shakeDelta);

            // Offsets of up to 0.04 per axis add up frame after frame, so the tree wanders until
            // the reset below.
            transform.localPosition += new Vector3(deltaX, deltaY, deltaZ);

            shakeCounter -= Time.deltaTime;
            if (shakeCounter <= 0)
                transform.localPosition = defaultPosition;
        }
    }

    private void Shake () {
        // A click during a shake restarts the 0.25 second timer.
        shakeCounter = .25f;
        pSystem.Play();
    }
}
