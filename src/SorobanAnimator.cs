/*
 * Drives the character's reaction animations through a queue. Hello, Happy, Angry, Dance and
 * EatSushi each build an AnimationContainer and enqueue it, and a single coroutine plays the
 * entries one at a time. For each entry it sets staff visibility and grip, sets the trigger and
 * optional integer parameter, and waits the entry's length or until SkipAnimation. It then
 * notifies the callback with CallbackAction.Animation, rebinds the animator and resets the props.
 * Clip lengths come from Session.AnimationLengths by key, and the internal prop methods move the
 * left-hand IK target and show or hide sticks, roll and staff.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SorobanAnimator : Singleton<SorobanAnimator> {
    /// <summary>
    /// True while the coroutine runs or entries wait; it also gates the left-hand IK in
    /// OnAnimatorIK.
    /// </summary>
    public bool PlayingQueue { get { return animationWaitCrt != null || animationQueue.Count > 0; } }

    [SerializeField] private GameObject sticks;
    [SerializeField] private GameObject roll;
    [SerializeField] private StaffController staff;

    private Animator animator;
    private int tWaveId, tHappyId, tAngryId, tDanceId, tSushiEatId;
    private int pDanceId, pHappyId, pAngryId, pLeftHandIKId;
    private Vector3 defaultPos, defaultEuler, leftHandIKPosition;
    private bool skipCurrentAnimation, resetPosition;
    private Coroutine animationWaitCrt;
    private ArrayList activeAnimationsHash = new ArrayList();
    private Dictionary<string, float> animationDictionary;

    private Queue<AnimationContainer> animationQueue = new Queue<AnimationContainer>();

    /// <summary>
    /// When default bundles are in use every reaction picks variant 0, so only keys such as Happy0
    /// and Angry0 are looked up.
    /// </summary>
    private bool useDefault { get { return Session.I.AssetLoader.useDefaultBundles; } }

    private void Start () {
        animator = GetComponent<Animator>();
        tWaveId = Animator.StringToHash ("TriggerWave");
        tHappyId = Animator.StringToHash ("TriggerHappy");
        tAngryId = Animator.StringToHash ("TriggerAngry");
        tDanceId = Animator.StringToHash ("TriggerDance");
        tSushiEatId = Animator.StringToHash ("TriggerSushiEat");

        pHappyId = Animator.StringToHash ("HappyId");
        pDanceId = Animator.StringToHash ("DanceId");
        pAngryId = Animator.StringToHash ("AngryId");
        pLeftHandIKId = Animator.StringToHash ("LeftHandIK");

        defaultPos = transform.localPosition;
        defaultEuler = transform.localEulerAngles;

        //  Initially hide additional objects
        if (sticks) sticks.SetActive(false);
        if (roll)   roll.SetActive(false);

        SetAniamtionsDictionary ();
    }
    private void Update () {
        //  Updates position and rotation of character
        if (!resetPosition) return;
        ResetPosition();
    }
    /// <summary>
    /// The animator's LeftHandIK float is used as the hand's IK weight each frame, so the weight
    /// follows whatever value the animator holds for that parameter.
    /// </summary>
    private void OnAnimatorIK (int layerIndex) {
        if (!PlayingQueue)
            return;

        float leftHandIkWeight = animator.GetFloat(pLeftHandIKId);
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandIkWeight);
        animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandIKPosition);
    }

    /// <summary>
    /// Hashes each clip key from Session.AnimationLengths and keeps the dictionary for length
    /// lookups by name; a key missing from it makes the reaction methods throw
    /// KeyNotFoundException.
    /// </summary>
    private void SetAniamtionsDictionary() {
        activeAnimationsHash.Clear();

        animationDictionary = Session.I.AnimationLengths;
        foreach (var pair in animationDictionary) {
            var hash = Animator.StringToHash(pair.Key);
            activeAnimationsHash.Add(hash);
        }
    }
    #region CORE
    public void SkipAnimation() {
        skipCurrentAnimation = true;
    }
    /// <summary>
    /// Stops the running entry and resets animator and props. Entries still queued stay queued and
    /// play when AddAnimation next starts the coroutine, and the stopped entry's callback is not
    /// notified.
    /// </summary>
    public void ResetQueue () {
        if (animationWaitCrt != null) {
            StopCoroutine(animationWaitCrt);
            animationWaitCrt = null;
        }
        ResetAnimation();
    }
    #endregion
    #region ANIMATIONS
    public void Hello (ICallback callback = null) {
        AnimationContainer contaner = new AnimationContainer {
            callback = callback,
            triggerId = tWaveId,
            fixedDelay = animationDictionary["Wave"],
            showStaff = true
        };
        AddAnimation(contaner);
    }
    /// <summary>
    /// Integer Random.Range excludes the upper bound, so variant is 0 to 2. Variant 0 shows the
    /// staff gripped in the middle. Variant 2, for example, hides the staff, uses grip type 0 (top)
    /// and waits the length stored under Happy2.
    /// </summary>
    public void Happy(ICallback callback = null) {
        int variant = useDefault ? 0 : UnityEngine.Random.Range(0, 3);
        bool grip = (variant == 0);
        AnimationContainer contaner = new AnimationContainer {
            callback = callback,
            triggerId = tHappyId,
            paramId = pHappyId,
            paramIdValue = variant,
            showStaff = grip,
            gripType = grip ? 1 : 0,
            fixedDelay = animationDictionary["Happy" + variant]};

        AddAnimation(contaner);
    }
    /// <summary>
    /// Variant is 0 to 3, the staff stays visible only for 0 and 3, and the wait comes from keys
    /// Angry0 to Angry3.
    /// </summary>
    public void Angry(ICallback callback = null) {
        int variant = useDefault ? 0 : UnityEngine.Random.Range(0, 4);
        AnimationContainer contaner = new AnimationContainer {
            callback = callback,
            triggerId = tAngryId,
            paramId = pAngryId,
            paramIdValue = variant,
            showStaff = (variant == 0 || variant == 3),
            fixedDelay = animationDictionary["Angry" + variant]
        };
        AddAnimation(contaner);
    }
    /// <summary>
    /// The wait is the delay passed in, which callers take from PlayDance's clip length; the
    /// DanceId variant is 0 to 2.
    /// </summary>
    public void Dance(float delay, ICallback callback = null) {
        AnimationContainer contaner = new AnimationContainer {
            callback = callback,
            triggerId = tDanceId,
            fixedDelay = delay,
            showStaff = false,
            paramId = pDanceId,
            paramIdValue = useDefault ? 0 : UnityEngine.Random.Range(0, 3)
        };

        AddAnimation(contaner);
    }
    public void EatSushi(ICallback callback = null) {
        AnimationContainer contaner = new AnimationContainer {
            callback = callback,
            triggerId = tSushiEatId,
            showStaff = true,
            fixedDelay = animationDictionary["EatSushi"]
        };
        AddAnimation(contaner);
    }
    #endregion
    #region ANIMATION_COROUTINES
    internal void SetSticksPosition() {
        // The IK target is 0.25 units above the sticks position TableManager saved at start.
        leftHandIKPosition = TableManager.I.SticksPosition + Vector3.up * .25f;
    }
    internal void TakeSticks() {
        sticks.SetActive(true);
        TableManager.I.HideSticks();
    }
    internal void SetRollPosition() {
        leftHandIKPosition = TableManager.I.IKSushiPosition + Vector3.up * .25f;
    }
    internal void TakeRoll() {
        roll.SetActive(true);
        TableManager.I.DecrementSushiList();
    }
    internal void SetBowlPosition() {
        // The target sits 0.1 units against the bowl's right axis and 0.25 units above its saved
        // position.
        leftHandIKPosition = TableManager.I.BowlPosition - TableManager.I.bowl.right * .1f + Vector3.up * .25f;
    }
    internal void ApplySauce() {
    }
    internal void SwallowSushi() {
        roll.SetActive(false);
    }
    internal void PutDownSticks() {
        sticks.SetActive(false);
        TableManager.I.ShowSticks();
    }
    internal void AttachStaff () {
        staff.SetVisibility (true);
    }
    internal void DetachStaff () {
        staff.SetVisibility(false);
    }
    internal void HappyTop () {
        staff.FireworksExplosion ();
    }
    #endregion
    #region ANIMATION_QUEUE
    /// <summary>
    /// Starts the coroutine only when none is running; otherwise the running loop reaches the new
    /// entry in turn.
    /// </summary>
    private void AddAnimation(AnimationContainer ac) {
        animationQueue.Enqueue(ac);
        if (animationWaitCrt == null)
            animationWaitCrt = StartCoroutine(ShowAnimationQueue());
    }
    private IEnumerator ShowAnimationQueue () {
        while (animationQueue.Count > 0) {
            skipCurrentAnimation = false;
            Singleton<UISkipAnimation>.I.Toggle (true);

            AnimationContainer aContainer = animationQueue.Dequeue();

            //  Attach or detach staff
            staff.SetVisibility (aContainer.showStaff);

            //  Grip position (top or middle)
            if (aContainer.gripType == 0)
                staff.GripTop();
            else if (aContainer.gripType == 1)
                staff.GripMiddle();

            //  Additional parameters
            if (aContainer.paramId != 0)
                animator.SetInteger(aContainer.paramId, aContainer.paramIdValue);
            animator.SetTrigger(aContainer.triggerId);

            // An entry with no positive length still waits 0.2 seconds. A 1.5 second clip at 60
            // fps waits about 90 frames unless SkipAnimation sets the flag.
            float waitTime = (aContainer.fixedDelay > 0) ? aContainer.fixedDelay : 0.2f;
            while (waitTime > 0 && !skipCurrentAnimation) {
                waitTime -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            // The callback fires whether the entry ran out or was skipped, always reporting true
            // for the Animation action.
            aContainer.callback?.Notify (true, CallbackAction.Animation);

            // Rebind returns the animator to its initial state before the next entry, and
            // AudioController is stopped.
            ResetAnimation ();
            Singleton<UISkipAnimation>.I.Toggle (false);
            yield return new WaitForEndOfFrame ();
        }
        // Once the queue drains, the character is reset and the handle cleared, so PlayingQueue
        // turns false and AddAnimation starts a new coroutine.
        ResetCharacter();
        animationWaitCrt = null;
    }
    private void ResetAnimation () {
        Singleton<AudioController>.I.Stop ();
        animator.Rebind();
        ResetCharacter ();
    }
    private void ResetCharacter () {
        staff.SetVisibility (true);
        staff.GripTop ();
        resetPosition = true;
        Singleton<UISkipAnimation>.I.Toggle (false);
        roll.SetActive (false);
        sticks.SetActive(false);
    }
    private void ResetPosition () {
        // Each frame closes a 2 * deltaTime share of the remaining gap, about 3.3% at 60 fps, so
        // the motion slows near the rest pose.
        transform.localPosition = Vector3.Lerp (transform.localPosition, defaultPos, 2 * Time.deltaTime);
        transform.localRotation = Quaternion.Slerp (transform.localRotation, Quaternion.Euler (defaultEuler), 2 * Time.deltaTime);

        // Snaps onto the rest pose once within 0.1 units and 5 degrees, which ends the easing.
        if ((transform.localPosition - defaultPos).magnitude < 0.1f && Quaternion.Angle (transform.localRotation, Quaternion.Euler (defaultEuler)) < 5f) {
            transform.localPosition = defaultPos;
            transform.localEulerAngles = defaultEuler;
            resetPosition = false;
        }
    }

    #endregion
}
