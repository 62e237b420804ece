/*
 * Builds the shared prefabs, every level scene and the InGameUI scene the way an editor would lay
 * them out, wiring fields through chained Set calls. MakeShipPrefabs, on its index 0 call, also
 * sets up the layer table and collision matrix, and builds the bullets, pools and the player,
 * camera and HUD prefabs into fields. MakeLevelScene and MakeInGameUIScene read those fields, so
 * they need that call to have happened first. MakeLevelScene builds one looping phase, then hands
 * a LevelBuild to the mob, boss and end builders, which append blocks, checkpoints and phases
 * through it. Only after they return are the lists copied into the phase and the LevelManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Example.Wiring;

namespace Example
{
    /// <summary>A level scene ("Level0".."Level6") and "InGameUI", filled as the editor would, with the player's prefabs.</summary>
    public partial class GameHost
    {
        // The editor's layer table (GameManager.playerLayers are 26-29; Mob puts spawning mobs on 18).
        public const int PlayerLayer = 8, MobLayer = 9, CatcherLayer = 10, CheckPointLayer = 11, CollectableLayer = 12, DeactivatorLayer = 13, WallLayer = 14, MovingColliderLayer = 15;
        /// <summary>
        /// A level's Layer2 and every block's layer2 share this offset, so content placed in a
        /// block's layer2 lines up with the level's second layer 20 units to the right.
        /// </summary>
        public static readonly Vector3 Layer2Offset = new Vector3(20f, 0f, 0f);

        /// <summary>
        /// These prefab fields stay null until MakeLevelPrefabs and the Make*Prefab methods fill
        /// them on the first MakeShipPrefabs call.
        /// </summary>
        PlayerManager playerPrefab;
        PlayerCamera cameraPrefab;
        PlayerUI playerUIPrefab;
        ParticleProjectile playerBullet, playerOverClockBullet, mobBullet;
        PooledObjectData ghostData, destroyFXData, shieldItemData, weaponItemData;

        /// <summary>
        /// Make followed by activation. Builders use Node for parts that need no further wiring
        /// before they go live.
        /// </summary>
        static GameObject Node(string name, Transform parent, bool ui = false) { GameObject go = Make(name, parent, ui); go.SetActive(true); return go; }
        static T Node<T>(string name, Transform parent) where T : Component { T c = Make<T>(name, parent); c.gameObject.SetActive(true); return c; }
        /// <summary>
        /// Returns the object so the layer can be set inline where it is made.
        /// </summary>
        static GameObject Layer(GameObject go, int layer) { go.layer = layer; return go; }
        /// <summary>
        /// The identity ramp from (0, 0) to (1, 1), used wherever a curve only needs to pass time
        /// through linearly.
        /// </summary>
        static AnimationCurve Linear() => AnimationCurve.Linear(0f, 0f, 1f, 1f);
        /// <summary>
        /// Shift binds tighter than |, so each step is m | (1 &lt;&lt; l). For example,
        /// Mask(MobLayer, WallLayer) = 1&lt;&lt;9 | 1&lt;&lt;14 = 512 + 16384 = 16896. With no
        /// layers, the result is 0.
        /// </summary>
        static int Mask(params int[] layers) => layers.Aggregate(0, (m, l) => m | 1 << l);

        static void SetLayers()
        {
            // The order must match the constants, since entry i names layer PlayerLayer + i:
            // Player 8, Mob 9, SwitchCatcher 10 and so on up to PlayerMovingCollider 15.
            string[] names = { "Player", "Mob", "SwitchCatcher", "CheckPoint", "Collectable", "Deactivator", "Wall", "PlayerMovingCollider" };
            for (int i = 0; i < names.Length; i++) LayerMask.Names[PlayerLayer + i] = names[i];
            LayerMask.Names[18] = "MobSpawning";
            LayerMask.Names[22] = "IgnoreParticles";
            // Gives the four per-player layers the names Player1 to Player4.
            for (int i = 0; i < 4; i++) LayerMask.Names[GameManager.playerLayers[i]] = "Player" + (i + 1);
            // The collision matrix: checkpoints and pickups meet only ships, the deactivator only mobs; the switch catcher
            // and the moving collider are hit by bullets (particles) only.
            for (int l = 0; l < 32; l++)
            {
                // Physics2D.IgnoreLayerCollision ignores by default, so the catcher and
                // moving-collider layers meet no layer at all, themselves included. For the next
                // three rows, the third argument is false only for the layers they must still
                // meet.
                Physics2D.IgnoreLayerCollision(CatcherLayer, l);
                Physics2D.IgnoreLayerCollision(MovingColliderLayer, l);
                Physics2D.IgnoreLayerCollision(CheckPointLayer, l, l != PlayerLayer);
                Physics2D.IgnoreLayerCollision(CollectableLayer, l, l != PlayerLayer);
                // The deactivator still meets layer 18 as well as Mob, so spawning mobs leaving
                // the screen are caught too.
                Physics2D.IgnoreLayerCollision(DeactivatorLayer, l, l != MobLayer && l != 18);
            }
            // Ships on the shared player layer pass through one another.
            Physics2D.IgnoreLayerCollision(PlayerLayer, PlayerLayer);
        }

        /// <summary>
        /// Emission is switched off, so the system emits nothing by itself. It is wrapped in a
        /// ParticleSystemController that holds just this one system.
        /// </summary>
        ParticleSystemController Fx(string name, Transform parent)
        {
            var ps = Node<ParticleSystem>(name, parent);
            var emission = ps.emission;
            emission.enabled = false;
            return ps.gameObject.Add<ParticleSystemController>().Set("particleSystems", new[] { ps });
        }

        /// <summary>
        /// Every shake built here is the same: both axes, 0.1 amplitude at 20 per second, a random
        /// seed, lasting 0.2 s.
        /// </summary>
        StackableShakeData Shake(string name)
        {
            var data = Asset<StackableShakeData>(name);
            data.stackableShakeParam = new StackableShakeParam { enableX = true, enableY = true, amplitude = new Vector3(0.1f, 0.1f, 0f), frequency = new Vector3(20f, 20f, 0f), randomSeed = true, duration = 0.2f };
            return data;
        }

        /// <summary>
        /// Builds the pooled prefab under Prefabs, runs the optional setup before activation, then
        /// points a same-named PooledObjectData asset at it with its pool count. For example,
        /// DestroyFX gets 8 instances.
        /// </summary>
        PooledObjectData Pooled<T>(string name, int count, Action<T> setup = null) where T : PooledObject
        {
            GameObject go = Make(name, Prefabs);
            T pooled = go.Add<T>();
            setup?.Invoke(pooled);
            go.SetActive(true);
            var data = Asset<PooledObjectData>(name);
            data.gameObject = go;
            data.count = count;
            return data;
        }

        /// <summary>A bullet emitter: the one particle system that fires every bullet of its kind; bullets go up along the
        /// cannon (rotation offset), die on the first collider of collidesWith and hurt what is in damageMask.</summary>
        ParticleProjectile Bullet(string name, int damageMask, int collidesWith, float speed)
        {
            // One particle system per bullet kind. Bullets live 2 s, so with no slowdown a player
            // bullet at 20 reaches 40 units and a mob bullet at 6 reaches 12. At most 300 can be
            // alive at once.
            GameObject go = Make(name, Prefabs);
            var ps = go.Add<ParticleSystem>();
            go.Add<ParticleSystemRenderer>();
            var main = ps.main;
            main.startSpeed = speed;
            main.startLifetime = 2f;
            main.maxParticles = 300;
            var emission = ps.emission;
            // Emission is off, so the projectile code alone decides when particles are emitted.
            emission.enabled = false;
            var collision = ps.collision;
            collision.enabled = true;
            // A lifetime loss of 1 takes a particle's whole remaining life on its first collision,
            // so a bullet dies at the first thing it meets.
            collision.lifetimeLoss = 1f;
            // The layer that gets damaged and the layers that stop the bullet are kept apart:
            // damageMask against collisionLayerMask. Each hit deals 1, and the bullet takes its
            // owner's color.
            var data = Asset<ParticleProjectileData>(name);
            data.hitType = HitType.Shot;
            data.damageMask = damageMask;
            data.collisionLayerMask = collidesWith;
            data.damages = 1;
            data.subscribeToOnDestroyProjectilesEvent = true;
            data.setColorToOwner = true;
            var projectile = go.Add<ParticleProjectile>().Set("data", data).Set("pSystem", ps).Set("rotationOffset", new Vector3(-90f, 0f, 0f));
            go.SetActive(true);
            return projectile;
        }

        /// <summary>Each ship's skin, weapon and overclock weapon (the prefabs PlayerWeaponData holds); the first call also makes
        /// the level's shared prefabs.</summary>
        partial void MakeShipPrefabs(PlayerWeaponData ship, int index)
        {
            // The shared prefabs are built only on the index 0 call. The weapons below read
            // playerBullet and playerOverClockBullet, so the first call for any ship must be index
            // 0.
            if (index == 0) MakeLevelPrefabs();
            GameObject skin = Make(ship.name + "Skin", Prefabs);
            var reactor = Node<ReactorEffectBase>("Reactor", skin.transform);
            // Player and Other each get both a sprite and a mesh renderer. The ship's one material
            // is used for the multiplayer sprite and mesh alike.
            GameObject player = Node("Player", skin.transform), other = Node("Other", skin.transform);
            skin.Add<PlayerSkin>().Set("reactorEffect", reactor).Set("playerGameObject", player).Set("otherGameObject", other)
                .Set("playerSpriteRenderer", player.Add<SpriteRenderer>()).Set("otherSpriteRenderer", other.Add<SpriteRenderer>())
                .Set("playerMeshRenderer", player.Add<MeshRenderer>()).Set("otherMeshRenderer", other.Add<MeshRenderer>())
                .Set("multiPlayerMaterial", ship.material).Set("multiPlayerMeshMaterial", ship.material).Set("shieldScale", Vector3.one);
            skin.SetActive(true);
            ship.skin = skin;
            // The normal weapon has one cannon at 0.15 with the plain bullet. The overclock weapon
            // has three cannons at 0.08 with the overclock bullet.
            ship.weapon = Weapon(ship.name + "Weapon", 1, 0.15f, playerBullet);
            ship.overClockWeapon = Weapon(ship.name + "OverClockWeapon", 3, 0.08f, playerOverClockBullet);
        }

        GameObject Weapon(string name, int cannons, float rate, ParticleProjectile bullet)
        {
            GameObject go = Make(name, Prefabs);
            var cannonTransforms = Enumerable.Range(0, cannons).Select(i => Node("Cannon" + i, go.transform).transform).ToArray();
            // Cannons are centered on the ship: x = 0.3 × (i - (n - 1)/2) at y 0.4. Three cannons
            // sit at -0.3, 0 and 0.3. One cannon sits at 0.
            for (int i = 0; i < cannons; i++) cannonTransforms[i].localPosition = new Vector3(0.3f * (i - (cannons - 1) / 2f), 0.4f, 0f);
            go.Add<PlayerParticleWeapon>().Set("cannons", cannonTransforms).Set("shootRateBase", rate).Set("bulletsPerShot", 1)
                .Set("particleProjectile", bullet).Set("soundData", Sound(name + " shot"));
            go.SetActive(true);
            return go;
        }

        void MakeLevelPrefabs()
        {
            // The layer names and the collision matrix are set once, before anything is placed on
            // those layers.
            SetLayers();
            // Player bullets damage mobs and stop on mobs or walls.
            playerBullet = Bullet("PlayerBullet", Mask(MobLayer), Mask(MobLayer, WallLayer), 20f);
            // The overclock weapon's bullets hit as overclock.
            playerOverClockBullet = Bullet("PlayerOverClockBullet", Mask(MobLayer), Mask(MobLayer, WallLayer), 20f);
            ((ParticleProjectileData)playerOverClockBullet.Get("data")).hitType = HitType.OverClock;
            // Mob bullets damage ships and the switch catcher and stop on ships, catcher or walls.
            // This is what lets the catcher absorb them.
            mobBullet = Bullet("MobBullet", Mask(PlayerLayer, CatcherLayer), Mask(PlayerLayer, CatcherLayer, WallLayer), 6f);
            // The destroy FX pool must exist before the pickups (grab FX) and the player prefab
            // (destroy FX) read destroyFXData below.
            destroyFXData = Pooled<PooledObject>("DestroyFX", 8, p => p.Set("timer", 0.5f));
            // One ghost, set up before activation. It reacts to ships and is blocked by walls. Its
            // sprite, circle, icon and healing particles are children.
            ghostData = Pooled<CollectablePlayerGhost>("PlayerGhost", 1, g =>
            {
                g.Set("spriteRenderer", Node<SpriteRenderer>("Sprite", g.transform)).Set("circleRenderer", Node<SpriteRenderer>("Circle", g.transform))
                    .Set("iconRenderer", Node<SpriteRenderer>("Icon", g.transform)).Set("pSystem", Fx("Healing", g.transform).GetComponent<ParticleSystem>())
                    .Set("radius", 1f).Set("raiseSpeed", 1f).Set("rewindSpeed", 1f).Set("layerMask", (LayerMask)Mask(PlayerLayer)).Set("blockingLayerMask", (LayerMask)Mask(WallLayer))
                    .Set("moveSpeed", new Vector3(0f, 0.2f, 0f)).Set("healingLoopSound", Sound("healing loop")).Set("healingLoopPitchCurve", Linear()).Set("healingEndSound", Sound("healing end"));
            });
            // Two rotating shield pickups go to the DropManager. The single weapon pickup unlocks
            // weapon index 1.
            shieldItemData = Pooled<CollectableItemShield>("ShieldItem", 2, item => Collectable(item).Set("rotateTransform", item.transform).Set("rotationSpeed", 90f));
            weaponItemData = Pooled<CollectableItemWeapon>("WeaponItem", 1, item => Collectable(item).Set("unlockSound", Sound("ship unlocked")).Set("weaponIndex", 1));
            // The player prefab needs ghostData and destroyFXData, which is why it comes after the
            // pools.
            MakePlayerPrefab();
            MakeCameraPrefab();
            MakePlayerUIPrefab();
        }

        T Collectable<T>(T item) where T : CollectableItemBase
        {
            // The collectable layer meets only ships in the collision matrix, so only ships
            // trigger a pickup.
            Layer(item.gameObject, CollectableLayer);
            var collider = item.gameObject.Add<CircleCollider2D>();
            collider.isTrigger = true;
            // Pickups do not move on their own (speed 0). Grabbing one plays an FX from the shared
            // destroy pool and a sound named after the item.
            return item.Set("coll2D", collider).Set("particleSystemController", Fx("Sparkles", item.transform)).Set("spriteRenderer", item.gameObject.Add<SpriteRenderer>())
                .Set("grabFXData", destroyFXData).Set("speed", 0f).Set("grabSound", Sound(item.name + " grab"));
        }

        /// <summary>The player's ship: PlayerManager with its input, controller, weapons, switcher (and its bullet catcher),
        /// overclock, shield, cursor, moving collider and FXs.</summary>
        void MakePlayerPrefab()
        {
            // The kinematic body moves only under script control and gives the ship's colliders a
            // Rigidbody2D, which 2D trigger contacts with the bodiless checkpoints need.
            GameObject root = Layer(Make("Player", Prefabs), PlayerLayer);
            var body = root.Add<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            body.gravityScale = 0f;
            var circle = root.Add<CircleCollider2D>();
            circle.radius = 0.3f;
            var manager = root.Add<PlayerManager>();
            var controller = root.Add<PlayerShipController>();
            var input = root.Add<PlayerInput>();
            var weapons = root.Add<PlayerWeaponManager>();

            var cursor = Node<PlayerCursor>("Cursor", root.transform).Set("cursorSensitivity", 0.2f);
            // Speeds are 8 fast and 4 slow, with the same 4 as the cap under mouse control.
            controller.Set("cursor", cursor).Set("speedFast", 8f).Set("speedSlow", 4f).Set("maxSpeed", 8f).Set("levelSpeedFactor", 0.1f).Set("mouseSmooth", 10f).Set("slowMaxSpeedForMouse", 4f);

            var switcher = Node<PlayerSwitcher>("Switcher", root.transform);
            // The catcher's trigger radius of 1 is larger than the ship's 0.3, so enemy bullets
            // are caught around the ship. Its layer is one that mob bullets collide with.
            GameObject catcherObject = Layer(Node("Catcher", switcher.transform), CatcherLayer);
            var catcherCollider = catcherObject.Add<CircleCollider2D>();
            catcherCollider.radius = 1f;
            catcherCollider.isTrigger = true;
            var catcher = catcherObject.Add<SwitchProjectilesCatcher>().Set("coll", catcherCollider).Set("overclockBonus", 10)
                .Set("sound", Sound("bullet absorbed")).Set("particleSystemController", Fx("Absorbed", catcherObject.transform));
            switcher.Set("switchProjectilesCatcher", catcher).Set("switchInDuration", 0.3f).Set("switchOutDuration", 0.3f).Set("switchFX", Fx("SwitchFX", switcher.transform))
                .Set("flashIntensity", 0.5f).Set("switchSound", Sound("switch")).Set("switchDeniedSound", Sound("switch denied"));

            var overClock = Node<OverClock>("OverClock", root.transform);
            // The gauge tops out at 100 and drains at 2. Overclock lasts 3 s with 0.3 s
            // transitions. The gain sound scales from volume 0.2 to 1 and pitch 1 to 1.5.
            overClock.Set("overClockMaxValue", 100f).Set("overClockDecreaseSpeed", 2f).Set("overClockColor", Color.red).Set("duration", 3f).Set("transitionDuration", 0.3f)
                .Set("pSystemCharge", Fx("Charge", overClock.transform)).Set("pSystemActivate", Fx("Activate", overClock.transform)).Set("pSystemLoop", Fx("Loop", overClock.transform))
                .Set("pSystemEnd", Fx("End", overClock.transform)).Set("startSound", Sound("overclock ready")).Set("activateSound", Sound("overclock")).Set("gainSound", Sound("overclock gain"))
                .Set("activateShake", Shake("OverClockShake")).Set("gainSoundVolumeMinMax", new Vector2(0.2f, 1f)).Set("gainSoundPitchMinMax", new Vector2(1f, 1.5f));

            var shield = Node<Shield>("Shield", root.transform);
            GameObject shieldVisual = Node("ShieldVisual", shield.transform);
            shield.Set("shieldGameObject", shieldVisual).Set("rdr", shieldVisual.Add<MeshRenderer>())
                .Set("destroyParticlesSystems", new[] { Node<ParticleSystem>("ShieldDestroy", shield.transform) }).Set("hitParticlesSystems", new[] { Node<ParticleSystem>("ShieldHit", shield.transform) })
                .Set("beginInvulnerableDuration", 0.5f).Set("startSound", Sound("shield on")).Set("endSound", Sound("shield off")).Set("hitSound", Sound("shield hit"));

            // The moving collider is a trigger on a layer that meets nothing in the matrix. Its
            // 0.1 cool-down is set below.
            GameObject movingObject = Layer(Node("MovingCollider", root.transform), MovingColliderLayer);
            movingObject.Add<CapsuleCollider2D>().isTrigger = true;
            var moving = movingObject.Add<PlayerMovingCollider>().Set("coolDown", 0.1f);
            GameObject visual = Node("Visual", root.transform);
            // The lean and the barrel roll animate the Visual child, not the root, so they leave
            // the colliders untouched.
            var skinMovement = visual.Add<PlayerSkinMovement>().Set("leanRotationAmount", 2f).Set("leanRotationSmooth", 5f).Set("barrelRollDuration", 0.3f).Set("barrelRollAnimationCurve", Linear());
            GameObject fx = Node("FX", root.transform);

            // The ship starts with 1 life. Walls block and crush it, mobs hit it. All its FX hang
            // under the FX child.
            manager.Set("playerInput", input).Set("playerShipController", controller).Set("playerWeaponManager", weapons).Set("playerSwitcher", switcher)
                .Set("circleCollider2D", circle).Set("overClock", overClock).Set("playerMovingCollider", moving).Set("trsf", root.transform).Set("shield", shield)
                .Set("playerSkinMovement", skinMovement).Set("visualTransform", visual.transform).Set("startLife", 1).Set("collectablePlayerGhost", ghostData)
                .Set("collisionLayerMask", (LayerMask)Mask(WallLayer)).Set("crushLayerMask", (LayerMask)Mask(WallLayer)).Set("hitLayerMask", (LayerMask)Mask(MobLayer))
                .Set("fxTransform", fx.transform).Set("playerDestroyFX", destroyFXData).Set("playerRespawnFX", Fx("RespawnFX", fx.transform))
                .Set("collectableScoreRecupFX", Fx("ScoreFX", fx.transform)).Set("changeWeaponFX", Fx("ChangeWeaponFX", fx.transform)).Set("perfectFX", Fx("PerfectFX", fx.transform))
                .Set("timeBonusFX", Fx("TimeBonusFX", fx.transform)).Set("shipSpawnSound", Sound("ship spawn"));
            root.SetActive(true);
            playerPrefab = manager;
        }

        /// <summary>A player's camera pair (one per layer), with its post-processing, movement and UI camera.</summary>
        void MakeCameraPrefab()
        {
            var playerCamera = Make("PlayerCamera", Prefabs).AddComponent<PlayerCamera>();
            var movement = Node<CameraMovement>("Rig", playerCamera.transform).Set("referenceSize", 10f).Set("reactivity", 1f).Set("smoothing", 5f);
            var first = Node<Camera>("FirstCamera", movement.transform);
            // The ~ keeps every layer except the four per-player layers.
            first.cullingMask = ~Mask(GameManager.playerLayers); // each player's own layer is added by its PlayerCamera
            var second = Node<Camera>("SecondCamera", movement.transform);
            // The replacement camera is a child of the first camera, which the post-process stack
            // works from.
            var replacement = Node<Camera>("ReplacementCamera", first.transform);
            // Shaders are looked up by name when the prefab is built.
            var stack = first.gameObject.Add<PostProcessStack>().Set("postProcessCamera", first).Set("replacementCamera", replacement).Set("postProcessShader", Shader.Find("Hidden/PostProcessStack"));
            var border = first.gameObject.Add<PostProcessBorder>().Set("postProcessCamera", first).Set("postProcessShader", Shader.Find("Hidden/PostProcessBorder"));
            var switchEffect = first.gameObject.Add<SwitchPostProcess>().Set("switchEffectMaterial", new Material(Shader.Find("Switch")));
            playerCamera.Set("postProcessStack", stack).Set("postProcessBorder", border).Set("firstCamera", first).Set("secondCamera", second)
                .Set("switchPostProcess", switchEffect).Set("cameraMovement", movement).Set("cameraPrecull1", first.gameObject.Add<CameraPrecull>())
                .Set("cameraPrecull2", second.gameObject.Add<CameraPrecull>()).Set("uiCamera", Node<Camera>("UICamera", playerCamera.transform));
            playerCamera.gameObject.SetActive(true);
            cameraPrefab = playerCamera;
        }

        /// <summary>One player's HUD: score, overclock gauge, shield count, tuto hint, boss gauge, death screen, flash.</summary>
        void MakePlayerUIPrefab()
        {
            GameObject root = Make("PlayerUI", Prefabs, true);
            var ui = root.Add<PlayerUI>();
            var canvas = root.Add<Canvas>();
            var group = root.Add<CanvasGroup>();

            var score = Node<InGameUIScore>("Score", root.transform);
            var feedBack = Make("ScoreFeedBack", score.transform, true).AddComponent<ScoreFeedBack>();
            feedBack.Set("text", Text("Text", feedBack.transform));
            // Digits are sized 20 and points 10. The two game-mode sprites are indexed story
            // first, then infinite.
            score.Set("scoreText", Text("ScoreText", score.transform)).Set("scoreRectTransform", Node("ScoreRect", score.transform, true).transform).Set("digitSize", 20f).Set("pointSize", 10f)
                .Set("scoreFeedBack", feedBack).Set("scoreFeedBackTrsf", Node("FeedBacks", score.transform, true).transform).Set("scoreAnimationDuration", 0.3f)
                .Set("gameModeSymbol", Image("GameMode", score.transform)).Set("gameModeSymbolSprites", new[] { Blank("story"), Blank("infinite") }).Set("scoreSymbol", Node("Perfect", score.transform, true));

            var overClock = Node<OverClockUI>("OverClockUI", root.transform);
            GameObject overClockText = Node("OverClockText", overClock.transform, true);
            // One gauge image, two border images, and one text under one object with its own
            // transform. Its animation runs 1 s between zero and (5, 5) amplitude.
            overClock.Set("overClockGauge", Image("Gauge", overClock.transform)).Set("overClockborders", new[] { Node<RawImage>("BorderLeft", overClock.transform), Node<RawImage>("BorderRight", overClock.transform) })
                .Set("overClockGameObject", overClockText).Set("overClockTrsf", new[] { overClockText.transform }).Set("overClockTexts", new[] { Text("Text", overClockText.transform) })
                .Set("duration", 1f).Set("minAmplitude", Vector2.zero).Set("maxAmplitude", new Vector2(5f, 5f)).Set("movementCurve", Linear()).Set("alphaCurve", Linear());

            var boss = Node<BossUI>("BossUI", root.transform);
            boss.Set("bossLifeGauge", Image("BossGauge", boss.transform)).Set("timeBonusGo", Node("TimeBonus", boss.transform, true)).Set("timeBonusText", Text("TimeBonusText", boss.transform))
                .Set("timeBonusCanvasGroup", Node<CanvasGroup>("TimeBonusGroup", boss.transform)).Set("warningText", Text("Warning", boss.transform))
                .Set("dialoguePanel", Node("Dialogue", boss.transform, true).transform).Set("bossFace", Image("BossFace", boss.transform)).Set("dialogueText", Text("DialogueText", boss.transform))
                .Set("warningSound", Sound("warning")).Set("gaugeOpenSound", Sound("gauge open")).Set("gaugeFillSound", Sound("gauge fill"));

            var tuto = Node<TutoUI>("TutoUI", root.transform);
            tuto.Set("tutoText", Text("TutoText", tuto.transform)).Set("canvasGroup", tuto.gameObject.Add<CanvasGroup>());

            var death = Node<DeathUI>("DeathUI", root.transform);
            // The death screen also gets the whole HUD's canvas group, otherCanvasGroup, beside
            // its own. The lost score text ends with "pts".
            death.Set("canvasGroup", death.gameObject.Add<CanvasGroup>()).Set("otherCanvasGroup", group).Set("systemFailureGameObject", Node("SystemFailure", death.transform, true))
                .Set("initializingGameObject", Node("Initializing", death.transform, true)).Set("scoreText", Text("ScoreLost", death.transform)).Set("scoreEndText", "pts").Set("bipSound", Sound("bip"));

            var shield = Node<ShieldUI>("ShieldUI", root.transform);
            shield.Set("text", Text("ShieldCount", shield.transform));

            // The pause button calls this HUD's own Pause.
            var pause = Button("Pause", root.transform, ui.Pause);
            ui.Set("canvas", canvas).Set("flash", Image("Flash", root.transform)).Set("pauseButton", pause).Set("graphicRaycaster", root.Add<GraphicRaycaster>())
                .Set("canvasGroup", group).Set("inGameUIScore", score).Set("overClockUI", overClock).Set("bossUI", boss).Set("tutoUI", tuto).Set("deathUI", death).Set("shieldUI", shield);
            root.SetActive(true);
            playerUIPrefab = ui;
        }

        // ---- the level scene ----

        /// <summary>A level: GameManager and its managers, the LevelManager with its two layers and scrollings, one looping phase
        /// of four blocks (the start with its checkpoint and a tuto, two mobs with a weapon, a second checkpoint, a weapon pickup).</summary>
        partial void MakeLevelScene(string scene)
        {
            // The root carries the scene's name. GameManager and every manager are its direct
            // children.
            GameObject root = Make(scene);
            Transform r = root.transform;
            GameObject gameObject = Node("GameManager", r);
            var game = gameObject.Add<GameManager>();
            var players = Node<PlayersManager>("PlayersManager", r);
            var switchManager = Node<PlayersSwitchManager>("PlayersSwitchManager", r);
            var pools = Node<PoolManager>("PoolManager", r);
            var projectiles = Node<ParticleProjectilePool>("ParticleProjectilePool", r);
            var score = Node<ScoreManager>("ScoreManager", r);
            var cameras = Node<CameraManager>("CameraManager", r);
            cameras.gameObject.Add<StackableShake>();
            var time = Node<TimeManager>("TimeManager", r);
            var targets = Node<TargetFinder>("TargetFinder", r);
            // Suicide bullets reuse the mob bullet emitter, so they hit and stop like mob bullets.
            var suicide = Node<SuicideBoulettesManager>("SuicideBoulettesManager", r).Set("suicideBoulette", mobBullet);
            // Drops come from the shield pickup pool built in MakeLevelPrefabs.
            var drops = Node<DropManager>("DropManager", r).Set("shield", shieldItemData);
            var level = Node<LevelManager>("LevelManager", r);
            Transform mobs = Node("Mobs", r).transform;
            GameObject canvas = Node("PlayerUIs", r, true);
            canvas.Add<Canvas>();

            players.Set("playerPrefab", playerPrefab).Set("playersShipsSound", players.gameObject.Add<PlayersShipsSound>().Set("playersShipsSound", Sound("ships")).Set("velocityFactorSmoothing", 5f))
                .Set("changeSpeedDuration", 0.5f).Set("respawnDuration", 1f).Set("deathDuration", 0.5f).Set("playersSpawnAtLevelStartDuration", 1f)
                .Set("playersSpawnAtLevelStartSound", Sound("players spawn")).Set("playersSpawnAtLevelStartCurve", Linear()).Set("playersSpawnAtLevelStartShake", Shake("SpawnShake"));
            cameras.Set("playerCameraPrefab", cameraPrefab);
            var collectableScore = Make<CollectableScore>("CollectableScore", score.transform);
            // Score particles fall (along the emitter's forward) toward the ship, which collects them when they touch it.
            collectableScore.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            var scoreParticles = collectableScore.gameObject.Add<ParticleSystem>();
            var emission = scoreParticles.emission;
            emission.enabled = false;
            var collision = scoreParticles.collision;
            // The score particles collide only with the ship layer.
            collision.collidesWith = Mask(PlayerLayer);
            collectableScore.trsf = collectableScore.transform;
            collectableScore.Set("pSystem", scoreParticles).Set("absortionDuration", 0.3f).Set("particlesDuration", 4f);
            // The multiplier base is a long (10L), which the field's type needs.
            score.Set("scoreMultiplierBase", 10L).Set("collectableScore", collectableScore).Set("chainDelay", 1f).Set("addScoreSound", Sound("score"))
                .Set("addComboSound", RandomSound("combo")).Set("checkPointSoundData", Sound("checkpoint")).Set("perfectCheckPointSoundData", Sound("perfect checkpoint"));
            // The slowdown drops time to 0.3 over 0.2 s, holds 0.5 s and recovers over 0.3 s, 1 s
            // in all.
            time.Set("slowDownSound", Sound("slow down")).Set("slowDownTimeScale", 0.3f).Set("slowDownInDuration", 0.2f).Set("slowDownHoldDuration", 0.5f).Set("slowDownOutDuration", 0.3f)
                .Set("slowDownSoundPitch", 0.5f).Set("slowDownMusicCutoff", 2f).Set("inCurve", 1f).Set("outCurve", 1f);
            // Difficulty adds 0.25 at each of the three steps. An infinite loop adds 0.1 to shoot
            // and blast rates. Multiplayer adds 0.5.
            game.Set("playersManager", players).Set("playersSwitchManager", switchManager).Set("mobsParent", mobs).Set("poolManager", pools).Set("particleProjectilePool", projectiles)
                .Set("levelManager", level).Set("scoreManager", score).Set("cameraManager", cameras).Set("timeManager", time).Set("targetFinder", targets)
                .Set("suicideBoulettesManager", suicide).Set("dropManager", drops).Set("victoryMusic", Clip("victory", 30f)).Set("playerUisTransform", canvas.transform)
                .Set("difficultyMultiplier1", 0.25f).Set("difficultyMultiplier2", 0.25f).Set("difficultyMultiplier3", 0.25f).Set("infiniteLoopShootRateMultiplier", 0.1f)
                .Set("infiniteLoopBlastRateMultiplier", 0.1f).Set("infiniteLoopSuicideBoulettesMultiplier", 1).Set("multiplayerDifficultyMultiplier", 0.5f);

            Transform layer1 = Node("Layer1", level.transform).transform, layer2 = Node("Layer2", level.transform).transform;
            layer2.localPosition = Layer2Offset;
            // Mobs leaving the screen (either layer) go back to their spawner's pool.
            foreach (Transform layer in new[] { layer1, layer2 })
            {
                // Each layer gets a 13 × 20 trigger box centered on its origin, on the deactivator
                // layer that only mobs and spawning mobs meet.
                var screen = Layer(Node("Deactivator", layer), DeactivatorLayer).Add<BoxCollider2D>();
                screen.size = new Vector2(13f, 20f);
                screen.isTrigger = true;
            }
            // Two strips 16 units apart wrapping every 32: the first starts on screen, the second above it.
            var scrollings = new[] { 16f, 0f }.Select((phase, i) => Node<LevelScrolling>("Scrolling" + i, level.transform).Set("scrollDistance", 32f).Set("phase", phase)).ToArray();
            foreach (LevelScrolling s in scrollings) s.transform.localPosition = new Vector3(0f, 16f, 0f);

            // The one phase every level starts with, which LevelBuild passes on as both Phase and
            // Phases[0].
            var phase0 = Node<LevelPhase>("Phase0", level.transform);
            var blocks = new List<LevelBlock>();
            var checkPoints = new List<CheckPoint>();
            // The name uses the count before adding, so blocks are Block0, Block1… in call order,
            // which is also their order in the phase. Builders append through this same function.
            LevelBlock Block()
            {
                var block = Node<LevelBlock>("Block" + blocks.Count, level.transform);
                block.layer1 = Node("Layer1", block.transform).transform;
                block.layer2 = Node("Layer2", block.transform).transform;
                block.layer2.localPosition = Layer2Offset;
                blocks.Add(block);
                return block;
            }
            // Each checkpoint comes with a speed changer at the same y (speed 2, trigger 6, over 1
            // s) and the next index in checkPoints.
            void CheckPointIn(LevelBlock block, float y)
            {
                var speed = Node<LevelSpeedChanger>("SpeedChanger", block.layer1).Set("triggerPosition", 6f).Set("duration", 1f);
                speed.speed = 2f;
                speed.transform.localPosition = new Vector3(0f, y, 0f);
                var checkPoint = Layer(Node("CheckPoint" + checkPoints.Count, block.layer1), CheckPointLayer).Add<CheckPoint>();
                checkPoint.transform.localPosition = new Vector3(0f, y, 0f);
                // Across both layers, so a ship on either one passes it.
                var line = checkPoint.gameObject.Add<BoxCollider2D>();
                // Centered at x 0 and 60 wide, the line spans -30 to 30, which covers layer2's
                // offset of 20 even though the checkpoint sits in layer1.
                line.size = new Vector2(60f, 1f);
                line.isTrigger = true;
                checkPoint.Set("animator", checkPoint.gameObject.Add<Animator>()).Set("FXs", new[] { Node<ParticleSystem>("FX", checkPoint.transform) });
                checkPoint.switchStat = true;
                checkPoint.levelSpeedChanger = speed;
                checkPoints.Add(checkPoint);
            }

            // The start block has its checkpoint at y -4 and a "move" hint at y 4, shown for 2 s
            // and enabled on PC.
            LevelBlock start = Block();
            CheckPointIn(start, -4f);
            var tuto = Node<Tuto>("Tuto", start.layer1).Set("triggerPosition", 2f).Set("enabledOnPC", true).Set("text", "move").Set("duration", 2f);
            tuto.transform.localPosition = new Vector3(0f, 4f, 0f);

            LevelBlock mobsBlock = Block();
            // The spawner triggers at 7 and is set to Easy.
            var spawner = Node<MobSpawner>("MobSpawner", mobsBlock.layer1).Set("triggerPosition", 7f).Set("difficulty", Difficulty.Easy);
            spawner.transform.localPosition = new Vector3(0f, 0f, 0f);
            // One MobData asset is shared by both drones, so a change to it reaches both. Each
            // drone has 3 life, 0.2 s spawn and activation delay, and a 0.3 s death.
            var mobData = Asset<MobData>("Drone").Set("startLifeBase", 3);
            mobData.spawnAnimationDuration = 0.2f;
            mobData.activationDelayBase = 0.2f;
            mobData.deathAnimationDuration = 0.3f;
            mobData.Set("destroyFX", destroyFXData);
            mobData.isAffectedByLevelSpeed = true;
            mobData.deactivatorMask = Mask(DeactivatorLayer);
            // i = 0 places Drone0 at (0, 0), i = 1 places Drone1 at (-2, 1).
            for (int i = 0; i < 2; i++) MakeMob("Drone" + i, spawner.transform, new Vector3(i == 0 ? 0f : -2f, i, 0f), mobData);

            LevelBlock second = Block();
            // The second checkpoint sits at y 0 of the third block.
            CheckPointIn(second, 0f);

            LevelBlock pickup = Block();
            // The weapon pickup spawner sits at (2, 2) of the last block and triggers at 6.
            var weaponSpawner = Node<WeaponSpawner>("WeaponSpawner", pickup.layer1).Set("triggerPosition", 6f).Set("data", weaponItemData);
            weaponSpawner.transform.localPosition = new Vector3(2f, 2f, 0f);

            // The phase repeats its blocks.
            phase0.loop = true;
            // Index is -1 for a scene not in LevelScenes. Block and CheckPointIn are passed as
            // delegates, so builders append to these same lists and numberings.
            var build = new LevelBuild { Scene = scene, Index = Array.IndexOf(LevelScenes, scene), Root = r, Game = game, Level = level, Phase = phase0, Phases = new List<LevelPhase> { phase0 }, Blocks = blocks, CheckPoints = checkPoints, Block = Block, CheckPoint = CheckPointIn, Mobs = mobs };
            AddMobsAndProps(build);
            AddBoss00To01(build);
            AddBoss02To03(build);
            AddBoss04To06(build);
            // AddLevelEnd runs last so that any cinematic a boss builder set is kept.
            AddLevelEnd(build);
            // The block and checkpoint arrays are copied only after every builder ran. Anything
            // appended later would not reach the phase or LevelManager.
            phase0.levelBlocks = blocks.ToArray();
            level.borderMaterial = new Material(Shader.Find("Border"));
            // One dynamic music entry per level, a primary and a secondary clip named after the
            // scene. levelPhases takes build.Phases, including phases added by builders.
            level.Set("dynamicMusics", new[] { new DynamicMusicPlayer.DynamicMusic { primaryMusic = Clip(scene + " music", 120f), secondaryMusic = Clip(scene + " music 2", 120f) } })
                .Set("checkPoints", checkPoints.ToArray()).Set("levelPhases", build.Phases.ToArray()).Set("levelScrollings", scrollings)
                .Set("layer1", layer1).Set("layer2", layer2).Set("changeSpeedCurve", Linear());
            // The level goes live only once every part is wired.
            root.SetActive(true);
        }

        // What the other jobs add to a level, each in its own file (see LevelBuild).
        partial void AddMobsAndProps(LevelBuild build);
        partial void AddBoss00To01(LevelBuild build);
        partial void AddBoss02To03(LevelBuild build);
        partial void AddBoss04To06(LevelBuild build);
        partial void AddLevelEnd(LevelBuild build);
        /// <summary>The bosses' UI (BossUI) in the in-game UI scene.</summary>
        partial void AddToInGameUI(Transform canvas, InGameUIManager manager);

        RandomSoundData RandomSound(string name)
        {
            // A single 0.5 s clip, range 1, full volume, pitch fixed at (1, 1), at most two voices
            // at once.
            var s = Asset<RandomSoundData>(name);
            s.clips = new[] { Clip(name, 0.5f) };
            s.randomRange = 1;
            s.volume = 1f;
            s.pitch = Vector2.one;
            s.maxVoicesCount = 2;
            return s;
        }

        /// <summary>A mob that moves with the level and fires down (particle bullets) once active and on screen.</summary>
        void MakeMob(string name, Transform spawner, Vector3 position, MobData data)
        {
            // The mob layer is what player bullets damage and what the deactivator meets.
            GameObject go = Layer(Node(name, spawner), MobLayer);
            go.transform.localPosition = position;
            // As with the ship, the kinematic body moves only under script control and carries the
            // mob's trigger collider.
            go.Add<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var collider = go.Add<CircleCollider2D>();
            collider.isTrigger = true;
            var mob = go.Add<Mob>();
            go.Add<MobMovementBase>();
            var hit = go.Add<MobHit>();
            var weaponObject = Node("Weapon", go.transform);
            Transform cannon = Node("Cannon", weaponObject.transform).transform;
            cannon.localPosition = new Vector3(0f, -0.5f, 0f);
            // Rotating 180° about z turns the cannon's up (0, 1) into (0, -1), so bullets fired
            // along it travel down the screen.
            cannon.localRotation = Quaternion.Euler(0f, 0f, 180f);
            // Shoots once per rate base 1 with one bullet per shot from the shared mob emitter,
            // with 0.3 as its minimum rate.
            var weapon = weaponObject.Add<MobParticleWeapon>().Set("cannons", new[] { cannon }).Set("shootRateBase", 1f).Set("bulletsPerShot", 1)
                .Set("particleProjectile", mobBullet).Set("minimumShootRate", 0.3f);
            var weapons = go.Add<MobWeaponManagerAutoFire>().Set("weapons", new BaseWeapon[] { weapon });
            mob.data = data;
            mob.mobWeaponManagerBase = weapons;
            mob.mobHit = hit;
            mob.coll2D = collider;
            mob.Set("spriteRenderers", new[] { go.Add<SpriteRenderer>() });
        }

        // ---- the in-game UI scene ----

        /// <summary>"InGameUI": the InGameUIManager with the pause menu (resume, restart, leave), the time counter, the borders,
        /// the end of level screen, the save feedback, the level title and the notifications.</summary>
        partial void MakeInGameUIScene()
        {
            GameObject root = Make("InGameUI");
            GameObject canvas = Node("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var manager = Make("InGameUIManager", canvas.transform, true).AddComponent<InGameUIManager>();
            // The manager is activated right away, before its menus are built, unlike the other
            // parts made here.
            manager.gameObject.SetActive(true);

            var pause = Make("PauseMenu", manager.transform, true).AddComponent<PauseMenu>();
            var resume = Button("Resume", pause.transform, manager.OnPause);
            var restart = Button("Restart", pause.transform, manager.RestartLevel);
            // Options opens menu 1, and the manager's menus array at the end of the method is
            // [pause, options menu], so index 1 is the options menu.
            var options = Button("Options", pause.transform, () => manager.GoToMenuWithAnimation(1));
            var leave = Button("Leave", pause.transform, manager.LeaveLevel);
            // Selection order is resume, restart, options, leave, starting on Resume.
            pause.Set("canvasGroup", pause.gameObject.Add<CanvasGroup>()).Set("pauseMenuTrsf", pause.transform).Set("selectables", new Selectable[] { resume, restart, options, leave })
                .Set("firstObjectSelected", resume.gameObject);
            pause.gameObject.Add<MenuWatcher>().Init(this, "pause menu");

            var timeCounter = Node<TimeCounterUI>("TimeCounter", canvas.transform);
            timeCounter.Set("text", Text("Time", timeCounter.transform));
            var borders = Node<UIBorders>("Borders", canvas.transform);
            // The border item prefab goes under Prefabs and is activated once wired. UIBorders
            // receives it as a prefab, with a 100 maximum border size.
            var borderItem = Make("BorderItem", Prefabs, true).AddComponent<UIBorderItem>();
            borderItem.Set("rectTransform", borderItem.transform).Set("innerBorderLeft", Node("InnerLeft", borderItem.transform, true).transform)
                .Set("innerBorderRight", Node("InnerRight", borderItem.transform, true).transform).Set("outerBorderLeft", Node("OuterLeft", borderItem.transform, true).transform)
                .Set("outerBorderRight", Node("OuterRight", borderItem.transform, true).transform).Set("centerImage", Blurred(Image("Center", borderItem.transform)))
                .Set("borderImages", new[] { Image("Border", borderItem.transform) }).Set("maxBorderSize", 100f);
            borderItem.gameObject.SetActive(true);
            borders.Set("UIBorderItemPrefab", borderItem).Set("topBorderRectTransform", Node("Top", borders.transform, true).transform)
                .Set("bottomBorderRectTransform", Node("Bottom", borders.transform, true).transform);

            // The background later gets its LayoutElement and CanvasGroup as part of the manager's
            // fields.
            GameObject background = Node("Background", canvas.transform, true);
            GameObject saving = Node("SaveFeedBack", canvas.transform, true);
            saving.Add<UISaveFeedBack>().Set("savingTextGameObject", Node("Saving", saving.transform, true));
            var title = Make("InGameTitle", canvas.transform, true).AddComponent<InGameTitle>();
            // The title shows level name, difficulty and player count. It is activated only at the
            // end, after the manager is wired.
            title.Set("infos", Text("Infos", title.transform)).Set("displayLevelName", true).Set("displayDifficulty", true).Set("displayPlayersCount", true);
            var notification = Node<NotificationUI>("Notification", canvas.transform);
            GameObject notice = Node("Notice", notification.transform, true);
            GameObject flash = Node("Flash", notice.transform, true);
            // Notices stay for 2 s, with a flash image and an open sound.
            notification.Set("notificationGameObject", notice).Set("text", Text("Text", notice.transform)).Set("trsf", notice.transform).Set("canvasGroup", notice.Add<CanvasGroup>())
                .Set("duration", 2f).Set("flashTransform", flash.transform).Set("flashImage", flash.Add<Image>()).Set("openSoundData", Sound("notification"));

            // The boss UI is added to the same canvas before the manager's fields are set.
            AddToInGameUI(canvas.transform, manager);
            // doAnimations is false. The end of level screen is built here under the canvas, which
            // is why EndUI finds it as the manager's endGameUI.
            manager.Set("menus", new MenuBase[] { pause, MakeOptionsMenu(manager.transform, manager) }).Set("doAnimations", false).Set("timeCounterUI", timeCounter).Set("uiBorders", borders).Set("playerUIPrefab", playerUIPrefab)
                .Set("endGameUI", MakeEndGameUI(canvas.transform)).Set("backgroundGameObject", background).Set("backgroundShadowLayoutElement", background.Add<LayoutElement>())
                .Set("backgroundCanvasGroup", background.Add<CanvasGroup>()).Set("SaveFeedBackGameObject", saving)
                .Set("openPauseSound", Sound("pause open")).Set("closePauseSound", Sound("pause close"));
            title.gameObject.SetActive(true);
            // The scene's root is activated last.
            root.SetActive(true);
        }
    }

    /// <summary>A level being filled: its scene and index, its managers, and its one phase's blocks (Block() adds one after the
    /// others, CheckPoint(block, y) puts a checkpoint in a block). Builders add to it before the phase's blocks are set.</summary>
    public class LevelBuild
    {
        public string Scene;
        /// <summary>
        /// -1 when the scene is not one of LevelScenes.
        /// </summary>
        public int Index;
        /// <summary>
        /// Root parents the level's objects, Mobs parents the mobs that GameManager's mobsParent
        /// points at.
        /// </summary>
        public Transform Root, Mobs;
        public GameManager Game;
        public LevelManager Level;
        /// <summary>
        /// The looping first phase, also Phases[0].
        /// </summary>
        public LevelPhase Phase;
        /// <summary>The level's phases, the first one's index 0 (a boss's ForceNextBlock names the others).</summary>
        public List<LevelPhase> Phases;
        /// <summary>
        /// Shared with MakeLevelScene: appended to by Block and copied into the phase once the
        /// builders return.
        /// </summary>
        public List<LevelBlock> Blocks;
        public List<CheckPoint> CheckPoints;
        /// <summary>
        /// Adds a block after the others and returns it, with layer1 and layer2 already set.
        /// </summary>
        public Func<LevelBlock> Block;
        /// <summary>
        /// Puts a checkpoint and its speed changer at the given y in the given block's layer1.
        /// </summary>
        public Action<LevelBlock, float> CheckPoint;
    }
}
