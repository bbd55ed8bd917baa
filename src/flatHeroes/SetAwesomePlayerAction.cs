/*
 * Wraps a call to the stored player's YouAreAwesomeNow in a lemon action whose Step makes that
 * call and then reports Stopped.
 */
using UnityEngine;


using System;

namespace flatHeroes
{
    class SetAwesomePlayerAction: lemon.Action
    {
        public PlayerStats player;
        public SetAwesomePlayerAction(PlayerStats player)
        {
            this.player = player;
        }
        protected override lemon.ActionStatus Step()
        {
            player.YouAreAwesomeNow();
            return lemon.ActionStatus.Stopped;
        }
    }
}
