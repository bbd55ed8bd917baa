/*
 * Builds timed shape changes for every player. Each parallel list holds one delegate per player,
 * taken from PlayerManager.main.allPlayers when it is constructed. TransformPlayersToCircle chains
 * these lists with waits that shrink each cycle, so players flicker between circle and square
 * faster and faster, and it ends on circle.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class ConvertPlayersToCircleAction : ActionParallelList
    {
        public ConvertPlayersToCircleAction()
        {
            var players = PlayerManager.main.allPlayers;
            for (int i = 0; i < players.Length; i++)
            {
                Add(new DelegateAction(players[i].SetModeCircle));
            }
        }
    }

    public class ConvertPlayersToSquareAction : ActionParallelList
    {
        public ConvertPlayersToSquareAction()
        {
            var players = PlayerManager.main.allPlayers;
            for (int i = 0; i < players.Length; i++)
            {
                Add(new DelegateAction(players[i].SetModeSquare));
            }
        }
    }

    public class TransformPlayersToCircle : ActionList
    {
        public TransformPlayersToCircle()
        {
            float time = 0.6f;
            float mult = 0.8f;

            for (int i = 0; i < 10; i++)
            {
                Add(new ConvertPlayersToCircleAction());
                Add(new WaitAction(time));
                Add(new ConvertPlayersToSquareAction());
                Add(new WaitAction(time));
                // Both the wait and its multiplier shrink. The waits run 0.6, 0.48, 0.3072 and so
                // on, because mult itself drops through 0.8, 0.64, 0.512, so the flicker speeds up
                // sharply over the 10 cycles.
                time *= mult;
                mult *= 0.8f;
            }

            Add(new ConvertPlayersToCircleAction());
        }

        protected override void OnStart()
        {
            // Roundness style updates are switched off before the sequence runs, and this class
            // does not switch them back on.
            StyleManager.Get().updateRoundnessStyle = false;
            base.OnStart();
        }
    }
}
