/*
 * Holds the game's sound catalogue and three pools of AudioSource components that sounds play
 * through. Designers fill one AudioClip array per effect in the inspector. UpdateSoundLists copies
 * each array into the soundEffects slot whose index is that effect's EffectList value, and
 * OverrideSoundArrays copies the slots back into the fields. PlaySound forwards to
 * SoundEffectPlayer.main, while GetSource, GetSourceRealTime and GetSourceLooped hand out pooled
 * sources in round-robin order, skipping busy sources that guard more important sounds. Awake
 * builds the pools before publishing the instance that Get returns, Update rescales pool pitch
 * when Time.timeScale changes, and the nested Action classes let action sequences trigger sounds.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
    public class SoundLibrary : MonoBehaviour {

        // --------------------------------- LISTS ------------------------------------

		public enum EffectList {
			/// <summary>
			/// Each member's numeric value is its index in soundEffects, counted from zero in
			/// declaration order: PlayerDash is 0 and LockExplode, the 42nd member, is 41.
			/// Inserting, removing or reordering members shifts every later index, which moves the
			/// clips UpdateSoundLists assigns. The literal 146 used for the array size must stay
			/// equal to the number of members before None.
			/// </summary>
			PlayerDash,
			AirStop,
			Jump,
			WalkStep,
			MeleeAttackA,
			MeleeAttackB,
			CouldntAttackNow,
			Repel,
			ShieldShow,
			ShieldAbsorbAttack,
			PlayerDie,
			ChunkTouchPlayer,
			ChunkTouchScenario,
			ChunkTouchChunk,
			DangerWallKill,
			PlayerReconstruct,
			Charge,
			FinishCharge,
			PrepareCharge,
			AbortCharge,
			AwesomeEffectGain,
			AwesomeEffectLost,
			ShootBullet,
			RepelBullet,
			BulletHitScenario,
			BulletHitPlayer,
			BulletHitEnemy,
			PickUpAppear,
			PickUpHide,
			UsePickUp,
			PickUpReconstruct,
			StartModifier,
			EndModifier,
			GainWinnerSquare,
			EnterZone,
			ExitZone,
			MenuSelectOption,
			MenuChoseOption,
			CantSelectOption,
			KonamiCodeIntroduced,
			LockHold,
			LockExplode,

            /// <summary>
            /// PlayerJoin follows LockExplode directly, so its value is 42. This block of 50
            /// members runs to SuperLemonBitsIcon at 91.
            /// </summary>
            PlayerJoin,
            PlayerLeft,
            CouldntStartGame,
            HoldButton,
            PressButton,
            CancelButton,
            CountDown0,
            CountDown1,
            CountDown2,
            CountDownPlay,
            PauseIn,
            PauseOut,
            LevelFinished,
            TickStamp1,
            TickStamp2,
            TickStamp3,
            TickStamp4,
            TickStamp5,
            TickStamp6,
            TickStamp7,
            TickStamp8,
            TickStamp9,
            TickStamp10,
            TickStamp11,
            TickStamp12,
            TickStamp13,
            TickStamp14,
            TickStamp15,
            TickStamp16,
            WorldLevelComplete1,
            WorldLevelComplete2,
            WorldLevelComplete3,
            WorldLevelComplete4,
            WorldLevelComplete5,
            WorldLevelComplete6,
            WorldLevelComplete7,
            WorldLevelComplete8,
            WorldLevelComplete9,
            WorldLevelComplete10,
            WorldLevelComplete11,
            WorldLevelComplete12,
            WorldLevelComplete13,
            WorldLevelComplete14,
            WorldLevelComplete15,
            WorldLevelComplete16,
            EnterScoreScreen,
            FillBar,
            OnPressStart,
            InspectorRoarIcon,
            SuperLemonBitsIcon,
            
            // Warriors
            SwapperAppear,
            /// <summary>
            /// The warrior groups start at SwapperAppear with value 92, so SwapperFly is 93. The 54
            /// warrior members end with SuddenBombDie at 145, the last index soundEffects holds.
            /// </summary>
            SwapperFly,
            SwapperDie,

            StrecherAppear,
            StrecherRay,
            StrecherExpand,

            JailAppear,
            JailReduce,
            JailTrap,
            JailBreak,

            BeamerAppear,
            BeamerLaunch,
            BeamerRayLoop,
            BeamerRayDisappear,

            GhostAppear,
            GhostMove,
            GhostExplode,

            NinjaAppear,
            NinjaPreview,
            NinjaDash,
            NinjaDestroy,

            MissileAppear,
            MissileChase,
            MissileCrash,

            MinigunAppear,
            MinigunLaunch,
            MinigunAir,
            MinigunSquareExplode,

            ShotgunAppear,
            ShotgunShoot,

            SuperBombAppear,
            SuperBombExplode,

            TargeterAppear,
            TargeterSeek,
            TargeterTargeted,
            TargeterLaunch,
            TargeterExplode,

            SeekingMineAppear,
            SeekingMineTarget,
            SeekingMineSeeking,
            SeekingMineExplode,

            DasherDash,
            DasherHitWall,
            DasherDamage,
            DasherDie, 

            SnakeHitPointAppear,
            SnakeDestroyHitPoint,
            SnakeHide,
            SnakeDie,
            SnakeExplodeHead, 

            SuddenBombMiniBombExploplode,
            SuddenBombExplode,
            SuddenBombHit,
            SuddenBombDie,


            /// <summary>
            /// None is 146, equal to the array length, so it has no slot in soundEffects and
            /// indexing with it throws. It is the value justOneSound is reset to.
            /// </summary>
            None
		};
		
		// AUDIO

		public AudioClip[] soundListPlayerDash;
		/// <summary>
		/// Each field holds the clip variants for one effect and is edited in the inspector.
		/// UpdateSoundLists reads these fields and OverrideSoundArrays writes them, so both methods
		/// must pair the same field with the same member.
		/// </summary>
		public AudioClip[] soundListAirStop;
		public AudioClip[] soundListJump;
		public AudioClip[] soundListWalkStep;
		public AudioClip[] soundListMeleeAttackA;
		public AudioClip[] soundListMeleeAttackB;
		public AudioClip[] soundListCouldntAttackNow;
		public AudioClip[] soundListRepel;
		public AudioClip[] soundListShieldShow;
		public AudioClip[] soundListShieldAbsorbAttack;
		public AudioClip[] soundListPlayerDie;
		public AudioClip[] soundListChunkTouchPlayer;
		public AudioClip[] soundListChunkTouchScenario;
		public AudioClip[] soundListChunkTouchChunk;
		public AudioClip[] soundListDangerWallKill;
		public AudioClip[] soundListPlayerReconstruct;
		public AudioClip[] soundListCharge;
		public AudioClip[] soundListFinishCharge;
		public AudioClip[] soundListAbortCharge;
		public AudioClip[] soundListPrepareCharge;
		public AudioClip[] soundListAwesomeEffectGain;
		public AudioClip[] soundListAwesomeEffectLost;
		public AudioClip[] soundListShootBullet;
		public AudioClip[] soundListRepelBullet;
		public AudioClip[] soundListBulletHitScenario;
		public AudioClip[] soundListBulletHitPlayer;
		public AudioClip[] soundListBulletHitEnemy;
		public AudioClip[] soundListPickUpAppear;
		public AudioClip[] soundListPickUpHide;
		public AudioClip[] soundListUsePickUp;
		public AudioClip[] soundListPickUpReconstruct;
		public AudioClip[] soundListStartModifier;
		public AudioClip[] soundListEndModifier;
		public AudioClip[] soundListGainWinnerSquare;
		public AudioClip[] soundListEnterZone;
		public AudioClip[] soundListExitZone;
		public AudioClip[] soundListMenuSelectOption;
		public AudioClip[] soundListMenuChoseOption;
		public AudioClip[] soundListCantSelectOption;
		public AudioClip[] soundListKonamiCodeIntroduced;
		public AudioClip[] soundListLockHold;
		public AudioClip[] soundListLockExplode;

        // Audio
        public AudioClip[] soundListPlayerJoin;
        /// <summary>
        /// The fields below follow the same one-field-per-member pattern. Their order in the class
        /// does not matter, because each is matched to its effect by name in UpdateSoundLists, not
        /// by position.
        /// </summary>
        public AudioClip[] soundListPlayerLeft;
        public AudioClip[] soundListHoldButton;
        public AudioClip[] soundListPressButton;
        public AudioClip[] soundListCancelButton;
        public AudioClip[] soundListCountDown0;
        public AudioClip[] soundListCountDown1;
        public AudioClip[] soundListCountDown2;
        public AudioClip[] soundListCountDownPlay;
        public AudioClip[] soundListPauseIn;
        public AudioClip[] soundListPauseOut;
        public AudioClip[] soundListLevelFinished;
        public AudioClip[] soundListTickStamp1;
        public AudioClip[] soundListTickStamp2;
        public AudioClip[] soundListTickStamp3;
        public AudioClip[] soundListTickStamp4;
        public AudioClip[] soundListTickStamp5;
        public AudioClip[] soundListTickStamp6;
        public AudioClip[] soundListTickStamp7;
        public AudioClip[] soundListTickStamp8;
        public AudioClip[] soundListTickStamp9;
        public AudioClip[] soundListTickStamp10;
        public AudioClip[] soundListTickStamp11;
        public AudioClip[] soundListTickStamp12;
        public AudioClip[] soundListTickStamp13;
        public AudioClip[] soundListTickStamp14;
        public AudioClip[] soundListTickStamp15;
        public AudioClip[] soundListTickStamp16;
        public AudioClip[] soundListWorldLevelComplete1;
        public AudioClip[] soundListWorldLevelComplete2;
        public AudioClip[] soundListWorldLevelComplete3;
        public AudioClip[] soundListWorldLevelComplete4;
        public AudioClip[] soundListWorldLevelComplete5;
        public AudioClip[] soundListWorldLevelComplete6;
        public AudioClip[] soundListWorldLevelComplete7;
        public AudioClip[] soundListWorldLevelComplete8;
        public AudioClip[] soundListWorldLevelComplete9;
        public AudioClip[] soundListWorldLevelComplete10;
        public AudioClip[] soundListWorldLevelComplete11;
        public AudioClip[] soundListWorldLevelComplete12;
        public AudioClip[] soundListWorldLevelComplete13;
        public AudioClip[] soundListWorldLevelComplete14;
        public AudioClip[] soundListWorldLevelComplete15;
        public AudioClip[] soundListWorldLevelComplete16;
        public AudioClip[] soundListEnterScoreScreen;
        public AudioClip[] soundListFillBar;
        public AudioClip[] soundListOnPressStart;
        public AudioClip[] soundListCouldntStartGame;
        public AudioClip[] soundListInspectorRoarIcon;
        public AudioClip[] soundListSuperLemonBitsIcon;


        // Swapper
        public AudioClip[] soundListSwapperAppear;
        public AudioClip[] soundListSwapperFly;
        public AudioClip[] soundListSwapperDie;

        // Strecher
        public AudioClip[] soundListStrecherAppear;
        public AudioClip[] soundListStrecherRay;
        public AudioClip[] soundListStrecherExpand;

        // Jail
        public AudioClip[] soundListJailAppear;
        public AudioClip[] soundListJailReduce;
        public AudioClip[] soundListJailTrap;
        public AudioClip[] soundListJailBreak;

        // Beamer
        public AudioClip[] soundListBeamerAppear;
        public AudioClip[] soundListBeamerLaunch;
        public AudioClip[] soundListBeamerRayLoop;
        public AudioClip[] soundListBeamerRayDisappear;

        // Ghost
        public AudioClip[] soundListGhostAppear;
        public AudioClip[] soundListGhostMove;
        public AudioClip[] soundListGhostExplode;

        // Ninja
        public AudioClip[] soundListNinjaAppear;
        public AudioClip[] soundListNinjaPreview;
        public AudioClip[] soundListNinjaDash;
        public AudioClip[] soundListNinjaDestroy;

        // Missile
        public AudioClip[] soundListMissileAppear;
        public AudioClip[] soundListMissileChase;
        public AudioClip[] soundListMissileCrash;

        // MiniGun
        public AudioClip[] soundListMinigunAppear;
        public AudioClip[] soundListMinigunLaunch;
        public AudioClip[] soundListMinigunAir;
        public AudioClip[] soundListMinigunSquareExplode;

        // Shotgun
        public AudioClip[] soundListShotgunAppear;
        public AudioClip[] soundListShotgunShoot;

        // SuperBomb
        public AudioClip[] soundListSuperBombAppear;
        public AudioClip[] soundListSuperBombExplode;

        // Targeter
        public AudioClip[] soundListTargeterAppear;
        public AudioClip[] soundListTargeterSeek;
        public AudioClip[] soundListTargeterTargeted;
        public AudioClip[] soundListTargeterLaunch;
        public AudioClip[] soundListTargeterExplode;

        // SeekingMine
        public AudioClip[] soundListSeekingMineAppear;
        public AudioClip[] soundListSeekingMineTarget;
        /// <summary>
        /// Spelled Seaking here. UpdateSoundLists and OverrideSoundArrays pair it with
        /// EffectList.SeekingMineSeeking, so renaming either side means editing both methods.
        /// </summary>
        public AudioClip[] soundListSeekingMineSeaking;
        public AudioClip[] soundListSeekingMineExplode; 

        // Dasher
        public AudioClip[] soundListDasherDash;
        public AudioClip[] soundListDasherHitWall;
        public AudioClip[] soundListDasherDamage; 
        public AudioClip[] soundListDasherDie; 

        // Snake
        public AudioClip[] soundListSnakeHitPointAppear;
        public AudioClip[] soundListSnakeDestroyHitPoint;
        public AudioClip[] soundListSnakeHide;
        public AudioClip[] soundListSnakeDie;
        public AudioClip[] soundListSnakeExplodeHead;

        // Sudden Bomb
        public AudioClip[] soundListSuddenBombMiniBombExploplode;
        public AudioClip[] soundListSuddenBombExplode;
        public AudioClip[] soundListSuddenBombHit;
        public AudioClip[] soundListSuddenBombDie;



        // Obsolete
        public AudioClip[] soundLockHold;
        public AudioClip[] soundLockExplode;
		


		// ----------------------------------- SOUNDS -----------------------------------

		
		public SoundEffect[] soundEffects = new SoundEffect[146];

        /// <summary>
        /// Init adds this extra AudioSource to the normal pool's parent object but keeps it out of
        /// audioSources. As a result, GetSource never hands it out and Update never changes its
        /// pitch.
        /// </summary>
        public UnityEngine.AudioSource dummySource { get; private set; }
        
        /// <summary>
        /// Normal pool of numSources sources. Update scales their pitch with Time.timeScale.
        /// </summary>
        private AudioSource[] audioSources;
        /// <summary>
        /// Real-time pool of numSourcesRealTime sources. Update leaves their pitch alone, so they
        /// keep their pitch when the time scale changes.
        /// </summary>
        private AudioSource[] audioSourcesRealTime;
        /// <summary>
        /// Looped pool of numSourcesLooped sources. Update scales their pitch like the normal pool.
        /// </summary>
        private AudioSource[] audioSourcesLooped;
        /// <summary>
        /// Runs parallel to audioSources: entry i describes audioSources[i]. GetSource overwrites
        /// an entry each time it hands out that source.
        /// </summary>
        private SoundEffectReferenceValues[] m_audioSourcesReferences;
        /// <summary>
        /// Same role for the real-time pool, indexed like audioSourcesRealTime.
        /// </summary>
        private SoundEffectReferenceValues[] m_audioSourcesRealTimeRefereces;
        /// <summary>
        /// Same role for the looped pool, indexed like audioSourcesLooped.
        /// </summary>
        private SoundEffectReferenceValues[] m_audioSourcesLoopedRefereces;

        /// <summary>
        /// Stores, for one pooled source, the pitch and volume it was requested with. Update
        /// recomputes pitch from this reference instead of multiplying the current pitch.
        /// Multiplying would compound: 1.0 at scale 0.5 gives 0.5, and a later return to scale 1
        /// would leave 0.5 instead of 1.0.
        /// </summary>
        private class SoundEffectReferenceValues {
            /// <summary>
            /// Set from the soundEffectPlayerIndex argument of the Get methods.
            /// </summary>
            public int soundPlayerIndex;
            /// <summary>
            /// The default of 1 means a source never handed out gets a pitch equal to the time
            /// scale when Update runs.
            /// </summary>
            public float referencePitch = 1.0f;
            /// <summary>
            /// Volume counterpart of referencePitch, set by the Get methods. Update changes only
            /// pitch.
            /// </summary>
            public float refereceVolume = 1.0f;
        }

        /// <summary>
        /// Pool sizes. Init loops to these to build each pool, each Get method wraps its cursor
        /// with them, and Update loops over them, so changing one resizes the pool and moves its
        /// wrap point together.
        /// </summary>
        private const int numSources = 18;
        private const int numSourcesLooped = 12;
        private const int numSourcesRealTime = 8; 

		/// <summary>
		/// Round-robin cursor: the next normal-pool index GetSource looks at. It is never reset.
		/// After the last source the search continues from index 0: with 18 sources, 17 + 1 = 18
		/// and 18 % 18 = 0.
		/// </summary>
		private int m_nextAudioSource;
        private int m_nextAudioSourceRealTime;
        /// <summary>
        /// Cursor for the looped pool, wrapping at 12.
        /// </summary>
        private int m_nextAudioSourceLooped;
        /// <summary>
        /// The time scale last applied to pitches. It starts at 1, so Update changes nothing until
        /// the scale first differs from 1.
        /// </summary>
        private float m_prevTimeScale = 1.0f;
        /// <summary>
        /// The most sources each Get method inspects per call. For the normal pool that is 8 of 18,
        /// so a call returns null if those 8 are all busy with more important sounds, even when a
        /// free source lies further round the ring.
        /// </summary>
        private const int newSourceMaxSeekNum = 8;

		/// <summary>
		/// Init replaces all three parent objects, so any value assigned in the inspector is
		/// overwritten at startup.
		/// </summary>
		public GameObject m_sourcesParent;
        public GameObject m_sourcesRealTimeParent;
        public GameObject m_sourcesLoopParent;

        /// <summary>
        /// Set in Awake after Init. Get returns null before then, and if several SoundLibrary
        /// objects wake, this points at the last one.
        /// </summary>
        private static SoundLibrary ms_instance = null;

        // Sounds
        public EffectList justOneSound = EffectList.None;

        // ----------------------
        // Classes

        public class PlaySoundActionDeprecated : Action {
            /// <summary>
            /// Action that plays its effect through SoundLibrary.Get() on its first Step and
            /// reports Stopped at once, without waiting for the clip. A SoundLibrary must have run
            /// Awake first. objectReference and positionEmitted are public fields set after
            /// construction; positionEmitted defaults to the zero vector.
            /// </summary>
            public EffectList effect;
            public float startTime;
            /// <summary>
            /// -1 matches the end time the short PlaySound overloads pass.
            /// </summary>
            public float endTime = -1;
            public GameObject objectReference;
            public Vector3 positionEmitted;

            public PlaySoundActionDeprecated(EffectList effect) {
                this.effect = effect;
            }

            public PlaySoundActionDeprecated(EffectList effect, float startTime, float endTime) {
                this.effect = effect;
                this.startTime = startTime;
                this.endTime = endTime;
            }

            protected override ActionStatus Step() {
                // This goes through SoundLibrary.Get(), which forwards to SoundEffectPlayer.main,
                // whereas the other two actions call a SoundEffectPlayer directly.
                SoundLibrary.Get().PlaySound(effect, startTime, endTime, objectReference, positionEmitted);
                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Action that starts its effect once and then reports Running for as long as the returned
        /// AudioSource is playing, so a sequence can wait for the sound to end. The Step and Seek
        /// logic is shared by every constructor; only the target player and the timing fields
        /// differ.
        /// </summary>
        public class PlaySoundAction : Action {
            public EffectList effect;
            public float startTime;
            public float endTime = -1;
            public GameObject objectReference;
            public Vector3 positionEmitted = Vector3.zero;
            public SoundEffectPlayer soundEffectPlayer;

            public PlaySoundAction(EffectList effect) {
                this.effect = effect;
                // SoundEffectPlayer.main is read here, when the action is built, not when it runs,
                // so the action keeps whatever main held at construction.
                soundEffectPlayer = SoundEffectPlayer.main;
            }

            public PlaySoundAction(EffectList effect, GameObject objectReference) {
                this.effect = effect;
                this.objectReference = objectReference;
                soundEffectPlayer = SoundEffectPlayer.main;
            }

            public PlaySoundAction(EffectList effect, float startTime, float endTime) {
                this.effect = effect;
                this.startTime = startTime;
                this.endTime = endTime;
                soundEffectPlayer = SoundEffectPlayer.main;
            }

            /// <summary>
            /// These constructors target the given player instead of SoundEffectPlayer.main.
            /// </summary>
            public PlaySoundAction(SoundEffectPlayer soundEffectPlayer, EffectList effect) {
                this.effect = effect;
                this.soundEffectPlayer = soundEffectPlayer;
            }

            public PlaySoundAction(SoundEffectPlayer soundEffectPlayer, EffectList effect, GameObject objectReference) {
                this.effect = effect;
                this.objectReference = objectReference;
                this.soundEffectPlayer = soundEffectPlayer;
            }

            public PlaySoundAction(SoundEffectPlayer soundEffectPlayer, EffectList effect, float startTime, float endTime) {
                this.effect = effect;
                this.startTime = startTime;
                this.endTime = endTime;
                this.soundEffectPlayer = soundEffectPlayer;
            }

            /// <summary>
            /// The source returned by the first Step, or null before that. OnStart clears it so a
            /// restarted action plays the sound again instead of watching an old source.
            /// </summary>
            AudioSource m_source;



            protected override void OnStart() {
                m_source = null;
            }

            protected override ActionStatus Step() {
                if (m_source == null) {
                    // Play happens only while m_source is null. If PlaySound returns null,
                    // m_source stays null, the status check reports Stopped, and any further Step
                    // call tries to play again.
                    m_source = soundEffectPlayer.PlaySound(effect, startTime, endTime, objectReference, positionEmitted);
                }

                // Both tests are needed: null means nothing was played, and isPlaying false means
                // the clip ended or was stopped. Either case ends the action.
                return m_source != null && m_source.isPlaying ? ActionStatus.Running : ActionStatus.Stopped;
            }

            /// <summary>
            /// Seeking plays nothing and reports Stopped with zero time taken, so jumping through a
            /// sequence passes over the sound rather than starting it part way.
            /// </summary>
            public override ActionStatus Seek(float time, out float timeTaken) {
                timeTaken = 0;

                return ActionStatus.Stopped;
            }
        }

        /// <summary>
        /// Fire-and-forget variant: Step plays the effect and reports Stopped at once, keeping no
        /// source, so the sequence moves on while the sound plays. Its constructors capture
        /// SoundEffectPlayer.main at construction, like PlaySoundAction's.
        /// </summary>
        public class CallPlaySoundAction : Action {
            public EffectList effect;
            public float startTime;
            public float endTime = -1;
            public GameObject objectReference;
            public Vector3 positionEmitted = Vector3.zero;
            public SoundEffectPlayer soundEffectPlayer;

            public CallPlaySoundAction(EffectList effect) {
                this.effect = effect;
                soundEffectPlayer = SoundEffectPlayer.main;
            }

            public CallPlaySoundAction(EffectList effect, GameObject objectReference) {
                this.effect = effect;
                this.objectReference = objectReference;
                soundEffectPlayer = SoundEffectPlayer.main;
            }

            public CallPlaySoundAction(EffectList effect, float startTime, float endTime) {
                this.effect = effect;
                this.startTime = startTime;
                this.endTime = endTime;
                soundEffectPlayer = SoundEffectPlayer.main;
            }

            public CallPlaySoundAction(SoundEffectPlayer soundEffectPlayer, EffectList effect) {
                this.effect = effect;
                this.soundEffectPlayer = soundEffectPlayer;
            }

            public CallPlaySoundAction(SoundEffectPlayer soundEffectPlayer, EffectList effect, GameObject objectReference) {
                this.effect = effect;
                this.objectReference = objectReference;
                this.soundEffectPlayer = soundEffectPlayer;
            }

            public CallPlaySoundAction(SoundEffectPlayer soundEffectPlayer, EffectList effect, float startTime, float endTime) {
                this.effect = effect;
                this.startTime = startTime;
                this.endTime = endTime;
                this.soundEffectPlayer = soundEffectPlayer;
            }

            /// <summary>
            /// No state is kept between calls, so every Step call plays the effect again.
            /// </summary>
            protected override ActionStatus Step() {
                soundEffectPlayer.PlaySound(effect, startTime, endTime, objectReference, positionEmitted);

                return ActionStatus.Stopped;
            }

            /// <summary>
            /// Like PlaySoundAction, seeking skips the sound entirely and takes no time.
            /// </summary>
            public override ActionStatus Seek(float time, out float timeTaken) {
                timeTaken = 0;

                return ActionStatus.Stopped;
            }
        }



        // -----------------------------------------------------------------------------

        public static SoundLibrary Get() {
            // Returns the instance published in Awake, or null before any SoundLibrary has woken.
            return ms_instance;
        }

        void Awake() {
            // Init runs before ms_instance is assigned, so a Get call made during Init sees the
            // previous instance or null.
            Init();
            ms_instance = this;
        }

        /// <summary>
        /// Builds the three AudioSource pools and their reference arrays, then fills soundEffects
        /// from the inspector fields and registers the Konami sound. Awake calls it. Each call
        /// creates three new parent objects, because nothing here reuses existing ones.
        /// </summary>
        public void Init() { 
            // Remove old one
            AudioSource soundListener = GetComponentInChildren<AudioSource>();
            // GetComponentInChildren also searches this object itself, so the first AudioSource
            // found here or in a child is destroyed. Only that one source is removed.
            if (soundListener != null) {
                Destroy(soundListener);
            }
            
            // new GameObject() has no parent, so each pool's parent object sits at scene root
            // rather than under this object. All sources of a pool are components on that one
            // object.
            m_sourcesParent = new GameObject();
            m_sourcesParent.name = "Audio Sources Parent";

            // Added before the pool, but never stored in audioSources.
            dummySource = m_sourcesParent.AddComponent<AudioSource>();

            // The reference entries are created together with the sources, so index i in both
            // arrays always refers to the same source.
            audioSources = new AudioSource[numSources];
            m_audioSourcesReferences = new SoundEffectReferenceValues[numSources];
			for (int i = 0; i < numSources; i++) {
                m_audioSourcesReferences[i] = new SoundEffectReferenceValues();
				audioSources[i] = m_sourcesParent.AddComponent<AudioSource>();
                // playOnAwake is off so a pooled source stays silent until it is given a clip and
                // played.
                audioSources[i].playOnAwake = false;
			}

            // Real time
            m_sourcesRealTimeParent = new GameObject();
            // Real-time sources get their own parent object, separate from the normal pool.
            m_sourcesRealTimeParent.name = "Audio Sources Real Time Parent";

            audioSourcesRealTime = new AudioSource[numSourcesRealTime];
            m_audioSourcesRealTimeRefereces = new SoundEffectReferenceValues[numSources];
            for (int i = 0; i < numSourcesRealTime; i++) {
                m_audioSourcesRealTimeRefereces[i] = new SoundEffectReferenceValues();
                audioSourcesRealTime[i] = m_sourcesRealTimeParent.AddComponent<AudioSource>();
                audioSourcesRealTime[i].playOnAwake = false;
            }

            // Loop
            m_sourcesLoopParent = new GameObject();
            // The looped pool is built the same way, with one reference entry per source.
            m_sourcesLoopParent.name = "Audio Sources Looped Parent";

            audioSourcesLooped = new AudioSource[numSourcesLooped];
            m_audioSourcesLoopedRefereces = new SoundEffectReferenceValues[numSourcesLooped];
            for (int i = 0; i < numSourcesLooped; i++) {
                m_audioSourcesLoopedRefereces[i] = new SoundEffectReferenceValues();
                audioSourcesLooped[i] = m_sourcesLoopParent.AddComponent<AudioSource>();
                audioSourcesLooped[i].playOnAwake = false;
            }

            // Copies the inspector arrays into soundEffects once the pools exist. UpdateSoundLists
            // calls ResizeArray first, so all 146 slots exist before any effect is looked up.
            UpdateSoundLists();

            // Links the KonamiCodeIntroduced effect to KonamiCode.onKonamiCodeIntroduced through
            // an ActionEventTrigger. The PlaySoundAction built here captures
            // SoundEffectPlayer.main at this moment.
            new ActionEventTrigger(KonamiCode.onKonamiCodeIntroduced, new PlaySoundAction(EffectList.KonamiCodeIntroduced));
		}

        //----
        // UNITY

        void Update() {
            // The loops run only when the time scale differs from the one last applied. Pitch is
            // reference times scale: with reference 1.2, scale 0.5 gives 0.6, scale 0 gives 0 and
            // freezes the sound, and a return to 1 restores 1.2.
            if (m_prevTimeScale != Time.timeScale) {
                m_prevTimeScale = Time.timeScale;

                // Every source in the pool is updated, whether playing or not.
                for (int i = 0; i < numSources; i++) {
                    audioSources[i].pitch = m_audioSourcesReferences[i].referencePitch * m_prevTimeScale;
                }

                // The real-time pool is skipped here, so its pitch does not follow Time.timeScale.
                for (int i = 0; i < numSourcesLooped; i++) {
                    audioSourcesLooped[i].pitch = m_audioSourcesLoopedRefereces[i].referencePitch * m_prevTimeScale;
                }
            }
        }

        //----
        // CONFIGURATION

        public void UpdateSoundLists() {
            // Check and update array, in case we overrided BasicSoundLibrary to define diferent soundEffects elements. 
            ResizeArray();

            // Old
            soundEffects[(int)EffectList.PlayerDash].soundList = soundListPlayerDash;
            // Since arrays are reference types, each slot's soundList now refers to the same array
            // object as its field. Changing an element affects both, but assigning a new array to
            // a field takes effect only after this method runs again.
            soundEffects[(int)EffectList.AirStop].soundList = soundListAirStop;
            soundEffects[(int)EffectList.Jump].soundList = soundListJump;
            soundEffects[(int)EffectList.WalkStep].soundList = soundListWalkStep;
            soundEffects[(int)EffectList.MeleeAttackA].soundList = soundListMeleeAttackA;
            soundEffects[(int)EffectList.MeleeAttackB].soundList = soundListMeleeAttackB;
			soundEffects[(int)EffectList.CouldntAttackNow].soundList = soundListCouldntAttackNow;
            soundEffects[(int)EffectList.Repel].soundList = soundListRepel;
            soundEffects[(int)EffectList.ShieldShow].soundList = soundListShieldShow;
            soundEffects[(int)EffectList.ShieldAbsorbAttack].soundList = soundListShieldAbsorbAttack;
            soundEffects[(int)EffectList.PlayerDie].soundList = soundListPlayerDie;
            soundEffects[(int)EffectList.ChunkTouchPlayer].soundList = soundListChunkTouchPlayer;
            soundEffects[(int)EffectList.ChunkTouchScenario].soundList = soundListChunkTouchScenario;
            soundEffects[(int)EffectList.ChunkTouchChunk].soundList = soundListChunkTouchChunk;
            soundEffects[(int)EffectList.DangerWallKill].soundList = soundListDangerWallKill;
            soundEffects[(int)EffectList.PlayerReconstruct].soundList = soundListPlayerReconstruct;
            soundEffects[(int)EffectList.Charge].soundList = soundListCharge;
            soundEffects[(int)EffectList.FinishCharge].soundList = soundListFinishCharge;
            soundEffects[(int)EffectList.AbortCharge].soundList = soundListAbortCharge;
            soundEffects[(int)EffectList.PrepareCharge].soundList = soundListPrepareCharge;
            soundEffects[(int)EffectList.AwesomeEffectGain].soundList = soundListAwesomeEffectGain;
            soundEffects[(int)EffectList.AwesomeEffectLost].soundList = soundListAwesomeEffectLost;
            soundEffects[(int)EffectList.ShootBullet].soundList = soundListShootBullet;
            soundEffects[(int)EffectList.RepelBullet].soundList = soundListRepelBullet;
            soundEffects[(int)EffectList.BulletHitScenario].soundList = soundListBulletHitScenario;
            soundEffects[(int)EffectList.BulletHitPlayer].soundList = soundListBulletHitPlayer;
            soundEffects[(int)EffectList.BulletHitEnemy].soundList = soundListBulletHitEnemy;
            soundEffects[(int)EffectList.PickUpAppear].soundList = soundListPickUpAppear;
            soundEffects[(int)EffectList.PickUpHide].soundList = soundListPickUpHide;
            soundEffects[(int)EffectList.UsePickUp].soundList = soundListUsePickUp;
            soundEffects[(int)EffectList.PickUpReconstruct].soundList = soundListPickUpReconstruct;
            soundEffects[(int)EffectList.StartModifier].soundList = soundListStartModifier;
            soundEffects[(int)EffectList.EndModifier].soundList = soundListEndModifier;
            soundEffects[(int)EffectList.GainWinnerSquare].soundList = soundListGainWinnerSquare;
            soundEffects[(int)EffectList.EnterZone].soundList = soundListEnterZone;
            soundEffects[(int)EffectList.ExitZone].soundList = soundListExitZone;
            soundEffects[(int)EffectList.MenuSelectOption].soundList = soundListMenuSelectOption;
            soundEffects[(int)EffectList.MenuChoseOption].soundList = soundListMenuChoseOption;
            soundEffects[(int)EffectList.PlayerJoin].soundList = soundListPlayerJoin;
            soundEffects[(int)EffectList.PlayerLeft].soundList = soundListPlayerLeft;
            soundEffects[(int)EffectList.HoldButton].soundList = soundListHoldButton;
            soundEffects[(int)EffectList.PressButton].soundList = soundListPressButton;
            soundEffects[(int)EffectList.CancelButton].soundList = soundListCancelButton;
            soundEffects[(int)EffectList.CountDown0].soundList = soundListCountDown0;
            soundEffects[(int)EffectList.CountDown1].soundList = soundListCountDown1;
            soundEffects[(int)EffectList.CountDown2].soundList = soundListCountDown2;
            soundEffects[(int)EffectList.CountDownPlay].soundList = soundListCountDownPlay;
            soundEffects[(int)EffectList.CantSelectOption].soundList = soundListCantSelectOption;
            soundEffects[(int)EffectList.KonamiCodeIntroduced].soundList = soundListKonamiCodeIntroduced;
            // LockHold and LockExplode take their clips from soundListLockHold and
            // soundListLockExplode, not from soundLockHold and soundLockExplode.
            soundEffects[(int)EffectList.LockHold].soundList = soundListLockHold;
            soundEffects[(int)EffectList.LockExplode].soundList = soundListLockExplode;
            soundEffects[(int)EffectList.PauseIn].soundList = soundListPauseIn;
            soundEffects[(int)EffectList.PauseOut].soundList = soundListPauseOut;
            soundEffects[(int)EffectList.LevelFinished].soundList = soundListLevelFinished;
            soundEffects[(int)EffectList.TickStamp1].soundList = soundListTickStamp1;
            soundEffects[(int)EffectList.TickStamp2].soundList = soundListTickStamp2;
            soundEffects[(int)EffectList.TickStamp3].soundList = soundListTickStamp3;
            soundEffects[(int)EffectList.TickStamp4].soundList = soundListTickStamp4;
            soundEffects[(int)EffectList.TickStamp5].soundList = soundListTickStamp5;
            soundEffects[(int)EffectList.TickStamp6].soundList = soundListTickStamp6;
            soundEffects[(int)EffectList.TickStamp7].soundList = soundListTickStamp7;
            soundEffects[(int)EffectList.TickStamp8].soundList = soundListTickStamp8;
            soundEffects[(int)EffectList.TickStamp9].soundList = soundListTickStamp9;
            soundEffects[(int)EffectList.TickStamp10].soundList = soundListTickStamp10;
            soundEffects[(int)EffectList.TickStamp11].soundList = soundListTickStamp11;
            soundEffects[(int)EffectList.TickStamp12].soundList = soundListTickStamp12;
            soundEffects[(int)EffectList.TickStamp13].soundList = soundListTickStamp13;
            soundEffects[(int)EffectList.TickStamp14].soundList = soundListTickStamp14;
            soundEffects[(int)EffectList.TickStamp15].soundList = soundListTickStamp15;
            soundEffects[(int)EffectList.TickStamp16].soundList = soundListTickStamp16;
            soundEffects[(int)EffectList.WorldLevelComplete1].soundList = soundListWorldLevelComplete1;
            soundEffects[(int)EffectList.WorldLevelComplete2].soundList = soundListWorldLevelComplete2;
            soundEffects[(int)EffectList.WorldLevelComplete3].soundList = soundListWorldLevelComplete3;
            soundEffects[(int)EffectList.WorldLevelComplete4].soundList = soundListWorldLevelComplete4;
            soundEffects[(int)EffectList.WorldLevelComplete5].soundList = soundListWorldLevelComplete5;
            soundEffects[(int)EffectList.WorldLevelComplete6].soundList = soundListWorldLevelComplete6;
            soundEffects[(int)EffectList.WorldLevelComplete7].soundList = soundListWorldLevelComplete7;
            soundEffects[(int)EffectList.WorldLevelComplete8].soundList = soundListWorldLevelComplete8;
            soundEffects[(int)EffectList.WorldLevelComplete9].soundList = soundListWorldLevelComplete9;
            soundEffects[(int)EffectList.WorldLevelComplete10].soundList = soundListWorldLevelComplete10;
            soundEffects[(int)EffectList.WorldLevelComplete11].soundList = soundListWorldLevelComplete11;
            soundEffects[(int)EffectList.WorldLevelComplete12].soundList = soundListWorldLevelComplete12;
            soundEffects[(int)EffectList.WorldLevelComplete13].soundList = soundListWorldLevelComplete13;
            soundEffects[(int)EffectList.WorldLevelComplete14].soundList = soundListWorldLevelComplete14;
            soundEffects[(int)EffectList.WorldLevelComplete15].soundList = soundListWorldLevelComplete15;
            soundEffects[(int)EffectList.WorldLevelComplete16].soundList = soundListWorldLevelComplete16;
            soundEffects[(int)EffectList.EnterScoreScreen].soundList = soundListEnterScoreScreen;
            soundEffects[(int)EffectList.FillBar].soundList = soundListFillBar;
            soundEffects[(int)EffectList.OnPressStart].soundList = soundListOnPressStart;
            soundEffects[(int)EffectList.CouldntStartGame].soundList = soundListCouldntStartGame;
            soundEffects[(int)EffectList.InspectorRoarIcon].soundList = soundListInspectorRoarIcon;
            soundEffects[(int)EffectList.SuperLemonBitsIcon].soundList = soundListSuperLemonBitsIcon;

            // Swapper
            soundEffects[(int)EffectList.SwapperAppear].soundList = soundListSwapperAppear;
            // Warrior effects. The order of these assignments does not matter, because each one
            // indexes by its own EffectList value.
            soundEffects[(int)EffectList.SwapperFly].soundList = soundListSwapperFly;
            soundEffects[(int)EffectList.SwapperDie].soundList = soundListSwapperDie;
             
            // Strecher
            soundEffects[(int)EffectList.StrecherAppear].soundList = soundListStrecherAppear;
            soundEffects[(int)EffectList.StrecherRay].soundList = soundListStrecherRay;
            soundEffects[(int)EffectList.StrecherExpand].soundList = soundListStrecherExpand;

            // Jail
            soundEffects[(int)EffectList.JailAppear].soundList = soundListJailAppear;
            soundEffects[(int)EffectList.JailReduce].soundList = soundListJailReduce;
            soundEffects[(int)EffectList.JailTrap].soundList = soundListJailTrap;
            soundEffects[(int)EffectList.JailBreak].soundList = soundListJailBreak;

            // Beamer
            soundEffects[(int)EffectList.BeamerAppear].soundList = soundListBeamerAppear;
            soundEffects[(int)EffectList.BeamerLaunch].soundList = soundListBeamerLaunch;
            soundEffects[(int)EffectList.BeamerRayLoop].soundList = soundListBeamerRayLoop;
            soundEffects[(int)EffectList.BeamerRayDisappear].soundList = soundListBeamerRayDisappear;

            // Ghost
            soundEffects[(int)EffectList.GhostAppear].soundList = soundListGhostAppear;
            soundEffects[(int)EffectList.GhostMove].soundList = soundListGhostMove;
            soundEffects[(int)EffectList.GhostExplode].soundList = soundListGhostExplode;

            // Ninja
            soundEffects[(int)EffectList.NinjaAppear].soundList = soundListNinjaAppear;
            soundEffects[(int)EffectList.NinjaPreview].soundList = soundListNinjaPreview;
            soundEffects[(int)EffectList.NinjaDash].soundList = soundListNinjaDash;
            soundEffects[(int)EffectList.NinjaDestroy].soundList = soundListNinjaDestroy;

            // Missile
            soundEffects[(int)EffectList.MissileAppear].soundList = soundListMissileAppear;
            soundEffects[(int)EffectList.MissileChase].soundList = soundListMissileChase;
            soundEffects[(int)EffectList.MissileCrash].soundList = soundListMissileCrash;
            
            // Dasher
            soundEffects[(int)EffectList.DasherDash].soundList = soundListDasherDash;
            soundEffects[(int)EffectList.DasherHitWall].soundList = soundListDasherHitWall;
            soundEffects[(int)EffectList.DasherDamage].soundList = soundListDasherDamage;
            soundEffects[(int)EffectList.DasherDie].soundList = soundListDasherDie;  

            // Snake
            soundEffects[(int)EffectList.SnakeHitPointAppear].soundList = soundListSnakeHitPointAppear;
            soundEffects[(int)EffectList.SnakeDestroyHitPoint].soundList = soundListSnakeDestroyHitPoint;
            soundEffects[(int)EffectList.SnakeHide].soundList = soundListSnakeHide;
            soundEffects[(int)EffectList.SnakeDie].soundList = soundListSnakeDie;
            soundEffects[(int)EffectList.SnakeExplodeHead].soundList = soundListSnakeExplodeHead;

            // MiniGun
            soundEffects[(int)EffectList.MinigunAppear].soundList = soundListMinigunAppear;
            soundEffects[(int)EffectList.MinigunLaunch].soundList = soundListMinigunLaunch;
            soundEffects[(int)EffectList.MinigunAir].soundList = soundListMinigunAir;
            soundEffects[(int)EffectList.MinigunSquareExplode].soundList = soundListMinigunSquareExplode;

            // Shotgun
            soundEffects[(int)EffectList.ShotgunAppear].soundList = soundListShotgunAppear;
            soundEffects[(int)EffectList.ShotgunShoot].soundList = soundListShotgunShoot;

            // SuperBomb
            soundEffects[(int)EffectList.SuperBombAppear].soundList = soundListSuperBombAppear;
            soundEffects[(int)EffectList.SuperBombExplode].soundList = soundListSuperBombExplode;

            // Targeter
            soundEffects[(int)EffectList.TargeterAppear].soundList = soundListTargeterAppear;
            soundEffects[(int)EffectList.TargeterSeek].soundList = soundListTargeterSeek;
            soundEffects[(int)EffectList.TargeterTargeted].soundList = soundListTargeterTargeted;
            soundEffects[(int)EffectList.TargeterLaunch].soundList = soundListTargeterLaunch;
            soundEffects[(int)EffectList.TargeterExplode].soundList = soundListTargeterExplode;

            // SeekingMine
            soundEffects[(int)EffectList.SeekingMineAppear].soundList = soundListSeekingMineAppear;
            soundEffects[(int)EffectList.SeekingMineTarget].soundList = soundListSeekingMineTarget;
            // soundListSeekingMineSeaking feeds the SeekingMineSeeking slot.
            soundEffects[(int)EffectList.SeekingMineSeeking].soundList = soundListSeekingMineSeaking;
            soundEffects[(int)EffectList.SeekingMineExplode].soundList = soundListSeekingMineExplode;

            // Sudden bomb
            soundEffects[(int)EffectList.SuddenBombMiniBombExploplode].soundList = soundListSuddenBombMiniBombExploplode;
            soundEffects[(int)EffectList.SuddenBombExplode].soundList = soundListSuddenBombExplode;
            soundEffects[(int)EffectList.SuddenBombHit].soundList = soundListSuddenBombHit;
            soundEffects[(int)EffectList.SuddenBombDie].soundList = soundListSuddenBombDie; 
        }

		/// <summary>
		/// Reverse of UpdateSoundLists: makes each inspector field refer to the array in its
		/// soundEffects slot, so clips set on the SoundEffect entries appear in the fields. It does
		/// not call ResizeArray, so soundEffects must already have 146 non-null entries or the
		/// first read throws.
		/// </summary>
		public void OverrideSoundArrays() {
			soundListPlayerDash = soundEffects[(int)EffectList.PlayerDash].soundList;
			soundListAirStop = soundEffects[(int)EffectList.AirStop].soundList;
			soundListJump = soundEffects[(int)EffectList.Jump].soundList;
			soundListWalkStep = soundEffects[(int)EffectList.WalkStep].soundList;
			soundListMeleeAttackA = soundEffects[(int)EffectList.MeleeAttackA].soundList;
			soundListMeleeAttackB = soundEffects[(int)EffectList.MeleeAttackB].soundList;
			soundListCouldntAttackNow = soundEffects[(int)EffectList.CouldntAttackNow].soundList;
			soundListRepel = soundEffects[(int)EffectList.Repel].soundList;
			soundListShieldShow = soundEffects[(int)EffectList.ShieldShow].soundList;
			soundListShieldAbsorbAttack = soundEffects[(int)EffectList.ShieldAbsorbAttack].soundList;
			soundListPlayerDie = soundEffects[(int)EffectList.PlayerDie].soundList;
			soundListChunkTouchPlayer = soundEffects[(int)EffectList.ChunkTouchPlayer].soundList;
			soundListChunkTouchScenario = soundEffects[(int)EffectList.ChunkTouchScenario].soundList;
			soundListChunkTouchChunk = soundEffects[(int)EffectList.ChunkTouchChunk].soundList;
			soundListDangerWallKill = soundEffects[(int)EffectList.DangerWallKill].soundList;
			soundListPlayerReconstruct = soundEffects[(int)EffectList.PlayerReconstruct].soundList;
			soundListCharge = soundEffects[(int)EffectList.Charge].soundList;
			soundListFinishCharge = soundEffects[(int)EffectList.FinishCharge].soundList;
			soundListAbortCharge = soundEffects[(int)EffectList.AbortCharge].soundList;
			soundListPrepareCharge = soundEffects[(int)EffectList.PrepareCharge].soundList;
			soundListAwesomeEffectGain = soundEffects[(int)EffectList.AwesomeEffectGain].soundList;
			soundListAwesomeEffectLost = soundEffects[(int)EffectList.AwesomeEffectLost].soundList;
			soundListShootBullet = soundEffects[(int)EffectList.ShootBullet].soundList;
			soundListRepelBullet = soundEffects[(int)EffectList.RepelBullet].soundList;
			soundListBulletHitScenario = soundEffects[(int)EffectList.BulletHitScenario].soundList;
			soundListBulletHitPlayer = soundEffects[(int)EffectList.BulletHitPlayer].soundList;
			soundListBulletHitEnemy = soundEffects[(int)EffectList.BulletHitEnemy].soundList;
			soundListPickUpAppear = soundEffects[(int)EffectList.PickUpAppear].soundList;
			soundListPickUpHide = soundEffects[(int)EffectList.PickUpHide].soundList;
			soundListUsePickUp = soundEffects[(int)EffectList.UsePickUp].soundList;
			soundListPickUpReconstruct = soundEffects[(int)EffectList.PickUpReconstruct].soundList;
			soundListStartModifier = soundEffects[(int)EffectList.StartModifier].soundList;
			soundListEndModifier = soundEffects[(int)EffectList.EndModifier].soundList;
			soundListGainWinnerSquare = soundEffects[(int)EffectList.GainWinnerSquare].soundList;
			soundListEnterZone = soundEffects[(int)EffectList.EnterZone].soundList;
			soundListExitZone = soundEffects[(int)EffectList.ExitZone].soundList;
			soundListMenuSelectOption = soundEffects[(int)EffectList.MenuSelectOption].soundList;
			soundListMenuChoseOption = soundEffects[(int)EffectList.MenuChoseOption].soundList;
			soundListPlayerJoin = soundEffects[(int)EffectList.PlayerJoin].soundList;
			soundListPlayerLeft = soundEffects[(int)EffectList.PlayerLeft].soundList;
			soundListHoldButton = soundEffects[(int)EffectList.HoldButton].soundList;
			soundListPressButton = soundEffects[(int)EffectList.PressButton].soundList;
			soundListCancelButton = soundEffects[(int)EffectList.CancelButton].soundList;
			soundListCountDown0 = soundEffects[(int)EffectList.CountDown0].soundList;
			soundListCountDown1 = soundEffects[(int)EffectList.CountDown1].soundList;
			soundListCountDown2 = soundEffects[(int)EffectList.CountDown2].soundList;
			soundListCountDownPlay = soundEffects[(int)EffectList.CountDownPlay].soundList;
			soundListCantSelectOption = soundEffects[(int)EffectList.CantSelectOption].soundList;
			soundListKonamiCodeIntroduced = soundEffects[(int)EffectList.KonamiCodeIntroduced].soundList;
			soundListLockHold = soundEffects[(int)EffectList.LockHold].soundList;
			soundListLockExplode = soundEffects[(int)EffectList.LockExplode].soundList;
			soundListPauseIn = soundEffects[(int)EffectList.PauseIn].soundList;
			soundListPauseOut = soundEffects[(int)EffectList.PauseOut].soundList;
			soundListLevelFinished = soundEffects[(int)EffectList.LevelFinished].soundList;
			soundListTickStamp1 = soundEffects[(int)EffectList.TickStamp1].soundList;
			soundListTickStamp2 = soundEffects[(int)EffectList.TickStamp2].soundList;
			soundListTickStamp3 = soundEffects[(int)EffectList.TickStamp3].soundList;
			soundListTickStamp4 = soundEffects[(int)EffectList.TickStamp4].soundList;
			soundListTickStamp5 = soundEffects[(int)EffectList.TickStamp5].soundList;
			soundListTickStamp6 = soundEffects[(int)EffectList.TickStamp6].soundList;
			soundListTickStamp7 = soundEffects[(int)EffectList.TickStamp7].soundList;
			soundListTickStamp8 = soundEffects[(int)EffectList.TickStamp8].soundList;
			soundListTickStamp9 = soundEffects[(int)EffectList.TickStamp9].soundList;
			soundListTickStamp10 = soundEffects[(int)EffectList.TickStamp10].soundList;
			soundListTickStamp11 = soundEffects[(int)EffectList.TickStamp11].soundList;
			soundListTickStamp12 = soundEffects[(int)EffectList.TickStamp12].soundList;
			soundListTickStamp13 = soundEffects[(int)EffectList.TickStamp13].soundList;
			soundListTickStamp14 = soundEffects[(int)EffectList.TickStamp14].soundList;
			soundListTickStamp15 = soundEffects[(int)EffectList.TickStamp15].soundList;
            soundListTickStamp16 = soundEffects[(int)EffectList.TickStamp16].soundList;
            soundListWorldLevelComplete1 = soundEffects[(int)EffectList.WorldLevelComplete1].soundList;
            soundListWorldLevelComplete2 = soundEffects[(int)EffectList.WorldLevelComplete2].soundList;
            soundListWorldLevelComplete3 = soundEffects[(int)EffectList.WorldLevelComplete3].soundList;
            soundListWorldLevelComplete4 = soundEffects[(int)EffectList.WorldLevelComplete4].soundList;
            soundListWorldLevelComplete5 = soundEffects[(int)EffectList.WorldLevelComplete5].soundList;
            soundListWorldLevelComplete6 = soundEffects[(int)EffectList.WorldLevelComplete6].soundList;
            soundListWorldLevelComplete7 = soundEffects[(int)EffectList.WorldLevelComplete7].soundList;
            soundListWorldLevelComplete8 = soundEffects[(int)EffectList.WorldLevelComplete8].soundList;
            soundListWorldLevelComplete9 = soundEffects[(int)EffectList.WorldLevelComplete9].soundList;
            soundListWorldLevelComplete10 = soundEffects[(int)EffectList.WorldLevelComplete10].soundList;
            soundListWorldLevelComplete11 = soundEffects[(int)EffectList.WorldLevelComplete11].soundList;
            soundListWorldLevelComplete12 = soundEffects[(int)EffectList.WorldLevelComplete12].soundList;
            soundListWorldLevelComplete13 = soundEffects[(int)EffectList.WorldLevelComplete13].soundList;
            soundListWorldLevelComplete14 = soundEffects[(int)EffectList.WorldLevelComplete14].soundList;
            soundListWorldLevelComplete15 = soundEffects[(int)EffectList.WorldLevelComplete15].soundList;
            soundListWorldLevelComplete16 = soundEffects[(int)EffectList.WorldLevelComplete16].soundList;
            soundListEnterScoreScreen = soundEffects[(int)EffectList.EnterScoreScreen].soundList;
            soundListFillBar = soundEffects[(int)EffectList.FillBar].soundList;
            soundListOnPressStart = soundEffects[(int)EffectList.OnPressStart].soundList;
            soundListCouldntStartGame = soundEffects[(int)EffectList.CouldntStartGame].soundList;
            soundListInspectorRoarIcon = soundEffects[(int)EffectList.InspectorRoarIcon].soundList;
            soundListSuperLemonBitsIcon = soundEffects[(int)EffectList.SuperLemonBitsIcon].soundList;

            soundListSwapperAppear = soundEffects[(int)EffectList.SwapperAppear].soundList;
            soundListSwapperFly = soundEffects[(int)EffectList.SwapperFly].soundList;
            soundListSwapperDie = soundEffects[(int)EffectList.SwapperDie].soundList;

            soundListStrecherAppear = soundEffects[(int)EffectList.StrecherAppear].soundList;
            soundListStrecherRay = soundEffects[(int)EffectList.StrecherRay].soundList;
            soundListStrecherExpand = soundEffects[(int)EffectList.StrecherExpand].soundList;

            soundListJailAppear = soundEffects[(int)EffectList.JailAppear].soundList;
            soundListJailReduce = soundEffects[(int)EffectList.JailReduce].soundList;
            soundListJailTrap = soundEffects[(int)EffectList.JailTrap].soundList;
            soundListJailBreak = soundEffects[(int)EffectList.JailBreak].soundList;

            soundListBeamerAppear = soundEffects[(int)EffectList.BeamerAppear].soundList;
            soundListBeamerLaunch = soundEffects[(int)EffectList.BeamerLaunch].soundList;
            soundListBeamerRayLoop = soundEffects[(int)EffectList.BeamerRayLoop].soundList;
            soundListBeamerRayDisappear = soundEffects[(int)EffectList.BeamerRayDisappear].soundList;

            soundListGhostAppear = soundEffects[(int)EffectList.GhostAppear].soundList;
            soundListGhostMove = soundEffects[(int)EffectList.GhostMove].soundList;
            soundListGhostExplode = soundEffects[(int)EffectList.GhostExplode].soundList;

            soundListNinjaAppear = soundEffects[(int)EffectList.NinjaAppear].soundList;
            soundListNinjaPreview = soundEffects[(int)EffectList.NinjaPreview].soundList;
            soundListNinjaDash = soundEffects[(int)EffectList.NinjaDash].soundList;
            soundListNinjaDestroy = soundEffects[(int)EffectList.NinjaDestroy].soundList;

            soundListMissileAppear = soundEffects[(int)EffectList.MissileAppear].soundList;
            soundListMissileChase = soundEffects[(int)EffectList.MissileChase].soundList;
            soundListMissileCrash = soundEffects[(int)EffectList.MissileCrash].soundList;

            soundListMinigunAppear = soundEffects[(int)EffectList.MinigunAppear].soundList; 
            soundListMinigunLaunch = soundEffects[(int)EffectList.MinigunLaunch].soundList; 
            soundListMinigunAir = soundEffects[(int)EffectList.MinigunAir].soundList; 
            soundListMinigunSquareExplode = soundEffects[(int)EffectList.MinigunSquareExplode].soundList;

            soundListShotgunAppear = soundEffects[(int)EffectList.ShotgunAppear].soundList;
            soundListShotgunShoot = soundEffects[(int)EffectList.ShotgunShoot].soundList;

            soundListSuperBombAppear = soundEffects[(int)EffectList.SuperBombAppear].soundList;
            soundListSuperBombExplode = soundEffects[(int)EffectList.SuperBombExplode].soundList;

            soundListTargeterAppear = soundEffects[(int)EffectList.TargeterAppear].soundList;
            soundListTargeterSeek = soundEffects[(int)EffectList.TargeterSeek].soundList;
            soundListTargeterTargeted = soundEffects[(int)EffectList.TargeterTargeted].soundList;
            soundListTargeterLaunch = soundEffects[(int)EffectList.TargeterLaunch].soundList;
            soundListTargeterExplode = soundEffects[(int)EffectList.TargeterExplode].soundList;

            soundListSeekingMineAppear = soundEffects[(int)EffectList.SeekingMineAppear].soundList;
            soundListSeekingMineTarget = soundEffects[(int)EffectList.SeekingMineTarget].soundList;
            soundListSeekingMineSeaking = soundEffects[(int)EffectList.SeekingMineSeeking].soundList;
            soundListSeekingMineExplode = soundEffects[(int)EffectList.SeekingMineExplode].soundList;

            soundListDasherDash = soundEffects[(int)EffectList.DasherDash].soundList;
            soundListDasherHitWall = soundEffects[(int)EffectList.DasherHitWall].soundList;
            soundListDasherDamage = soundEffects[(int)EffectList.DasherDamage].soundList;
            soundListDasherDie = soundEffects[(int)EffectList.DasherDie].soundList;

            soundListSnakeHitPointAppear = soundEffects[(int)EffectList.SnakeHitPointAppear].soundList;
            soundListSnakeDestroyHitPoint = soundEffects[(int)EffectList.SnakeDestroyHitPoint].soundList;
            soundListSnakeHide = soundEffects[(int)EffectList.SnakeHide].soundList;
            soundListSnakeDie = soundEffects[(int)EffectList.SnakeDie].soundList;
            soundListSnakeExplodeHead = soundEffects[(int)EffectList.SnakeExplodeHead].soundList;

            soundListSuddenBombMiniBombExploplode = soundEffects[(int)EffectList.SuddenBombMiniBombExploplode].soundList;
            soundListSuddenBombExplode = soundEffects[(int)EffectList.SuddenBombExplode].soundList;
            soundListSuddenBombHit = soundEffects[(int)EffectList.SuddenBombHit].soundList;
            soundListSuddenBombDie = soundEffects[(int)EffectList.SuddenBombDie].soundList;
		}

		public void ResizeArray() {
			// An array of the right length returns early, untouched, along with its existing
			// SoundEffect objects and their lists.
			if (soundEffects.Length == 146) {
				return;
			}

            // Resize and create elements
            soundEffects = new SoundEffect[146];
            // Any other length discards every old entry with whatever it held. Every slot is then
            // filled with a new SoundEffect, so no slot is null afterwards.
            for (int i = 0; i < soundEffects.Length; i++) {
                soundEffects[i] = new SoundEffect();
            }
            
            // justOneSound goes back to None only when the array is rebuilt.
            justOneSound = EffectList.None; 
        }



        // -----------------
        // Sound

        public SoundEffect GetSoundEffect(EffectList effect) {
            // The index is the enum's numeric value. It is valid for every member before None,
            // since None equals the array length.
            return soundEffects[(int)effect];
        }

        /// <summary>
        /// The short overloads fill in startTime 0 and endTime -1 and pass either an object or a
        /// position. All of them end in the six-argument overload.
        /// </summary>
        public AudioSource PlaySound(EffectList effect) {
            return PlaySound(effect, 0, -1, null, Vector3.zero);
        }

        public AudioSource PlaySound(EffectList effect, GameObject objectReference) {
            return PlaySound(effect, 0, -1, objectReference, Vector3.zero);
        }

        /// <summary>
        /// Only this short overload can request looping; the others pass false through the
        /// five-argument form.
        /// </summary>
        public AudioSource PlaySound(EffectList effect, GameObject objectReference, bool looped) {
            return PlaySound(effect, 0, -1, objectReference, Vector3.zero, looped);
        }

        public AudioSource PlaySound(EffectList effect, Vector3 position) {
            return PlaySound(effect, 0, -1, null, position);
        }

		/**
		 * startTime: Indicates when the audio starts. Zero value is default
		 * endTime: Indicates when the audio stops.
		 */

        public AudioSource PlaySound(EffectList effect, float startTime, float endTime, GameObject objectReference, Vector3 position) {
            // Non-looped form of the overload below.
            return PlaySound(effect, startTime, endTime, objectReference, position, false);
        }
		
		/// <summary>
		/// SoundLibrary does not play sounds itself: every PlaySound overload ends here and
		/// forwards to SoundEffectPlayer.main, returning the source it reports.
		/// </summary>
		public AudioSource PlaySound(EffectList effect, float startTime, float endTime, GameObject objectReference, Vector3 position, bool looped) {
            return SoundEffectPlayer.main.PlaySound(effect, startTime, endTime, objectReference, position, looped);
		}

        public AudioSource GetTestSource() {
            return null;
        }

        public void OnSoundEffectPlayerVolumeChange() {
        }

        /// <summary>
        /// Hands out a normal-pool source and records the requester's index, volume and pitch for
        /// it. A source qualifies if it is idle or the request's priority number is not greater
        /// than the source's own (lower numbers mean more important). For example, a request at
        /// priority 128 skips a source playing at 64 but can take one playing at 200. The source is
        /// returned as is, without being stopped or configured.
        /// </summary>
        public AudioSource GetSource(int soundEffectPlayerIndex, float volumeRefence, float pitchReference, int priority) {
            AudioSource audioSource = null;
            bool audioSourceFound = false;
            int index = 0; 

            // The loop stops at the first qualifying source, after at most newSourceMaxSeekNum
            // tries. If none qualifies, nothing is recorded.
            for (int i = 0; i < newSourceMaxSeekNum && !audioSourceFound; i++) {
                audioSource = audioSources[m_nextAudioSource];
                index = m_nextAudioSource;

                // The cursor advances and wraps before the test, so the next call starts after the
                // source just examined, whether it was taken or rejected.
                m_nextAudioSource++;
                m_nextAudioSource %= numSources;

                // audioSource.priority is whatever was last set on that source. With equal
                // numbers, such as 128 against a playing 128, the source qualifies, so an equally
                // important request can take a playing source.
                audioSourceFound = !audioSource.isPlaying || !(priority > audioSource.priority);
            }

            // Null tells the caller no source was available within the seek limit.
            if (!audioSourceFound) {
                return null;
            }

			// index holds the accepted source's position, because the cursor has already moved
			// past it.
			SoundEffectReferenceValues soundEffectReferenceValues = m_audioSourcesReferences[index];
            soundEffectReferenceValues.refereceVolume = volumeRefence;
			soundEffectReferenceValues.referencePitch = pitchReference;
            soundEffectReferenceValues.soundPlayerIndex = soundEffectPlayerIndex;

            return audioSource;
        }

        // Real Time

        public AudioSource GetSourceRealTime(int soundEffectPlayerIndex, float volumeRefence, float pitchReference, int priority) {
            // Same search as GetSource over the real-time pool, with its own cursor wrapping at
            // numSourcesRealTime. With 8 sources and a seek limit of 8, one call can inspect every
            // source once.
            AudioSource audioSource = null;
            bool audioSourceFound = false;
            int index = 0; 

            for (int i = 0; i < newSourceMaxSeekNum && !audioSourceFound; i++) {
                audioSource = audioSourcesRealTime[m_nextAudioSourceRealTime];
                index = m_nextAudioSourceRealTime;

                m_nextAudioSourceRealTime++;
                m_nextAudioSourceRealTime %= numSourcesRealTime;

                // Same priority rule as the normal pool.
                audioSourceFound = !audioSource.isPlaying || !(priority > audioSource.priority);
            }

            if (!audioSourceFound) {
                return null;
            }

			SoundEffectReferenceValues soundEffectReferenceValues = m_audioSourcesRealTimeRefereces[index];
            soundEffectReferenceValues.refereceVolume = volumeRefence;
			soundEffectReferenceValues.referencePitch = pitchReference;
            soundEffectReferenceValues.soundPlayerIndex = soundEffectPlayerIndex;

            return audioSource;
        }

        // Looped

        public AudioSource GetSourceLooped(int soundEffectPlayerIndex, float volumeRefence, float pitchReference, int priority) {
            // Same search over the looped pool, with its own cursor wrapping at 12. At most 8 of
            // the 12 sources are inspected per call.
            AudioSource audioSource = null;
            bool audioSourceFound = false;
            int index = 0;

            for (int i = 0; i < newSourceMaxSeekNum && !audioSourceFound; i++) {
                audioSource = audioSourcesLooped[m_nextAudioSourceLooped];
                index = m_nextAudioSourceLooped;

                m_nextAudioSourceLooped++;
                m_nextAudioSourceLooped %= numSourcesLooped;

                // Same priority rule as the normal pool.
                audioSourceFound = !audioSource.isPlaying || !(priority > audioSource.priority);
            }

            if (!audioSourceFound) {
                return null;
            }

			SoundEffectReferenceValues soundEffectReferenceValues = m_audioSourcesLoopedRefereces[index];
            soundEffectReferenceValues.refereceVolume = volumeRefence;
			soundEffectReferenceValues.referencePitch = pitchReference;
            soundEffectReferenceValues.soundPlayerIndex = soundEffectPlayerIndex;

            return audioSource;
        }

        // Debug
        public void SetPitch(int index, float pitch) {
            // Changes only the stored reference pitch of normal-pool source index, which must be 0
            // to 17. The audible pitch follows at the next time-scale change in Update, as the new
            // reference times the scale.
            m_audioSourcesReferences[index].referencePitch = pitch;
        }
	}

}
