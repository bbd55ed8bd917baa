/*
 * Bundles the player manager, enemy manager, scenario area and sound effect player so enemies can
 * reach them through one reference. Init builds the shared main set from each manager's own main
 * instance and hands it to both managers, so those instances must already exist.
 */
using UnityEngine;

namespace flatHeroes {
    public class GameManagersSet {

        public PlayerManager playerManager;
        public EnemyManager enemyManager;
        public ScenarioArea scenarioArea;
        public SoundEffectPlayer soundEffectPlayer;

        public GameManagersSet() {
        }

        public GameManagersSet(PlayerManager playerManager, EnemyManager enemyManager, ScenarioArea scenarioArea, SoundEffectPlayer soundEffectPlayer) {
            this.playerManager = playerManager;
            this.enemyManager = enemyManager;
            this.scenarioArea = scenarioArea;
            this.soundEffectPlayer = soundEffectPlayer;
        }

        public static GameManagersSet main = null;

        public static void Init() {
            main = new GameManagersSet(PlayerManager.main, EnemyManager.main, Game.Get().GetScenarioArea(), SoundEffectPlayer.main);
            PlayerManager.main.gameManagersSet = main;
            EnemyManager.main.gameManagersSet = main;
        }
    }
}
