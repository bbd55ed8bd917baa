/*
 * Freezes and unfreezes players as composable actions. The plain parallel lists hold one
 * per-player action for each player in allPlayers, fixed at construction. The except-one variants
 * prebuild one action per player and rebuild their contents on each start from the currently
 * active players, minus playerToAvoid. The timed classes run freeze, wait and unfreeze in
 * sequence, and expose the wait length and the excluded player, so one instance can be retuned and
 * run again.
 */
using lemon;

namespace flatHeroes
{
    public class FreezePlayersAction : ActionParallelList
    {
        public FreezePlayersAction()
        {
            var players = PlayerManager.main.allPlayers;
            for (int i = 0; i < players.Length; i++)
            {
                Add(new FreezePlayerAction(players[i]));
            }
        }
    }

    public class UnFreezePlayersAction : ActionParallelList
    {
        public UnFreezePlayersAction()
        {
            var players = PlayerManager.main.allPlayers;
            for (int i = 0; i < players.Length; i++)
            {
                Add(new UnFreezePlayerAction(players[i]));
            }
        }
    }

    /// <summary>
    /// This is a sequential list, so the unfreeze begins only after the wait completes. The time
    /// property reads and writes the inner WaitAction, so the duration can change after
    /// construction.
    /// </summary>
    public class FreezePlayersByTime : ActionList
    {
        FreezePlayersAction m_freezePlayers;
        UnFreezePlayersAction m_unfreezePlayers;
        WaitAction m_wait;

        public FreezePlayersByTime(float time)
        {
            m_freezePlayers = new FreezePlayersAction();
            m_unfreezePlayers = new UnFreezePlayersAction();
            m_wait = new WaitAction(time);
            Add(m_freezePlayers);
            Add(m_wait);
            Add(m_unfreezePlayers);
        }

        public float time
        {
            get { return m_wait.waitTime; }
            set { m_wait.waitTime = value; }
        }
    }

    public class FreezePlayersExceptOneAction : ActionParallelList
    {
        FreezePlayerAction[] m_freezePlayers;

        public PlayerStats playerToAvoid;

        public FreezePlayersExceptOneAction(PlayerStats playerToAvoid)
        {
            this.playerToAvoid = playerToAvoid;
            
            var players = PlayerManager.main.allPlayers;

            m_freezePlayers = new FreezePlayerAction[players.Length];
            for (int i = 0; i < players.Length; i++)
            {
                m_freezePlayers[i] = new FreezePlayerAction(players[i]);
            }
        }

        protected override void OnStart()
        {
            // Clearing first lets the same instance start again without actions from the last run
            // piling up. The contents come from activePlayers at start time, not at construction,
            // so a player who is no longer active is not frozen.
            Clear();

            var activePlayers = PlayerManager.main.activePlayers;
            
            for (int i = 0; i < activePlayers.Count; i++)
            {
                if(activePlayers[i] != playerToAvoid)
                {
                    // A linear search finds the prebuilt action whose target is this player. An
                    // active player who was not in allPlayers at construction has no prebuilt
                    // action, so nothing is added for them.
                    for (int k = 0; k < m_freezePlayers.Length; k++)
                    {
                        if(m_freezePlayers[k].target == activePlayers[i])
                            Add(m_freezePlayers[k]);
                    }
                }
            }

            base.OnStart();
        }
    }

    public class UnFreezePlayersExceptOneAction : ActionParallelList
    {
        UnFreezePlayerAction[] m_unfreezePlayers;

        public PlayerStats playerToAvoid;

        public UnFreezePlayersExceptOneAction(PlayerStats playerToAvoid)
        {
            this.playerToAvoid = playerToAvoid;
            
            var players = PlayerManager.main.allPlayers;

            m_unfreezePlayers = new UnFreezePlayerAction[players.Length];
            for (int i = 0; i < players.Length; i++)
            {
                m_unfreezePlayers[i] = new UnFreezePlayerAction(players[i]);
            }
        }

        protected override void OnStart()
        {
            // This is the same rebuild as in the freeze variant. Inside
            // FreezePlayersByTimeExceptOne it runs only after the wait, so the active list is read
            // again at that point and can differ from the set that was frozen.
            Clear();

            var activePlayers = PlayerManager.main.activePlayers;
            
            for (int i = 0; i < activePlayers.Count; i++)
            {
                if(activePlayers[i] != playerToAvoid)
                {
                    for (int k = 0; k < m_unfreezePlayers.Length; k++)
                    {
                        if(m_unfreezePlayers[k].target == activePlayers[i])
                            Add(m_unfreezePlayers[k]);
                    }
                }
            }

            base.OnStart();
        }
    }

    public class FreezePlayersByTimeExceptOne : ActionList
    {
        FreezePlayersExceptOneAction m_freezePlayers;
        UnFreezePlayersExceptOneAction m_unfreezePlayers;
        WaitAction m_wait;

        public FreezePlayersByTimeExceptOne(PlayerStats playerToAvoid, float time)
        {
            m_freezePlayers = new FreezePlayersExceptOneAction(playerToAvoid);
            m_unfreezePlayers = new UnFreezePlayersExceptOneAction(playerToAvoid);
            m_wait = new WaitAction(time);
            Add(m_freezePlayers);
            Add(m_wait);
            Add(m_unfreezePlayers);
        }

        public float time
        {
            get { return m_wait.waitTime; }
            set { m_wait.waitTime = value; }
        }

        /// <summary>
        /// The setter writes both inner actions so freeze and unfreeze exclude the same player. The
        /// getter reads the unfreeze side.
        /// </summary>
        public PlayerStats playerToAvoid
        {
            set
            {
                m_freezePlayers.playerToAvoid = value;
                m_unfreezePlayers.playerToAvoid = value;
            }

            get { return m_unfreezePlayers.playerToAvoid; }
        }
    }
}
