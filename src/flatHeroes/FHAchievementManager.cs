/*
 * Defines the game's full achievement table as a Unity component derived from lemon's
 * AchievementManager and reports unlocks to Steam. In Start, FHAchievementManager fills one
 * FHAchievement slot per AchievementName value, pairing each with a trigger. Most triggers are
 * lemon events from player movement, multikills, the super bomb or the survival timer. Each
 * achievement subscribes to its own events in its constructor and calls Unlock when a count, event
 * sequence or time threshold is met. Per-player progress is kept in dictionaries keyed by
 * PlayerID, and AI-controlled players are ignored. After the table is built, Start runs a
 * staggered retroactive pass that force-unlocks world boss achievements for levels already
 * recorded as completed.
 */
using lemon;
using System;
using System.Collections.Generic;
using UnityEngine;
using Action = lemon.Action;
using Event = lemon.Event;

//================================================
// Flat Heroes specific manager class
// that keeps all the achievement definitions
//================================================

namespace flatHeroes
{
    /// <summary>
    /// Owns the achievement table, the on-screen unlock label and the Steam helper. Start builds
    /// all three, so nothing that indexes m_achievements may run before Start.
    /// </summary>
    public class FHAchievementManager : AchievementManager
    {
        /// <summary>
        /// Each value is used as an index into m_achievements through an int cast, so the order of
        /// values is also the order of slots in the array.
        /// </summary>
        public enum AchievementName
        {
            DashAttack,
            DashDashDash,
            DashLevitationDashAttack,
            TripleTriple,
            FloorIsLava,
            KillGhostInACombo,
            KillArrowsAtOnce,
            NinjaSlayer,
            MultiNinjaSlayer,
            OhNo,
            /// <summary>
            /// World1Boss to World10Boss are built with world indexes 0 to 9 and the hero flag
            /// false. The retroactive check looks up these ten entries by name.
            /// </summary>
            World1Boss,
            World2Boss,
            World3Boss,
            World4Boss,
            World5Boss,
            World6Boss,
            World7Boss,
            World8Boss,
            World9Boss,
            World10Boss,
            /// <summary>
            /// HeroWorld1Boss to HeroWorld10Boss reuse world indexes 0 to 9 with the hero flag
            /// true.
            /// </summary>
            HeroWorld1Boss,
            HeroWorld2Boss,
            HeroWorld3Boss,
            HeroWorld4Boss,
            HeroWorld5Boss,
            HeroWorld6Boss,
            HeroWorld7Boss,
            HeroWorld8Boss,
            HeroWorld9Boss,
            HeroWorld10Boss,
            /// <summary>
            /// Each SurvivalRecord entry pairs a leaderboard id with a time threshold. Phases and
            /// Ultimate each carry two entries with different thresholds.
            /// </summary>
            SurvivalRecordEasy,
            SurvivalRecordVertical,
            SurvivalRecordPhasesMeh,
            SurvivalRecordPhases,
            SurvivalRecordMiniVertical,
            SurvivalRecordMultiplayer,
            SurvivalRecordArrows,
            SurvivalRecordUltimate,
            SurvivalRecordUltimatePro,
            SurvivalRecordDaily,
            Shepherd,
            Pacifist,
            UnlockAllModes,
            UnlockAllPalettes,
            CompleteLightWorlds,
            CompleteAllWorlds,
            /// <summary>
            /// Count is not an achievement. It sizes the array, so any new achievement must be
            /// added above it or it gets no slot.
            /// </summary>
            Count
        }

        /// <summary>
        /// Filters used by CheckCondidtion to require a player state at the moment an event or kill
        /// is handled.
        /// </summary>
        public enum PlayerCondition
        {
            /// <summary>
            /// None falls through the switch in CheckCondidtion to the final return true, so it
            /// accepts any state.
            /// </summary>
            None,
            Colliding,
            OnAir,
            Dashing,
            /// <summary>
            /// Count also has no case in the switch and likewise returns true.
            /// </summary>
            Count
        }

        //main message to show when achievements are unlocked
        private AchievementLabel m_unlockMessage;

        //keeps all the achievements in a single array
        private FHAchievement[] m_achievements;

        //backend helper to call the platform api
        private SteamAchievementsHelper m_steamAchievementsManager;

        //================================================================
        // construction time
        //================================================================
        private void Start()
        {
            // Sizing by Count gives one null slot per achievement, and each Add call below fills
            // its slot. This must happen before the retroactive action at the end of Start indexes
            // into the array.
            m_achievements = new FHAchievement[(int)AchievementName.Count];

            // A single struct is refilled for every entry. Because it is a value type, each Add
            // call receives a copy, and overwriting the fields for the next entry does not change
            // achievements already built.
            AchievementInfo achievementInfo = new AchievementInfo();

            achievementInfo.achievementName = AchievementName.DashAttack;
            achievementInfo.apiName = "DashAttack";
            achievementInfo.name = "To hell with circumstances;\nI create opportunities";
            achievementInfo.details = "Perform a \"Dash Attack\" five times in the same play session";
            achievementInfo.value = Achievement.Value.Small;
            // Progress is counted per human player. Five onDashAttack events from the same player
            // unlock it, while events from different players are not pooled.
            AddAchievementCounterEvent(achievementInfo, 5, PlayerMovement.onDashAttack);

            achievementInfo.achievementName = AchievementName.DashDashDash;
            achievementInfo.apiName = "DashDashDash";
            achievementInfo.name = "Be water, my friend";
            achievementInfo.details = "Perform a \"Triple Dash\" five times in the same play session";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementCounterEvent(achievementInfo, 5, PlayerMovement.onTripleDash);

            achievementInfo.achievementName = AchievementName.DashLevitationDashAttack;
            achievementInfo.apiName = "DashLevitationDashAttack";
            achievementInfo.name = "Knowledge will give you\npower, but respect";
            achievementInfo.details = "Perform a Dash - Levitation - Dash Attack";
            achievementInfo.value = Achievement.Value.Small;
            Event[] events1 = { PlayerMovement.onDashLevitation, PlayerMovement.onDashAttack };
            // The two events must arrive in order for one player, with at most 0.5 s between them.
            // For example, levitation at t=10.0 and dash attack at t=10.4 unlocks on the first
            // completed sequence because the counter is 1. A dash attack at t=10.7 resets the
            // sequence instead.
            AddAchievementCounterConsectuiveEvent(achievementInfo, 1, events1, 0.5f);

            achievementInfo.achievementName = AchievementName.FloorIsLava;
            achievementInfo.apiName = "FloorIsLava";
            achievementInfo.name = "Floor is Lava";
            achievementInfo.details = "Don't touch any surface for 10 seconds";
            achievementInfo.value = Achievement.Value.Small;
            // With a counter of 1, the first on10SecsOnAir event from a human player unlocks this
            // entry.
            AddAchievementCounterEvent(achievementInfo, 1, PlayerMovement.on10SecsOnAir);

            achievementInfo.achievementName = AchievementName.TripleTriple;
            achievementInfo.apiName = "TripleTriple";
            achievementInfo.name = "Killing Spree";
            achievementInfo.details = "Perform a \"Triple Kill\" 3 times in the same play session";
            achievementInfo.value = Achievement.Value.Small;
            // The triple-kill event data must carry PlayerStats.PlayerData, because the per-player
            // counter reads the player from it.
            AddAchievementCounterEvent(achievementInfo, 3, MultikillListener.onTripleKill);

            achievementInfo.achievementName = AchievementName.KillGhostInACombo;
            achievementInfo.apiName = "KillGhostInACombo";
            achievementInfo.name = "Bubble Party";
            achievementInfo.details = "Kill 100 bubbles in a combo";
            achievementInfo.value = Achievement.Value.Small;
            // Uses the overload without a player condition. The enemy type and combo size are
            // passed straight to AchievementKillEnemyCombo.
            AddAchievementEnemyCombo(achievementInfo, Enemy.Type.Ghost, 100);

            achievementInfo.achievementName = AchievementName.KillArrowsAtOnce;
            achievementInfo.apiName = "KillArrowsAtOnce";
            achievementInfo.name = "Crash";
            achievementInfo.details = "Kill 30 arrows with a single attack";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementEnemyCombo(achievementInfo, Enemy.Type.Missle, 30);

            achievementInfo.achievementName = AchievementName.NinjaSlayer;
            achievementInfo.apiName = "NinjaSlayer";
            achievementInfo.name = "Air Slash";
            achievementInfo.details = "Kill a tracer while on air";
            achievementInfo.value = Achievement.Value.Small;
            // A single kill of the Ninja type counts only if the killing player is not colliding
            // when it is handled, since OnAir is the negation of IsColliding.
            AddAchievementEnemyKill(achievementInfo, Enemy.Type.Ninja, PlayerCondition.OnAir);

            achievementInfo.achievementName = AchievementName.MultiNinjaSlayer;
            achievementInfo.apiName = "MultiNinjaSlayer";
            achievementInfo.name = "Ambush";
            achievementInfo.details = "Kill 4 tracers in a single attack";
            achievementInfo.value = Achievement.Value.Small;
            // The value 5 is passed as the combo count exactly as given.
            AddAchievementEnemyCombo(achievementInfo, Enemy.Type.Ninja, 5);

            achievementInfo.achievementName = AchievementName.OhNo;
            achievementInfo.apiName = "OhNo";
            achievementInfo.name = "oh no";
            achievementInfo.details = "Use the Super Bomb against the hero arrows";
            achievementInfo.value = Achievement.Value.Small;
            // AchievementOnEvent subscribes Unlock directly, so the first raise of
            // onOhNoAchievement unlocks it with no player or AI checks.
            AddAchievementOnEvent(achievementInfo, SuperBomb.onOhNoAchievement);

            //-----------------------------------------
            FHAchievement achievement;

            // The boss achievements are built directly rather than through AchievementInfo. The
            // arguments are manager, world index, hero flag, value, api name, display name and
            // details.
            achievement = new AchievementWavesBossBeaten(this, 0, false, Achievement.Value.Medium, "Boss1Beaten", "Dash Crash", "Hola");
            AddAchievement(AchievementName.World1Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 1, false, Achievement.Value.Medium, "Boss2Beaten", "Snake Eyes", "Hola");
            AddAchievement(AchievementName.World2Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 2, false, Achievement.Value.Medium, "Boss3Beaten", "The King of Flat", "Hola");
            AddAchievement(AchievementName.World3Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 3, false, Achievement.Value.Medium, "Boss4Beaten", "Hit that Ball", "Hola");
            AddAchievement(AchievementName.World4Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 4, false, Achievement.Value.Medium, "Boss5Beaten", "Eat that Apple", "Hola");
            AddAchievement(AchievementName.World5Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 5, false, Achievement.Value.Medium, "Boss6Beaten", "Tornado Chaser", "Hola");
            AddAchievement(AchievementName.World6Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 6, false, Achievement.Value.Medium, "Boss7Beaten", "The Bomb", "Hola");
            AddAchievement(AchievementName.World7Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 7, false, Achievement.Value.Medium, "Boss8Beaten", "The Colossus", "Hola");
            AddAchievement(AchievementName.World8Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 8, false, Achievement.Value.Medium, "Boss9Beaten", "Pim Pam Pum", "Hola");
            AddAchievement(AchievementName.World9Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 9, false, Achievement.Value.Medium, "Boss10Beaten", "Thief", "Hola");
            AddAchievement(AchievementName.World10Boss, achievement);

            // Same ten worlds as above with the hero flag set to true. Only the non-hero entries
            // are covered by the retroactive check.
            achievement = new AchievementWavesBossBeaten(this, 0, true, Achievement.Value.Medium, "DarkBoss1Beaten", "Dash Crash - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld1Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 1, true, Achievement.Value.Medium, "DarkBoss2Beaten", "Snake Eyes - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld2Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 2, true, Achievement.Value.Medium, "DarkBoss3Beaten", "The King of Flat - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld3Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 3, true, Achievement.Value.Medium, "DarkBoss4Beaten", "Hit that Ball - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld4Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 4, true, Achievement.Value.Medium, "DarkBoss5Beaten", "Eat that Apple - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld5Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 5, true, Achievement.Value.Medium, "DarkBoss6Beaten", "Tornado Chaser - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld6Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 6, true, Achievement.Value.Medium, "DarkBoss7Beaten", "The Bomb - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld7Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 7, true, Achievement.Value.Medium, "DarkBoss8Beaten", "The Colossus - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld8Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 8, true, Achievement.Value.Medium, "DarkBoss9Beaten", "Pim Pam Pum - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld9Boss, achievement);
            achievement = new AchievementWavesBossBeaten(this, 9, true, Achievement.Value.Medium, "DarkBoss10Beaten", "Thief - Hero edition", "Hola");
            AddAchievement(AchievementName.HeroWorld10Boss, achievement);
            
            achievementInfo.achievementName = AchievementName.SurvivalRecordEasy;
            achievementInfo.apiName = "SurvivalRecordEasy";
            achievementInfo.name = "Quite the hero";
            achievementInfo.details = "Survive longer than 4 minutes on mix survival";
            achievementInfo.value = Achievement.Value.Small;
            // The threshold is compared with SurvivalTimeData.time using >=. This entry unlocks on
            // the first survival tick for the Easy leaderboard that reports 240 or more.
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Easy, 240);

            achievementInfo.achievementName = AchievementName.SurvivalRecordVertical;
            achievementInfo.apiName = "SurvivalRecordVertical";
            achievementInfo.name = "Vertigo";
            achievementInfo.details = "Survive longer than 2 minutes on vertical survival";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Vertical, 120);

            achievementInfo.achievementName = AchievementName.SurvivalRecordPhasesMeh;
            achievementInfo.apiName = "SurvivalRecordPhasesMeh";
            achievementInfo.name = "Apprentice";
            achievementInfo.details = "Survive longer than 1:50 minutes on phases survival";
            achievementInfo.value = Achievement.Value.Small;
            // Two entries share the Phases leaderboard, at 110 and 210. Each holds its own
            // subscription, so a reported time of 150 unlocks only this one.
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Phases, 110);

            achievementInfo.achievementName = AchievementName.SurvivalRecordPhases;
            achievementInfo.apiName = "SurvivalRecordPhases";
            achievementInfo.name = "Warrior Trials";
            achievementInfo.details = "Survive longer than 3:30 minutes on phases survival";
            achievementInfo.value = Achievement.Value.Small;
            // This is the stricter Phases threshold. At 210 or more, both Phases entries unlock on
            // the same tick if neither has unlocked yet.
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Phases, 210);

            achievementInfo.achievementName = AchievementName.SurvivalRecordMiniVertical;
            achievementInfo.apiName = "SurvivalRecordMiniVertical";
            achievementInfo.name = "Lone Wolf";
            achievementInfo.details = "Survive longer than 90 seconds on solo survival";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.MiniVertical, 90);

            achievementInfo.achievementName = AchievementName.SurvivalRecordMultiplayer;
            achievementInfo.apiName = "SurvivalRecordMultiplayer";
            achievementInfo.name = "Persistence";
            achievementInfo.details = "Survive longer than 2 minutes on steep survival";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Multiplayer, 120);

            achievementInfo.achievementName = AchievementName.SurvivalRecordArrows;
            achievementInfo.apiName = "SurvivalRecordArrows";
            achievementInfo.name = "Yondu";
            achievementInfo.details = "Survive longer than 90 seconds on arrows survival";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Arrows, 90);

            achievementInfo.achievementName = AchievementName.SurvivalRecordUltimate;
            achievementInfo.apiName = "SurvivalRecordUltimate";
            achievementInfo.name = "Survivor";
            achievementInfo.details = "Survive longer than 60 seconds on ultimate survival";
            achievementInfo.value = Achievement.Value.Small;
            // Ultimate also carries two thresholds, 60 here and 180 in the next entry, and each is
            // checked separately.
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Ultimate, 60);

            achievementInfo.achievementName = AchievementName.SurvivalRecordUltimatePro;
            achievementInfo.apiName = "SurvivalRecordUltimatePro";
            achievementInfo.name = "Ultimate Survivor";
            achievementInfo.details = "Survive longer than 3 minutes on ultimate survival";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Ultimate, 180);

            achievementInfo.achievementName = AchievementName.SurvivalRecordDaily;
            achievementInfo.apiName = "SurvivalRecordDaily";
            achievementInfo.name = "Dear Diary";
            achievementInfo.details = "Survive longer than 2 minutes on daily survival";
            achievementInfo.value = Achievement.Value.Small;
            AddAchievementSurvivalTime(achievementInfo, OnlineLeaderboards.LeaderboardId.Daily, 120);

            achievementInfo.achievementName = AchievementName.Pacifist;
            achievementInfo.apiName = "Pacifist";
            achievementInfo.name = "Pacifist";
            achievementInfo.details = "Survive 60 seconds on arrows survival without attacking";
            achievementInfo.value = Achievement.Value.Small;
            // Reuses the Arrows leaderboard id that SurvivalRecordArrows uses. The no-attack rule
            // lives in AchievementSurvivalWithoutAttacking, which receives the id and the 60.
            AddAchievementSurviveWithoutAttacking(achievementInfo, OnlineLeaderboards.LeaderboardId.Arrows, 60);

            achievementInfo.achievementName = AchievementName.Shepherd;
            achievementInfo.apiName = "Shepherd";
            achievementInfo.name = "Shepherd";
            achievementInfo.details = "Keep at least 1 arrow alive for the first 30 seconds on solo";
            achievementInfo.value = Achievement.Value.Small;
            // Passes the solo leaderboard, the Missle enemy type and 30 to
            // AchievementSurvivalIsEnemyTypeAlive.
            AddAchievementSurvivalIsEnemyTypeAlive(achievementInfo, OnlineLeaderboards.LeaderboardId.MiniVertical, Enemy.Type.Missle, 30);

            //-----------------------------------------
            FHAchievement achievementLight = new AchievementUniverseComplete(this, false, Achievement.Value.Medium, "CompleteLightWorlds", "Path of the Hero", "Complete all regular levels");
            // The two universe entries differ only in the boolean, false here and true for
            // CompleteAllWorlds.
            AddAchievement(AchievementName.CompleteLightWorlds, achievementLight);
            FHAchievement achievementComplete = new AchievementUniverseComplete(this, true, Achievement.Value.Medium, "CompleteAllWorlds", "Flat Hero", "Complete all levels");
            AddAchievement(AchievementName.CompleteAllWorlds, achievementComplete);

            // These two entries are the only ones built with Value.Big. The FHAchievement base
            // constructor forwards Value.Small whatever is passed in.
            FHAchievement achievementUnlock = new AchievementUnlockAllModes(this, Achievement.Value.Big, "UnlockAllModes", "Explorer", "Unlock All Modes");
            AddAchievement(AchievementName.UnlockAllModes, achievementUnlock);
            FHAchievement achievementSkins = new AchievementUnlockAllPalettes(this, Achievement.Value.Big, "UnlockAllPalettes", "Colorful", "Unlock All Palettes");
            AddAchievement(AchievementName.UnlockAllPalettes, achievementSkins);

            //generating message
            m_unlockMessage = AchievementLabel.GenerateGameObject(FontType.CorbertMedium);
            // Camera.main must exist when Start runs. Position and scale are set after
            // reparenting, so they are relative to the camera and the label moves with it.
            m_unlockMessage.transform.SetParentAndReset(Camera.main.transform);
            m_unlockMessage.transform.localPosition = new Vector3(-0.389f, -0.52f, 2.41f);
            m_unlockMessage.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            // The label is created hidden.
            m_unlockMessage.gameObject.SetActive(false);

            //steam manager for api calls
            m_steamAchievementsManager = new SteamAchievementsHelper();

            //check achievements that may been unlocked previously
            GenerateCheckAchievementsRetroactivelyAction().Execute();
        }

        //================================================================
        // AUX method to generate a lemon Action to check back in the
        // coopwaves for achievements that may have been unlocked without
        // effectivelly count as an achievement, like that arbitrary
        // achievement that you will won long a time ago.
        // Mostlly useful in dev builds where saves have been made
        // and during update that introduced adding new achievements
        // to the build
        //================================================================
        public Action GenerateCheckAchievementsRetroactivelyAction()
        {
            // Each queued unlock carries its own delay, so the unlocks fire one after another and
            // not all at once.
            ActionParallelList list = new ActionParallelList();

            // Game.coopWaves must already hold the saved progress, or no world passes the checks
            // below.
            CoopWaves coopWaves = Game.coopWaves;

            // Asks coopWaves about world index 0 with a second argument of 15. The same pair of
            // arguments is used for worlds 0 to 9.
            if (coopWaves.IsLevelCompleted(0, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World1Boss].ForceUnlock), 0.0f);

            if (coopWaves.IsLevelCompleted(1, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World2Boss].ForceUnlock), 0.5f);

            if (coopWaves.IsLevelCompleted(2, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World3Boss].ForceUnlock), 1.0f);

            if (coopWaves.IsLevelCompleted(3, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World4Boss].ForceUnlock), 1.5f);

            if (coopWaves.IsLevelCompleted(4, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World5Boss].ForceUnlock), 2.0f);

            if (coopWaves.IsLevelCompleted(5, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World6Boss].ForceUnlock), 2.5f);

            if (coopWaves.IsLevelCompleted(6, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World7Boss].ForceUnlock), 3.0f);

            if (coopWaves.IsLevelCompleted(7, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World8Boss].ForceUnlock), 3.5f);

            if (coopWaves.IsLevelCompleted(8, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World9Boss].ForceUnlock), 4.0f);

            if (coopWaves.IsLevelCompleted(9, 15))
                list.AddWithDelay(new DelegateAction(m_achievements[(int)AchievementName.World10Boss].ForceUnlock), 4.5f);

            // The action is returned without running; Start runs it right away. Running it again
            // is harmless for entries already unlocked, because ForceUnlock returns early.
            return list;
        }

        //================================================================
        // Action to show an unlocked achievement
        //================================================================
        protected override void ShowUnlockMessage(Achievement achievement)
        {
            //Calling platform API
            m_steamAchievementsManager.UnlockAchievement(achievement.apiName);
        }

        //================================================================
        // method to check some common conditions
        // that may be used to trigger achievements
        //================================================================
        public static bool CheckCondidtion(PlayerCondition condition, PlayerStats player)
        {
            // A missing player passes every condition, so callers with no player are never
            // filtered out.
            if (player == null)
                return true;

            switch (condition)
            {
                case PlayerCondition.Colliding:
                    // Colliding is read directly from the player's movement component.
                    return player.c_playerMovement.IsColliding();

                case PlayerCondition.Dashing:
                    // Any dash progress above zero counts as dashing, and a value of exactly 0.0
                    // does not.
                    return (player.c_playerMovement.GetDashProgress() > 0.0f);

                case PlayerCondition.OnAir:
                    // OnAir is defined only as not colliding, so any state without contact counts,
                    // whether the player is jumping, falling or dashing.
                    return !player.c_playerMovement.IsColliding();
            }

            // Reached by None, Count and any unlisted value.
            return true;
        }

        //================================================================
        private void AddAchievement(AchievementName achievementName, FHAchievement achievement)
        {
            // Writes the slot for the given name. A second call with the same name replaces the
            // earlier object, but the replaced object keeps any event subscriptions its
            // constructor made.
            m_achievements[(int)achievementName] = achievement;
        }

        //================================================================
        private void AddAchievementWorldComplete(AchievementInfo info, int worldIndex, bool darkWorld)
        {
            // Builds a world-complete achievement from the info copy plus a world index and the
            // hero flag, and stores it in the slot named by info.
            m_achievements[(int)info.achievementName] = new AchievementWavesWorldComplete(
                this,
                worldIndex,
                darkWorld,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementCounterEvent(AchievementInfo info, int counter, Event eventTrigger)
        {
            // Uses the per-player counter class, so AI players are skipped and each human player
            // counts separately toward the target.
            m_achievements[(int)info.achievementName] = new AchievementOnPlayerEventCounter(
                this,
                eventTrigger,
                counter,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementCounterConsectuiveEvent(AchievementInfo info, int counter, Event[] eventTriggers, float minTime)
        {
            // The same array is stored and subscribed element by element, and its order sets the
            // required event order. minTime is the longest gap allowed between matched events.
            m_achievements[(int)info.achievementName] = new AchievementOnPlayerConsectutiveEventCounter(
                this,
                eventTriggers,
                counter,
                minTime,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementSurvivalTime(AchievementInfo info, OnlineLeaderboards.LeaderboardId leaderboardId, int time)
        {
            // All survival-time entries listen to the same survival tick event and filter by
            // leaderboard id themselves.
            m_achievements[(int)info.achievementName] = new AchievementSurvivalTime(
                this,
                leaderboardId,
                time,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementSurviveWithoutAttacking(AchievementInfo info, OnlineLeaderboards.LeaderboardId leaderboardId, int time)
        {
            // Passes the leaderboard and time through to the no-attack survival class unchanged.
            m_achievements[(int)info.achievementName] = new AchievementSurvivalWithoutAttacking(
                this,
                leaderboardId,
                time,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementSurvivalIsEnemyTypeAlive(AchievementInfo info, OnlineLeaderboards.LeaderboardId leaderboardId, Enemy.Type enemyType, int time)
        {
            // Adds the enemy type to the survival arguments.
            m_achievements[(int)info.achievementName] = new AchievementSurvivalIsEnemyTypeAlive(
                this,
                leaderboardId,
                enemyType,
                time,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementEnemyCombo(AchievementInfo info, Enemy.Type type, int comboCount)
        {
            // This overload leaves the combo achievement's playerCondition at whatever default the
            // class sets.
            m_achievements[(int)info.achievementName] = new AchievementKillEnemyCombo(
                this,
                comboCount,
                type,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private void AddAchievementEnemyCombo(AchievementInfo info, Enemy.Type type, int comboCount, PlayerCondition playerCondition)
        {
            // This overload builds the same combo achievement and then sets a player condition on
            // it before storing it.
            AchievementKillEnemyCombo achievement = new AchievementKillEnemyCombo(
                this,
                comboCount,
                type,
                info.value,
                info.apiName,
                info.name,
                info.details);

            // The condition is set after construction, so only events handled after this
            // assignment see it.
            achievement.playerCondition = playerCondition;

            m_achievements[(int)info.achievementName] = achievement;
        }

        //================================================================
        private void AddAchievementEnemyKill(AchievementInfo info, Enemy.Type type, PlayerCondition playerCondition)
        {
            // The constructor takes no count, and the type plus playerCondition decide which
            // single kill qualifies.
            AchievementKillEnemyKill achievement = new AchievementKillEnemyKill(
                this,
                type,
                info.value,
                info.apiName,
                info.name,
                info.details);

            // Set before the object is stored and before Start returns.
            achievement.playerCondition = playerCondition;

            m_achievements[(int)info.achievementName] = achievement;
        }

        //================================================================
        private void AddAchievementOnEvent(AchievementInfo info, Event eventTrigger)
        {
            // Stores an achievement that unlocks on the first raise of the given event.
            m_achievements[(int)info.achievementName] = new AchievementOnEvent(
                this,
                eventTrigger,
                info.value,
                info.apiName,
                info.name,
                info.details);
        }

        //================================================================
        private struct AchievementInfo
        {
            /// <summary>
            /// Selects the m_achievements slot that each Add helper writes.
            /// </summary>
            public AchievementName achievementName;
            /// <summary>
            /// Passed on as the achievement's apiName, which ShowUnlockMessage sends to the Steam
            /// helper.
            /// </summary>
            public String apiName;
            public String name;
            public String details;
            /// <summary>
            /// Carried to the constructors, but the FHAchievement base passes Value.Small
            /// regardless.
            /// </summary>
            public Achievement.Value value;
        }
    }

    //================================================================
    //================================================================
    //================================================================
    //================================================================
    public abstract class FHAchievement : Achievement
    {
        //================================================================

        //================================================================
        public FHAchievement(AchievementManager manager, Achievement.Value value, String apiName, String name, String details) : 
                                base(manager, Achievement.Value.Small, apiName, name, details)
        {
        }

        //================================================================
        public void ForceUnlock()
        {
            // Guards against unlocking twice. The retroactive pass runs on every Start and may
            // target achievements already unlocked through play.
            if (unlocked)
                return;

            // Goes through the same Unlock as event-driven unlocks, so a forced unlock is handled
            // like any other.
            Unlock();
        }
    }


    //================================================================
    //================================================================
    //================================================================
    //================================================================
    public class AchievementOnEvent : FHAchievement
    {
        //================================================================

        //================================================================
        public AchievementOnEvent(AchievementManager manager, Event trigger, Achievement.Value value, String apiName, String name, String details) :
            base(manager, Achievement.Value.Small, apiName, name, details)
        {
            // The subscription lasts as long as the event keeps it. The first raise unlocks, and
            // the base Unlock is reached again on later raises.
            trigger.Subscribe(Unlock);
        }
    }

    //================================================================
    //================================================================
    //================================================================
    //================================================================
    public class AchievementOnEventCounter : FHAchievement
    {
        /// <summary>
        /// Counts down from numTimes and is shared across all players and AI, unlike the per-player
        /// classes below.
        /// </summary>
        private int counter;

        //================================================================

        //================================================================
        public AchievementOnEventCounter(AchievementManager manager, Event trigger, int numTimes, Achievement.Value value, String apiName, String name, String details) :
            base(manager, Achievement.Value.Small, apiName, name, details)
        {
            // Holds the number of events still needed.
            counter = numTimes;

            // Subscribed once at construction, so every later raise of the trigger is counted.
            trigger.Subscribe(OnEvent);
        }

        //================================================================
        private void OnEvent(Event lemonEvent)
        {
            // After unlocking, events are ignored and the counter stops moving.
            if (unlocked)
                return;

            // Decrements on every event, whoever raised it.
            counter--;

            // Unlocks only on the decrement that lands exactly on 0. For example, numTimes 3
            // unlocks on the third event.
            if (counter == 0)
            {
                // Reached at most once, because later events stop at the unlocked check.
                Unlock();
            }
        }
    }

    //================================================================
    //================================================================
    //================================================================
    //================================================================
    public class AchievementOnPlayerEventCounter : FHAchievement
    {
        /// <summary>
        /// Remaining count per player. An entry is created lazily on that player's first qualifying
        /// event.
        /// </summary>
        private Dictionary<PlayerID, int> m_counters;
        /// <summary>
        /// Start value copied into each new player entry.
        /// </summary>
        private int m_initialValue;

        /// <summary>
        /// Defaults to None, which CheckCondidtion always accepts, so no player state is required
        /// unless this field is changed.
        /// </summary>
        public FHAchievementManager.PlayerCondition playerCondition = FHAchievementManager.PlayerCondition.None;

        //================================================================

        //================================================================
        public AchievementOnPlayerEventCounter(AchievementManager manager, Event trigger, int numTimes, Achievement.Value value, String apiName, String name, String details) :
            base(manager, Achievement.Value.Small, apiName, name, details)
        {
            // The dictionary lives as long as this achievement object, so progress is not reset
            // between matches handled by the same object.
            m_counters = new Dictionary<PlayerID, int>();
            m_initialValue = numTimes;

            // Subscribed once. The handler casts each event's data to PlayerStats.PlayerData.
            trigger.Subscribe(OnEvent);
        }

        //================================================================
        private void OnEvent(Event lemonEvent)
        {
            // Skips all work once unlocked, so counters are frozen after the first player reaches
            // zero.
            if (unlocked)
                return;

            // The event data must be PlayerStats.PlayerData; other data yields null here and fails
            // on the .player access.
            PlayerStats player = (lemonEvent.data as PlayerStats.PlayerData).player;

            // AI-controlled players never advance any counter.
            if (player.c_playerController.IsAI())
                return;

            // The condition is checked at the moment the event is handled, not when the action
            // started.
            if (!FHAchievementManager.CheckCondidtion(playerCondition, player))
                return;

            // Progress is keyed by PlayerID, so two human players count separately.
            PlayerID playerId = player.playerID;

            if (!m_counters.ContainsKey(playerId))
            {
                // Seeded with the full target so the decrement below is this player's first count.
                m_counters.Add(playerId, m_initialValue);
            }

            // Pre-decrement through the indexer writes the new value back. With a target of 5, the
            // counts run 4, 3, 2, 1, 0.
            int counter = --m_counters[playerId];

            // Unlocks when this player's own count reaches exactly 0.
            if (counter == 0)
            {
                // Unlock is shared by all players, so the first human player to reach zero unlocks
                // it for everyone.
                Unlock();
            }
        }
    }

    //================================================================
    //================================================================
    //================================================================
    //================================================================
    public class AchievementOnPlayerConsectutiveEventCounter : FHAchievement
    {
        /// <summary>
        /// Number of full sequences still needed per player, created when a player first completes
        /// the whole sequence.
        /// </summary>
        private Dictionary<PlayerID, int> m_counters;
        /// <summary>
        /// Number of full sequences required, copied into each new player entry.
        /// </summary>
        private int m_initialValue;
        /// <summary>
        /// Despite its name, it is used as the longest allowed gap in seconds between matched
        /// events before progress resets.
        /// </summary>
        private float m_minTime;
        /// <summary>
        /// Ordered sequence of events. The same instance is compared by reference against incoming
        /// events.
        /// </summary>
        private Event[] m_events;
        /// <summary>
        /// Index into m_events of the next event each player must raise.
        /// </summary>
        private Dictionary<PlayerID, int> m_waitingForEvent;
        /// <summary>
        /// Time of the last matched event per player, or of the first event ever seen from that
        /// player.
        /// </summary>
        private Dictionary<PlayerID, float> m_timeLastEvent;

        /// <summary>
        /// Defaults to None, so no player state is checked unless the field is set.
        /// </summary>
        public FHAchievementManager.PlayerCondition playerCondition = FHAchievementManager.PlayerCondition.None;

        //================================================================

        //================================================================
        public AchievementOnPlayerConsectutiveEventCounter(AchievementManager manager, Event[] triggerList, int numTimes, float minTime, Achievement.Value value, String apiName, String name, String details) :
            base(manager, Achievement.Value.Small, apiName, name, details)
        {
            m_counters = new Dictionary<PlayerID, int>();
            m_waitingForEvent = new Dictionary<PlayerID, int>();
            m_timeLastEvent = new Dictionary<PlayerID, float>();
            m_initialValue = numTimes;
            m_minTime = minTime;
            m_events = triggerList;

            // One handler serves every event in the sequence, and it tells them apart by comparing
            // the raised Event instance against m_events.
            for (int i = 0; i < m_events.Length; ++i)
            {
                m_events[i].Subscribe(OnEvent);
            }
        }

        //================================================================
        private void OnEvent(Event lemonEvent)
        {
            // Once unlocked, no more sequence tracking happens.
            if (unlocked)
                return;
            
            // Each event in the sequence must carry PlayerStats.PlayerData.
            PlayerStats player = (lemonEvent.data as PlayerStats.PlayerData).player;

            // AI players are excluded, as in the per-player counter.
            if (player.c_playerController.IsAI())
                return;

            // The condition is applied to every step, not only to the last one.
            if (!FHAchievementManager.CheckCondidtion(playerCondition, player))
                return;

            PlayerID playerId = player.playerID;

            if (!m_waitingForEvent.ContainsKey(playerId))
            {
                // A new player starts waiting for the first event of the sequence.
                m_waitingForEvent.Add(playerId, 0);
            }

            //handling over time limitation
            if (!m_timeLastEvent.ContainsKey(playerId))
            {
                // The first event from a player records the time even if it is not the awaited
                // one, which starts the gap clock.
                m_timeLastEvent.Add(playerId, Time.time);
            }
            else
            {
                // Gap since the last matched step. With a 0.5 s limit, 10.0 to 10.4 keeps progress
                // and 10.0 to 10.7 resets it.
                float deltaTime = Time.time - m_timeLastEvent[playerId];
                if (deltaTime > m_minTime)
                {
                    // A timeout resets progress before matching, so the current event can still
                    // begin a new sequence at index 0.
                    m_waitingForEvent[playerId] = 0;
                }
            }

            //execution
            if (m_events[m_waitingForEvent[playerId]] == lemonEvent)
            {
                // Only a matching event refreshes the time. An unrelated event within the window
                // neither advances nor resets progress.
                m_timeLastEvent[playerId] = Time.time;

                // Advances to the next index. Reaching the array length means the whole sequence
                // was completed.
                if (++m_waitingForEvent[playerId] >= m_events.Length)
                {
                    // Resets so the next sequence starts from the first event.
                    m_waitingForEvent[playerId] = 0;

                    if (!m_counters.ContainsKey(playerId))
                    {
                        // The per-player count is seeded on the first completed sequence, not on
                        // the first event.
                        m_counters.Add(playerId, m_initialValue);
                    }

                    // With a target of 1, the first completed sequence takes the count from 1 to
                    // 0.
                    int counter = --m_counters[playerId];

                    if (counter == 0)
                    {
                        // Shared unlock, reached by the first human player to finish the required
                        // number of sequences.
                        Unlock();
                    }
                }
            }
            else
            {
                int index = m_waitingForEvent[playerId];
                if (index >= 0 && m_events[index] == lemonEvent)
                {
                    m_timeLastEvent[playerId] = Time.time;
                }
            }
        }
    }

    //================================================================
    //================================================================
    //================================================================
    //================================================================
    public class AchievementSurvivalTime : FHAchievement
    {
        /// <summary>
        /// Threshold compared with &gt;= against the reported survival time.
        /// </summary>
        private int m_time;
        /// <summary>
        /// Only ticks reported for this leaderboard count.
        /// </summary>
        private OnlineLeaderboards.LeaderboardId m_leaderboardId;

        //================================================================

        //================================================================
        public AchievementSurvivalTime(AchievementManager manager, OnlineLeaderboards.LeaderboardId leaderboardId, int time, Achievement.Value value, String apiName, String name, String details) :
            base(manager, Achievement.Value.Small, apiName, name, details)
        {
            // Stored exactly as given by the manager, for example 240 for the Easy entry.
            m_time = time;
            m_leaderboardId = leaderboardId;

            // Every survival-time achievement subscribes to this same event, and each one filters
            // the ticks for itself.
            ChallengeMode.survivalTimePassed5Secs.Subscribe(OnEvent);
        }

        //================================================================
        private void OnEvent(Event lemonEvent)
        {
            // Once unlocked, later ticks are ignored.
            if (unlocked)
                return;

            // A direct cast is used, so the event data must be exactly a SurvivalTimeData.
            ChallengeMode.SurvivalTimeData data = (ChallengeMode.SurvivalTimeData)lemonEvent.data;

            // Both the leaderboard and the time must match. A tick of 120 on Vertical unlocks
            // SurvivalRecordVertical but not SurvivalRecordDaily, which also uses 120.
            if (data.leaderboardId == m_leaderboardId && data.time >= m_time)
            {
                // The time is compared on each tick, so the unlock happens on the first tick at or
                // past the threshold, not exactly at it.
                Unlock();
            }
        }
    }
}
