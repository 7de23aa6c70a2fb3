/*
 * Tests the tree scene: where it opens, the stars and saved cats, the intro, the cat's greeting,
 * swipes and gaze, the tasks panel and its invite, fixing a floor's last thing and its chest, and
 * buttons locked while the cat moves. Start builds a save with currentM3Puzzle 3,
 * bunldeVersionCode 1, the given MetaStars and a TreeState fragment, then loads it through
 * TitleTests.StartWithSave. Input goes through Host.Game.Run text commands: mouse places the
 * pointer, press and release act on an object path, and frames advances time.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using State;
using Tree;
using UnityEngine;
using Xunit;
using static Program.Tests.TitleTests;
using static Program.Tests.TestGame;

namespace Program.Tests
{
    public class TreeTests
    {
        /// <summary>
        /// The basement inside the first floor clone; Cat is Blackie's clone within it.
        /// </summary>
        private const string Basement = "Tree/Scroll/Content/Floor0(Clone)/Trunk/Hole/Basement";
        private const string Cat = Basement + "/Blackie(Clone)";

        private static Host.Game Start(string tree, int stars = 0)
        {
            // The caller's fragment is pasted between braces as TreeState, so an empty string
            // gives an empty tree state.
            return StartWithSave("{\"currentM3Puzzle\":3,\"bunldeVersionCode\":1,\"MetaStars\":" + stars + ",\"TreeState\":{" + tree + "}}");
        }

        private static void Run(Host.Game game, params string[] commands)
        {
            foreach (var command in commands) game.Run(command, TextWriter.Null);
        }

        private static void Swipe(Host.Game game, int x, int dx)
        {
            // Pointer at x, press on the cat, move by dx on the same row 960, then release: a
            // horizontal drag across the cat.
            Run(game, "mouse " + x + " 960", "press " + Cat, "mouse " + (x + dx) + " 960", "release " + Cat);
        }

        [Fact]
        public void TheTreeOpensOnTheActiveFloorWithTheStarsAndTheSavedCats()
        {
            Start("\"FloorStates\":{\"Basement\":{\"Fixed\":[\"1\",\"2\",\"3\",\"4\"]}},\"Evdero\":[{},{\"RoomKey\":\"Basement\",\"PupilsIndex\":1,\"ApparelIndex\":2}]", 7);
            var tree = TreeView.Instance;
            Assert.Equal("7", Text("Tree/Stars"));
            // The scroll value lies at most 0.05 below GetOffset(4).
            Assert.InRange(tree.ScrollableArea.Value, tree.TreeController.GetOffset(4) - 0.05f, tree.TreeController.GetOffset(4));
            Assert.Equal("BoilerRoom", tree.Blackie.transform.parent.name);
            Assert.Equal("Basement", tree.Evdero[1].transform.parent.name);
            // The second Evdero entry's PupilsIndex 1 and ApparelIndex 2 show up as the sprite
            // Eyes2Pupils1 and a Scarf clone.
            Assert.Equal("Eyes2Pupils1", tree.Evdero[1].Cat.Pupils.CurrentSprite.name);
            Assert.NotNull(tree.Evdero[1].ApparelRoot.Find("Scarf(Clone)"));
            // A tree with saved progress skips the intro.
            Assert.Null(GameObject.Find("Tree/IntroView"));
        }

        [Fact]
        public void ANewPlayerPagesThroughTheIntroThenTheCatPointsAtTheM3Button()
        {
            var game = TestGame.Start();
            Assert.NotNull(GameObject.Find("Tree/IntroView/Page1"));
            Click(game, "Tree/IntroView/Next");
            Assert.NotNull(GameObject.Find("Tree/IntroView/Page2"));
            Click(game, "Tree/IntroView/Next");
            Assert.Null(GameObject.Find("Tree/IntroView"));
            Assert.Equal("Click the button to start!", TreeView.Instance.Blackie.MessageText.text.TrimEnd());
            Assert.NotNull(GameObject.Find("UI/TitleView/M3/DownFingerPos/Finger(Clone)"));
        }

        [Fact]
        public void TheCatGreetsIdlesWakesJumpsBouncesAndLooksAtATap()
        {
            // Resets the private static _didSayHello so that this game greets again.
            typeof(BlackieInTreeController).GetField("_didSayHello", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            var game = Start("");
            var cat = TreeView.Instance.Blackie;
            Run(game, "frames 70");
            Assert.Equal("Welcome home! <sprite=2>", cat.MessageText.text);
            Run(game, "frames 350");
            // After the greeting and the idle frames, the cat stands at x 200.
            Assert.Equal(200, cat.transform.position.x);

            // A swipe wakes the sleeping cat and moves it to 400; the same swipe again brings it
            // back to 200.
            cat.SetSleeping(true);
            Swipe(game, 540, 200);
            Assert.False(cat.SleepingOverlayGO.activeSelf);
            Run(game, "frames 30");
            Assert.Equal(400, cat.transform.position.x);
            Swipe(game, 540, 200);
            Run(game, "frames 30");
            Assert.Equal(200, cat.transform.position.x);

            // A tap at the upper left turns the pupils left and up.
            Run(game, "mouse 100 1900", "press Tree/Scroll/Bg", "release Tree/Scroll/Bg", "frames 60");
            var look = cat.Cat.Pupils.transform.localPosition;
            Assert.True(look.x < 0 && look.y > 0);
        }

        [Fact]
        public void TheTasksPanelShowsTheActiveFloorAndItsInviteRowBringsACat()
        {
            // The basement has 1 of 4 things fixed, with 5 stars.
            var game = Start("\"FloorStates\":{\"Basement\":{\"Fixed\":[\"1\"]}}", 5);
            Click(game, "Tree/Buttons/TasksButton");
            Assert.Equal("1/4", Text("Tree/TasksView/ProgressText"));
            Assert.Equal(0.25f, TreeView.Instance.TasksView.ProgressBar.Value);
            Assert.Equal("2_Good", GameObject.Find("Tree/TasksView/Tasks/Task(Clone)/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("1/2", Text("Tree/TasksView/EvderoText"));
            // The invite puts the second cat in the basement, both in the save and in the scene.
            Click(game, "Tree/TasksView/Tasks/Invite");
            Assert.Null(GameObject.Find("Tree/TasksView"));
            Assert.Equal("Basement", StateHolder.Instance.Save.TreeState.Evdero[1].RoomKey);
            Assert.Equal("Basement", TreeView.Instance.Evdero[1].transform.parent.name);

            Click(game, "Tree/Buttons/TasksButton");
            // Once the cat is invited, the invite row is gone.
            Assert.Null(GameObject.Find("Tree/TasksView/Tasks/Invite"));
            Assert.Equal(1f, GameObject.Find("Tree/TasksView/Close").GetComponent<tk2dSprite>().color.a);
            Click(game, "Tree/TasksView/Close");
            Assert.Null(GameObject.Find("Tree/TasksView"));
            Assert.NotNull(GameObject.Find("UI/TitleView/M3/PlayM3"));
            Assert.Null(GameObject.Find("UI/TitleView/Hopover/Play"));
        }

        [Fact]
        public void FixingTheLastThingClearsTheFloorWhoseChestGivesAPrizeAndTheNextFloorOpens()
        {
            // Three of four fixed. Opening the last task shows 4 stars and locks the tree.
            var game = Start("\"FloorStates\":{\"Basement\":{\"Fixed\":[\"1\",\"2\",\"3\"]}}", 5);
            var save = StateHolder.Instance.Save;
            Click(game, "Tree/Buttons/TasksButton");
            Click(game, "Tree/TasksView/Tasks/Task(Clone)");
            Assert.Equal("4", Text("Tree/Stars"));
            Assert.True(TreeView.IsLocked);
            // Fix records thing 4, swaps the bad basement for the good one, reports the basement
            // achievement and logs CompleteFloor.
            Click(game, "Tree/FixView/Fix");
            Assert.Contains("4", save.TreeState.FloorStates["Basement"].Fixed);
            Assert.NotNull(GameObject.Find(Basement + "/BasementGood(Clone)/Objects/4_Good"));
            Assert.Null(GameObject.Find(Basement + "/BasementBad(Clone)"));
            Assert.Contains(Social.Reported, r => r.Key == GPGSIds.achievement_basement);
            Assert.Contains("event UI/CompleteFloor/Basement/1", GoogleAnalyticsV4.Hits);
            // While the floor-cleared view is up, the tasks button opens nothing.
            Click(game, "Tree/Buttons/TasksButton");
            Assert.Null(GameObject.Find("Tree/TasksView"));

            var prizes = save.hints + save.coins;
            // The chest adds exactly one to hints plus coins, unlocks the tree, and the cat says
            // "Well done!" from BoilerRoom.
            Click(game, "Tree/FloorClearedView/Chest");
            Assert.Equal(prizes + 1, save.hints + save.coins);
            Assert.False(TreeView.IsLocked);
            Assert.Equal("BoilerRoom", TreeView.Instance.Blackie.transform.parent.name);
            Assert.Equal("Well done!", TreeView.Instance.Blackie.MessageText.text.TrimEnd());
        }

        [Fact]
        public void TheButtonsStayDeadWhileTheCatJumpsAndSettingsOpensAfter()
        {
            var game = Start("");
            Swipe(game, 540, 200);
            // All three clicks during the jump are ignored. Thirty frames later the tree is
            // unlocked, and a settings click then works.
            Run(game, "click Tree/Buttons/SettingsButton", "click Tree/Buttons/TasksButton", "click UI/TitleView/M3/PlayM3", "frames 30");
            Assert.Equal("TreeScene", game.SceneName);
            Assert.Null(GameObject.Find("Tree/TasksView"));
            Assert.False(TreeView.IsLocked);
            Click(game, "Tree/Buttons/SettingsButton");
            Assert.Equal("SettingsScene", game.SceneName);
        }
    }
}
