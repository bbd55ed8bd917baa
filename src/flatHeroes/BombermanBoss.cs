/*
 * Runs a three-hit boss that spawns beetle minions on a timer, drops a super bomb once the beetle
 * cap is reached, and loses one ring of its body each time a super bomb hits it. DoUpdate drives a
 * small state machine. The shared m_actionAnimation list paces spawns while the boss is laying
 * eggs and plays the damage or death animation in the other states, which are left only when that
 * list finishes. Die is the single damage entry point: player attacks only repel, and super bomb
 * hits call TakeHit or start the death sequence. Slot timers lend grid positions to callers for a
 * few seconds.
 */
using lemon;
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes
{
    public class BombermanBoss : EnemyBoss
    {
        /// <summary>
        /// Dispatched from Die whenever a player attack reaches the boss while it is laying eggs,
        /// even though such an attack does no damage.
        /// </summary>
        public static lemon.Event onBeaten = new lemon.Event();

        /// <summary>
        /// Appearing lasts a single update, LyingEggs is the only state in which the boss can be
        /// damaged or hurts players on contact, and ReceivingDamage and Dying wait for
        /// m_actionAnimation to finish.
        /// </summary>
        private enum State
        {
            Appearing,
            LyingEggs,
            ReceivingDamage,
            Dying,
        }

        /// <summary>
        /// Counts down from m_maxHitPoints by one per TakeHit. The difference m_maxHitPoints -
        /// m_currentHitPoints (0, 1 or 2) indexes the spawn tables and sets the spawn pacing.
        /// </summary>
        private int m_currentHitPoints;

        /// <summary>
        /// Sets how many outer rings Init builds (m_maxHitPoints - 1, so two) and the size of the
        /// damage taken per hit (1/3).
        /// </summary>
        private int m_maxHitPoints=3;

        /// <summary>
        /// Beetles still alive from this boss. A beetle leaves the list through BettleDied, and the
        /// list size is compared with GetMaxNumBettles to decide between spawning a beetle and
        /// arming the super bomb timer.
        /// </summary>
        private List<BombermanBossBettle> m_spawnedBettles = new List<BombermanBossBettle>();

        /// <summary>
        /// Each entry is a countdown in seconds for one horizontal grid slot. A negative value
        /// means the slot is free, and CanIUseThisHorizontalSlot sets a claimed slot to
        /// m_agingTimeForSlots.
        /// </summary>
        private float[] m_takenHorizontalSlots;

        private float[] m_takenVerticalSlots;

        private List<SuperBomb> m_spawnedSuperBombs = new List<SuperBomb>();

        private ActionList m_actionAnimation=new ActionList();

        private Circle c_circle;

        /// <summary>
        /// Index 0 is the outermost ring, which is the first one removed by TakeHit.
        /// </summary>
        private Circle[] m_outerCircles;

        private TriangleSplitter[] m_outerSplitters;

        private ActionList[] m_outerCirclesExplosions;

        private ChunksExplodeOriginAction[] m_explodeActions;

        /// <summary>
        /// The normal-mode grid is 7 columns by 6 rows. The Valid arrays list which indices may be
        /// used, and the ValidBomb arrays list the candidate cells for a super bomb.
        /// </summary>
        private int m_horizontalSlotsNormal = 7;
        private int[] m_horizontalValidSlotsNormal = new int[] { 2, 4 };
        private int[] m_horizontalValidBombSlotsNormal = new int[] { 2, 4 };

        /// <summary>
        /// The red-mode grid is 11 by 10, with more usable columns and bomb cells farther from the
        /// centre column.
        /// </summary>
        private int m_horizontalSlotsDark = 11;
        private int[] m_horizontalValidSlotsDark = new int[] { 2,4,6,8 };
        private int[] m_horizontalValidBombSlotsDark = new int[] { 2,8 };

        private int m_verticalSlotsNormal = 6;
        private int[] m_verticalValidSlotsNormal = new int[] { 0, 1, 2, 3, 4, 5 };
        private int[] m_verticalValidBombSlotsNormal = new int[] { 1, 4 };

        private int m_verticalSlotsDark = 10;
        private int[] m_verticalValidSlotsDark = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        private int[] m_verticalValidBombSlotsDark = new int[] { 2, 7 };

        /// <summary>
        /// A claimed slot stays blocked for this many seconds of LyingEggs time.
        /// </summary>
        private float m_agingTimeForSlots = 3f;

        /// <summary>
        /// This accessor and the ones that follow pick the dark or normal table from redMode each
        /// time they are read. OnSpawn sizes the slot timer arrays from these values.
        /// </summary>
        public int horizontalSlots
        {
            get
            {
                if (redMode)
                {
                    return m_horizontalSlotsDark;
                }
                else
                {
                    return m_horizontalSlotsNormal;
                }
            }
        }
        private int[] m_horizontalValidSlots
        {
            get
            {
                if (redMode)
                {
                    return m_horizontalValidSlotsDark;
                }
                else
                {
                    return m_horizontalValidSlotsNormal;
                }
            }
        }
        private int[] m_horizontalValidBombSlots
        {
            get
            {
                if (redMode)
                {
                    return m_horizontalValidBombSlotsDark;
                }
                else
                {
                    return m_horizontalValidBombSlotsNormal;
                }
            }
        }

        public int[] horizontalValidSlots
        {
            get
            {
                return m_horizontalValidSlots;
            }
        }


        public int verticalSlots
        {
            get
            {
                if (redMode)
                {
                    return m_verticalSlotsDark;
                }
                else
                {
                    return m_verticalSlotsNormal;
                }
            }
        }
        private int[] m_verticalValidSlots
        {
            get
            {
                if (redMode)
                {
                    return m_verticalValidSlotsDark;
                }
                else
                {
                    return m_verticalValidSlotsNormal;
                }
            }
        }
        private int[] m_verticalValidBombSlots
        {
            get
            {
                if (redMode)
                {
                    return m_verticalValidBombSlotsDark;
                }
                else
                {
                    return m_verticalValidBombSlotsNormal;
                }
            }
        }
        public int[] verticalValidSlots
        {
            get
            {
                return m_verticalValidSlots;
            }
        }

        /// <summary>
        /// With -0.2 per lost hit point, GetRadius gives 0.8 at 3 HP, 0.6 at 2 HP and 0.4 at 1 HP.
        /// </summary>
        private float m_defaultRadius = .8f;

        private float m_radiusPerHitPoint = -.2f;

        /// <summary>
        /// Beetle cap indexed by hit points lost. In normal mode the cap is 1 at full health, 2
        /// after one hit and 3 after two; red mode uses 4, 6 and 9.
        /// </summary>
        private int[] m_numBettlesNormal = new int[] { 1, 2, 3};

        private int[] m_numBettlesDark = new int[] { 4, 6, 9 };
        private int[] m_numBettles
        {
            get
            {
                if (redMode)
                {
                    return m_numBettlesDark;
                }
                else
                {
                    return m_numBettlesNormal;
                }
            }
        }

        /// <summary>
        /// The base delay between spawn checks, multiplied by 0.5 for each hit point lost (2 s, 1
        /// s, 0.5 s).
        /// </summary>
        private float m_waitTimeBetweenSpawns = 2f;

        private float m_waitTimeBetweenSpawnsMultiplier = .5f;

        /// <summary>
        /// Super bomb countdown. A negative value means it is not armed, a positive value counts
        /// down during LyingEggs, and a value of zero or below (not -1) means it has just fired.
        /// </summary>
        private float m_waitingTimeToSpawnSB;

        private float m_superBombWait = 7f;

        private State m_state;

        /// <summary>
        /// Builds the geometry once. The solid centre disc spans radius 0 to GetRadius(1). Each
        /// outer ring has its own splitter into fragments, its explode action and a prebuilt
        /// explosion ActionList, and TakeHit plays these later.
        /// </summary>
        public override void Init()
        {
            base.Init();

            c_circle = Circle.GenerateGameObject();
            c_circle.name = "BombermanBoss";

            c_circle.numSegments = 5;
            c_circle.inRadius = 0f;
            c_circle.outRadius = GetRadius(1);
            c_circle.space = 0f;

            c_circle.Init();

            InitEnemyExplosion(c_circle.gameObject, 2, false);

            c_circle.transform.SetParentAndReset(transform);

            // Four parallel arrays share index i, so ring i, its splitter, its explosion list and
            // its explode action always belong together.
            m_outerCircles = new Circle[m_maxHitPoints - 1];
            m_outerSplitters = new TriangleSplitter[m_outerCircles.Length];
            m_outerCirclesExplosions = new ActionList[m_outerCircles.Length];
            m_explodeActions = new ChunksExplodeOriginAction[m_outerCircles.Length];

            for (int i = 0; i < m_outerCircles.Length; ++i)
            {
                Circle outerCircle = Circle.GenerateGameObject();
                outerCircle.name = "BombermanBoss_out";
                outerCircle.numSegments = 5;
                // Ring i spans GetRadius(3 - i - 1) to GetRadius(3 - i). That gives 0.6 to 0.8 for
                // i = 0 and 0.4 to 0.6 for i = 1, so the rings tile around the 0.4 disc with no
                // gap.
                outerCircle.inRadius = GetRadius(m_maxHitPoints - i -1);
                outerCircle.outRadius = GetRadius(m_maxHitPoints - i);
                outerCircle.space = 0f;

                outerCircle.Init();

                outerCircle.transform.SetParentAndReset(transform);

                // The splitter's fragment parent is reparented under the ring so that the
                // fragments follow the boss transform.
                TriangleSplitter splitter = outerCircle.gameObject.AddComponent<TriangleSplitter>();
                splitter.Init(outerCircle.gameObject, 2, 2);
                splitter.parent.transform.parent = outerCircle.transform;

                // The origin and force are placeholders here. TakeHit calls Set with the player's
                // position just before the explosion plays.
                ChunksExplodeOriginAction explodeAction = new ChunksExplodeOriginAction(splitter, Vector3.zero, 0f);
                explodeAction.randomSizes = true;

                // The fragments explode outward while they shrink to 10% scale over the same
                // action. The scale step starts 0.01 s later.
                ActionParallelList pl = new ActionParallelList();
                pl.Add(explodeAction);
                pl.AddWithDelay(splitter.GenerateScaleInterpolation(new Vector3(.1f, .1f, 1f), 0f, 0f, .5f, .6f, Ease.InCubic), .01f);

                // The explosion list shows the fragments, runs the parallel explode and shrink,
                // and then hides the fragments again.
                ActionList outerCircleExplosion = new ActionList();

                ActionParallelList pl2 = new ActionParallelList();
                pl2.Add(new ActivateGameObject(splitter.parent, true));
                pl2.Add(pl);
                outerCircleExplosion.Add(pl2);
                outerCircleExplosion.Add(new ActivateGameObject(splitter.parent, false));

                // The fragments stay hidden until a hit, while the ring's own renderer draws the
                // intact shape.
                splitter.parent.SetActive(false);

                m_outerCircles[i] = outerCircle;
                m_outerSplitters[i]= splitter;
                m_outerCirclesExplosions[i]= outerCircleExplosion;
                m_explodeActions[i] = explodeAction;
            }

            // The colours are set to the palette's attack colour so that the boss is drawn as a
            // damaging enemy from the start.
            m_state = State.Appearing;

            m_overrideDefaultColor = Enemy.DefaultColor.Attack;
            m_defaultColor = Enemy.DefaultColor.Attack;
            color = StyleManager.currentPalette.attack;
        }

        /// <summary>
        /// Returns a pooled boss to full health. The visual part runs only after Init has built the
        /// circles.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            if (c_circle != null)
            {
                for (int i = 0; i < m_outerCircles.Length; ++i)
                {
                    m_outerCircles[i].GetComponent<Renderer>().enabled = true;

                    // Reconstruct undoes the fragment split, and the fragment parent is hidden
                    // again, so each ring looks whole.
                    m_outerSplitters[i].Reconstruct();
                    m_outerSplitters[i].parent.SetActive(false);
                }

                // The disc is regenerated at the full-health centre radius.
                c_circle.outRadius = GetRadius(1);
                c_circle.Init();

                c_circle.GetComponent<Renderer>().enabled = true;
            }

            m_spawnedBettles.Clear();

            m_spawnedSuperBombs.Clear();

            // Full hit points put the spawn tables back at index 0, which means the slowest pacing
            // and the smallest beetle cap.
            m_currentHitPoints = m_maxHitPoints;

            // Setting the timer to -1 disarms any pending super bomb.
            m_waitingTimeToSpawnSB = -1f;

            m_state = State.Appearing;

            color = StyleManager.currentPalette.attack;
        }

        /// <summary>
        /// A fresh timer array is allocated on each spawn because the grid size depends on redMode.
        /// Every slot starts at -1, so all slots are free.
        /// </summary>
        public override bool OnSpawn(float spawnedWithDelay)
        {
            m_takenHorizontalSlots = new float[horizontalSlots];
            m_takenVerticalSlots = new float[verticalSlots];

            for (int i = 0; i < m_takenHorizontalSlots.Length; ++i)
            {
                m_takenHorizontalSlots[i] = -1f;
            }

            for (int i = 0; i < m_takenVerticalSlots.Length; ++i)
            {
                m_takenVerticalSlots[i] = -1f;
            }

            return base.OnSpawn(spawnedWithDelay);
        }


        /// <summary>
        /// Must be called every frame by its owner, and does nothing before initialization. The
        /// slot timers age only in LyingEggs, so claimed slots stay blocked during damage and death
        /// animations.
        /// </summary>
        public void DoUpdate()
        {
            if (!initialized)
            {
                return;
            }

            BasicUpdate();

            switch (m_state)
            {
                // Resuming the music is a one-frame step. The next update already lays eggs.
                case State.Appearing:

                    MusicManager.ResumeMusicAction resumeMusicAction = new MusicManager.ResumeMusicAction();
                    resumeMusicAction.Execute();

                    m_state = State.LyingEggs;
                    break;

                case State.LyingEggs:

                    for (int i = 0; i < m_takenHorizontalSlots.Length; ++i)
                    {
                        m_takenHorizontalSlots[i] -= Time.deltaTime;
                    }
                    for (int i = 0; i < m_takenVerticalSlots.Length; ++i)
                    {
                        m_takenVerticalSlots[i] -= Time.deltaTime;
                    }

                    // While enemies are hiding, the slot timers keep aging but no spawning or
                    // super bomb countdown happens.
                    if (EnemyManager.HideAllAction.s_areEnemiesHiding)
                    {
                        return;
                    }

                    // An inactive list means the previous pacing wait has ended. A new wait is
                    // queued at once, so spawn checks happen once per GetWaitTimeBetweenBettles
                    // interval rather than once per frame.
                    if (!m_actionAnimation.isActive)
                    {
                        m_actionAnimation.Stop();
                        m_actionAnimation.Clear();
                        m_actionAnimation.Add(new WaitAction(GetWaitTimeBetweenBettles()));
                        m_actionAnimation.Execute();

                        // When the boss is at the beetle cap, the check arms the super bomb timer
                        // once. It only arms when the timer is negative, so a running countdown is
                        // not restarted.
                        if (m_spawnedBettles.Count < GetMaxNumBettles())
                        {
                            SpawnBettle();
                        }
                        else
                        {
                            if (m_waitingTimeToSpawnSB < 0f)
                            {
                                m_waitingTimeToSpawnSB = m_superBombWait;
                            }
                        }
                    }

                    if (m_waitingTimeToSpawnSB > 0f)
                    {
                        m_waitingTimeToSpawnSB -= Time.deltaTime;

                        // The bomb fires only if the cap is still reached and no super bomb from
                        // this boss is pending. If beetles died in the meantime, setting the timer
                        // to deltaTime makes it expire again on the next frame, and the check
                        // repeats until the cap is back.
                        if (m_waitingTimeToSpawnSB <= 0f)
                        {
                            if (m_spawnedBettles.Count >= GetMaxNumBettles())
                            {
                                if (m_spawnedSuperBombs.Count == 0)
                                {
                                    SpawnSuperBomb();
                                }
                            }
                            else
                            {
                                m_waitingTimeToSpawnSB = Time.deltaTime;
                            }
                        }
                    }

                    break;


                // TakeHit queued the ring explosion plus a 5 s wait, so the boss stays
                // invulnerable for that whole time. The empty list then triggers an immediate
                // spawn check.
                case State.ReceivingDamage:

                    if (!m_actionAnimation.isActive)
                    {
                        m_state = State.LyingEggs;
                    }
                    break;

                // The death explosion from DoDieAnimation finishes before the base death logic
                // runs and the boss returns to its pool.
                case State.Dying:
                    if (!m_actionAnimation.isActive)
                    {
                        base.Die(null, -1, Enemy.DieCause.Unknown);
                        Remove();
                    }
                    break;
            }
        }

        /// <summary>
        /// Halves the delay for each hit point lost. For example, at 1 HP: 2 * 0.5^2 = 0.5 s.
        /// </summary>
        private float GetWaitTimeBetweenBettles()
        {
            int i = (m_maxHitPoints - m_currentHitPoints);

            return m_waitTimeBetweenSpawns * Mathf.Pow(m_waitTimeBetweenSpawnsMultiplier, (float)i);
        }

        /// <summary>
        /// Uses the same lost-hit-point index as the pacing, so m_numBettles needs one entry for
        /// each hit point from full down to 1.
        /// </summary>
        private int GetMaxNumBettles()
        {
            int i = (m_maxHitPoints - m_currentHitPoints);

            return m_numBettles[i];
        }

        private float GetRadius()
        {
            return GetRadius(m_currentHitPoints);
        }

        /// <summary>
        /// For example, hitPoints = 2 gives i = 1 and 0.8 - 0.2 = 0.6.
        /// </summary>
        private float GetRadius(int hitPoints)
        {
            int i = (m_maxHitPoints - hitPoints);

            return m_defaultRadius + m_radiusPerHitPoint * (float)i;
        }

        /// <summary>
        /// A check that also claims. On success the slot is marked taken for m_agingTimeForSlots
        /// seconds, so two callers in the same window cannot both get the slot. The slot index must
        /// be within the current grid width.
        /// </summary>
        public bool CanIUseThisHorizontalSlot(int slot)
        {
            bool result;

            result = m_takenHorizontalSlots[slot] < 0f;

            if(result)
            {
                m_takenHorizontalSlots[slot] = m_agingTimeForSlots;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works the same way as the horizontal check, using the row timers.
        /// </summary>
        public bool CanIUseThisVerticalSlot(int slot)
        {
            bool result;

            result = m_takenVerticalSlots[slot] < 0f;

            if (result)
            {
                m_takenVerticalSlots[slot] = m_agingTimeForSlots;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes a beetle from the pool at the boss's position and registers it both with the enemy
        /// manager and as owned by this boss. The beetle is added to m_spawnedBettles so that it
        /// counts against the cap until BettleDied removes it.
        /// </summary>
        private void SpawnBettle()
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
            {
                return;
            }

            BombermanBossBettle bb = InstancePoolManager<BombermanBossBettle>.Get().GetInstance();

            bb.HasSpawnedForEnemyManager(m_gameManagersSet);

            bb.transform.position = transform.position;
            bb.transform.rotation = transform.rotation;

            bb.SetOwner(this);

            m_spawnedBettles.Add(bb);

            m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.GhostAppear, gameObject);
        }

        /// <summary>
        /// Picks, among the bomb cells, the cell whose nearest living player is farthest away, and
        /// places a pooled super bomb there. Squared distances are compared, which gives the same
        /// order as real distances.
        /// </summary>
        private void SpawnSuperBomb()
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
            {
                return;
            }

            float sWidth = m_gameManagersSet.scenarioArea.m_width;

            // The first candidate is the fallback. With no living players every distance stays
            // infinite, and only the first cell wins the strict comparison.
            int maxVSlot = m_verticalValidBombSlots[0];
            int maxHSlot = m_horizontalValidBombSlots[0];
            float maxDistance = 0f;
            List<PlayerStats> activePlayers = m_gameManagersSet.playerManager.activePlayers;

            for (int i = 0; i < m_verticalValidBombSlots.Length; ++i)
            {
                for(int j=0; j< m_horizontalValidBombSlots.Length; ++j)
                {
                    int vSlot = m_verticalValidBombSlots[i];
                    int hSlot = m_horizontalValidBombSlots[j];

                    // Maps a slot to its cell centre in a grid of width sWidth centred on the
                    // origin. In normal mode, hSlot 2 gives x = sWidth * (-3.5 + 2.5) / 7 =
                    // -sWidth/7, and vSlot 1 gives y = sWidth * (-3 + 1.5) / 6 = -0.25 * sWidth.
                    // Both axes scale by the width.
                    Vector3 bombPos = new Vector3(
                        sWidth * (-horizontalSlots * .5f + hSlot + .5f) / horizontalSlots,
                        sWidth * (-verticalSlots * .5f + vSlot + .5f) / verticalSlots);

                    float closestPlayerDistance = float.PositiveInfinity;

                    for(int k=0; k< activePlayers.Count; ++k)
                    {
                        PlayerStats player = activePlayers[k];

                        if (player.IsAlive())
                        {
                            Vector3 playerPos = player.transform.position;
                            float d = (playerPos - bombPos).sqrMagnitude;

                            if (d < closestPlayerDistance)
                            {
                                closestPlayerDistance = d;
                            }
                        }
                    }

                    if (closestPlayerDistance > maxDistance)
                    {
                        maxDistance = closestPlayerDistance;
                        maxVSlot = vSlot;
                        maxHSlot = hSlot;
                    }
                }
            }

            Vector3 selectedBombPos = new Vector3(
                        sWidth * (-horizontalSlots * .5f + maxHSlot + .5f) / horizontalSlots,
                        sWidth * (-verticalSlots * .5f + maxVSlot + .5f) / verticalSlots);

            SuperBomb sb = InstancePoolManager<SuperBomb>.Get().GetInstance();

            sb.HasSpawnedForEnemyManager(m_gameManagersSet);

            sb.transform.position = selectedBombPos;
            sb.transform.rotation = Quaternion.identity;
            // The super bomb is marked as not counting as a normal enemy.
            sb.countAsANormalEnemy = false;

            // A non-empty list blocks further super bombs until TakeHit clears it.
            m_spawnedSuperBombs.Add(sb);
        }

        /// <summary>
        /// Frees a place under the beetle cap. Removing a beetle that is not in the list does
        /// nothing.
        /// </summary>
        public void BettleDied(BombermanBossBettle bettle)
        {
            m_spawnedBettles.Remove(bettle);
        }

        protected override lemon.Action GetAppearSoundAction()
        {
            return lemon.Action.dummy;
        }

        /// <summary>
        /// Applies one third of the damage, removes the outermost remaining ring, plays its
        /// fragment explosion away from the player and enters ReceivingDamage. It also resets the
        /// super bomb bookkeeping, so the next cycle can arm a new bomb.
        /// </summary>
        private void TakeHit(PlayerStats player)
        {
            Hit(1f / m_maxHitPoints, null, Enemy.DieCause.Unknown);
            m_currentHitPoints -= 1;

            // After the decrement, 3 - 2 - 1 = 0 on the first hit and 3 - 1 - 1 = 1 on the second,
            // so the rings go from the outside in.
            int i = m_maxHitPoints - m_currentHitPoints - 1;

            m_outerCircles[i].GetComponent<Renderer>().enabled = false;
            m_explodeActions[i].Set(player.transform.position, 50f);

            m_actionAnimation.Stop();
            m_actionAnimation.Clear();
            m_actionAnimation.Add(m_outerCirclesExplosions[i]);
            m_actionAnimation.Add(new WaitAction(5f));
            m_actionAnimation.Execute();

            m_state = State.ReceivingDamage;

            // Clearing the list and setting the timer to -1 allows a new super bomb cycle once the
            // boss lays eggs again.
            m_spawnedSuperBombs.Clear();
            m_waitingTimeToSpawnSB = -1f;

            // Pairs SetMinTimeAction(0.03) with a FinishMinTimeAction 0.1 s later and a camera
            // shake, all run immediately next to the ring explosion.
            ActionParallelList pl = new ActionParallelList();
            pl.Add(new SetMinTimeAction(this, .03f));
            pl.AddWithDelay(new FinishMinTimeAction(this), .1f);
            pl.Add(new ShakeCameraAction(.6f, 100f, .3f));
            pl.ExecuteNow();
        }

        /// <summary>
        /// Hides the disc and replaces any queued pacing or damage actions with the enemy
        /// explosion. The Dying state waits for this list to finish before removing the boss.
        /// </summary>
        private void DoDieAnimation(PlayerStats player)
        {
            m_actionAnimation.Stop();
            m_actionAnimation.Clear();

            c_circle.GetComponent<Renderer>().enabled = false;
            m_actionAnimation.Add(EnemyExplosionAction(player.transform.position, 50f, Vector3.zero));

            m_actionAnimation.Execute();

            ActionParallelList pl = new ActionParallelList();
            pl.Add(new SetMinTimeAction(this, .01f));
            pl.AddWithDelay(new FinishMinTimeAction(this), .15f);
            pl.Add(new ShakeCameraAction(.6f, 100f, .1f));
            pl.AddWithDelay(new VibrateAllActivePlayersController(lemon.VibrateRotor.Strong, .3f, .3f, .2f, Ease.Linear), .5f);
            pl.ExecuteNow();
        }

        /// <summary>
        /// Contact hurts a living player only while the boss is laying eggs and only if the player
        /// is not attacking. Attacking players are handled by Die instead.
        /// </summary>
        private void OnCollisionStay(Collision collision)
        {
            if(m_state != State.LyingEggs)
            {
                return;
            }

            if (collision.collider.CompareTag(PlayerStats.playerTag))
            {
                PlayerStats player =  collision.collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
                if (player.IsAlive())
                {
                    if (!player.c_attackCircle.IsAttacking())
                    {
                        player.Hit(PlayerStats.KillCause.Enemy);
                    }
                }
            }
        }

        /// <summary>
        /// Damage is accepted only in LyingEggs and only while enemies are not hiding. Causes other
        /// than a player attack or a super bomb are ignored.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding)
            {
                return;
            }

            if (m_state != State.LyingEggs)
            {
                return;
            }

            // A player attack never costs hit points. It bounces an attacking player away from the
            // boss centre and raises onBeaten.
            if (dieCause == Enemy.DieCause.PlayerAttack)
            {
                if (player.c_attackCircle.IsAttacking())
                {
                    player.c_attackCircle.Repel(transform.position);
                }
                onBeaten.Dispatch();
                return;
            }
            else if (dieCause == Enemy.DieCause.SuperBomb)
            {
                // The final super bomb starts the death sequence and kills every active beetle and
                // boss bomb from their pools, including any not spawned by this boss. Earlier hits
                // go through TakeHit.
                if (m_currentHitPoints <= 1)
                {
                    DoDieAnimation(player);

                    List<BombermanBossBettle> Bettles = InstancePoolManager<BombermanBossBettle>.Get().GetActiveInstances();

                    for (int i = 0; i < Bettles.Count; ++i)
                    {
                        Bettles[i].Die(player, attackID, Enemy.DieCause.SuperBomb);
                    }

                    List<BombermanBossBomb> bombs = InstancePoolManager<BombermanBossBomb>.Get().GetActiveInstances();

                    for (int i = 0; i < bombs.Count; ++i)
                    {
                        bombs[i].Die(player, attackID, Enemy.DieCause.SuperBomb);
                    }

                    m_state = State.Dying;
                }
                else
                {
                    TakeHit(player);
                }
            }            
        }

        /// <summary>
        /// Colour changes reach the disc and all outer rings once Init has built them.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);

            if (c_circle != null)
            {
                c_circle.color = color;

                for (int i = 0; i < m_outerCircles.Length; ++i)
                {
                    m_outerCircles[i].color = color;
                }
            }
        }

        /// <summary>
        /// The animation list is stopped first, so a running pacing wait or explosion does not keep
        /// running after the boss has returned to its pool.
        /// </summary>
        public override void Remove()
        {
            m_actionAnimation.Stop();

            base.Remove();

            InstancePoolManager<BombermanBoss>.Get().AddInstanceToPool(this);
        }
    }
}
