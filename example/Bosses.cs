using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    // Bosses 00 and 01 and the test boss, and the pieces every boss builder shares (GameHost members, stable):
    //   BossManagerBase AddBossManager(LevelBuild b, BossBase boss, float timeBonusBase = 1000f, float timeBonusDuration = 60f)
    //       the level's BossManagerBase (boss music, time bonus), set as the LevelManager's bossManager; prints the fight
    //       (start, phases, gauge, parts destroyed, reset, destroyed, time bonus, level end).
    //   LevelBlock AddBossBlock(LevelBuild b, BossManagerBase manager, int phase = -1)
    //       a block after the others: a checkpoint (at y -4; the level's last, so --checkpoint 9 starts at the boss), a speed
    //       changer stopping the level and the BossTrigger (with SetPhase(phase) when phase >= 0), both at y 0.
    //   GameObject BossBody(string name, Transform parent, Vector3 position, Vector2 size)   Mob layer, sprite, trigger box
    //   BaseWeapon BossWeapon(string name, Transform parent, float rate, params (float x, float y, float angle)[] cannons)
    //       a MobParticleWeapon firing mob bullets from its cannons (angle in degrees from straight down, + toward +x)
    //   BossDestructionData BossDestruction(string name, int score, int explosions = 1)
    //   T BossPart<T>(string name, Transform parent, Vector3 position, int life, Vector2 size) where T : BossPartBase
    //   CollectableDropData BossDrop()   a part's drop (a shield in story mode)
    //   BossManagerBase BossManager      the running level's boss manager
    //   bool FightBoss(float seconds, Func<bool> until = null)  the example's fight (--fight S): follow the vulnerable part, switch to
    //       its layer, fire; true once the level has ended (or until() holds)
    //   AddToInGameUI sets the players' BossUI timings (warning, dialogue).
    // Printed (host.Events): "boss {name} started at its trigger: phase {p}, gauge {g}%", "boss {name}: phase {p}",
    //   "boss gauge: {25|50|75|0}% ({life}/{total})", "boss part destroyed: {part}", "boss {name} reset: the team died; the retry
    //   starts at phase {p}", "boss {name} destroyed; time bonus left: {n}", "time bonus: +{n} to player {i}",
    //   "level ended (GameManager.EndLevel)".
    public partial class GameHost
    {
        PooledObjectData mineData;

        partial void AddBoss00To01(LevelBuild build)
        {
            if (options.Boss == "tester") AddTesterBoss(build);
            else if (build.Index == 0) AddBoss00(build);
            else if (build.Index == 1) AddBoss01(build);
        }

        partial void AddToInGameUI(Transform canvas, InGameUIManager manager)
        {
            playerUIPrefab?.bossUI.Set("warningCount", 2).Set("warningBlinkDuration", 0.6f).Set("warningStayDuration", 0.4f)
                .Set("writeDuration", 0.5f).Set("waitBetweenLines", 0.5f).Set("waitEndDialogue", 1f).Set("underScoreDelay", 0.1f);
        }

        // ---- shared pieces ----

        public BossManagerBase AddBossManager(LevelBuild b, BossBase boss, float timeBonusBase = 1000f, float timeBonusDuration = 60f)
        {
            var music = new DynamicMusicPlayer.DynamicMusic { primaryMusic = Clip(boss.name + " music", 120f), secondaryMusic = Clip(boss.name + " music 2", 120f) };
            var manager = Node<BossManagerBase>("BossManager", b.Root).Set("boss", boss).Set("dynamicMusics", new[] { music })
                .Set("timeBonusBase", timeBonusBase).Set("timeBonusDuration", timeBonusDuration).Set("timeBonusSound", Sound("time bonus"));
            b.Level.Set("bossManager", manager);
            WatchBoss(manager, boss);
            return manager;
        }

        public LevelBlock AddBossBlock(LevelBuild b, BossManagerBase manager, int phase = -1)
        {
            LevelBlock block = b.Block();
            b.CheckPoint(block, -4f);
            Node<LevelSpeedChanger>("BossStop", block.layer1).Set("triggerPosition", -1f).Set("duration", 1f).speed = 0f;
            var trigger = Node<BossTrigger>("BossTrigger", block.layer1).Set("triggerPosition", -1f).Set("bossManager", manager);
            if (phase >= 0) trigger.Set("setPhase", true).Set("phase", phase);
            return block;
        }

        public GameObject BossBody(string name, Transform parent, Vector3 position, Vector2 size)
        {
            GameObject go = Layer(Node(name, parent), MobLayer);
            go.transform.localPosition = position;
            go.Add<SpriteRenderer>();
            var box = go.Add<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            return go;
        }

        public BaseWeapon BossWeapon(string name, Transform parent, float rate, params (float x, float y, float angle)[] cannons)
        {
            GameObject go = Node(name, parent);
            Transform[] transforms = cannons.Select((c, i) =>
            {
                Transform t = Node("Cannon" + i, go.transform).transform;
                t.localPosition = new Vector3(c.x, c.y, 0f);
                t.localRotation = Quaternion.Euler(0f, 0f, 180f + c.angle);
                return t;
            }).ToArray();
            return go.Add<MobParticleWeapon>().Set("cannons", transforms).Set("shootRateBase", rate).Set("bulletsPerShot", 1)
                .Set("particleProjectile", mobBullet).Set("minimumShootRate", 0.3f);
        }

        public BossDestructionData BossDestruction(string name, int score, int explosions = 1)
        {
            var d = Asset<BossDestructionData>(name);
            d.explosionFX = destroyFXData;
            d.explosionsCount = explosions;
            d.explosionRandomRange = 1f;
            d.duration = 0.3f;
            d.score = score;
            d.addToChainMultiplier = true;
            return d;
        }

        public CollectableDropData BossDrop() => Asset<CollectableDropData>("BossDrop");

        public T BossPart<T>(string name, Transform parent, Vector3 position, int life, Vector2 size) where T : BossPartBase
        {
            GameObject go = BossBody(name, parent, position, size);
            var part = go.Add<T>().Set("life", life).Set("startingColor", Color.black).Set("spriteRenderers", new[] { go.GetComponent<SpriteRenderer>() })
                .Set("colliders2D", new Collider2D[] { go.GetComponent<BoxCollider2D>() }).Set("spawnDuration", 0.3f)
                .Set("bossDestructionDatas", new[] { BossDestruction(name + "Destruction", 500) }).Set("damagedFxs", new[] { Node<ParticleSystem>("Smoke", go.transform) })
                .Set("spawnSound", Sound(name + " spawn")).Set("hitInvulnerableSound", Sound("boss hit invulnerable"));
            part.collectableDropData = BossDrop();
            return part;
        }

        public BossManagerBase BossManager => Game == null ? null : (BossManagerBase)Game.levelManager.Get("bossManager");

        // ---- the bosses ----

        /// <summary>The test boss: three parts, vulnerable from the start, no weapons; quick to kill.</summary>
        void AddTesterBoss(LevelBuild b)
        {
            var boss = Make<BossDestructionTester>("BossDestructionTester", b.Root);
            var parts = new[] { -3f, 0f, 3f }.Select((x, i) => (BossPartBase)BossPart<BossPartBase>("Part" + i, boss.transform, new Vector3(x, i == 1 ? 5f : 4f, 0f), 3, new Vector2(2f, 1f))).ToArray();
            boss.Set("parts", parts).Set("waitBeforeSpawn", 0.2f).Set("waitDestruction", 1f);
            boss.gameObject.SetActive(true);
            AddBossBlock(b, AddBossManager(b, boss));
        }

        /// <summary>Boss00: two modules (one per layer) sharing one gauge, sweeping; each fires two outward cannons, the survivor
        /// also a side spread, and follows the players' layer.</summary>
        void AddBoss00(LevelBuild b)
        {
            var boss = Make<Boss00>("Boss00", b.Root);
            Boss00Module Module(string name)
            {
                GameObject go = BossBody(name, boss.transform, Vector3.zero, new Vector2(2.4f, 1.2f));
                var body = go.Add<Rigidbody2D>();
                body.bodyType = RigidbodyType2D.Kinematic;
                body.gravityScale = 0f;
                go.Add<BossWeaponManager>().weapons = new[]
                {
                    BossWeapon("WeaponLeft", go.transform, 1.2f, (-1f, -0.6f, -25f)), BossWeapon("WeaponRight", go.transform, 1.2f, (1f, -0.6f, 25f)),
                    BossWeapon("WeaponSides", go.transform, 1.5f, (-1.2f, 0f, -70f), (1.2f, 0f, 70f)),
                };
                return go.Add<Boss00Module>().Set("rgdBody2D", body).Set("life", 20).Set("lighting", Node<ParticleSystem>("Lighting", go.transform))
                    .Set("switchFX", Node("SwitchFX", go.transform)).Set("bossDestructionDatas", new[] { BossDestruction(name + "Destruction", 2000, 3) })
                    .Set("hitInvulnerableSound", Sound("boss hit invulnerable"));
            }
            Boss00Module first = Module("Module1"), second = Module("Module2");
            first.Set("otherModule", second);
            second.Set("otherModule", first);
            boss.Set("boss00Module1", first).Set("boss00Module2", second).Set("startPosition", new Vector3(0f, 12f, 0f)).Set("waitBeforeSpawn", 0.5f).Set("waitDestruction", 1f)
                .Set("goToBeginPositionDuration", 1.5f).Set("beginPosition", new Vector2(0f, 4f)).Set("lightsActivationDuration", 0.5f).Set("waitBeforeMove", 0.5f)
                .Set("moveDurationBase", 2f).Set("stopDurationBase", 1f).Set("targetPosition", new Vector2(3f, 4f));
            boss.smoothCurve = Linear();
            boss.gameObject.SetActive(true);
            AddBossBlock(b, AddBossManager(b, boss));
        }

        /// <summary>Boss01: a core in a structure with four pads. Phase 0: a pattern of three module mobs tied to it by an
        /// electric line; phase 1: the pads spread, rotate, move, switch layer (dropping mines) and stretch their electric lines;
        /// phase 2: the core charges the players.</summary>
        void AddBoss01(LevelBuild b)
        {
            var boss = Make<Boss01>("Boss01", b.Root);
            Transform t = boss.transform;
            var line = Asset<MyLineRendererData>("ElectricLine");
            line.width = 0.1f;
            line.material = new Material(Shader.Find("ElectricLine"));
            line.color = Color.cyan;
            line.normal = new Vector3(0f, 0f, 1f);
            line.hitLayerMask = Mask(PlayerLayer);
            line.damages = 1;
            MyLineRenderer Line(GameObject go)
            {
                go.Add<MeshRenderer>();
                go.Add<MeshFilter>();
                var l = go.Add<MyLineRenderer>();
                l.data = line;
                return l;
            }

            GameObject coreObject = BossBody("Core", t, Vector3.zero, new Vector2(1.6f, 1.6f));
            var core = coreObject.Add<Boss01Core>().Set("life", 10).Set("lighting", Node<ParticleSystem>("Lighting", coreObject.transform))
                .Set("hitInvulnerableSound", Sound("boss hit invulnerable")).Set("collectableDropData", BossDrop())
                .Set("bossDestructionDatas", new[] { BossDestruction("Boss01CoreDestruction", 5000, 3) });
            var pads = new Boss01Pad[4];
            var lines = new MyLineRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject pad = BossBody("Pad" + i, t, Vector3.zero, new Vector2(1.2f, 1.2f));
                lines[i] = Line(Node("Line", pad.transform));
                pads[i] = pad.Add<Boss01Pad>().Set("life", 6).Set("lighting", Node<ParticleSystem>("Lighting", pad.transform)).Set("hitInvulnerableSound", Sound("boss hit invulnerable"))
                    .Set("collectableDropData", BossDrop()).Set("bossDestructionDatas", new[] { BossDestruction("Boss01PadDestruction", 1000) });
                pads[i].centerTransform = Node("Center", pad.transform).transform;
            }
            // Each pad's electric line runs to the next pad.
            for (int i = 0; i < 4; i++) lines[i].points = new List<Transform> { pads[i].centerTransform, pads[(i + 1) % 4].centerTransform };

            var patterns = Node<Boss01ModulesPatternManager>("ModulesPatterns", t);
            patterns.waitBeforeUpdate = 1f;
            patterns.difficulty = Difficulty.Easy;
            GameObject patternObject = Node("Pattern0", patterns.transform);
            Line(patternObject);
            var moduleData = Asset<MobData>("Boss01Module").Set("startLifeBase", 3);
            moduleData.spawnAnimationDuration = 0.2f;
            moduleData.activationDelayBase = 0.3f;
            moduleData.deathAnimationDuration = 0.3f;
            moduleData.Set("destroyFX", destroyFXData);
            var modules = new[] { new Vector3(-3f, -1.5f, 0f), new Vector3(0f, -2.5f, 0f), new Vector3(3f, -1.5f, 0f) }.Select((p, i) =>
            {
                MakeMob("Module" + i, patternObject.transform, p, moduleData);
                Transform module = patternObject.transform.Find("Module" + i);
                // Modules fire aside, away from the ship below them.
                module.Find("Weapon/Cannon").localRotation = Quaternion.Euler(0f, 0f, i == 0 ? 135f : 225f);
                return module.GetComponent<Mob>();
            }).ToArray();
            patterns.Set("patterns", new[] { patternObject.Add<Boss01ModulesPattern>().Set("modules", modules) });

            Transform Position(string name, float x, float y) { Transform p = Node(name, b.Root).transform; p.localPosition = new Vector3(x, y, 0f); return p; }
            GameObject weapons = Node("Weapons", t);
            boss.bossWeaponManager = weapons.Add<BossWeaponManager>();
            boss.bossWeaponManager.weapons = new[]
            {
                BossWeapon("Phase1Weapon", weapons.transform, 1f, (0f, -1f, 0f)),
                BossWeapon("Phase2Weapon", weapons.transform, 0.6f, (0f, -1f, 0f), (0f, 1f, 180f), (-1f, 0f, -90f), (1f, 0f, 90f)),
            };
            var wave = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            boss.structure = Node<SpriteRenderer>("Structure", t);
            boss.returnToCenterDuration = 1f;
            boss.finalCoreDestructionDuration = 1f;
            boss.moduleLife = 4;
            boss.Set("core", core).Set("pads", pads).Set("coreColliders", new Collider2D[] { coreObject.GetComponent<BoxCollider2D>() })
                .Set("startPosition", new Vector3(0f, 12f, 0f)).Set("waitBeforeSpawn", 0.3f).Set("waitDestruction", 1f)
                .Set("padsInitialeDistance", 4f).Set("beginPosition", new Vector3(0f, 3f, 0f)).Set("goToBeginPositionDuration", 1f).Set("beginPositionWait", 0.3f)
                .Set("padsSpawnDuration", 0.5f).Set("padsMoveToPositionDuration", 0.5f).Set("waitBeforeTurnOffLight", 0.2f).Set("turnOffLightsDuration", 0.2f)
                .Set("phase0Dialogue", new[] { "..." }).Set("modulePatternsManagers", new[] { patterns }).Set("waitBetweenModulePatterns", 0.5f)
                .Set("phase1Dialogue", new[] { "..." }).Set("waitBeforePhase1", 0.5f).Set("turnOnLightsDuration", 0.3f).Set("padsMoveToPhase1Duration", 0.5f)
                .Set("padsPhase1Distance", 2f).Set("positionsLeft", new[] { Position("Left0", -2f, 3f), Position("Left1", -2f, 4f), Position("Left2", -1.5f, 2.5f) })
                .Set("positionsRight", new[] { Position("Right0", 2f, 3f), Position("Right1", 2f, 4f), Position("Right2", 1.5f, 2.5f) })
                .Set("phase1ActionDelay", new Vector2(0.5f, 1f)).Set("phase1MoveSpeed", 0.5f).Set("phase1MoveFrequency", 100f).Set("phase1SwitchFrequency", 100f)
                .Set("phase1ExtendPadsFrequency", 100f).Set("padsPhase1ExtendedDistance", 3.5f).Set("padsPhase1ExtendedDuration", 1f).Set("padsPhase1ExtendedSpeed", 1f)
                .Set("startPhase1RotationDuration", 0.5f).Set("phase1RotationSpeed", 30f).Set("phase1ExtendedRotationSpeed", 60f).Set("phase1EndDuration", 0.5f)
                .Set("phase2Dialogue", new[] { "..." }).Set("waitBeforePhase2", 0.5f).Set("startPhase2RotationDuration", 0.5f).Set("phase2RotationSpeed", 90f)
                .Set("phase2ShootDuration", 1.5f).Set("phase2ChargeRotationSpeed", 360f).Set("phase2ChargeDelayDuration", 1f).Set("phase2ChargeSpeed", 0.7f)
                .Set("deathDialogue", new[] { "..." }).Set("padSpawnShake", Shake("PadSpawnShake")).Set("switchFX", Node("SwitchFX", t))
                .Set("metal01Sound", Sound("metal 1")).Set("metal02Sound", Sound("metal 2")).Set("electricityStartSound", Sound("electricity start"))
                .Set("electricitySound", Sound("electricity")).Set("padSpawnSound", Sound("pad spawn")).Set("modulesSpawnSound", Sound("modules spawn"))
                .Set("spawnVoiceSound", Sound("boss01 voice")).Set("attackVoiceSound", Sound("boss01 attack")).Set("rotatingSound", Sound("rotating"))
                .Set("rotatingSoundPitchFromValues", new Vector2(0f, 360f)).Set("rotatingSoundPitchToValues", new Vector2(0.8f, 1.5f)).Set("mine", MineData())
                .Set("smoothCurve", Linear()).Set("accelerationCurve", Linear()).Set("dampedAccelerationCurve", Linear()).Set("waveCurve", wave).Set("chargeCurve", Linear());
            boss.gameObject.SetActive(true);
            AddBossBlock(b, AddBossManager(b, boss));
        }

        /// <summary>Boss01's mine: a pooled mob that stays where it is dropped and fires now and then.</summary>
        PooledObjectData MineData()
        {
            if (mineData != null) return mineData;
            var data = Asset<MobData>("Mine").Set("startLifeBase", 2);
            data.spawnAnimationDuration = 0.2f;
            data.activationDelayBase = 0.5f;
            data.deathAnimationDuration = 0.2f;
            data.Set("destroyFX", destroyFXData);
            data.deactivatorMask = Mask(DeactivatorLayer);
            MakeMob("Mine", Prefabs, Vector3.zero, data);
            Transform mine = Prefabs.Find("Mine");
            mine.Find("Weapon").GetComponent<MobParticleWeapon>().Set("shootRateBase", 2.5f);
            mineData = Asset<PooledObjectData>("Mine");
            mineData.gameObject = mine.gameObject;
            mineData.count = 6;
            return mineData;
        }

        // ---- what the example prints and does ----

        static readonly FieldInfo[] noFields = new FieldInfo[0];

        /// <summary>Prints the fight: start at the trigger, phases, the gauge by quarters, parts destroyed, a reset when the team
        /// dies, the boss destroyed, the time bonus given and the level's end.</summary>
        void WatchBoss(BossManagerBase manager, BossBase boss)
        {
            bool active = false, destroyed = false, ended = false;
            int phase = -1, quarter = 4;
            float bonus = 0f;
            long[] scores = null;
            var parts = new Dictionary<Component, bool>();
            void Check()
            {
                if (manager == null) { Engine.FrameEnded -= Check; return; }
                GameManager game = GameManager.instance;
                if (game == null || game.scoreManager.scores == null) return;
                int total = (int)boss.Get("totalLife"), life = (int)boss.Get("currentLife");
                if (boss.gameObject.activeSelf != active)
                {
                    active = !active;
                    if (active)
                    {
                        phase = boss.startingPhase;
                        quarter = total > 0 ? Mathf.CeilToInt(4f * life / total) : 0;
                        Print($"boss {boss.name} started at its trigger: phase {phase}, gauge {(total > 0 ? 100 * life / total : 0)}%");
                    }
                    else if (!destroyed) Print($"boss {boss.name} reset: the team died; the retry starts at phase {boss.startingPhase}");
                }
                if (!active) return;
                if (boss.startingPhase != phase) Print($"boss {boss.name}: phase {phase = boss.startingPhase}");
                int q = total > 0 ? Mathf.CeilToInt(4f * life / total) : 0;
                if (q < quarter) Print($"boss gauge: {25 * (quarter = q)}% ({life}/{total})");
                foreach (Component c in boss.GetComponentsInChildren<Component>(true).Where(c => c is BossPartBase || c is Boss00Module || c is Boss01Pad || c is Boss01Core))
                {
                    bool isActive = (bool)c.Get("isActive");
                    if (parts.TryGetValue(c, out bool was) && was && !isActive) Print($"boss part destroyed: {c.name}");
                    parts[c] = isActive;
                }
                if (game.levelEnded && !destroyed)
                {
                    destroyed = true;
                    bonus = (float)manager.Get("timeBonus");
                    scores = (long[])game.scoreManager.scores.Clone();
                    Print($"boss {boss.name} destroyed; time bonus left: {(long)bonus}");
                }
                if (destroyed && !ended)
                {
                    for (int i = 0; i < scores.Length; i++)
                    {
                        if (game.scoreManager.scores[i] - scores[i] == (long)bonus && bonus >= 1f) Print($"time bonus: +{(long)bonus} to player {i + 1}");
                        scores[i] = game.scoreManager.scores[i];
                    }
                    if (!(bool)manager.Get("bossIsActive")) { ended = true; Print("level ended (GameManager.EndLevel)"); }
                }
            }
            Engine.FrameEnded += Check;
        }

        static bool Vulnerable(Collider2D c)
        {
            if (c.GetComponent<Mob>() is Mob mob) return mob.isActivated && !mob.dying;
            // Boss02's parts take any hit once their collider is on.
            if (c.GetComponent<Boss02Part>() != null) return true;
            // A sub-collider hands its hits on to its part.
            var parts = c.GetComponent<BossPartHit>() is BossPartHit hit ? new MonoBehaviour[] { (MonoBehaviour)hit.Get("bossPart") } : c.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour m in parts)
            {
                FieldInfo f = m.GetType().GetField("vulnerable");
                if (f != null) return (bool)f.GetValue(m) && (bool)m.Get("isActive");
            }
            return false;
        }

        /// <summary>The example's fight: player 1 holds fire until the boss starts; then switches to the layer of the vulnerable
        /// part nearest in x (for Boss05's heads, a mine that would blow up on one) and steers under it, stepping aside from a part coming
        /// down on the ship unless in god mode; until the level has ended (or until()).</summary>
        public bool FightBoss(float seconds, Func<bool> until = null)
        {
            if (!WaitForPlay()) { Print("the level did not start"); return false; }
            BossManagerBase manager = BossManager;
            if (manager == null) { Print("this level has no boss"); return false; }
            var boss = (BossBase)manager.Get("boss");
            PlayerManager ship = Ship();
            float end = Time.time + seconds;
            void Keys(float left, float right, float fire)
            {
                ReInput.SetElementValue(ControllerType.Keyboard, 0, "Left Arrow", left);
                ReInput.SetElementValue(ControllerType.Keyboard, 0, "Right Arrow", right);
                ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", fire);
            }
            bool Over() => Game.levelEnded && !(bool)manager.Get("bossIsActive");
            while (Time.time < end && !Application.HasQuit && !Over() && (until == null || !until()))
            {
                Engine.Step(1);
                if (!ship.IsAliveAndReady() || !boss.gameObject.activeSelf) { Keys(0f, 0f, ship.IsAliveAndReady() ? 1f : 0f); continue; }
                float Local(float x) => PlayersSwitchManager.GetSwitchStatFromPosition(x) ? x : x - LevelManager.layersDistance.x;
                Vector3 at = ship.trsf.position;
                var colliders = boss.GetComponentsInChildren<Collider2D>().Where(c => c.enabled && c.gameObject.layer == MobLayer).ToList();
                Collider2D danger = colliders.FirstOrDefault(c => c.transform.position.y < at.y + 3.5f && Mathf.Abs(Local(c.transform.position.x) - Local(at.x)) < 2.5f
                    && PlayersSwitchManager.GetSwitchStatFromPosition(c.transform.position.x) == ship.switchStat);
                if (danger != null && !SaveManager.instance.preferences.godMode)
                {
                    Keys(Local(danger.transform.position.x) > Local(at.x) ? 1f : 0f, Local(danger.transform.position.x) > Local(at.x) ? 0f : 1f, 1f);
                    continue;
                }
                Collider2D target = colliders.Where(Vulnerable).OrderBy(c => PlayersSwitchManager.GetSwitchStatFromPosition(c.transform.position.x) == ship.switchStat ? 0 : 1)
                    .ThenBy(c => Mathf.Abs(Local(c.transform.position.x) - Local(at.x))).FirstOrDefault();
                if (target == null) { Keys(0f, 0f, 1f); continue; }
                // Boss05's heads take only area hits: aim at a mine above the ship that would blow up on the head.
                if (target.GetComponent<Boss05Head>() != null)
                    target = UnityEngine.Object.FindObjectsOfType<DestructibleAOE>().Where(m => !(bool)m.Get("dying") && m.transform.position.y > at.y + 1f)
                        .Select(m => m.GetComponent<Collider2D>()).Where(m => Vector3.Distance(m.transform.position, target.transform.position) < 2.5f).FirstOrDefault() ?? target;
                if (PlayersSwitchManager.GetSwitchStatFromPosition(target.transform.position.x) != ship.switchStat)
                {
                    if (!ship.playerSwitcher.IsSwitching())
                    {
                        ReInput.SetElementValue(ControllerType.Keyboard, 0, "X", 1f);
                        Engine.Step(2);
                        ReInput.SetElementValue(ControllerType.Keyboard, 0, "X", 0f);
                    }
                    continue;
                }
                float dx = Local(target.transform.position.x) - Local(at.x);
                Keys(dx < -0.2f ? 1f : 0f, dx > 0.2f ? 1f : 0f, 1f);
                // Boss06's last core takes only overclock hits: fire the overclock when it is ready.
                bool overclock = ship.overClock.isReady && target.GetComponentInParent<Boss06Phase2>() != null;
                ReInput.SetElementValue(ControllerType.Keyboard, 0, "C", overclock ? 1f : 0f);
            }
            Keys(0f, 0f, 0f);
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "C", 0f);
            Engine.Step(2);
            if (until == null) Print(Over() ? $"boss fight over: {boss.name} destroyed, the level ended" : $"boss fight: not over after {seconds:F0} s");
            return Over() || (until != null && until());
        }
    }
}
