using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.MeldeFen.Match3;
using Assets.Scripts.Json;
using MeldeFen.Match3;
using MeldeFen.Match3.Code;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using MeldeFen.Match3.Token;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// A match-three board started by the designers' M3Launcher, with placeholder prefabs for the
    /// two nodes a plain board needs and a UI that does nothing.
    /// </summary>
    public class M3BoardTests
    {
        private static M3Core Load(int size, params JsonToken[] tokens)
        {
            var folder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Engine.Reset(folder, folder, false);
            new GameObject("TrashMan").AddComponent<TrashMan>();
            new GameObject("DepthMask");
            new GameObject("M3Prefabs").AddComponent<M3Prefabs>();
            var root = new GameObject("M3");
            new GameObject("MECHANICS").transform.SetParent(root.transform, false);
            new GameObject("M3_CORE").AddComponent<M3Core>().transform.SetParent(root.transform, false);
            new GameObject("M3_BoardUIItem").AddComponent<tk2dUIItem>().transform.SetParent(root.transform, false);
            new GameObject("M3_SOUND").AddComponent<M3SoundController>().transform.SetParent(root.transform, false);
            Engine.RegisterPrefab("Mechanics/CellMechanicNode", Node<CellMechanicNode>().gameObject);
            Engine.RegisterPrefab("Mechanics/ClassicM3MechanicNode", Node<ClassicM3MechanicNode>().gameObject);
            Engine.RegisterPrefab("Mechanics/IceMechanicNode", Node<IceMechanicNode>().gameObject);

            root.AddComponent<M3Launcher>();
            Engine.Frame();
            var core = M3Core.Instance;
            core.UIController = DispatchProxy.Create<IM3UIController, SilentUI>();
            core.loadColors = true;
            core.allowMatch3 = tokens.Length > 0;
            core.LoadPuzzle("test-1", new NewPuzzleJson { width = size, height = size, colors = 4, tokens = tokens.ToList() });
            return core;
        }

        /// <summary>
        /// Every public prefab field gets a placeholder; token fields get a token of the type the
        /// field is named after, and the cell a MeldeFen.Match3.CellController.
        /// </summary>
        private static T Node<T>() where T : MonoBehaviour
        {
            var node = new GameObject(typeof(T).Name).AddComponent<T>();
            foreach (var field in typeof(T).GetFields())
            {
                if (field.Name == "Cell")
                {
                    var cell = Sprite("Cell").AddComponent<CellController>();
                    cell.sprite = Sprite("Sprite", cell.transform).GetComponent<tk2dSprite>();
                    field.SetValue(node, cell.transform);
                }
                else if (field.FieldType == typeof(Transform))
                    field.SetValue(node, Sprite(field.Name).transform);
                else if (field.FieldType == typeof(Transform[]))
                    field.SetValue(node, Enumerable.Range(0, 4).Select(i => Sprite(field.Name + i).transform).ToArray());
                else if (field.FieldType == typeof(AbstractToken))
                {
                    var type = typeof(M3Core).Assembly.GetTypes().First(t => t.Name == field.Name);
                    var token = (AbstractToken) Sprite(field.Name).AddComponent(type);
                    token.sprite = token.GetComponent<tk2dSprite>();
                    field.SetValue(node, token);
                }
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(node, AudioClip.Create(field.Name, 1, 1, 1, false));
                else if (field.FieldType == typeof(Material))
                    field.SetValue(node, new Material((Shader) null));
            }
            return node;
        }

        private static GameObject Sprite(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<tk2dSprite>().SetSprite(name);
            return go;
        }

        private static JsonToken Simple(int x, int y, TokenColor color)
        {
            return new JsonToken { x = x, y = y, name = "SimpleToken", color = (int) color };
        }

        private static bool IsSettled(M3Core core, int count)
        {
            return core.tokens.Count == count && core.movingTokens.Count == 0
                && !core.Gravity.TEST_MarkedForFallDown.Values.Any(marked => marked);
        }

        [Fact]
        public void AnEmptyBoardFillsFromTheTopAndEveryLandedTokenWaitsToBeMatched()
        {
            var core = Load(3);

            Assert.True(Engine.RunUntil(() => IsSettled(core, 9), 600));
            foreach (var pair in core.tokens)
            {
                Assert.Equal(core.map[pair.Key], pair.Value.transform.localPosition);
                Assert.Same(pair.Value, core.Cells[pair.Key].Token);
            }
            Assert.Equal(9, core.GoingToPopAttempt.Count);
        }

        [Fact]
        public void AHoleIsFilledByTheTokensAboveItAndANewTokenOnTop()
        {
            var core = Load(3);
            Engine.RunUntil(() => IsSettled(core, 9), 600);
            var ids = core.tokens.Values.Select(t => t.id).ToList();
            var top = core.tokens[new RectPoint(1, 2)];

            core.RemoveByPoint(new RectPoint(1, 1));
            core.Gravity.TEST_MarkedForFallDown[1] = true;

            Assert.True(Engine.RunUntil(() => IsSettled(core, 9), 600));
            Assert.Same(top, core.tokens[new RectPoint(1, 1)]);
            Assert.DoesNotContain(core.tokens[new RectPoint(1, 2)].id, ids);
        }

        [Fact]
        public void SwappingThreeOfAColourIntoARowPopsThemAndRefillsTheBoard()
        {
            var core = Load(3,
                Simple(0, 2, TokenColor.Green), Simple(1, 2, TokenColor.Blue), Simple(2, 2, TokenColor.Purple),
                Simple(0, 1, TokenColor.Blue), Simple(1, 1, TokenColor.Green), Simple(2, 1, TokenColor.Red),
                Simple(0, 0, TokenColor.Red), Simple(1, 0, TokenColor.Red), Simple(2, 0, TokenColor.Green));
            var reds = core.tokens.Values.Where(t => t.Color == TokenColor.Red).Select(t => t.id).ToList();

            core.SwapTokens(new[] { new RectPoint(2, 0), new RectPoint(2, 1) }.ToList());

            Assert.True(Engine.RunUntil(() => IsSettled(core, 9) && core.GoingToPopAttempt.Count == 0, 600));
            Assert.Equal(1, core.currentStep);
            Assert.Empty(reds.Intersect(core.tokens.Values.Select(t => t.id)));
        }

        [Fact]
        public void AMechanicLevelIsSavedWithItsTokenAndLoadedBack()
        {
            var core = Load(3, Simple(0, 0, TokenColor.Red), Simple(1, 0, TokenColor.Blue));
            core.tokens[new RectPoint(0, 0)]["Ice"] = 2;
            var saved = core.tokens.Values.Select(t => t.ToJson()).ToArray();

            core = Load(3, saved);

            Assert.Equal(2, core.tokens[new RectPoint(0, 0)]["Ice"]);
            Assert.Equal(0, core.tokens[new RectPoint(1, 0)]["Ice"]);
        }

        /// <summary>
        /// Answers every UI call with its type's default.
        /// </summary>
        public class SilentUI : DispatchProxy
        {
            protected override object Invoke(MethodInfo method, object[] args)
            {
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }
    }
}
