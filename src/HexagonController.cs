/*
 * Runs the player piece of a tower-descent game. Taps raycast into tagged blocks and destroy them
 * for points, the Rigidbody2D falls through the gaps, and the camera follows it down while tower
 * parts are spawned below as the floor nears the camera. Awake caches components and shader IDs,
 * Play turns physics on and builds the first parts, and Update and LateUpdate then drive input,
 * generation and the camera only while isRunning is set. Trigger callbacks end a run on Dead or
 * Finish colliders, or start the portal sequence: pull-in, teleport and slow motion. Portals taken
 * in a row lead to a timed perfect state that raises points and swaps the player's materials.
 */
using System;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;

[RequireComponent(typeof(TowerGenerator))]
public class HexagonController : MonoBehaviour
{
    /// <summary>
    /// Blocks must carry this tag as well as sit on destroyableLayerMask before a tap or collision
    /// treats them as blocks.
    /// </summary>
    private const string destroyableTagName = "Destroyable";

    // Reference
    [SerializeField] private ProgressManager progressManager;
    [SerializeField] private LevelManager levelManager;
    [SerializeField] private LayerMask destroyableLayerMask;
    [SerializeField] private EffectsManager effectsManager;
    [SerializeField] private Color destructionParticleColor;
    [SerializeField] private Color destructionParticleSecondColor;

    // Runtime Variables
    private RaycastHit2D hitResult;

    /// <summary>
    /// Maximum distance of the 2D raycast cast from the tap's screen ray.
    /// </summary>
    [Header("Destroying")] [SerializeField]
    private float hitRayLength = 15;

    [Header("Tower Generation")] [SerializeField]
    private Transform towerPartsParent;

    [SerializeField] private Transform floorTransform;
    /// <summary>
    /// A new part is spawned once the floor marker is within this vertical distance of the camera.
    /// </summary>
    [SerializeField] private float maxGenerateDistance;
    /// <summary>
    /// Most recently spawned part; its StitchPoint is where the next part, portal or finish part is
    /// placed.
    /// </summary>
    private TowerPart lastPart;
    private TowerGenerator towerGenerator;


    [Header("Camera")] [SerializeField] private float towerWidth = 1.5f;
    [SerializeField] private float cameraVerticalOffset = -2f;
    /// <summary>
    /// Lerp factor applied every LateUpdate. At 0.5 the camera closes half of the remaining gap
    /// each frame.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] private float cameraFollowCoherence = 0.5f;
    [SerializeField] [Range(0, 20)] private float portalFiringSpeed = 1f;
    private Camera cam;

    [Header("Portal")] [SerializeField] private AnimationCurve slowMotionCurve;
    [SerializeField] [Range(0, 10)] private float portalSlowMoDuration;
    [SerializeField] [Range(0, 1)] private float slowMotionTimescale;
    [SerializeField] private Transform portalReleaseTransform;
    [SerializeField] private Collider2D portalActivatorCollider;
    [SerializeField] private Transform portalLightTransform;
    [SerializeField] private Transform portalGradientTransform;
    [SerializeField] private SpriteRenderer flashSprite;
    [SerializeField] private float portalAbsoluteXPos = 2f;
    [SerializeField] [Range(0f, 1f)] private float portalBirthDuration = .25f;
    [SerializeField] private Ease portalBirthAnimationEase = Ease.Linear;
    private int portalPositionVariations = Enum.GetNames(typeof(PortalPosition)).Length;
    private PortalPosition previousPortalPos = PortalPosition.Unset;
    /// <summary>
    /// True from the start of a slow-motion tween until it completes; block hits score 2 instead of
    /// 1 meanwhile.
    /// </summary>
    private bool isInSlowMotion = false;

    [Header("Portal Generation")] [SerializeField]
    private GameObject portalPrefab;

    /// <summary>
    /// Portals used in the current session; handed to progressManager and cleared on death.
    /// </summary>
    private int portalCount = 0;

    [Header("PerfectState")] [SerializeField]
    private float perfectCooldownDuration = 7f;

    [SerializeField] private int numberOfPortalsToGetPerfect = 5;
    [SerializeField] private float vertexDistortSize = 2f;
    [SerializeField] private Material towerMaterial;
    [SerializeField] private Material normalMaterial;
    [SerializeField] private SpriteRenderer perfectSpriteRend;
    [SerializeField] private ParticleSystem perfectParticleSystem;
    [SerializeField] private SpriteRenderer backgroundSpriteRend;
    private Material perfectMaterial;
    /// <summary>
    /// Portals taken since the last perfect reset; reaching numberOfPortalsToGetPerfect starts the
    /// perfect state.
    /// </summary>
    private int straightUsedPortals = 0;
    private Coroutine perfectCooldownCoroutine;

    [Header("Sounds")] [SerializeField] private AudioSource soundTrackAudioSource;
    [SerializeField] private AudioSource sfxAudioSource;
    [SerializeField] private AudioClip hitAudioClip;
    [SerializeField] [Range(0, 1)] private float hitSoundVolume = 1f;
    [SerializeField] private AudioClip portalAbsorbSound;
    [SerializeField] [Range(0, 1)] private float portalSoundVolume = 1f;
    [SerializeField] private AudioClip droppedOnBlockSound;
    [SerializeField] [Range(0, 1)] private float droppedOnBlockSoundVolume = 1f;
    [SerializeField] private AudioClip gameOverAudioClip;


    // Components
    private Rigidbody2D rg2D;
    private SpriteRenderer spriteRend;

    private Vector3 initialScale;
    public Vector3 spawnPoint;
    public Vector3 towerTopPosition;

    // Additions
    private float lastShakeTime = 0f;
    private AudioLowPassFilter lowPassFilter;
    private int numberOfPerfectsInOneSession = 0;
    private int numberOfBlocksDestroyed = 0;
    /// <summary>
    /// Accumulates time spent in the Finish trigger; the level completes once it reaches one
    /// second.
    /// </summary>
    private float timeInsideFinishTrigger = 0f;
    private int vertexDistortCenterMatProp;
    private int vertexDistortSizeMatProp;
    private int vertexDistortRadiusMatProp;

    /// <summary>
    /// Parts the level has before the finish part, as read in InitParts.
    /// </summary>
    public int totalTowerPartCount = 0; //used for the progress bar
    /// <summary>
    /// Countdown of parts still to spawn; it going negative means the finish part is next.
    /// </summary>
    private int towerPartCount = 0;
    private bool towerComplete = false;
    /// <summary>
    /// Set while the player is pulled into a portal, so trigger handlers ignore everything until
    /// the pull completes.
    /// </summary>
    private bool isInPortal = false;
    private int latestUsedPrefabInd = -1;
    private bool _isRunning;

    /// <summary>
    /// Also toggles the portal activator collider, so portals can only be triggered while a run is
    /// active.
    /// </summary>
    public bool isRunning
    {
        get { return _isRunning; }
        set
        {
            _isRunning = value;
            portalActivatorCollider.enabled = value;
        }
    }
    
    public bool isVibrationOn = true;

    public int Score { get; private set; }

    public bool IsInPerfectState { get; private set; } = false; //after getting enough portals in a row without missing

    /// <summary>
    /// True while the player is horizontally over the tower, i.e. |x| below towerWidth; the camera
    /// follows only then.
    /// </summary>
    private bool IsInPlayableZone => Mathf.Abs(transform.position.x) < towerWidth;

    /// <summary>
    /// Caches components and shader property IDs. The serialized normalMaterial is replaced by the
    /// renderer's shared material. Opacity is set on shared materials, so every renderer using them
    /// changes.
    /// </summary>
    private void Awake()
    {
        Application.targetFrameRate = 60;
        towerGenerator = GetComponent<TowerGenerator>();
        spriteRend = GetComponent<SpriteRenderer>();
        normalMaterial = spriteRend.sharedMaterial;
        perfectMaterial = perfectSpriteRend.sharedMaterial;
        initialScale = transform.localScale;
        cam = Camera.main;
        spawnPoint = transform.position;
        towerTopPosition = GetCurrentCenterPoint() - new Vector3(0, -1, 0);
        rg2D = GetComponent<Rigidbody2D>();
        Shader.SetGlobalFloat("_TopPosY", GetCurrentCenterPoint().y);
        vertexDistortCenterMatProp = Shader.PropertyToID("_VertexDistortCenter");
        vertexDistortSizeMatProp = Shader.PropertyToID("_VertexDistortSize");
        vertexDistortRadiusMatProp = Shader.PropertyToID("_VertexDistortRadius");
        lowPassFilter = soundTrackAudioSource.GetComponent<AudioLowPassFilter>();
        // The soundtrack low-pass filter starts fully open and disabled; death or finish enables
        // it and sweeps it down.
        lowPassFilter.cutoffFrequency = 22000f;
        lowPassFilter.enabled = false;
        perfectMaterial.SetFloat("_Opacity", 0);
        normalMaterial.SetFloat("_Opacity", 1);
    }

    private void Start()
    {
        // Physics stays off until Play enables it, so the player hangs at its spawn point.
        rg2D.simulated = false;
    }

    /// <summary>
    /// Clears old parts and resets the countdown from the level length. On the first try a single
    /// tutorial part is built and the countdown is not reduced. Otherwise three parts are prebuilt
    /// and taken off the countdown first, so each gets a portal only if parts still remain.
    /// Example: length 5 leaves 2, which is above 0, so all three prebuilt parts get portals.
    /// </summary>
    private void InitParts()
    {
        DestroyRedundantBlocks();
        towerTopPosition = GetCurrentCenterPoint() + new Vector3(0, -1, 0);
        towerComplete = false;
        towerPartCount = levelManager.GetLevelLength();
        totalTowerPartCount = towerPartCount;
        lastPart = null;

        if (PlayerPrefs.GetInt("TryCount", 0) == 0)
        {
            AddPart(true);
        }
        else
        {
            towerPartCount -= 3;
            for (int i = 0; i < 3; i++)
                AddPart(false);
        }
    }

    private void Update()
    {
        // Nothing runs before Play or after death, so taps and generation stop together.
        if (!isRunning) return;
        HandleInput();
        HandleTowerGeneration();

        // For WorldPosition Effects
        Shader.SetGlobalFloat("_TopPosY", GetCurrentCenterPoint().y);
    }

    /// <summary>
    /// Adds at most one part per frame. The pre-decrement decides the finish: with 2 left, calls
    /// give a part with portal (1), a part without portal (0), then the finish (-1).
    /// </summary>
    private void HandleTowerGeneration()
    {
        if (towerComplete) return;
        if (Mathf.Abs(floorTransform.position.y - cam.transform.position.y) < maxGenerateDistance && isRunning)
        {
            if (--towerPartCount < 0)
            {
                AddFinishPart();
            }
            else AddPart();
        }
    }

    /// <summary>
    /// Places the part at the last stitch point, or one unit below the current center point when
    /// none exists yet. It then moves the floor marker down to the new stitch point, the point
    /// HandleTowerGeneration measures.
    /// </summary>
    private void AddPart(bool tutorial = false)
    {
        var part = (Instantiate(towerGenerator.GetPart(tutorial), lastPart != null
                        ? lastPart.StitchPoint.position
                        : GetCurrentCenterPoint() + new Vector3(0, -1, 0), Quaternion.identity, towerPartsParent))
            .GetComponent<TowerPart>();
        lastPart = part;
        floorTransform.position = part.StitchPoint.position;

        if (tutorial)
        {
            part.GetComponent<TutorialPart>().SetHexagon(this);
        }
        else if (towerPartCount > 0)
        {
            AddPortal();
        }
    }

    /// <summary>
    /// Needs lastPart set; InitParts always creates at least one part before generation can reach
    /// this. towerComplete stops further generation and enables the camera's finish clamp.
    /// </summary>
    private void AddFinishPart()
    {
        var part = (Instantiate(towerGenerator.GetFinishPartPrefab(), lastPart.StitchPoint.position, Quaternion.identity,
            towerPartsParent)).GetComponent<TowerPart>();
        lastPart = part;
        floorTransform.position = part.StitchPoint.position;
        towerComplete = true;
    }

    /// <summary>
    /// Portals sit at ±portalAbsoluteXPos at the new part's stitch height. Both spawns a pair, and
    /// a value matching no case spawns none.
    /// </summary>
    private void AddPortal()
    {
        PortalPosition result = towerGenerator.GetPortal();
        switch (result)
        {
            case PortalPosition.Left:
                Vector3 leftPortalPos = new Vector3(-portalAbsoluteXPos, lastPart.StitchPoint.position.y,
                    lastPart.StitchPoint.position.z);
                Transform leftPortal = Instantiate(portalPrefab, leftPortalPos, Quaternion.identity, towerPartsParent)
                    .GetComponent<Transform>();
                AnimatePortalBirth(leftPortal);
                break;
            case PortalPosition.Right:
                Vector3 rightPortalPos = new Vector3(portalAbsoluteXPos, lastPart.StitchPoint.position.y,
                    lastPart.StitchPoint.position.z);
                Transform rightPortal = Instantiate(portalPrefab, rightPortalPos, Quaternion.identity,
                    towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(rightPortal);
                break;
            case PortalPosition.Both:
                Vector3 leftBothPortalPos = new Vector3(-portalAbsoluteXPos, lastPart.StitchPoint.position.y,
                    lastPart.StitchPoint.position.z);
                Transform leftBothPortal = Instantiate(portalPrefab, leftBothPortalPos, Quaternion.identity,
                    towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(leftBothPortal);

                Vector3 rightBothPortalPos = new Vector3(portalAbsoluteXPos, lastPart.StitchPoint.position.y,
                    lastPart.StitchPoint.position.z);
                Transform rightBothPortal = Instantiate(portalPrefab, rightBothPortalPos, Quaternion.identity,
                    towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(rightBothPortal);
                break;
        }
    }

    /// <summary>
    /// Grows from zero to a uniform scale of 1 over portalBirthDuration, whatever scale the prefab
    /// had.
    /// </summary>
    private void AnimatePortalBirth(Transform tr)
    {
        tr.localScale = Vector3.zero;
        tr.DOScale(1, portalBirthDuration)
            .SetEase(portalBirthAnimationEase);
    }

    /// <summary>
    /// Position derived from the camera height plus spawnPoint. With spawn y 0, camera y 10 and
    /// offset -2, it gives y 8; characterPos flips the offset's sign and gives y 12.
    /// </summary>
    private Vector3 GetCurrentCenterPoint(bool characterPos = false)
    {
        if (characterPos)
        {
            return new Vector3(spawnPoint.x, cam.transform.position.y - cameraVerticalOffset + spawnPoint.y, spawnPoint.z);
        }
        
        return new Vector3(spawnPoint.x, cam.transform.position.y + cameraVerticalOffset + spawnPoint.y, spawnPoint.z);
    }

    private void LateUpdate()
    {
        UpdateCameraPosition();
    }

    /// <summary>
    /// Only a fresh press counts. The screen ray is turned into a 2D raycast limited by
    /// hitRayLength and the layer mask, and the hit must also have the destroyable tag.
    /// </summary>
    private void HandleInput()
    {
        if (!GetInput())
        {
            return;
        }


        Ray inputRay = Camera.main.ScreenPointToRay(GetInputPosition());

        hitResult = Physics2D.Raycast(inputRay.origin, inputRay.direction, hitRayLength, destroyableLayerMask);

        if (!hitResult.collider || !hitResult.collider.CompareTag(destroyableTagName)) return;

        PlayHitSound();
        effectsManager.DoTapEffect(hitResult.point);
        // Effects read the block's position and BlockData first, and DestroyBlock removes the
        // object last.
        effectsManager.BurstParticles(hitResult.collider.GetComponent<BlockData>(), destructionParticleColor, destructionParticleSecondColor);
        DestroyBlock(hitResult.collider);
    }

    public void PauseHexagon(bool state)
    {
        // A static body freezes the player in place; dynamic resumes the simulation.
        rg2D.bodyType = state ? RigidbodyType2D.Static : RigidbodyType2D.Dynamic;
    }

    private void PlayHitSound()
    {
        sfxAudioSource.PlayOneShot(hitAudioClip, hitSoundVolume);
    }

    /// <summary>
    /// Blocks score 1, or 2 while slow motion or the perfect state is active.
    /// </summary>
    private void DestroyBlock(Component block)
    {
        numberOfBlocksDestroyed++;
        AddScore((!isInSlowMotion && !IsInPerfectState) ? 1 : 2);
        effectsManager.SpawnScorePlus(block.transform.position, (!isInSlowMotion && !IsInPerfectState) ? 1 : 2);
        Destroy(block.gameObject);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed and the loop reaches
    /// every child.
    /// </summary>
    private void DestroyRedundantBlocks()
    {
        for (int i = 0; i < towerPartsParent.childCount; i++)
            Destroy(towerPartsParent.GetChild(i).gameObject);
    }

    /// <summary>
    /// The target only moves down: the camera follows when the player's y plus the offset is below
    /// it and the player is over the tower. After the finish part exists, the target is clamped so
    /// the view's bottom edge, orthographicSize below the center, stays at or above the last stitch
    /// point.
    /// </summary>
    private void UpdateCameraPosition()
    {
        if (!isRunning) return;
        Vector3 newPos = cam.transform.position;
        if (IsInPlayableZone && transform.position.y + cameraVerticalOffset < cam.transform.position.y)
        {
            newPos.y = transform.position.y + cameraVerticalOffset;
        }

        if (lastPart && towerComplete)
        {
            newPos.y = Mathf.Max(newPos.y, lastPart.StitchPoint.position.y + cam.orthographicSize);
        }

        cam.transform.position = Vector3.Lerp(cam.transform.position, newPos, cameraFollowCoherence);
    }


    private bool GetInput()
    {
        return Input.GetMouseButtonDown(0);
    }

    private Vector3 GetInputPosition()
    {
        return Input.mousePosition;
    }

    /// <summary>
    /// The one-second timer keeps a brief touch of the Finish collider from ending the level.
    /// Disabling the collider makes completion fire once, and the TryCount bump makes the next
    /// InitParts skip the tutorial.
    /// </summary>
    private void OnTriggerStay2D(Collider2D coll)
    {
        if (!isRunning || isInPortal) return;


        if (coll.CompareTag("Finish"))
        {
            // Level Complete!!!
            timeInsideFinishTrigger += Time.deltaTime;

            if (timeInsideFinishTrigger < 1f)
            {
                return;
            }

            timeInsideFinishTrigger = 0f;

            NotificationManager.FireEvent("OnLevelComplete", PlayerPrefs.GetInt("LevelNumber", 1));
            Score = 0;
            coll.enabled = false;
            portalActivatorCollider.enabled = false;
            ResetPerfectState();
            lowPassFilter.enabled = true;
            // Sweeps the cutoff down to 300 over one second to muffle the soundtrack; Play sweeps
            // it back up.
            DOTween.To(() => { return lowPassFilter.cutoffFrequency; },
                    t => { lowPassFilter.cutoffFrequency = t; },
                    300, 1f);

            PlayerPrefs.SetInt("TryCount", PlayerPrefs.GetInt("TryCount", 0) + 1);
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (!isRunning || isInPortal) return;

        // Session counters go to progressManager before they are cleared. The game-over event
        // carries the score before it is zeroed, and setting isRunning false also disables the
        // portal collider.
        if (coll.CompareTag("Dead"))
        {
            progressManager.AddPortalsUsed(portalCount);
            progressManager.UpdatePerfectsInOneSession(numberOfPerfectsInOneSession);
            progressManager.AddDestroyedBlocks(numberOfBlocksDestroyed);

            portalCount = 0;
            numberOfBlocksDestroyed = 0;
            numberOfPerfectsInOneSession = 0;
            NotificationManager.FireEvent("OnGameOver", Score);
            Score = 0;
            PlayerPrefs.SetInt("TryCount", PlayerPrefs.GetInt("TryCount", 0) + 1);
            sfxAudioSource.PlayOneShot(gameOverAudioClip, 1f);
            portalActivatorCollider.enabled = false;
            ResetPerfectState();
            lowPassFilter.enabled = true;
            DOTween.To(() => { return lowPassFilter.cutoffFrequency; },
                    t => { lowPassFilter.cutoffFrequency = t; },
                    300, 1f);
            rg2D.simulated = false;
            ResetBall();
            isRunning = false;
        }
        else if (coll.CompareTag("Portal"))
        {
            UsePortal(coll);
        }
    }

    /// <summary>
    /// Portals score 5 in the perfect state and 3 otherwise. The progress event reports a fraction,
    /// e.g. 3 of 5 sends 0.6. straightUsedPortals is not cleared on entering the perfect state, so
    /// every later portal calls SetPerfectState again and restarts the cooldown.
    /// </summary>
    private void UsePortal(Component portal)
    {
        PortalAbsorb(portal);
        if (IsInPerfectState)
        {
            effectsManager.SpawnScorePlus(portal.transform.position, 5);
            AddScore(5);
        }
        else
        {
            effectsManager.SpawnScorePlus(portal.transform.position, 3);
            AddScore(3);
        }

        straightUsedPortals++;

        NotificationManager.FireEvent("OnPerfectStateUpdate",
            (float)straightUsedPortals / numberOfPortalsToGetPerfect);

        if (straightUsedPortals >= numberOfPortalsToGetPerfect)
        {
            SetPerfectState();
        }

        portalCount++;
    }

    /// <summary>
    /// Stops any running cooldown first, so the perfect state lasts perfectCooldownDuration from
    /// the latest trigger.
    /// </summary>
    private void SetPerfectState()
    {
        print("perfect!!!");
        numberOfPerfectsInOneSession++;
        NotificationManager.FireEvent("OnPerfect", perfectCooldownDuration);

        if (perfectCooldownCoroutine != null)
        {
            StopCoroutine(perfectCooldownCoroutine);
        }

        IsInPerfectState = true;
        perfectCooldownCoroutine = StartCoroutine(StartPerfectCooldownTimer());
    }

    private IEnumerator StartPerfectCooldownTimer()
    {
        yield return new WaitForSeconds(perfectCooldownDuration);
        ResetPerfectState();
    }

    /// <summary>
    /// Completing any running opacity tweens first keeps an earlier fade from overwriting this one;
    /// the materials fade back to the normal look over half a second.
    /// </summary>
    private void ResetPerfectState()
    {
        IsInPerfectState = false;
        straightUsedPortals = 0;
        perfectMaterial.DOKill(true);
        normalMaterial.DOKill(true);
        perfectMaterial.DOFloat(0, "_Opacity", 0.5f);
        normalMaterial.DOFloat(1, "_Opacity", 0.5f);
        perfectParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);

        print("perfect stopped!!!");
    }

    /// <summary>
    /// Shakes only on impacts above 13.5 relative speed and at most once per two seconds.
    /// DOKill(true) completes any running shake before the new one starts.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (!isRunning) return;
        if (col.collider.CompareTag(destroyableTagName))
        {
            NotificationManager.FireEvent("OnBlockCollision", null);
        }

        if (col.collider.CompareTag(destroyableTagName))
        {
            if (col.relativeVelocity.magnitude > 13.5f && Time.time - lastShakeTime > 2f)
            {
                lastShakeTime = Time.time;
                cam.DOKill(true);
                cam.DOShakePosition(.8f, .3f, 10, 90, true);
                DoDistortEffect(col.contacts[0].point);

                sfxAudioSource.PlayOneShot(droppedOnBlockSound, droppedOnBlockSoundVolume);
            }
        }
    }

    /// <summary>
    /// Sets the distortion center and size, grows the radius to 10 over half a second, then fades
    /// the size back to 0. The getter returns the local t, so the radius starts at 0.
    /// </summary>
    private void DoDistortEffect(Vector3 pos)
    {
        towerMaterial.SetVector(vertexDistortCenterMatProp, pos);
        float t = 0f;
        towerMaterial.SetFloat(vertexDistortSizeMatProp, vertexDistortSize);
        DOTween.To(() => t, f => towerMaterial.SetFloat(vertexDistortRadiusMatProp, f), 10f, .5f)
            .SetEase(Ease.InQuad)
            .OnComplete(() => towerMaterial.DOFloat(0, "_VertexDistortSize", .5f));
    }

    /// <summary>
    /// Clears velocity and spin, straightens rotation and restores the Awake scale, undoing the
    /// shrink from PortalAbsorb. With fireDown it instead sets a downward speed of
    /// portalFiringSpeed.
    /// </summary>
    private void ResetBall(bool fireDown = false)
    {
        if (fireDown)
        {
            rg2D.velocity = new Vector2(0, -portalFiringSpeed);
        }
        else
        {
            rg2D.velocity = Vector2.zero;
        }

        rg2D.angularVelocity = 0f;
        transform.rotation = Quaternion.identity;
        transform.localScale = initialScale;
    }

    /// <summary>
    /// isInPortal blocks trigger handling during the 0.4 s pull, and disabling the portal's
    /// collider keeps it from firing again. The light and gradient scales are captured before
    /// tweening, so both return to their original sizes. On completion the player is teleported to
    /// the release point, reset and slowed.
    /// </summary>
    private void PortalAbsorb(Component portal)
    {
        isInPortal = true;
        flashSprite.DOFade(0.5f, .25f).OnComplete(() => flashSprite.DOFade(0f, 1f)).SetEase(Ease.InExpo);
        portal.GetComponent<Collider2D>().enabled = false;

        var playerScale = transform.localScale;
        transform.DOScale(Vector3.zero, .4f).SetEase(Ease.OutCubic);

        var portalLightScale = portalLightTransform.localScale;
        var portalGradientScaleY = portalGradientTransform.localScale.y;
        portalGradientTransform.DOScaleY(portalGradientScaleY * 2f, 0.2f).SetEase(Ease.Linear)
            .OnComplete(() => portalGradientTransform.DOScaleY(portalGradientScaleY, 0.8f).SetEase(Ease.OutExpo));
        portalLightTransform.DOScale(portalLightScale * 2f, 0.2f).SetEase(Ease.InExpo).OnComplete(() =>
            portalLightTransform.DOScale(portalLightScale, 0.8f).SetEase(Ease.Linear));
        transform.DOMove(portal.transform.position, .4f).SetEase(Ease.OutCubic)
            .OnComplete(() =>
            {
                isInPortal = false;
                transform.position = portalReleaseTransform.position;
                // The perfect look is shown only after the player comes out of the portal, so the
                // swap is hidden during the pull.
                if (IsInPerfectState)
                {
                    perfectMaterial.DOKill(true);
                    normalMaterial.DOKill(true);
                    perfectMaterial.DOFloat(1, "_Opacity", 0.5f);
                    normalMaterial.DOFloat(0, "_Opacity", 0.5f);
                    perfectParticleSystem.Play();
                }

                ResetBall();
                RunSlowMo();
                portal.GetComponent<PortalController>().FadePortal();
            });
    }

    private void RunSlowMo()
    {
        // Slow motion always returns to the game's normal timescale, also when a portal is taken
        // while an earlier slow motion still runs.
        float initialTimeScale = 1f;
        // Tweens created from here on ignore Time.timeScale, so the slow-motion tween runs in real
        // time instead of slowing itself down. A smaller fixed step keeps physics smooth while
        // time is scaled down.
        DOTween.defaultTimeScaleIndependent = true;
        Time.fixedDeltaTime = 0.002f;
        float t = 0f;
        isInSlowMotion = true;
        DOSetter<float> setter = (timeT) =>
        {
            // The curve maps tween progress from 0 to 1 onto the lerp factor. A curve value of 1
            // gives slowMotionTimescale, and 0 gives the normal timescale, 1. The timescale stays
            // wherever the curve ends.
            Time.timeScale = Mathf.Lerp(initialTimeScale, slowMotionTimescale,
                slowMotionCurve.Evaluate(timeT));
        };
        DOTween.To(() => t, setter, 1, portalSlowMoDuration).OnComplete(() =>
        {
            // Restores the coarser physics step. In the perfect state the player is pushed
            // downward by portalFiringSpeed.
            Time.fixedDeltaTime = 0.01f;
            isInSlowMotion = false;
            if (IsInPerfectState)
            {
                rg2D.AddForce(new Vector2(0, -portalFiringSpeed), ForceMode2D.Impulse);
            }
        });
    }

    /// <summary>
    /// Reverses the low-pass sweep and disables the filter once open, enables physics and builds
    /// the opening parts.
    /// </summary>
    private void Play()
    {
        DOTween.To(() => { return lowPassFilter.cutoffFrequency; },
                t => { lowPassFilter.cutoffFrequency = t; },
                22000, 1f)
            .OnComplete(() => lowPassFilter.enabled = false);
        rg2D.simulated = true;
        InitParts();
    }

    /// <summary>
    /// Clears the tower and puts the player back at the spawn offset by the camera's current
    /// height, with physics off until Play runs again.
    /// </summary>
    private void ReStart()
    {
        DestroyRedundantBlocks();
        transform.position = spawnPoint + new Vector3(0, cam.transform.position.y, 0);
        rg2D.simulated = false;
        ResetBall();
        NotificationManager.FireEvent("OnScoreChange", Score);
        portalActivatorCollider.enabled = true;
    }

    private void AddScore(int count)
    {
        Score += count;
        NotificationManager.FireEvent("OnScoreChange", Score);
    }

    /// <summary>
    /// Replaces normalMaterial and perfectMaterial too, so later opacity tweens affect the skin's
    /// materials. The old particle system is destroyed and the skin's copy is centered on the
    /// player, stopped and cleared. Opacities are reset so the normal look shows first.
    /// </summary>
    public void ApplySkin(SkinData skin)
    {
        spriteRend.sprite = skin.sprite;
        spriteRend.sharedMaterial = skin.material;
        perfectSpriteRend.sprite = skin.perfectSprite;
        perfectSpriteRend.sharedMaterial = skin.perfectMaterial;
        normalMaterial = skin.material;
        perfectMaterial = skin.perfectMaterial;

        destructionParticleColor = skin.destructionParticleColor;
        destructionParticleSecondColor = skin.destructionParticleSecondColor;
        backgroundSpriteRend.color = skin.backgroundLightColor;
        
        Destroy(perfectParticleSystem.gameObject);
        perfectParticleSystem = Instantiate(skin.perfectParticle.gameObject, transform).GetComponent<ParticleSystem>();
        perfectParticleSystem.transform.localPosition = Vector3.zero;
        perfectParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        towerMaterial.SetColor("_TopGradColor", skin.towerTopColor);
        towerMaterial.SetColor("_BottomGradColor", skin.towerBottomColor);
        towerMaterial.SetColor("_TopColor", skin.topLightColor);
        towerMaterial.SetColor("_NoiseColor", skin.towerNoiseColor);
        towerMaterial.SetFloat("_NoiseIntensity", skin.towerNoiseIntensity);
        towerMaterial.SetTexture("_ColorTex", skin.colorTex);

        spriteRend.sharedMaterial.SetFloat("_Opacity",1);
        perfectSpriteRend.sharedMaterial.SetFloat("_Opacity",0);
    }

    /// <summary>
    /// Marks the playable band at the player's current height in the editor.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 0.2f);
        Gizmos.DrawCube(new Vector3(0, transform.position.y, 0), new Vector3(towerWidth, 1f, 1f));
    }
}
