/*
 * Animates coin, gem and XP rewards as pooled objects that fly from a start point to their UI
 * counter, and credits each object's share of the amount when it lands. Init builds one
 * RecycleStack pool per type, prewarms the pools and creates one reusable particle burst per type,
 * so it has to run before any flyout starts. The two public Start methods turn their start point
 * into a screen position and pass it to StartFlyoutInternal. That method reports the whole amount
 * to the server once, plays the burst and sound, splits the amount across several flyouts and
 * queues them in the flyouts list. Each frame Update moves every queued flyout along the tuning
 * curves; when one reaches its lifetime, FlyoutComplete credits its share locally, runs its
 * callback and returns the object to its pool.
 */
using ClockStone;
using System.Collections.Generic;
using MeldaRia;
using UnityEngine;

public class UI_CurrencyFlyoutManager : MonoBehaviour {

    /// <summary>
    /// The callback is stored on every flyout of a batch and FlyoutComplete invokes it as each one
    /// lands, so a batch of five flyouts calls it five times.
    /// </summary>
    public delegate void OnFlyoutCompleteCallback();

    public enum FlyoutTypes {
        Coins,
        Gems,
        XP,
    }

    [Header("Flyout Prefabs")]
    [SerializeField] private GameObject coinFlyoutPrefab = null;
    [SerializeField] private GameObject coinAwardPFXPrefab = null;
    [SerializeField] private GameObject gemFlyoutPrefab = null;
    [SerializeField] private GameObject gemAwardPFXPrefab = null;
    [SerializeField] private GameObject xpFlyoutPrefab = null;
    [SerializeField] private GameObject xpAwardPFXPrefab = null;

    /// <summary>
    /// Seconds each flyout is in flight; StartFlyoutInternal copies it into every flyout's
    /// lifetime, and FlyoutTime exposes it.
    /// </summary>
    [SerializeField] private float flyoutDuration = 0.75f;
    [SerializeField] private float spinRate = 15.0f;
    /// <summary>
    /// StartFlyoutInternal clamps the requested flyout count into the range 1 to this value.
    /// </summary>
    [SerializeField] private int maxFlyoutCount = 20;
    /// <summary>
    /// Each flyout draws a random scale between this and maxFlyoutScale, which is then multiplied
    /// by flyoutScaleCurve.
    /// </summary>
    [SerializeField] private float minFlyoutScale = 1.0f;
    [SerializeField] private float maxFlyoutScale = 1.175f;
    /// <summary>
    /// Each flyout gets a random offset direction scaled by a length in this range, and
    /// flyoutOffsetCurve blends that offset in.
    /// </summary>
    [SerializeField] private float radialOffsetMin = 0.1f;
    [SerializeField] private float radialOffsetMax = 2.0f;
    /// <summary>
    /// Maps flight progress from 0 to 1 onto the fraction of the straight path from startPos to
    /// destPos.
    /// </summary>
    [SerializeField] private AnimationCurve flyoutSpeedCurve = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// The default curve is 0 at both ends and 1 at the midpoint, so a flyout grows from nothing,
    /// peaks halfway and shrinks away as it lands.
    /// </summary>
    [SerializeField] private AnimationCurve flyoutScaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
    /// <summary>
    /// The same shape for the offset: the flyout bulges off the straight path mid-flight but starts
    /// and lands exactly on it.
    /// </summary>
    [SerializeField] private AnimationCurve flyoutOffsetCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
    /// <summary>
    /// Every pooled flyout and particle effect is parented here, with worldPositionStays false, so
    /// they keep their local transform under this container.
    /// </summary>
    [Header("Flyout Tuning")]
    [SerializeField] private Transform flyoutParentContainer = null;

    [Header("Flyout Destinations")]
    [SerializeField] private Transform flyoutCoinDestination = null;
    [SerializeField] private Transform flyoutGemDestination = null;
    [SerializeField] private Transform flyoutXPDestination = null;

    [Header("Audio")]
    [SerializeField] private string flyoutAudio = "Pickup_Coin_Flyout";
    /// <summary>
    /// Each call to PlayCoinSound raises the pitch by this much, and a gap longer than
    /// coinPickupPitchCooldownTime seconds resets it to 1.
    /// </summary>
    [SerializeField] private float coinPitchIncrement = 0.1f;
    [SerializeField] private float coinPickupPitchCooldownTime = 0.5f;

    /// <summary>
    /// These are static, so the rising pitch and its cooldown are shared by all instances of the
    /// manager.
    /// </summary>
    static float coinAudioPitch = 1.0f;
    static float lastCoinPickupTime;

    /// <summary>
    /// Flyouts in flight, including ones that are waiting to launch with a negative age.
    /// </summary>
    private List<Flyout> flyouts = new List<Flyout>();
    private Dictionary<FlyoutTypes, RecycleStack> recycleStacks = new Dictionary<FlyoutTypes, RecycleStack>();

    private int numFlyoutsInProgress;

    private ParticleSystem coinAwardPFX;
    private ParticleSystem gemAwardPFX;
    private ParticleSystem xpAwardPFX;

    public float FlyoutTime => flyoutDuration;
    
    /// <summary>
    /// Call once before any flyout is started; a second call throws, because Dictionary.Add rejects
    /// a key that is already present.
    /// </summary>
    public void Init() {

        foreach (var item in System.Enum.GetValues(typeof(FlyoutTypes))) {
            recycleStacks.Add((FlyoutTypes)item, new RecycleStack());
        }

        SpawnInitialFlyouts();


        // One particle system per type is reused for every burst: StartFlyoutInternal moves it to
        // the start point and replays it.
        GameObject coinPFX = GameObject.Instantiate(coinAwardPFXPrefab);
        coinPFX.transform.SetParent(flyoutParentContainer, false);
        coinAwardPFX = coinPFX.GetComponent<ParticleSystem>();

        GameObject gemPFX = GameObject.Instantiate(gemAwardPFXPrefab);
        gemPFX.transform.SetParent(flyoutParentContainer, false);
        gemAwardPFX = gemPFX.GetComponent<ParticleSystem>();

        GameObject xpPFX = GameObject.Instantiate(xpAwardPFXPrefab);
        xpPFX.transform.SetParent(flyoutParentContainer, false);
        xpAwardPFX = xpPFX.GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Spawns some ready to go flyouts to speed up when we're picking up coins out in the world.
    /// </summary>
    private void SpawnInitialFlyouts() {

        // Creates 15 coin, 5 gem and 5 XP objects. Each batch stays in hand until all of it has
        // been retrieved, so that later retrievals in the loop cannot get back an object that was
        // just returned. The whole batch is then recycled.
        List<Transform> instantiatedFlyouts = new List<Transform>();

        for (int i = 0; i < 15; i++) {
            GameObject flyout = recycleStacks[FlyoutTypes.Coins].RetrieveOrCreate(coinFlyoutPrefab, true);
            flyout.transform.SetParent(flyoutParentContainer, false);

            instantiatedFlyouts.Add(flyout.transform);

        }
        for (int i = instantiatedFlyouts.Count - 1; i >= 0; i--) {
            recycleStacks[FlyoutTypes.Coins].Recycle(instantiatedFlyouts[i].gameObject);
        }
        // Empties the list so it can be reused for the gem batch.
        instantiatedFlyouts.Clear();


        for (int i = 0; i < 5; i++) {
            GameObject flyout = recycleStacks[FlyoutTypes.Gems].RetrieveOrCreate(gemFlyoutPrefab, true);
            flyout.transform.SetParent(flyoutParentContainer, false);

            instantiatedFlyouts.Add(flyout.transform);

        }
        for (int i = instantiatedFlyouts.Count - 1; i >= 0; i--) {
            recycleStacks[FlyoutTypes.Gems].Recycle(instantiatedFlyouts[i].gameObject);
        }
        instantiatedFlyouts.Clear();


        for (int i = 0; i < 5; i++) {
            GameObject flyout = recycleStacks[FlyoutTypes.XP].RetrieveOrCreate(xpFlyoutPrefab, true);
            flyout.transform.SetParent(flyoutParentContainer, false);

            instantiatedFlyouts.Add(flyout.transform);

        }
        for (int i = instantiatedFlyouts.Count - 1; i >= 0; i--) {
            recycleStacks[FlyoutTypes.XP].Recycle(instantiatedFlyouts[i].gameObject);
        }
    }

    private void Update() {
        UpdateFlyouts();
    }

    /// <summary>
    /// A flyout's age starts at zero or below. While it is negative the object stays hidden, which
    /// staggers the launches. Progress is age divided by lifetime: with a lifetime of 0.75 s and an
    /// age of 0.3 s, progress is 0.4.
    /// </summary>
    private void UpdateFlyouts() {
        var dt = Time.deltaTime;
        for (int i = 0; i < flyouts.Count; i++)
        {
            var c = flyouts[i];
            c.age += dt;
            if (c.age >= 0.0f) {
                if (!c.gameObject.activeSelf) {
                    c.gameObject.SetActive(true);
                }
                if (c.age < c.lifetime) {
                    var t = c.transform;
                    c.progress = c.age/c.lifetime;

                    // Position is recomputed from startPos every frame, so it always equals the
                    // curve point plus the offset and does not drift.
                    t.position = Vector3.Lerp(c.startPos, c.destPos, flyoutSpeedCurve.Evaluate(c.progress));

                    // The offset is blended in by flyoutOffsetCurve, which is 0 at the ends by
                    // default, so the flyout launches and lands on the exact points.
                    t.position += Vector3.Lerp(MeldaRia.Consts.Vec3Zero, c.offset, flyoutOffsetCurve.Evaluate(c.progress));

                    // The final scale is the flyout's random coinScale times the scale curve,
                    // applied evenly on all three axes.
                    t.localScale = MeldaRia.Consts.Vec3One * c.coinScale * flyoutScaleCurve.Evaluate(c.progress);
                    // Rotate adds to the current rotation each frame, by progress times spinRate
                    // degrees. With a spinRate of 15, a flyout at the halfway point turns 7.5
                    // degrees per frame, so the spin speeds up during the flight and depends on
                    // the frame rate.
                    t.Rotate(c.spinAxis * c.progress * spinRate);
                } else {
                    // FlyoutComplete credits the flyout and removes it from the list at index i.
                    FlyoutComplete(i);
                }
            } else {
                if (c.gameObject.activeSelf) {
                    c.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Quick pickups climb in pitch, 1.0, 1.1, 1.2 and so on with the default increment, while each
    /// call comes within the cooldown of the last one. After a longer gap the pitch returns to 1
    /// and the audio item's _lastChosen is set to -1.
    /// </summary>
    private void PlayCoinSound() {
        // reset the pitch if it's been cooled down
        if (Time.time > lastCoinPickupTime + coinPickupPitchCooldownTime) {
            var audioItem = AudioController.GetAudioItem(flyoutAudio);
            if (audioItem != null)
                audioItem._lastChosen = -1;
            coinAudioPitch = 1.0f;
        }

        // AudioController.Play can return nothing; the Unity object bool check skips setting the
        // pitch in that case, but the ramp still advances.
        var audio = AudioController.Play(flyoutAudio);
        if(audio)
            audio.pitch = coinAudioPitch;
        coinAudioPitch += coinPitchIncrement;
        lastCoinPickupTime = Time.time;
    }

    /// <summary>
    /// Will start flyouts from world position, destined for the UI.
    /// </summary>
    /// <param name="_worldSpaceTransform"></param>
    /// <param name="_flyoutCount"></param>
    public void StartFlyoutFromWorldPos(FlyoutTypes _flyoutType, Transform _worldSpaceTransform, int _flyoutCount, int _amountToAdd, CurrencyManager.CurrencyModifyReasons _reason, float _emissionInterval = 0.0f, Dictionary<string, string> _customData = null, OnFlyoutCompleteCallback _callback = null) {

        // If neither camera exists, the start stays at the screen origin.
        Vector3 startScreenPos = MeldaRia.Consts.Vec3Zero;
        
        // The PinchZoom child camera takes precedence over GameMaster.ActiveCamera.
        if(GameMaster.PinchZoom != null) {
            startScreenPos = GameMaster.PinchZoom.ChildCamera.WorldToScreenPoint(_worldSpaceTransform.position);
        }else if(GameMaster.ActiveCamera) {
            startScreenPos = GameMaster.ActiveCamera.WorldToScreenPoint(_worldSpaceTransform.position);
        }

        StartFlyoutInternal(_flyoutType, startScreenPos, _flyoutCount, _amountToAdd, _reason, _emissionInterval, _customData, _callback);
    }

    /// <summary>
    /// Will start flyouts at the given UI transform position, destined for the UI.
    /// </summary>
    /// <param name="_startTransPosition"></param>
    /// <param name="_flyoutCount"></param>
    public void StartFlyoutFromUIPos(FlyoutTypes _flyoutType, Vector3 _startTransPosition, int _flyoutCount, int _amountToAdd, CurrencyManager.CurrencyModifyReasons _reason, float _emissionInterval = 0.0f, Dictionary<string, string> _customData = null, OnFlyoutCompleteCallback _callback = null) {


        // A UI start point is converted to screen space, so both entry points hand
        // StartFlyoutInternal the same kind of value.
        Vector3 startScreenPos = UIMaster.UICamera.WorldToScreenPoint(_startTransPosition);

        StartFlyoutInternal(_flyoutType, startScreenPos, _flyoutCount, _amountToAdd, _reason, _emissionInterval, _customData, _callback);
    }

    private void StartFlyoutInternal(FlyoutTypes _flyoutType, Vector3 _startScreenPosition, int _flyoutCount, int _amountToAdd, CurrencyManager.CurrencyModifyReasons _reason, float _emissionInterval = 0.0f, Dictionary<string, string> _customData = null, OnFlyoutCompleteCallback _callback = null) {
        

        // The server event records the full amount once, when the flyout starts, and is skipped
        // for the PlayFabIgnored and RevertEvent reasons. The local balance changes piece by piece
        // later, as FlyoutComplete credits each landing with the PlayFabIgnored reason.
        if (_reason != CurrencyManager.CurrencyModifyReasons.PlayFabIgnored && _reason != CurrencyManager.CurrencyModifyReasons.RevertEvent) {
            switch (_flyoutType) {
                case FlyoutTypes.Coins: {
                    PlayFabManager.AddEvent(new PlayFabEvent_ModifyCurrency(_amountToAdd, Currency.Coins, _reason));
                    break;
                }
                case FlyoutTypes.Gems: {
                    PlayFabManager.AddEvent(new PlayFabEvent_ModifyCurrency(_amountToAdd, Currency.Gems, _reason));
                    break;
                }
                case FlyoutTypes.XP: {
                    PlayFabManager.AddEvent(new PlayFabEvent_ModifyXP(_amountToAdd, _reason));
                    break;
                }
                default:
                    break;
            }

            // Only coins from the BuildingFlyout reason count toward the CoinCollector
            // achievement, and the full amount counts at once.
            if (_reason == CurrencyManager.CurrencyModifyReasons.BuildingFlyout && _flyoutType == FlyoutTypes.Coins) {
                GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.CoinCollector, _amountToAdd);
            }

        }

        // Despite its name, destScreenPos holds a UI world position: the destination goes to
        // screen space and back through the UI camera. For a type not handled below, it keeps the
        // manager's own position.
        Vector3 destScreenPos = transform.position;
        Vector3 startPos = UIMaster.UICamera.ScreenToWorldPoint(_startScreenPosition);

        switch (_flyoutType) {
            case FlyoutTypes.Coins: {
                destScreenPos = UIMaster.UICamera.ScreenToWorldPoint(UIMaster.UICamera.WorldToScreenPoint(flyoutCoinDestination.position));

                // The burst plays at the start point.
                coinAwardPFX.transform.position = startPos;
                coinAwardPFX.Play();

                break;
            }
            case FlyoutTypes.Gems: {

                destScreenPos = UIMaster.UICamera.ScreenToWorldPoint(UIMaster.UICamera.WorldToScreenPoint(flyoutGemDestination.position));

                gemAwardPFX.transform.position = startPos;
                gemAwardPFX.Play();

                break;
            }
            case FlyoutTypes.XP: {

                destScreenPos = UIMaster.UICamera.ScreenToWorldPoint(UIMaster.UICamera.WorldToScreenPoint(flyoutXPDestination.position));

                xpAwardPFX.transform.position = startPos;
                xpAwardPFX.Play();

                break;
            }
            default:
                break;
        }

        // The sound plays once per call, whatever the type and however many flyouts are sent.
        PlayCoinSound();

        // A count of zero or less becomes 1, and counts above maxFlyoutCount are capped.
        _flyoutCount = Mathf.Clamp(_flyoutCount, 1, maxFlyoutCount);

        // Update total of flyouts, and calculate currency award amounts
        int runningTotalAfterCurrentFlyout = _amountToAdd;

        // For example, 47 coins over 5 flyouts give a remainder of 2 and a share of 9. Four
        // flyouts carry 9 each and the counter-0 flyout carries 11, which adds up to 47.
        int remainingAmount = _amountToAdd % _flyoutCount;
        int awardAmountPerFlyout = (runningTotalAfterCurrentFlyout - remainingAmount) / _flyoutCount;

        // Round the flyout count down if we're giving away less than the flyout count, and it's not zero..
        if (_amountToAdd > 0 && runningTotalAfterCurrentFlyout < _flyoutCount) {
            _flyoutCount = runningTotalAfterCurrentFlyout;
        }

        // counter also sets the launch delay, age = -interval × counter. The counter-0 flyout,
        // which carries the remainder, launches immediately and the highest counter launches last.
        for (var counter = _flyoutCount - 1; counter > -1; counter--) {

            // create a new flyout
            Flyout flyout = new Flyout();

            if (counter == 0) {
                flyout.awardamount = remainingAmount + awardAmountPerFlyout;
            } else {
                flyout.awardamount = awardAmountPerFlyout;
            }

            runningTotalAfterCurrentFlyout -= flyout.awardamount;

            flyout.flyoutType = _flyoutType;
            // All flyouts of a batch share the same customData reference, and it is passed to each
            // CurrencyManager.AddItem call.
            flyout.customData = _customData;

            // The object comes from the type's pool and is reparented under the container every
            // time.
            flyout.gameObject = SpawnFlyout(flyout.flyoutType);
            // reparent
            flyout.transform = flyout.gameObject.transform;
            flyout.transform.SetParent(flyoutParentContainer, false);

            flyout.destPos = destScreenPos;
            flyout.startPos = startPos;

            flyout.age = -_emissionInterval * counter;
            flyout.lifetime = flyoutDuration;
            flyout.coinScale = Random.Range(minFlyoutScale, maxFlyoutScale);

            // The spin axis is forward, so flyouts spin in the screen plane.
            flyout.spinAxis = Vector3.forward;

            // onUnitSphere picks a direction in 3D, so part of the offset can point along the
            // depth axis.
            flyout.offset = Random.onUnitSphere * Random.Range(radialOffsetMin, radialOffsetMax);
            flyout.completeCallback = _callback;

            flyouts.Add(flyout);
        }

    }
    
    /// <summary>
    /// Creates a pool for the type if none exists, and throws for a type outside the three handled
    /// ones. The returned object is not tracked or animated here.
    /// </summary>
    public GameObject SpawnFlyout(FlyoutTypes _flyoutType) {

        if (!recycleStacks.ContainsKey(_flyoutType)) {
            recycleStacks.Add(_flyoutType, new RecycleStack());
        }

        GameObject go;

        switch (_flyoutType) {
            case FlyoutTypes.Coins: {
                go = recycleStacks[_flyoutType].RetrieveOrCreate(coinFlyoutPrefab, true);
                break;
            }
            case FlyoutTypes.Gems: {
                go = recycleStacks[_flyoutType].RetrieveOrCreate(gemFlyoutPrefab, true);
                break;
            }
            case FlyoutTypes.XP: {
                go = recycleStacks[_flyoutType].RetrieveOrCreate(xpFlyoutPrefab, true);
                break;
            }
            default:
                throw new UnityException("Unhandled Flyout Type " + _flyoutType);
        }

        return go;
    }

    /// <summary>
    /// Coins and gems are credited through CurrencyManager, and XP through PlayerProfileManager,
    /// all with the PlayFabIgnored reason. Then the flyout's callback runs, the object goes back to
    /// its pool and the entry leaves the list.
    /// </summary>
    private void FlyoutComplete(int _flyoutIndex) {

        var flyout = flyouts[_flyoutIndex];

        switch (flyout.flyoutType) {
            case FlyoutTypes.Coins: {
                CurrencyManager.AddItem(Currency.Coins, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, flyout.awardamount, flyout.customData);
                break;
            }
            case FlyoutTypes.Gems: {
                CurrencyManager.AddItem(Currency.Gems, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored, flyout.awardamount, flyout.customData);
                break;
            }
            case FlyoutTypes.XP: {
                GameMaster.PlayerProfileManager.AddXP(flyout.awardamount, CurrencyManager.CurrencyModifyReasons.PlayFabIgnored);
                break;
            }
            default:
                break;
        }


        OnFlyoutCompleteCallback callback = flyouts[_flyoutIndex].completeCallback;
        callback?.Invoke();
        RecycleFlyout(flyouts[_flyoutIndex]);
        // Removing by reference matches removing at this index, because each Flyout is a separate
        // instance created in StartFlyoutInternal.
        flyouts.Remove(flyouts[_flyoutIndex]);
    }

    /// <summary>
    /// The object goes to the pool for the flyout's own type; that pool must already exist.
    /// </summary>
    public void RecycleFlyout(Flyout _flyout) {
        recycleStacks[_flyout.flyoutType].Recycle(_flyout.gameObject);
    }

    /// <summary>
    /// Holds the state of one flight; UpdateFlyouts reads and advances it, and FlyoutComplete uses
    /// it to credit and recycle.
    /// </summary>
    public class Flyout {
        public GameObject gameObject;
        public Transform transform;
        public FlyoutTypes flyoutType;
        /// <summary>
        /// This flyout's share of the batch amount, credited when it lands.
        /// </summary>
        public int awardamount;
        public float progress;
        public float lifetime;
        /// <summary>
        /// Seconds since launch; it is negative while the flyout waits for its staggered start.
        /// </summary>
        public float age;
        public float coinScale;

        public Vector3 startPos;
        public Vector3 destPos;
        public Vector3 acceleration;
        public Vector3 velocity;
        public Vector3 position;
        public Vector3 offset;
        public Vector3 spinAxis;

        public OnFlyoutCompleteCallback completeCallback;

        public Dictionary<string, string> customData;
    }
}
