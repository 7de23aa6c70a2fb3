/*
 * A non-interactive stone token with a random rock sprite, removed only by a pickaxe pop, a smart
 * rocket pop or a pop whose host can destroy stone; those pops play a crack sound and a debris
 * tween.
 */
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Mechanic.Token
{
	public class StoneToken : AbstractToken
	{
		public StoneToken()
		{
		}

		public override bool IsInteractive
		{
			get
			{
				return false;
			}
		}

		public override void Clear()
		{
			// Random.Range with ints excludes 4, so the sprite is RockCell1 to RockCell3.
			this.sprite.SetSprite("RockCell" + UnityEngine.Random.Range(1, 4));
		}

        public override bool CanBeRemovedByThisPop
        {
            get
            {
                return PopContext.byPickaxe || PopContext.bySmartRocket || PopContext.host != null && PopContext.host.CanDestroyStone;
            }
        }

        protected override void OnPop()
		{
			if (!this.CanBeRemovedByThisPop)
			{
				return;
			}
			Core.SoundController.Play(StoneMechanicNode.Instance.StoneCrack);
			this.ShowDebrisTween(StoneMechanicNode.Instance.RockDebris);
		}
	}
}
