/*
 * In the editor, Shift plus mouse scroll changes the crate value of the token in the current cell.
 * The new value is clamped to the crate's range, then the crate's target and the UI are refreshed.
 * The node also holds pooled crate and wood debris prefabs and the impact sound.
 */
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class CrateMechanicNode : MechanicNode<CrateMechanicNode>
    {
        [PoolIt(Preload = 20)]
        public Transform[] Crates;
        [PoolIt(Preload = 70)]
        public Transform WoodDebris;

        public AudioClip WoodImpact;

        private void OnEnable()
        {
            M3Core.Instance.MouseScrollEvent += OnMouseScroll;
        }

        private void OnDisable()
        {
            M3Core.Instance.MouseScrollEvent -= OnMouseScroll;
        }


        private void OnMouseScroll(int value, M3Core.SomeState state)
        {
            if (!M3Core.IsShiftPressed())
            {
                return;
            }

            // A scroll already marked done by another handler is left alone.
            if (state.isDone) return;

            var m3 = M3Core.Instance;
            var cell = m3.EditorUtils.CurrentCell;
            if(cell == null || cell.Token == null) return;
            var token = cell.Token;

            if (!token.ContainsMechanic("Crate"))
            {
                return;
            }

            var crate = token.GetMechanic<CrateIntMechanic>();
            // A crate value of zero is not changed here, while the clamp below can bring a value
            // down to zero.
            if (crate.IntValue == 0)
            {
                return;
            }

            // Clamps to 0 through ValuesLimit - 1: with ValuesLimit 4 and value 3, scrolling +2
            // stays at 3.
            crate.IntValue = Mathf.Clamp(crate.IntValue+ value, 0, crate.ValuesLimit-1);
            crate.UpdateTarget();
            M3Core.Instance.UIController.OnChange();
            state.isDone = true;
        }
    }
}
