/*
 * Builds match-three levels from row strings and loads them as the puzzle-1 asset, so a test
 * controls the exact board. Play turns each character into token JSON, with y counted from the
 * bottom, adds overlay args by "x,y" key and registers the level before M3Scene reloads. It also
 * sets loadColors, so the written colours are kept. At, Targets and Goal read tokens, build goal
 * JSON and read goal counts; the cell mechanic tests import them too. The overlay test checks that
 * each overlay serialises back as written, then plays two drags and checks hits, goal counts and
 * victory.
 */
using System.IO;
using System.Linq;
using Assets.MeldeFen.Match3;
using Gamelogic.Grids;
using MeldeFen.Match3.Code.Token;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>Token overlays from a level's mechArgs, played with the mouse as the host drives it.</summary>
    public class M3OverlayTests
    {
        /// <summary>
        /// A level of rows (top row first; B G P R a colour, S a snow token, E an egg, T a tractor, K a rocket pack) played from its start
        /// screen with the level's colours; overlays are "x,y": {mechArgs}.
        /// </summary>
        internal static Host.Game Play(string[] rows, string overlays, string rest)
        {
            // rest is spliced in as raw JSON text, so it must be valid properties such as
            // "cells:[...],targets:[...]".
            var level = JObject.Parse("{width:" + rows[0].Length + ",height:" + rows.Length + ",colors:4,maxSteps:10,maxRainbowValue:5," + rest + "}");
            // The colour is the index in " RGBP": R 1, G 2, B 3, P 4. S, E, T and K get -1 and a
            // named token. With five rows, the first string gets y 4.
            level["tokens"] = new JArray(rows.SelectMany((row, i) => row.Select((c, x) => JObject.FromObject(new
                {x, y = rows.Length - 1 - i, name = c == 'S' ? "SnowToken" : c == 'E' ? "EggToken" : c == 'T' ? "ColoredTractorToken" : c == 'K' ? "SmartRocketPackToken" : "SimpleToken", color = " RGBP".IndexOf(c)}))));
            // Every overlay key must match an existing token; First throws when none is at that
            // "x,y".
            foreach (var overlay in JObject.Parse(overlays).Properties())
                level["tokens"].First(t => t["x"] + "," + t["y"] == overlay.Name)["args"] = overlay.Value;
            var game = TestGame.Start("M3Scene");
            // The asset is registered before the scene command, so the reload loads this level.
            Engine.RegisterPrefab("M3Puzzles/puzzle-1", new TextAsset(level.ToString()));
            game.Run("scene M3Scene", TextWriter.Null);
            // The flag is set before waiting, so the level's written colours are used rather than
            // new ones.
            M3Core.Instance.loadColors = true;
            game.Run("wait", TextWriter.Null);
            game.Run("click UI/M3StartView/Center/Click", TextWriter.Null);
            game.Run("wait", TextWriter.Null);
            return game;
        }

        internal static AbstractToken At(int x, int y)
        {
            AbstractToken token;
            // Returns null for an empty point instead of throwing.
            return M3Core.Instance.tokens.TryGetValue(new RectPoint(x, y), out token) ? token : null;
        }

        /// <summary>Goals of one each of the given types.</summary>
        internal static string Targets(params string[] types)
        {
            // Each goal asks for an amount of 1 in any colour.
            return "targets:[" + string.Join(",", types.Select(t => "{type:'" + t + "',amount:1,tokenColor:'All'}")) + "]";
        }

        internal static int Goal(PuzzleTargetType type)
        {
            // Reads the count for the All colour, matching the goals Targets writes.
            return M3Core.Instance.PuzzleValues.GetValue(type, MeldeFen.Match3.Token.TokenColor.All);
        }

        [Fact]
        public void OverlaysTakeTheirHitsCountTheirGoalsAndSaveBack()
        {
            // Each key is a token point with its overlay: ice, two coloured crates, a flasher, a
            // fixator, a beetle and two snow levels.
            var overlays = "{'0,0':{mechArgs:{Ice:{level:2}}},'3,0':{mechArgs:{Crate:{level:1,color:0}}},'1,1':{mechArgs:{Crate:{level:2,color:3}}},'4,0':{mechArgs:{Flasher:{level:1}}}," +
                "'2,4':{mechArgs:{Fixator:{level:1}}},'3,4':{mechArgs:{Beetle:{level:1}}},'3,3':{mechArgs:{Snow:{level:2}},flags:{HasBlackie:false}}," +
                "'2,3':{mechArgs:{Snow:{level:1}},flags:{HasBlackie:true}}}";
            // Rows "GBSSG" put snow tokens at (2,3) and (3,3), under the snow overlays.
            var game = Play(new[] {"BPGGB", "GBSSG", "BGPBP", "PBRPG", "RRGBP"}, overlays,
                "Mechanics:{Flasher:{Values:{freq:1000}}}," + Targets("Crates", "Beetles", "Evdero"));
            foreach (var overlay in JObject.Parse(overlays).Properties())
            {
                var xy = overlay.Name.Split(',').Select(int.Parse).ToArray();
                // Indented serialisation matches JToken.ToString's default layout, so the texts
                // compare equal.
                Assert.Equal(overlay.Value["mechArgs"].ToString(), JsonConvert.SerializeObject(At(xy[0], xy[1]).ToJson().args.mechArgs, Formatting.Indented));
            }
            var boxed = At(1, 1).parts["crate"];
            // The crate made with colour 3 is drawn with the ColoredBox_Blue sprite.
            Assert.Equal("Crates1/ColoredBox_Blue", boxed.name + "/" + boxed.Find("Sprite").GetComponent<tk2dSprite>().CurrentSprite.name);
            var chained = At(2, 4);
            var flasherColor = At(4, 0).Color;

            // A drag into the top row at (4,4) frees the fixator, counts the beetle and one snow,
            // and changes the flasher's colour.
            M3PlayTests.Drag(game, new RectPoint(4, 3), new RectPoint(4, 4));
            Assert.Equal(0, chained["Fixator"]);
            Assert.Contains(chained, M3Core.Instance.tokens.Values);
            Assert.Equal(1, Goal(PuzzleTargetType.Beetles));
            Assert.Equal(1, At(3, 3)["Snow"]);
            Assert.Equal(1, Goal(PuzzleTargetType.Evdero));
            Assert.NotEqual(flasherColor, At(4, 0).Color);
            // Some token in the top row now carries Flasher 1.
            Assert.Contains(M3Core.Instance.tokens.Values, t => t.Point.Y == 4 && t["Flasher"] == 1);

            var ice = At(0, 0);
            M3PlayTests.Drag(game, new RectPoint(2, 1), new RectPoint(2, 0));
            // The ice token stays in place and loses one of its two levels.
            Assert.Same(ice, At(0, 0));
            Assert.Equal(1, ice["Ice"]);
            Assert.Equal(0, At(3, 0)["Crate"]);
            // The level-1 crate at (3,0) is cleared, and the part for the crate at (1,1) is gone.
            Assert.False(At(1, 1).parts.ContainsKey("crate"));
            Assert.Equal(1, Goal(PuzzleTargetType.Crates));
            Assert.True(Engine.RunUntil(() => GameObject.Find("UI/VictoryView") != null, 3000));
        }
    }
}
