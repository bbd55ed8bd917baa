/*
 * A three-hit tornado boss: a core circle ringed by eight spike triangles, driven by a state
 * machine in DoUpdate that queues prebuilt action lists on the single m_actionAnimation sequence.
 * Init builds the visuals and every reusable attack list, and Reset stops them and brings the boss
 * back to its start values. The boss cycles through rounds of sweeper patterns, with beamers once
 * it is damaged, then fires its spikes as missiles and turns weak for a while. Die only counts
 * during that weak window, removing one hit point or, on the last, playing the death animation
 * that the Dying state waits on before removal.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class TornadoBoss : EnemyBoss
    {
        /// <summary>
        /// Dispatched as soon as the final hit lands, before the death animation has played.
        /// </summary>
        public static Event onBeaten = new Event();
        public float spikeSize = 0.8f;

        /// <summary>
        /// Each State case in DoUpdate mostly waits for m_actionAnimation to finish before queueing
        /// the next step and moving to the next state.
        /// </summary>
        private enum State
        {
            Init = 0,
            Appearing,
            AttackSweepers,
            ThrowSpikes,
            Weak,
            Dying,
        }

        /// <summary>
        /// Fires spike m_index: on start it spawns a missile along that spike's direction, and once
        /// m_acccumTime passes 1 it hides the spike and stops.
        /// </summary>
        private class ThrowSpikeAction : Action
        {
            private int m_index;
            private TornadoBoss m_boss;

            public ThrowSpikeAction(TornadoBoss boss, int index) { m_index = index; m_boss = boss; }
            protected override void OnStart() { m_boss.SpawnMissile(m_index); base.OnStart(); }
            protected override ActionStatus Step()
            {
                if (m_acccumTime > 1) {
                    m_boss.HideSpike(m_index);
                    return ActionStatus.Stopped;
                }
                return ActionStatus.Started;
            }
        }

        /// <summary>
        /// Single-step action that makes spike m_index visible again; InitSpikesActions pairs it
        /// with the edge regrowth for the same spike.
        /// </summary>
        private class RestoreSpike : Action
        {
            private TornadoBoss m_boss;
            private int m_index;
            public RestoreSpike(TornadoBoss boss, int index) { m_boss = boss; m_index = index; }
            protected override ActionStatus Step() { m_boss.ShowSpike(m_index); return ActionStatus.Stopped; }
        }

        /// <summary>
        /// Single-step action that forwards its stored index, direction and sweeper type to
        /// SpawnSweeper.
        /// </summary>
        private class SpawnSweeperAction : Action
        {
            private int m_index;
            private Direction m_direction;
            private TornadoBossSweeper.Type m_type;
            private TornadoBoss m_boss;
            public SpawnSweeperAction(TornadoBoss boss, int index, Direction direction, TornadoBossSweeper.Type type) {
                m_index = index; m_direction = direction; m_boss = boss; m_type = type;
            }
            protected override ActionStatus Step() { m_boss.SpawnSweeper(m_index, m_direction, m_type); return ActionStatus.Stopped; }
        }

        /// <summary>
        /// Single-step action that spawns one beamer through SpawnBeamer.
        /// </summary>
        private class SpawnBeamerAction : Action
        {
            private Direction m_direction;
            private TornadoBoss m_boss;
            public SpawnBeamerAction(TornadoBoss boss, Direction direction) { m_direction = direction; m_boss = boss; }
            protected override ActionStatus Step() { m_boss.SpawnBeamer(m_direction); return ActionStatus.Stopped; }
        }

        private int m_currentHitPoints;
        /// <summary>
        /// Also scales the damage passed to Hit, 1/3 per hit, and selects which beamer list is
        /// used.
        /// </summary>
        private int m_maxHitPoints = 3;
        private Circle m_circle;
        private float m_defaultRadius = 0.5f;
        private SpringJoint c_springJoint;
        private Rigidbody c_rigidbody;
        /// <summary>
        /// Built once in Init and run again each time the Init state is entered.
        /// </summary>
        private ActionParallelList m_appearAction;
        /// <summary>
        /// Distance from the boss centre at which SpawnMissile places each missile.
        /// </summary>
        private const float m_spikeDistance = 0.5f;
        private Triangle[] m_spikes;
        /// <summary>
        /// The only running sequence; each state queues onto it, and TriggerLoseHitPoint and Die
        /// replace it with a new list.
        /// </summary>
        private ActionList m_actionAnimation = new ActionList();
        /// <summary>
        /// One ThrowSpikeAction per spike, indexed like m_spikes, reused by every spike throw.
        /// </summary>
        private Action[] m_singleSpikeActions;
        /// <summary>
        /// Counts sweeper rounds since the last spike throw; at zero it also lets beamers join the
        /// round.
        /// </summary>
        private int m_attackCounter = 0;
        private List<ActionParallelList> m_spawnSweepersActions;
        /// <summary>
        /// Same index as m_spawnSweepersActions: the wait in seconds after that pattern's spawns
        /// finish.
        /// </summary>
        private List<float> m_spawnSweepersActionsDurations;
        private List<ActionParallelList> m_spawnBeramersActions;
        private List<ActionParallelList> m_trhowSpikesActions;
        private ActionParallelList m_restoreSpikes;
        /// <summary>
        /// Seconds that the boss stays weak, and so vulnerable, after throwing its spikes.
        /// </summary>
        private float m_weakTime = 8;
        /// <summary>
        /// Die checks isActive on this one instance, so the boss can only be hurt while it runs.
        /// </summary>
        private WaitAction m_weakAction;
        /// <summary>
        /// Chunked copy of the core; its parent stays inactive until a hit or the death shows it
        /// instead of the circle.
        /// </summary>
        private TriangleSplitter m_coreSplitter;
        private State m_state;

        public override void Init()
        {
            // An eight-segment filled circle of radius m_defaultRadius forms the boss body.
            m_circle = Circle.GenerateGameObject();
            m_circle.name = "TornadoBoss circle";
            m_circle.numSegments = 8;
            m_circle.inRadius = 0;
            m_circle.outRadius = m_defaultRadius;
            m_circle.space = 0.0f;
            m_circle.Init();

            m_circle.transform.SetParentAndReset(this.transform);

            // The core splitter divides the circle into this many pieces for the hit and death
            // explosions.
            int numTriangles = 6;

            m_coreSplitter = m_circle.gameObject.AddComponent<TriangleSplitter>();
            m_coreSplitter.Init(m_circle.gameObject, 1, numTriangles);
            m_coreSplitter.name = "asdf";
            m_coreSplitter.parent.transform.parent = m_circle.transform;
            m_coreSplitter.parent.SetActive(false);
            m_coreSplitter.colorType = Palette.ColorType.Special;

            // Spring and damper with zero min and max distance pull the body hard onto the joint
            // anchor once the rigidbody stops being kinematic in the Init state.
            c_springJoint = gameObject.AddComponent<SpringJoint>();
            c_springJoint.spring = 10000;
            c_springJoint.damper = 500;
            c_springJoint.maxDistance = 0;
            c_springJoint.minDistance = 0;

            int numSpikes = 8;
            m_spikes = new Triangle[numSpikes];
            m_singleSpikeActions = new Action[numSpikes];
            for (int i = 0; i < numSpikes; ++i)
            {
                // Spikes sit at half-step angles: for i = 0 the angle is 0.5 * 2π / 8 = π/8, and
                // (sin, cos) measures from the up axis, so no spike points straight up;
                // SpawnMissile repeats this formula.
                float angle = (float)(i + 0.5f) * Mathf.PI * 2/numSpikes;
                Vector3 pos = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);

                Triangle spike = Triangle.GenerateGameObject();
                spike.name = "spike";
                spike.transform.parent = transform;
                // Local radius 0.45, and the small forward offset separates the spikes in depth
                // from the circle.
                spike.transform.localPosition = pos * 0.45f + Vector3.forward * 0.02f;
                spike.transform.localRotation = Quaternion.LookRotation(Vector3.forward, pos);
                spike.transform.localScale = Vector3.one * 0.2f;
                spike.topPos = 2.0f;
                spike.downPos = 0;
                spike.overture = Mathf.PI * 0.05f * 5;
                spike.Init();
                // Trigger sphere plus KillPlayerOnTrigger makes touching a spike fatal to the
                // player.
                SphereCollider spikeCollider = spike.gameObject.AddComponent<SphereCollider>();
                spikeCollider.isTrigger = true;
                spikeCollider.center = new Vector3(0, 0, 0);
                spike.gameObject.AddComponent<KillPlayerOnTrigger>();
                m_spikes[i] = spike;

                m_singleSpikeActions[i] = new ThrowSpikeAction(this, i);
            }

            // Appearance: the colour blends to Enemy, the circle expands to m_defaultRadius, and
            // the spike tips grow from 0 to spikeSize over 0.3 s each, staggered 0.12 s, so the
            // last starts at 0.84 s.
            m_appearAction = new ActionParallelList();
            m_appearAction.Add(new StyleManager.ColorFHObjectInterpolation(this, Palette.ColorType.Enemy, 0));
            m_appearAction.Add(new Circle.ExpandCircleAction(m_circle, 0, 0, 0, m_defaultRadius, 1.0f, 1, 0.1f));
            for (int i = 0; i < numSpikes; ++i)
            {
                m_appearAction.AddWithDelay(new Triangle.InterpolateEdgeAction(m_spikes[i], Vertical.Top, 0, spikeSize, 0.3f), (float)i * 0.12f);
            }

            m_weakAction = new WaitAction(m_weakTime);

            // Must run after the spike loop, because InitSpikesActions reads m_singleSpikeActions
            // and m_spikes.
            InitSweeperActions();
            InitBeamerActions();
            InitSpikesActions();

            base.Init();
        }

        /// <summary>
        /// Fills six sweeper patterns, each paired with its wait in
        /// m_spawnSweepersActionsDurations; AttackSweepers picks one at random.
        /// </summary>
        private void InitSweeperActions()
        {
            m_spawnSweepersActions = new List<ActionParallelList>();
            m_spawnSweepersActionsDurations = new List<float>();
            // 4 full sweepers
            {
                ActionParallelList list = new ActionParallelList();
                // Index 3 gets delay 3.9 s and index 0 delay 0, so the four full sweepers come
                // from the south starting at index 0, 1.3 s apart.
                for (int i = 3; i >= 0; --i)
                {
                    list.AddWithDelay(new SpawnSweeperAction(this, i, Direction.South, TornadoBossSweeper.Type.Full), (float)i * 1.3f);
                }
                m_spawnSweepersActions.Add(list);
                m_spawnSweepersActionsDurations.Add(2.5f);
            }
            // full sweepers from alternating directions
            {
                ActionParallelList list = new ActionParallelList();
                // Even indices come from the west at time 0, odd indices from the east 2.0 s
                // later.
                for (int i = 0; i < 4; ++i)
                {
                    Direction d = Direction.East;
                    if (i % 2 == 0) {
                        d = Direction.West;
                    }
                    list.AddWithDelay(new SpawnSweeperAction(this, i, d, TornadoBossSweeper.Type.Full), (float)(i % 2) * 2.0f);
                }
                m_spawnSweepersActions.Add(list);
                m_spawnSweepersActionsDurations.Add(2.5f);
            }
            // half sweepers from opposite directions
            for (int j = 0; j < 4; ++j)
            {
                ActionParallelList list = new ActionParallelList();

                // Even j runs the indices from 3 down to 0; odd j runs them from 0 up to 3.
                bool horizontal = j % 2 == 0;
                if (horizontal) {
                    Direction d = (Direction)j;
                    for (int i = 0; i < 4; ++i)
                    {
                        // For i = 3 the delay is 0 and for i = 0 it is 2.25 s; the opposite wave
                        // runs from 2.5 s to 4.75 s.
                        list.AddWithDelay(new SpawnSweeperAction(this, i, d, TornadoBossSweeper.Type.Half), (float)(3 - i)  * 0.75f);
                    }

                    Direction d2 = Utils.OppositeDirection(d);
                    for (int i = 0; i < 4; ++i)
                    {
                        list.AddWithDelay(new SpawnSweeperAction(this, i, d2, TornadoBossSweeper.Type.Half), 2.5f + (float)(3 - i) * 0.75f);
                    }
                } else {
                    Direction d = (Direction)j;
                    for (int i = 0; i < 4; ++i)
                    {
                        list.AddWithDelay(new SpawnSweeperAction(this, i, d, TornadoBossSweeper.Type.Half), (float)i  * 0.75f);
                    }

                    Direction d2 = Utils.OppositeDirection(d);
                    for (int i = 0; i < 4; ++i)
                    {
                        list.AddWithDelay(new SpawnSweeperAction(this, i, d2, TornadoBossSweeper.Type.Half), 2.5f + i * 0.75f);
                    }
                }

                m_spawnSweepersActions.Add(list);
                m_spawnSweepersActionsDurations.Add(1.75f);
            }
        }

        /// <summary>
        /// Beamer sets by damage taken, indexed by AttackSweepers as max minus current hit points:
        /// one down gives the single east beamer, two down gives north and south.
        /// </summary>
        private void InitBeamerActions()
        {
            m_spawnBeramersActions = new List<ActionParallelList>();

            ActionParallelList list = new ActionParallelList();
            list.Add(new SpawnBeamerAction(this, Direction.North));
            list.Add(new SpawnBeamerAction(this, Direction.South));
            m_spawnBeramersActions.Add(list);

            ActionParallelList list2 = new ActionParallelList();
            list2.Add(new SpawnBeamerAction(this, Direction.East));
            m_spawnBeramersActions.Add(list2);

            ActionParallelList list3 = new ActionParallelList();
            list3.Add(new SpawnBeamerAction(this, Direction.North));
            list3.Add(new SpawnBeamerAction(this, Direction.South));
            m_spawnBeramersActions.Add(list3);
        }

        /// <summary>
        /// Builds the single spike throw of all eight ThrowSpikeActions in parallel, and the
        /// restore list that regrows and shows each spike with the same 0.12 s stagger as the
        /// appearance.
        /// </summary>
        private void InitSpikesActions()
        {
            m_trhowSpikesActions = new List<ActionParallelList>();

            ActionParallelList list = new ActionParallelList();
            for (int i = 0; i < m_singleSpikeActions.Length; ++i) {
                list.Add(m_singleSpikeActions[i]);
            }
            m_trhowSpikesActions.Add(list);

            m_restoreSpikes = new ActionParallelList();
            for (int i = 0; i < 8; ++i)
            {
                m_restoreSpikes.AddWithDelay(new Triangle.InterpolateEdgeAction(m_spikes[i], Vertical.Top, 0, spikeSize, 0.3f), (float)i * 0.12f);
                m_restoreSpikes.AddWithDelay(new RestoreSpike(this, i), (float)i * 0.12f);
            }
            // Restoring the spikes also brings the colour back from Special, set when weak, to
            // Enemy.
            m_restoreSpikes.Add(new StyleManager.ColorFHObjectInterpolation(this, Palette.ColorType.Enemy, 0.3f));
        }

        /// <summary>
        /// Always reports the spawn as accepted; all setup is left to Init and the states.
        /// </summary>
        public override bool OnSpawn (float spawnedWithDelay)
        {
            return true;
        }

        /// <summary>
        /// Brings the boss back to State.Init with full hit points; the null check on m_circle
        /// covers a call made before Init has built the visuals.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_attackCounter = 0;
            m_state = State.Init;

            m_actionAnimation.Stop();

            if (m_circle != null)
            {
                // Reassembles the core chunks scattered by earlier hits and hides them again.
                m_coreSplitter.Reconstruct();
                m_coreSplitter.parent.SetActive(false);

                m_circle.inRadius = 0;
                // Radius 0 hides the body until the appear action expands it.
                m_circle.outRadius = 0;
                m_circle.space = 0;
                m_circle.Init();
                m_circle.GetComponent<Renderer>().enabled = true;


                for (int i = 0; i < 8; ++i)
                {
                    m_spikes[i].topPos = spikeSize;
                    m_spikes[i].downPos = 0;
                    // Rebuilds each spike's shape, makes it visible and stops its throw action,
                    // which may have hidden it.
                    m_spikes[i].overture = Mathf.PI;
                    m_spikes[i].Init();
                    m_spikes[i].gameObject.SetActive(true);
                    m_singleSpikeActions[i].Stop();
                }
                for (int i = 0; i < m_spawnSweepersActions.Count; ++i) {
                    m_spawnSweepersActions[i].Stop();
                }
                for (int i = 0; i < m_spawnBeramersActions.Count; ++i) {
                    m_spawnBeramersActions[i].Stop();
                }
            }

            // Kinematic until the Init state, so the spring joint does not move the body while it
            // is being set up.
            GetComponent<Collider>().enabled = true;
            c_rigidbody = GetComponent<Rigidbody>();
            c_rigidbody.isKinematic = true;
            GetComponent<SphereCollider>().radius = m_defaultRadius;

            m_currentHitPoints = m_maxHitPoints;

            color = StyleManager.currentPalette.enemy;

            if (m_circle != null) {
                // Collapses spike tips to zero length so the appear action can grow them from
                // nothing.
                for (int i = 0; i < 8; ++i)
                {
                    m_spikes[i].topPos = 0;
                    m_spikes[i].UpdateVertices();
                }
            }
        }

        /// <summary>
        /// Does nothing until initialized and, after BasicUpdate, nothing while enemies are hiding;
        /// otherwise steps the state machine once.
        /// </summary>
        public void DoUpdate()
        {
            if (!initialized) {
                return;
            }
            BasicUpdate();

            if (EnemyManager.HideAllAction.s_areEnemiesHiding) {
                return;
            }

            switch (m_state)
            {
                case State.Init:
                {
                    new MusicManager.ResumeMusicAction().Execute();
                    c_springJoint.anchor = Vector3.zero;
                    c_springJoint.connectedAnchor = Vector3.zero;
                    c_springJoint.axis = Vector3.forward;
                    c_rigidbody.isKinematic = false;
                    // A fresh list: wait 1 s, run the appearance, then resume music.
                    m_actionAnimation = new ActionList();
                    m_actionAnimation.Clear();
                    m_actionAnimation.Add(new WaitAction(1));
                    m_actionAnimation.Add(m_appearAction);
                    m_actionAnimation.Add(new MusicManager.ResumeMusicAction());
                    m_actionAnimation.Execute();
                    m_state = State.Appearing;
                    break;
                }
                case State.Appearing:
                {
                    if (!m_actionAnimation.isActive)
                    {
                        m_state = State.AttackSweepers;
                    }
                    break;
                }
                case State.AttackSweepers:
                {
                    if (!m_actionAnimation.isActive)
                    {
                        m_actionAnimation.Clear();

                        ActionParallelList parallelList = new ActionParallelList();

                        // Random.Range with ints excludes the upper bound, so index spans every
                        // sweeper pattern.
                        int index = UnityEngine.Random.Range(0, m_spawnSweepersActions.Count);
                        parallelList.Add(m_spawnSweepersActions[index]);
                        // Beamers join only the first round after a spike throw, and only once the
                        // boss has been hit.
                        if (m_currentHitPoints < m_maxHitPoints && m_attackCounter == 0) {
                            int index2 = Mathf.Clamp(m_maxHitPoints - m_currentHitPoints, 0, m_spawnBeramersActions.Count - 1);
                            parallelList.Add(m_spawnBeramersActions[index2]);
                        }

                        m_actionAnimation.Add(parallelList);

                        m_actionAnimation.Add(new WaitAction(m_spawnSweepersActionsDurations[index]));
                        m_actionAnimation.Execute();

                        m_attackCounter++;
                        // With m_maxHitPoints 3 the threshold is 1, 1.2 or 1.4, so the counter
                        // must reach 2 each time: two sweeper rounds always come before a spike
                        // throw.
                        if (m_attackCounter > 1 + (m_maxHitPoints - m_currentHitPoints) * 0.2f) {
                            m_state = State.ThrowSpikes;
                            m_attackCounter = 0;
                        }
                    }
                    break;
                }
                case State.ThrowSpikes:
                {
                    if (!m_actionAnimation.isActive)
                    {
                        m_actionAnimation.Clear();

                        // On the last hit point the final spike list is used; with the single list
                        // built in InitSpikesActions, both branches pick the same entry.
                        if (m_currentHitPoints == 1) {
                            m_actionAnimation.Add(m_trhowSpikesActions[m_trhowSpikesActions.Count - 1]);
                        } else {
                            m_actionAnimation.Add(m_trhowSpikesActions[UnityEngine.Random.Range(0, m_trhowSpikesActions.Count)]);
                        }

                        m_actionAnimation.Add(new ExecuteAction(new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.NinjaAppear, gameObject)));
                        m_actionAnimation.Add(new StyleManager.ColorFHObjectInterpolation(this, Palette.ColorType.Special, 0.2f));
                        m_actionAnimation.Execute();
                        // Weak runs only after this throw, sound and colour change finish, so the
                        // weak timer starts after the missiles are out.
                        m_state = State.Weak;
                    }
                    break;
                }
                case State.Weak:
                {
                    if (!m_actionAnimation.isActive)
                    {
                        m_actionAnimation.Clear();
                        // The vulnerable window: m_weakAction runs, then the spikes regrow, and
                        // AttackSweepers waits for both to end.
                        m_actionAnimation.Add(m_weakAction);
                        m_actionAnimation.Add(m_restoreSpikes);
                        m_actionAnimation.Execute();
                        m_state = State.AttackSweepers;
                    }
                    break;
                }
                case State.Dying:
                {
                    if (!m_actionAnimation.isActive) {
                        // Reached after the death animation: finishes the base death with no
                        // player, attack -1 and Unknown cause, then returns the boss to its pool.
                        base.Die(null, -1, Enemy.DieCause.Unknown);
                        Remove();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Dummy, so the boss plays no sound when it appears.
        /// </summary>
        protected override Action GetAppearSoundAction()
        {
            return Action.dummy;
        }

        /// <summary>
        /// Non-fatal hit: one hit point lost, and whatever was queued is replaced by a hit
        /// animation, then 1.5 s of waiting and the spike restore, before sweeper attacks resume.
        /// </summary>
        private void TriggerLoseHitPoint(PlayerStats playerKiller)
        {
            --m_currentHitPoints;
            m_state = State.AttackSweepers;

            // Rumbles the controller at index GetControllerIndex() - 1, in real time, with time
            // options that cannot be overridden.
            GamePadVibrateAction vibrateAction = new GamePadVibrateAction(playerKiller.GetControllerIndex() - 1, VibrateRotor.Strong, 0.6f, 0.1f, 1.3f);
            vibrateAction.timeMode = TimeMode.Real;
            vibrateAction.timeOptionsCanBeOverriden = false;

            float time = 0.22f;

            // After 0.242 s (time * 1.1) the chunks pull back together over 0.6 s, and at 0.55 s
            // into that the circle reappears as the chunks hide.
            ActionParallelList actionReconstructSplitter = new ActionParallelList();
            actionReconstructSplitter.Add(m_coreSplitter.GenerateReconstructInterpolation(0.6f, 0, 0.02f));
            actionReconstructSplitter.AddWithDelay(new ActivateRenderer(m_circle.GetComponent<Renderer>(), true), 0.55f);
            actionReconstructSplitter.AddWithDelay(new ActivateGameObject(m_coreSplitter.parent, false), 0.55f);

            ActionParallelList actionSplitter = new ActionParallelList();
            // Slows the boss to 0.05 speed for 0.22 s, while the chunks burst away from the
            // player's position and the camera shakes.
            actionSplitter.Add(new MultiplyTimeAction(this, 0.05f));
            actionSplitter.AddWithDelay(new FinishTimeMultiplierAction(this), time);
            actionSplitter.AddWithDelay(actionReconstructSplitter, time * 1.1f);
            actionSplitter.Add(m_coreSplitter.GetExplosionAction(playerKiller.transform.position, 3));
            actionSplitter.Add(new ActivateGameObject(m_coreSplitter.parent, true));
            actionSplitter.Add(new ActivateRenderer(m_circle.GetComponent<Renderer>(), false));
            actionSplitter.Add(new ShakeCameraAction(0.2f, 20, 0.1f));

            actionSplitter.Add(vibrateAction);

            // Stopping the old list also ends the weak phase, so further Die calls are ignored
            // until the boss is weak again.
            m_actionAnimation.Stop();
            m_actionAnimation = new ActionList();
            m_actionAnimation.Add(actionSplitter);
            m_actionAnimation.Add(new WaitAction(1.5f));
            m_actionAnimation.Add(m_restoreSpikes);

            m_actionAnimation.Execute();
        }

        /// <summary>
        /// Ignored while enemies are hiding or outside the weak window; otherwise a last hit kills
        /// and any earlier hit only costs a hit point.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) {
                return;
            }

            if (!m_weakAction.isActive) {
                return;
            }
            if (m_currentHitPoints <= 1) {

                GamePadVibrateAction vibrateAction = new GamePadVibrateAction(player.GetControllerIndex() - 1, VibrateRotor.Strong, 0.8f, 0.1f, 0.6f);
                vibrateAction.timeMode = TimeMode.Real;
                vibrateAction.timeOptionsCanBeOverriden = false;
                // Death: slow to 0.08 for 0.46 s, swap the circle for its chunks, shrink and blast
                // them outward from the player over 0.5 s or more, then hide them.
                ChunksExplodeOriginAction actionExplode = new ChunksExplodeOriginAction(m_coreSplitter, player.transform.position, 8);
                ActionParallelList lastActionSplitter = new ActionParallelList();
                lastActionSplitter.Add(m_coreSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 1.0f, 2));
                lastActionSplitter.Add(actionExplode);
                ActionList lastListSplitter = new ActionList();
                lastListSplitter.Add(new ActivateGameObject(m_coreSplitter.parent, true));
                lastListSplitter.Add(new ActivateRenderer(m_circle.GetComponent<Renderer>(), false));
                lastListSplitter.Add(lastActionSplitter);
                lastListSplitter.Add(new ActivateGameObject(m_coreSplitter.parent, false));

                ActionParallelList actionSplitter = new ActionParallelList();
                actionSplitter.Add(vibrateAction);
                actionSplitter.Add(new MultiplyTimeAction(this, 0.08f));
                actionSplitter.AddWithDelay(lastListSplitter, 0.02f);
                actionSplitter.AddWithDelay(new FinishTimeMultiplierAction(this), 0.46f);
                actionSplitter.Add(new ShakeCameraAction(0.3f, 20, 0.1f));

                m_actionAnimation.Stop();
                m_actionAnimation = new ActionList();
                m_actionAnimation.Add(actionSplitter);
                m_actionAnimation.Execute();

                onBeaten.Dispatch();

                // Every active pooled missile is hidden so none survives the boss.
                var missiles = InstancePoolManager<Missile>.Get().GetActiveInstances();
                for (int i = 0; i < missiles.Count; ++i) {
                    missiles[i].Hide().Execute();
                }

                // Dying waits for this animation to finish before Remove.
                m_state = State.Dying;
            } else {
                TriggerLoseHitPoint(player);
                // Reports 1/3 damage to the base class after the hit animation is queued.
                Hit(((float)1)/m_maxHitPoints, player, dieCause);
            }
        }

        /// <summary>
        /// Nothing spawns while enemies are hiding; otherwise a pooled sweeper sits at the world
        /// origin, just in front in depth, with its up axis turned toward direction, and is tied to
        /// this boss with the index and type.
        /// </summary>
        private void SpawnSweeper(int index, Direction direction, TornadoBossSweeper.Type type)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) {
                return;
            }

            TornadoBossSweeper tornadoBossSweeper = InstancePoolManager<TornadoBossSweeper>.Get().GetInstance();
            tornadoBossSweeper.HasSpawnedForEnemyManager(m_gameManagersSet);
            tornadoBossSweeper.transform.position = Vector3.forward * 0.02f;
            switch (direction)
            {
                case Direction.North:
                    tornadoBossSweeper.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
                    break;
                case Direction.South:
                    tornadoBossSweeper.transform.rotation = Quaternion.LookRotation(Vector3.forward, -Vector3.up);
                    break;
                case Direction.East:
                    tornadoBossSweeper.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.right);
                    break;
                case Direction.West:
                    tornadoBossSweeper.transform.rotation = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
                    break;
            }
            tornadoBossSweeper.SetOwner(this, index, type);
        }

        /// <summary>
        /// Spawns a quick beamer counted as an extra enemy, at the boss position, slightly forward
        /// in depth, with its up axis turned toward the given direction.
        /// </summary>
        private void SpawnBeamer(Direction direction)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) {
                return;
            }

            var beamer = Enemy.GetInstanceFromPool(Enemy.Type.Beamer) as Beamer;
            beamer.OnSpawn(0);
            beamer.BeQuickBeamer();
            beamer.extraEnemy = true;
            beamer.HasSpawnedForEnemyManager(m_gameManagersSet);
            beamer.transform.position = transform.position + Vector3.forward * 0.01f;
            switch (direction)
            {
                case Direction.North:
                    beamer.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
                    break;
                case Direction.South:
                    beamer.transform.rotation = Quaternion.LookRotation(Vector3.forward, -Vector3.up);
                    break;
                case Direction.East:
                    beamer.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.right);
                    break;
                case Direction.West:
                    beamer.transform.rotation = Quaternion.LookRotation(Vector3.forward, -Vector3.right);
                    break;
            }
        }

        /// <summary>
        /// Fires the missile for spike i, using the same angle formula as Init, placed
        /// m_spikeDistance from the boss centre and facing outward.
        /// </summary>
        private void SpawnMissile(int i)
        {
            if (EnemyManager.HideAllAction.s_areEnemiesHiding) {
                return;
            }

            float angle = (float)(i + 0.5f) * Mathf.PI * 2/m_spikes.Length;
            Vector3 pos = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0);

            var missile = Enemy.GetInstanceFromPool(Enemy.Type.Missle) as Missile;
            missile.OnSpawn(0);
            missile.BeQuickMissile();
            missile.extraEnemy = true;
            missile.HasSpawnedForEnemyManager(m_gameManagersSet);
            missile.transform.position = transform.position + pos * m_spikeDistance;
            missile.transform.rotation = Quaternion.LookRotation(Vector3.forward, pos);
        }

        /// <summary>
        /// Called by ThrowSpikeAction and RestoreSpike to switch spike i off and on while a missile
        /// takes its place.
        /// </summary>
        private void HideSpike(int i) { m_spikes[i].gameObject.SetActive(false); }
        private void ShowSpike(int i) { m_spikes[i].gameObject.SetActive(true); }

        /// <summary>
        /// True from the killing hit onward, while the death animation still plays.
        /// </summary>
        public bool IsDead() { return m_state == State.Dying; }

        /// <summary>
        /// Only the circle takes the given colour; the spikes always keep the palette's enemy
        /// colour.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            if (m_circle != null)
            {
                m_circle.color = color;
                for (int i = 0; i < 8; ++i)
                {
                    m_spikes[i].color = StyleManager.currentPalette.enemy;
                }
            }
        }

        /// <summary>
        /// Stops the boss's animation in parallel with the base hide, so no queued attack keeps
        /// spawning while hidden.
        /// </summary>
        protected override Action SetupHideAction()
        {
            ActionParallelList list = new ActionParallelList();
            list.Add(new StopAction(m_actionAnimation));
            list.Add(base.SetupHideAction());
            return list;
        }

        /// <summary>
        /// After the base removal the animation is stopped and this instance goes back to the pool,
        /// where Reset prepares it for reuse.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            m_actionAnimation.Stop();
            InstancePoolManager<TornadoBoss>.Get().AddInstanceToPool(this);
        }
    }
}
