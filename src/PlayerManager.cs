/*
 * Coordinates one player ship. Initialize wires the owner tag, pools and child components, Enable
 * loads the data kept in PlayersDatas, and EnableComponents turns input, movement, collider and
 * shield on or off together. Damage reaches Hit from this object's collision callbacks or from
 * PlayerMovingCollider, and passes invulnerability, the shield and life before DeathCoroutine
 * starts. Respawn and SpawnAtLevelStart run coroutines that place and fade the ship back in, then
 * re-enable components. The flags isReady, isAlive, isRespawning, isInvulnerable and
 * isInCinematicMode gate Update, FixedUpdate and Hit.
 */
using System.Collections;
using UnityEngine;

public class PlayerManager : MonoBehaviour, IDamageable
{

    //------ Attributes
    #region Attributes
    #endregion


    //------ Parameters/Datas
    #region Parameters/Datas
    public int playerIndex;
    /// <summary>
    /// Indexes MainManager.instance.playerWeaponDatas; written by ApplyWeaponData and copied into
    /// PlayersDatas at level end.
    /// </summary>
    [HideInInspector] public int currentWeaponIndex;
    public bool switchStat;

    /// <summary>
    /// isAlive is set at the start of both spawn coroutines and cleared at the end of the death
    /// fade, while isReady follows EnableComponents.
    /// </summary>
    [HideInInspector] public bool isAlive;
    [HideInInspector] public bool isReady;
    #endregion


    //------ Referencies
    #region Referencies
    [Space]
    [Header("Referencies")]
    public PlayerInput playerInput;
    public PlayerShipController playerShipController;
    public PlayerWeaponManager playerWeaponManager;
    public PlayerSwitcher playerSwitcher;
    public PlayerSkin playerSkin;
    public CircleCollider2D circleCollider2D;
    public OverClock overClock;
    public PlayerMovingCollider playerMovingCollider;
    public PlayerUI playerUI;
    public Transform trsf;
    public Shield shield;
    public PlayerSkinMovement playerSkinMovement;

    PlayersManager playersManager;

    /// <summary>
    /// Set when the player dies and cleared as soon as Respawn or SpawnAtLevelStart is called.
    /// </summary>
    [HideInInspector] public bool needRespawn;

    [SerializeField] Transform visualTransform = null;

    ScoreManager scoreManager;
    SwitchPostProcess switchPostProcess;

    #endregion


    //------ Life
    #region Life
    [Space]
    [Header("Life Parameters")]
    [SerializeField] int startLife = 0;

    /// <summary>
    /// Reset to startLife at the end of each spawn coroutine and only reduced once the shield is
    /// dead.
    /// </summary>
    int currentLife;

    #endregion


    //------ Death
    #region Death
    [Space]
    [Header("Death Parameters")]
    [SerializeField] PooledObjectData collectablePlayerGhost = null;

    Color initialColor;
    /// <summary>
    /// deadColor keeps the player's RGB with zero alpha, so the death and respawn lerps only fade
    /// transparency.
    /// </summary>
    Color deadColor;

    ObjectPool collectablePlayerGhostPool;
    bool m_deadSinceLastCheckPoint = false;
    /// <summary>
    /// The setter also refreshes the in-game score symbol, so playerUI must be assigned before the
    /// first assignment in Enable.
    /// </summary>
    public bool deadSinceLastCheckPoint
    {
        get { return m_deadSinceLastCheckPoint; }
        set { m_deadSinceLastCheckPoint = value; playerUI.inGameUIScore.SetScoreSymbol(m_deadSinceLastCheckPoint); }
    }

    static KeyCode[] selfDestructKeys;

    #endregion


    //------ Collision
    #region Collision
    [Space]
    [Header("Collision Parameters")]
    public LayerMask collisionLayerMask;
    [SerializeField] LayerMask crushLayerMask;
    public LayerMask hitLayerMask;
    #endregion

    //------ FXS
    #region FXS
    [Space]
    [Header("FXs Parameters")]
    [SerializeField] Transform fxTransform = null;
    [SerializeField] PooledObjectData playerDestroyFX = null;
    [SerializeField] ParticleSystemController playerRespawnFX = null;
    [SerializeField] ParticleSystemController collectableScoreRecupFX = null;
    [SerializeField] ParticleSystemController changeWeaponFX = null;
    [SerializeField] ParticleSystemController perfectFX = null;
    [SerializeField] ParticleSystemController timeBonusFX = null;

    Vector3 respawnPosition;
    bool respawnSwitchStat;

    ObjectPool playerDestroyFXPool;
    #endregion


    //------ Sounds
    #region Sounds
    [Space]
    [Header("Sounds Parameters")]
    [SerializeField] SoundData shipSpawnSound = null;
    #endregion


    //------ Functions
    #region MonoBehaviour Functions
    public void Initialize(int index)
    {
        playersManager = GameManager.instance.playersManager;

        playerIndex = index;
        switchStat = true;

        trsf = transform;

        // A one-element buffer reused by OnCollisionStay2D, so GetContacts reads at most one
        // contact without allocating.
        contactPoint2Ds = new ContactPoint2D[1];

        initialColor = MainManager.instance.playersColors.colors[playerIndex];
        deadColor = initialColor;
        deadColor.a = 0;

        IOwner[] iOwners = GetComponentsInChildren<IOwner>();
        // Owner is the player index cast to the enum, and it is pushed to every child implementing
        // IOwner.
        Owner owner = (Owner)playerIndex;
        for (int i = 0; i < iOwners.Length; i++)
            iOwners[i].SetOwner(owner);

        // The ghost pool exists only in multiplayer, the same condition DeathCoroutine checks
        // before using it.
        if (MainManager.instance.playersCount > 1)
            collectablePlayerGhostPool = GameManager.instance.poolManager.GetPool(collectablePlayerGhost, owner);

        playerDestroyFXPool = GameManager.instance.poolManager.GetPool(playerDestroyFX, owner);

        //---- Components Initialize
        playerShipController.Initialize(this);
        playerInput.Initialize(playerIndex);
        playerWeaponManager.Initialize(playerInput, overClock);
        playerSwitcher.Initialize(this);
        playerMovingCollider.Initialize(playerShipController.rgdBody2D, circleCollider2D.radius, this, trsf);
        playerSkinMovement.Initialize(this, visualTransform);

        scoreManager = GameManager.instance.scoreManager;
        switchPostProcess = GameManager.instance.cameraManager.playerCameras[playerIndex].switchPostProcess;

        isReady = false;

        isAlive = false;
        isRespawning = false;
        isInvulnerable = false;
        isInCinematicMode = false;
        needRespawn = false;

        // The collider stays off until EnableComponents(true), so nothing can hit an unspawned
        // ship.
        circleCollider2D.enabled = false;
    }

    public void Enable()
    {
        //---- Set datas
        PlayersDatas.PlayerData data = PlayersDatas.playerDatas[playerIndex];

        deadSinceLastCheckPoint = data.deadSinceLastCheckpoint;
        // Passing false restores the saved weapon without sound or FX.
        ApplyWeaponData(data.currentWeaponIndex, false);
        shield.Initialize(playerIndex);
    }

    private void Update()
    {
        if (!isReady) return;

        playerSwitcher.DoUpdate();
        overClock.DoUpdate();
    }

    private void FixedUpdate()
    {
        // In cinematic mode the crush counter is not reset either, but the collider is disabled by
        // SetCinematicStat.
        if (isInCinematicMode) return;

        if (isReady)
        {
            playerShipController.DoFixedUpdate();
            playerWeaponManager.DoFixedUpdate();
            playerMovingCollider.DoFixedUpdate();
        }

        // OnCollisionStay2D callbacks after this physics step add to the count, so resetting here
        // makes it count crushing colliders per step.
        crushingColliderCount = 0;
    }

    #endregion


    //------ IDamageable Interface
    #region IDamageble Interface
    public void Hit(int damages, HitType hitType, Owner owner)
    {
        // isReady is false while dead or respawning. DeathCoroutine's EnableComponents(false) runs
        // inside StartCoroutine before the first yield, so a second hit in the same step cannot
        // start a second death.
        if (!isReady || SaveManager.instance.preferences.godMode) return;

        // These kill types ignore invulnerability and the shield.
        if (hitType == HitType.InstaKill || hitType == HitType.AoeOverClock)
            currentLife = 0;
        else
        {
            if (isInvulnerable) return;
            if (shield.IsInvulnerable()) return;

            // A live shield absorbs the whole hit and grants one second of invulnerability; life
            // is lost only once the shield is dead.
            if (!shield.IsDead())
            {
                shield.HitShield();
                SetInvulnerable(1f);
                return;
            }
            
            currentLife -= damages;
        }
    
        if (currentLife <= 0)
        {
            // Clamps overshoot, e.g. life 1 hit for 3 gives -2, stored as 0.
            currentLife = 0;
            StartCoroutine(DeathCoroutine(playersManager.deathDuration));
            StatsManager.instance.AddToDeath(hitType);

        }
    }
    #endregion


    //------ Life Functions
    #region Life Functions
    bool isRespawning;

    #endregion


    //------ Modifiers Functions
    #region Modifiers Functions
    bool isInvulnerable;

    #endregion


    //------ Weapon Functions

    #region Weapon Functions
    public int ApplyWeaponData(int index, bool playFX)
    {
        // A negative index picks a random different weapon, e.g. with 4 weapons and current 2, one
        // of 0, 1 or 3.
        if (index < 0)
        {
            index = RandomUtilities.RandomIntExclude(0, MainManager.instance.playerWeaponDatas.Length, currentWeaponIndex);
        }

        if (playFX)
        {
            SoundPlayer.instance.PlaySound(shipSpawnSound);
            changeWeaponFX.Play();
        }

        currentWeaponIndex = index;

        PlayerWeaponData playerWeaponData = MainManager.instance.playerWeaponDatas[index];

        // The old skin and both weapons are destroyed before the new ones are instantiated, so one
        // set exists at a time.
        if (playerSkin != null) 
            Destroy(playerSkin.gameObject);

        if(playerWeaponManager.weapon != null)
            playerWeaponManager.weapon.DestroyWeapon();

        if (playerWeaponManager.overClockWeapon != null) 
            playerWeaponManager.overClockWeapon.DestroyWeapon();
        
        playerSkin = Instantiate(playerWeaponData.skin, visualTransform).GetComponent<PlayerSkin>();
        playerSkin.Initialize(playerIndex);
        playerSkin.EnableReactorEffect();

        playerWeaponManager.weapon = Instantiate(playerWeaponData.weapon, trsf).GetComponent<BaseWeapon>();
        playerWeaponManager.overClockWeapon = Instantiate(playerWeaponData.overClockWeapon, trsf).GetComponent<BaseWeapon>();

        // Called only after both new weapons are assigned, since it initializes them with this
        // player's owner.
        playerWeaponManager.InitWeapons((Owner)playerIndex);

        overClock.SetPlayerSkin(playerSkin);

        // FX anchor position and scale follow the new skin.
        fxTransform.localPosition=playerSkin.fxPosition;
        fxTransform.localScale=playerSkin.shieldScale;

        return (index);
    }
    #endregion

    //------ Respawn
    #region Respawn
    public void SetRespawnPosition(Vector3 _respawnPosition)
    {
        respawnPosition = _respawnPosition;
        // The switch side is derived from the respawn x so RespawnCoroutine can flip the ship to
        // match.
        respawnSwitchStat = PlayersSwitchManager.GetSwitchStatFromPosition(_respawnPosition.x);
    }

    public void Respawn(float duration)
    {
        // Calls made while a respawn is running are ignored; needRespawn stays as it was.
        if (isRespawning) return;
        needRespawn = false;

        StartCoroutine(RespawnCoroutine(duration));
    }

    public void SpawnAtLevelStart(float duration, AnimationCurve movementCurve)
    {
        needRespawn = false;

        StartCoroutine(SpawnAtLevelStartCoroutine(duration, movementCurve));
    }

    //------ Collectable Interaction
    public void CollectableScoreRecup()
    {
        collectableScoreRecupFX.Play();
    }

    //------ PerfectInteraction
    public void PlayPerfectFX()
    {
        perfectFX.Play();
    }

    //------ TimeBonusInteraction
    public void PlayTimeBonusFX()
    {
        timeBonusFX.Play();
    }

    //------ Behaviour
    public void EnableComponents(bool b, bool setShieldDefaultStartLife)
    {
        isReady = b;

        circleCollider2D.enabled = b;

        playerInput.Enable(b);
        playerShipController.Enable(b);

        // On enable, the flag decides whether the shield is reset to its default start life.
        if (b)
        {
            playerSkin.EnableReactorEffect();

            shield.Enable(setShieldDefaultStartLife);
            playerSwitcher.Enable();
        }
        else
        {
            playerWeaponManager.StopWeaponsImmediate();
            overClock.DeActivate();

            playerSkin.DisableReactorEffect();

            shield.DestroyShield(true);
        }
    }

    public void EnableEndGameShield()
    {
        if (IsAliveAndReady())
        {
            // A dead shield is brought back without resetting to the default life, then made
            // invulnerable.
            if (shield.IsDead())
                shield.Enable(false);

            shield.SetInvulnerable(true);
        }
    }

    public void SetCinematicStat()
    {
        if (IsAliveAndReady())
        {
            // This flag stops all FixedUpdate work until Initialize clears it.
            isInCinematicMode = true;
            shield.DestroyShield(false);
            playerWeaponManager.StopWeaponsImmediate();
            playerShipController.Enable(false);
            playerInput.Enable(false);
            circleCollider2D.enabled = false;
        }
    }

    public bool IsAliveAndReady()
    {
        return isAlive && isReady;
    }

    #endregion


    //------ Coroutines
    #region Coroutines
    private void SetInvulnerable(float duration)
    {
        // An active window is not extended or restarted by another shield hit.
        if (isInvulnerable) return;
        StartCoroutine(InvulnerableCoroutine(duration));
    }

    bool isInCinematicMode;

    IEnumerator DeathCoroutine(float duration)
    {
        needRespawn = true;

        // Through the property setter this also updates the score symbol.
        deadSinceLastCheckPoint = true;

        EnableComponents(false, false);
        playerSwitcher.StopSwitch();
        scoreManager.AddToDeathCount(1, playerIndex);

        playerDestroyFXPool.ActivateAndSetParent(fxTransform);

        float timer = 0;
        // Fades out over duration, e.g. duration 1 at timer 0.5 gives half alpha; the loop ends
        // past duration, so deadColor is applied afterwards.
        while (timer < duration)
        {
            float ratio = timer / duration;

            playerSkin.SetColor(Color.Lerp(initialColor, deadColor, ratio));

            timer += Time.deltaTime;
            yield return null;
        }
        playerSkin.SetColor(deadColor);

        // The ship controller is disabled, so the leftover velocity is cleared here.
        playerShipController.rgdBody2D.velocity = Vector3.zero;

        isAlive = false;

        // A collectable ghost is dropped only in multiplayer while another player lives and the
        // level is not over.
        if (MainManager.instance.playersCount>1 && playersManager.IsAnyPlayerAlive() && !GameManager.instance.levelEnded)
            collectablePlayerGhostPool.ActivateAndSetPosition(trsf.localPosition);

        if (!MainManager.instance.infiniteModeEnabled)
        {
            // Outside infinite mode, the score earned since the last checkpoint is shown on the
            // death UI, then removed from the player's score.
            InGameUIManager.instance.playerUIs[playerIndex].deathUI.OpenDeathUI(scoreManager.scoresSinceLastCheckPoint[playerIndex]);
            scoreManager.RemoveToScore(scoreManager.scoresSinceLastCheckPoint[playerIndex], playerIndex);

        }
        else
            playersManager.CheckIfHardcoreGameEnded();

    }

    /// <summary>
    /// Ramps the switch post-process and flash upward, e.g. at i 0.075 the switch value is 0.5 and
    /// the flash gray is 0.125.
    /// </summary>
    public IEnumerator PreRespawnCoroutine(float duration)
    {
        if (SaveManager.instance.preferences.postProcess)
            switchPostProcess.enabled = true;

        playerUI.EnableFlash(true);
        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            float ratio = i / .15f;
            switchPostProcess.switchValue = ratio;

            ratio *= .25f;
            playerUI.ApplyFlashColor(new Color(ratio, ratio, ratio, 1));
            yield return null;
        }
    }


    IEnumerator RespawnCoroutine(float duration)
    {
        isRespawning = true;
        isAlive = true;

        //---- Set switch stat
        if (switchStat != respawnSwitchStat)
        {
            playerSwitcher.ForceSwitch();
            playerSwitcher.PlaySwitchSound();
        }

        //---- Set transform
        trsf.position = respawnPosition;

        //---- Play fx
        SoundPlayer.instance.PlaySound(shipSpawnSound);
        playerRespawnFX.Play();

        float timer = 0;
        while (timer < duration)
        {
            float ratio = timer / duration;

            playerSkin.SetColor(Color.Lerp(deadColor, initialColor, ratio));

            // The post-process and flash run in reverse: at the start the switch value is 1 and
            // the flash gray 0.25, falling to 0.
            ratio = 1 - ratio;
            switchPostProcess.switchValue = ratio;

            ratio *= .25f;
            playerUI.ApplyFlashColor(new Color(ratio, ratio, ratio, 1));

            timer += Time.deltaTime;
            yield return null;
        }

        playerSkin.SetColor(initialColor);
        switchPostProcess.enabled = false;
        playerUI.EnableFlash(false);

        // Passing true resets the shield to its default start life.
        EnableComponents(true, true);


        //---- Set datas
        currentLife = startLife;
        // Cleared last, so Respawn calls during the whole coroutine are ignored.
        isRespawning = false;


    }

    IEnumerator SpawnAtLevelStartCoroutine(float duration, AnimationCurve movementCurve)
    {
        isRespawning = true;
        isAlive = true;

        //---- Set switch stat
        if (switchStat != respawnSwitchStat)
        {
            playerSwitcher.ForceSwitch();
        }


        //---- Play fx 
        playerSkin.SetColor(initialColor);
        playerSkin.EnableReactorEffect();

        //---- Actualize position
        Vector3 targetPosition = respawnPosition;

        Vector3 startPosition = respawnPosition;
        // Starts at world y -10 below the respawn point and flies up to it.
        startPosition.y = -10;
        trsf.position = startPosition;

        float timer = 0;
        while (timer < 1f)
        {
            Vector3 targetPos = Vector3.Lerp(startPosition, targetPosition, movementCurve.Evaluate(timer));
            transform.position = targetPos;

            yield return null;

            // timer is normalized, e.g. duration 2 reaches 1 after about 2 seconds; advancing
            // after the yield means the first frame evaluates the curve at 0.
            timer += Time.deltaTime / duration;
        }

        // Unlike RespawnCoroutine, the shield is not reset to its default start life.
        EnableComponents(true, false);

        //---- Set datas
        currentLife = startLife;
        GameManager.instance.cameraManager.playerCameras[playerIndex].EnableCameraMovement();

        isRespawning = false;
    }

    #endregion

    IEnumerator InvulnerableCoroutine(float duration)
    {
        isInvulnerable = true;

        float timer = 0;
        // Toggles skin visibility about every 0.05 s, so one second gives roughly twenty toggles.
        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            timer += Time.deltaTime;

            if (timer >.05f)
            {
                playerSkin.InverseEnable();
                timer = 0;
            }

            yield return null;
        }

        // Forces the skin visible, whatever state the last toggle left it in.
        playerSkin.Enable(true);

        isInvulnerable = false;
    }


    #region Crush Handle
    ContactPoint2D[] contactPoint2Ds;
    int crushingColliderCount;

    void OnCollisionStay2D(Collision2D coll)
    {
        if ((crushLayerMask.value & (1 << coll.gameObject.layer)) != 0)
        {
            crushingColliderCount+=1;

            int contactPointCount = coll.GetContacts(contactPoint2Ds);

            // A crush needs at least two crushing colliders this step and one contact. The ray
            // runs from the centre along the first contact's normal for radius minus 0.05, over
            // depths -1 to 1.
            if (crushingColliderCount>1 && contactPointCount > 0)
            {
                RaycastHit2D raycastHit2D = Physics2D.Raycast(trsf.position, contactPoint2Ds[0].normal, circleCollider2D.radius - .05f, crushLayerMask, -1f, 1f);
                if (raycastHit2D.collider != null)
                {
                    // int.MaxValue with AoeOverClock kills at once, bypassing shield and
                    // invulnerability.
                    Hit(int.MaxValue, HitType.AoeOverClock, Owner.none);
                }
            }                
        }

        // Each stay callback on a hit layer deals 1 damage; repeats are held back by shield
        // invulnerability or the isReady gate.
        if ((hitLayerMask.value & (1 << coll.gameObject.layer)) != 0)
            Hit(1, HitType.Collision, Owner.none);
    }

    void OnTriggerStay2D(Collider2D coll)
    {
        if ((hitLayerMask.value & (1 << coll.gameObject.layer)) != 0)
            Hit(1, HitType.Collision, Owner.none);
    }

    #endregion
}
