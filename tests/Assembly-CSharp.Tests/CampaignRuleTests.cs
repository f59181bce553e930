/*
 * Checks the single-player campaign rules against the game's own data. It checks that a scenario's
 * conditions must all hold, and that a user's completed list decides the current character and
 * scenario. It also checks that mission settings populate as expected, that a user survives a save
 * to PlayerPrefs and a reload, and that every scenario has its localized text and the right
 * achievements. Several tests build their user through UserWith, which overwrites the static
 * DoomstarUser.me, so each of those tests resets that shared global before using it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class CampaignRuleTests
    {
        /// <summary>
        /// Replaces the shared DoomstarUser.me with a fresh user whose completed list holds the
        /// given ids in the order given, so any code reading the static user sees this progress;
        /// with no arguments the list stays empty.
        /// </summary>
        static DoomstarUser UserWith(params int[] completed)
        {
            DoomstarUser.me = new DoomstarUser();
            DoomstarUser.me.completedScenarios.AddRange(completed);
            return DoomstarUser.me;
        }

        /// <summary>
        /// A condition that is met once the given scenario id is in the user's completed list, as
        /// the next test shows.
        /// </summary>
        static Condition Completed(int id) { return new Condition { type = Condition.Type.COMPLETED_SCENARIO, int1 = id }; }

        [Fact]
        public void ConditionsAllMustBeMet()
        {
            // The user has finished only ADMIRAL_A, so a list that also needs ADMIRAL_B fails.
            var user = UserWith(ScenarioIDs.ADMIRAL_A);
            // An empty condition list counts as met.
            Assert.True(Condition.HasMetConditions(user, new List<Condition>()));
            Assert.True(Condition.HasMetConditions(user, new List<Condition> { Completed(ScenarioIDs.ADMIRAL_A) }));
            var mixed = new List<Condition> { Completed(ScenarioIDs.ADMIRAL_A), Completed(ScenarioIDs.ADMIRAL_B) };
            Assert.False(Condition.HasMetConditions(user, mixed));
            // GetUnmetConditions returns only the failing entries: here exactly one, the one for
            // ADMIRAL_B.
            Assert.Equal(ScenarioIDs.ADMIRAL_B, Assert.Single(Condition.GetUnmetConditions(user, mixed)).int1);
            Assert.Equal("Defeat The Admiral", mixed[1].GetText());
        }

        [Theory]
        [InlineData(new int[0], AI.Character.Admiral, 0)]
        [InlineData(new[] { 0, 1, 2, 3, 20, 21, 10, 11, 30, 31, 32 }, AI.Character.Daniel, 32)]
        public void CurrentCharacterAndScenarioFollowProgress(int[] completed, AI.Character character, int scenarioId)
        {
            var user = UserWith(completed);
            Assert.Equal(character, user.GetCurrentCharacter());
            Assert.Equal(scenarioId, user.GetCurrentScenario().id);
        }

        [Fact]
        public void PopulateKeepsAMissionsOwnSettingsAndFillsAModeMissionOnce()
        {
            var custom = Scenario.GetScenarioById(ScenarioIDs.ADMIRAL_C).gameSettings;
            custom.Populate();
            // Read in order: width 9, length 7, nine ships per side, two neutral entities, player
            // one's start rows 4 to 6 and player two's rows 1 to 3.
            Assert.Equal(new[] { 9, 7, 9, 9, 2, 4, 6, 1, 3 }, new[] { custom.boardWidth, custom.boardLength, custom.p1StartingEntities.Count,
                custom.p2StartingEntities.Count, custom.neutralBoardEntities.Count, custom.p1StartingBounds.minY, custom.p1StartingBounds.maxY,
                custom.p2StartingBounds.minY, custom.p2StartingBounds.maxY });

            // DANIEL_A is filled in by Populate; calling it twice checks that the second call adds
            // nothing, because the fleet counts below would otherwise be doubled.
            var intro = Scenario.GetScenarioById(ScenarioIDs.DANIEL_A).gameSettings;
            intro.Populate();
            intro.Populate();
            // Width 13, length 9, nineteen ships a side and four neutral entities.
            Assert.Equal(new[] { 13, 9, 19, 19, 4 }, new[] { intro.boardWidth, intro.boardLength, intro.p1StartingEntities.Count,
                intro.p2StartingEntities.Count, intro.neutralBoardEntities.Count });
        }

        [Fact]
        public void UserRoundTripsThroughPlayerPrefs()
        {
            Scene.Start();
            var user = DoomstarUser.me;
            user.Login("ann@example.com", "Ann", "secret", 7, "hash");
            user.CompleteScenario(ScenarioIDs.ADMIRAL_A);
            user.CompleteScenario(ScenarioIDs.ADMIRAL_B);
            // Completing ADMIRAL_A a second time must not add a duplicate, because the loaded list
            // later holds each id once.
            user.CompleteScenario(ScenarioIDs.ADMIRAL_A);
            PlayerPrefs.Reload();
            // The user is read back from the myDoomstarUser key, and the password given to Login
            // must not appear in that saved string.
            string saved = PlayerPrefs.GetString("myDoomstarUser", "");
            Assert.DoesNotContain("secret", saved);

            // The target starts with DANIEL_C completed, so the check below shows that
            // PopulateFromJSON replaces the completed list instead of adding to it.
            var loaded = UserWith(ScenarioIDs.DANIEL_C);
            loaded.PopulateFromJSON(new JSONWrapper(saved));
            Assert.Equal(new[] { ScenarioIDs.ADMIRAL_A, ScenarioIDs.ADMIRAL_B }, loaded.completedScenarios);
            Assert.Equal(new object[] { 7, "Ann", "ann@example.com", "hash" }, new object[] { loaded.id, loaded.name, loaded.email, loaded.sessionHash });
        }

        [Fact]
        public void EveryMissionHasItsTermsAndTheLastOfEachCharacterItsAchievement()
        {
            // A term that Get returns unchanged is treated as untranslated, for each scenario's
            // title, intro and briefing.
            foreach (var scenario in Scenario.scenarios)
                foreach (var term in new[] { scenario.titleText, scenario.introText, scenario.briefingText })
                    Assert.NotEqual(term, I2.Loc.ScriptLocalization.Get(term));
            // Every character must have non-empty text for every Lexicon text type.
            foreach (AI.Character character in EnumUtil.GetValues<AI.Character>())
                foreach (Lexicon.CharacterTextType type in EnumUtil.GetValues<Lexicon.CharacterTextType>())
                    Assert.NotEmpty(Lexicon.GetCharacterText(type, character));

            // Exactly four scenarios carry triggers, and each has a single WIN trigger whose int1,
            // read as an AchievementID, has the same name as that scenario's ScenarioIDs constant.
            var achieved = Scenario.scenarios.Where(s => s.triggers.Count > 0).ToList();
            Assert.Equal(4, achieved.Count);
            foreach (var scenario in achieved)
            {
                var trigger = Assert.Single(scenario.triggers);
                Assert.Equal(Trigger.Type.WIN, trigger.type);
                // Reflection finds the ScenarioIDs field whose value equals this scenario's id;
                // First throws if no field matches.
                var idName = typeof(ScenarioIDs).GetFields().First(f => (int)f.GetValue(null) == scenario.id).Name;
                Assert.Equal(idName, ((AchievementID)trigger.int1).ToString());
            }
        }
    }
}
