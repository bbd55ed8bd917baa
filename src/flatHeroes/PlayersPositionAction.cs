/*
 * Animates players' sticky offsets. PlayerStickyOffsetInterpolation writes its interpolated value
 * into a PlayerMovement's stickyOffset on every step, and the exact end value on finish. The two
 * group classes prebuild one interpolation per player at construction. On each start they fill
 * themselves with the interpolations for currently active players, looked up by player index.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class PlayersActiveStickyOffsetInterpolation : ActionParallelList
    {
        /// <summary>
        /// Indexed by player index. The OnStart lookup reaches the right player only if
        /// allPlayers[i] has player index i.
        /// </summary>
        Action[] m_actions;

        public PlayersActiveStickyOffsetInterpolation(Vector3 start, Vector3 end, float time, Ease style) : base(PlayerManager.main.numPlayers2)
        {
            int numPlayers = PlayerManager.main.numPlayers2;

            m_actions = new Action[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
                m_actions[i] = new PlayerStickyOffsetInterpolation(PlayerManager.main.allPlayers[i].c_playerMovement, start, end, time, style);
            }
        }

        //start is current value
        public PlayersActiveStickyOffsetInterpolation(Vector3 end, float time, Ease style) : base(PlayerManager.main.numPlayers2)
        {
            int numPlayers = PlayerManager.main.numPlayers2;

            m_actions = new Action[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
                m_actions[i] = new PlayerStickyOffsetInterpolation(PlayerManager.main.allPlayers[i].c_playerMovement, end, time, style);
            }
        }

        protected override void OnStart()
        {
            // Cleared because the instance may be started again after the active set has changed.
            Clear();

            var activeLen = PlayerManager.main.activePlayers.Count;
            for (int i = 0; i < activeLen; i++)
            {
                Add(m_actions[PlayerManager.main.activePlayers[i].GetPlayerIndex()]);
            }

            base.OnStart();
        }
    }

    public class PlayerStickyOffsetInterpolation : Vector3Interpolation
    {
        public PlayerMovement target;
        public bool useCurrentValueAsStart;

        public PlayerStickyOffsetInterpolation(PlayerMovement target, Vector3 start, Vector3 end, float time, Ease style) : base(start, end, time, style)
        {
            this.useCurrentValueAsStart = false;
            this.target = target;
        }

        /// <summary>
        /// The zero start is a placeholder; OnStart replaces it with the current stickyOffset.
        /// </summary>
        public PlayerStickyOffsetInterpolation(PlayerMovement target, Vector3 end, float time, Ease style) : base(Vector3.zero, end, time, style)
        {
            this.useCurrentValueAsStart = true;
            this.target = target;
        }

        /// <summary>
        /// The base OnStart is not called here; when useCurrentValueAsStart is set, the start value
        /// is read from stickyOffset.
        /// </summary>
        protected override void OnStart()
        {
            if(useCurrentValueAsStart)
            {
                m_start = target.stickyOffset;
            }
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            // Writing the exact end makes the offset land on it, whatever value the last step
            // produced.
            target.stickyOffset = end;
        }

        protected override ActionStatus Step()
        {
            var res = base.Step();
            // Each step pushes the interpolated value into the offset, so the player follows the
            // curve frame by frame.
            target.stickyOffset = val;
            
            return res;
        }

        /// <summary>
        /// The inverse plays from end back to start with the opposite easing and the same duration,
        /// and copies this action's attributes.
        /// </summary>
        public override Action GenerateInverse()
        {
            var opposite = Easings.GetOpposite(m_ease);
            var action = new PlayerStickyOffsetInterpolation(target, m_end, m_start, this.GetTime(), opposite);
            action.CopyAttributes(this);
            return action;
        }
    }

    /// <summary>
    /// Same pattern as the vector class, but it drives one axis through
    /// PlayerStickyOffsetYInterpolation, again indexed by player index.
    /// </summary>
    public class PlayersActiveStickyOffsetYInterpolation : ActionParallelList
    {
        Action[] m_actions;

        public PlayersActiveStickyOffsetYInterpolation(float start, float end, float time, Ease style) : base(PlayerManager.main.numPlayers2)
        {
            int numPlayers = PlayerManager.main.numPlayers2;

            m_actions = new Action[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
                m_actions[i] = new PlayerStickyOffsetYInterpolation(PlayerManager.main.allPlayers[i].c_playerMovement, start, end, time, style);
            }
        }

        //start is current value
        public PlayersActiveStickyOffsetYInterpolation(float end, float time, Ease style) : base(PlayerManager.main.numPlayers2)
        {
            int numPlayers = PlayerManager.main.numPlayers2;

            m_actions = new Action[numPlayers];
            for (int i = 0; i < numPlayers; i++)
            {
                m_actions[i] = new PlayerStickyOffsetYInterpolation(PlayerManager.main.allPlayers[i].c_playerMovement, end, time, style);
            }
        }

        protected override void OnStart()
        {
            Clear();

            var active = PlayerManager.main.activePlayers;

            var len = active.Count;
            for (int i = 0; i < len; i++)
            {
                var index = active[i].GetPlayerIndex();
                Add(m_actions[index]);
            }

            base.OnStart();
        }
    }
}
