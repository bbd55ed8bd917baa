/*
 * Drives one chunk of a player's body. It plays a collision sound chosen by what the chunk hits,
 * and it holds a corner roundness value that an interpolation can ease downward. The nested
 * RoundnessInterpolation writes its current value back into cornerRoundness on each step and at
 * the finish, so any code reading the field sees the animation. Sounds go through the owner's
 * player manager, so owner must be set before a collision lands after the mute window.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class PlayerChunk : MonoBehaviour
	{
		public PlayerStats owner = null;
		public float cornerRoundness = defaultCornerRoundness;
		/// <summary>
		/// Seconds since the last enable. Collisions stay silent until this reaches m_muteTime,
		/// which is the first 0.2 s after each enable.
		/// </summary>
		private float m_muteAccumTime = 0f;
		private float m_muteTime = 0.2f;
		public const float defaultCornerRoundness = 0.3f;

		public RoundnessInterpolation roundessInterpolation { get; private set; }

		public float roundessAnimationTime
		{
			get {
				return roundessInterpolation.time;
			}
			set {
				roundessInterpolation.time = value;
			}
		}

		void Awake()
		{
			// Built once from the roundness at Awake time. With the default of 0.3, the target is
			// 0.12, reached over 0.8 s. The end value is not recomputed if cornerRoundness changes
			// later.
			roundessInterpolation = new RoundnessInterpolation(
				this,
				cornerRoundness,
				cornerRoundness * 0.4f,
				0.8f,
				lemon.Ease.InQuintic
			);
		}

		void OnEnable()
		{
			m_muteAccumTime = 0f;
			// Runs after Awake, so this reset does not affect the end value the animation already
			// fixed.
			cornerRoundness = defaultCornerRoundness;
		}

		void Update()
		{
			m_muteAccumTime += Time.deltaTime;
		}

		void OnCollisionEnter(Collision collision)
		{
			if( m_muteAccumTime < m_muteTime ) return;

			if( collision.collider.CompareTag( PlayerStats.playerTag ) )
			{
				owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.ChunkTouchPlayer, gameObject );
			}
			else if( collision.collider.CompareTag( Wall.wallTag ) || collision.collider.CompareTag( Platform.platformTag ) )
			{
				owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.ChunkTouchScenario, gameObject );
			}
			else if( collision.collider.CompareTag( "Chunk" ) )
			{
				owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.ChunkTouchChunk, gameObject );
			}
		}

		public class RoundnessInterpolation : FloatInterpolation
		{
			public PlayerChunk playerChunk;

			public RoundnessInterpolation(PlayerChunk playerChunk, float start, float end, float time, Ease ease)
				: base(start, end, time, ease)
			{
				this.playerChunk = playerChunk;
			}

			protected override void OnStart()
			{
				// A run starts from the current roundness rather than the constructor's start, so
				// a replay eases from wherever the last run left off.
				start = playerChunk.cornerRoundness;
				base.OnStart();
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				playerChunk.cornerRoundness = val;
			}

			protected override ActionStatus Step()
			{
				ActionStatus a = base.Step();
				playerChunk.cornerRoundness = val;
				return a;
			}
		}
	}
}
