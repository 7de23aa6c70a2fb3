/*
 * Whenever a token named SimpleToken is added at the top, draws its Flasher value from levels 0
 * and 1. The weights come from the level's color count and the Flasher freq setting.
 */
using System;
using System.Collections.Generic;
using MeldeFen.Match3.Code.Mechanic.Behaviour;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Token;
using Gamelogic.Extensions;
using Assets.Scripts.Utils;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class FlasherMechanicNode : MechanicNode<FlasherMechanicNode>
    {
        [PoolIt(Preload = 20)]
        public FlasherBehaviour Flasher;

        /// <summary>
        /// Each level here must have a case in GetFlasherWeight.
        /// </summary>
        private static readonly List<int> FlasherLevels = new List<int> { 0,1 };

        private void OnEnable()
        {
            M3Core.Instance.TopTokenAddedEvent += TryAddFlasher;
        }

        private void OnDisable()
        {
            M3Core.Instance.TopTokenAddedEvent -= TryAddFlasher;
        }

        private static void TryAddFlasher(String tokenName, AbstractToken newToken)
        {
            if (tokenName.Equals("SimpleToken"))
            {
                newToken["Flasher"] = RandomUtils.Random(FlasherLevels, GetFlasherWeight);
            }
        }

        /// <summary>
        /// Level 0 gets colors * 10 + freq and level 1 gets freq: with 5 colors and freq 10 that is
        /// 60 against 10. With freq 0, level 1 gets no weight, and any other level throws.
        /// </summary>
        private static int GetFlasherWeight(int flasherLevel)
        {
            var freq = M3Core.Instance.GetMechanicValue("Flasher", "freq");
            switch (flasherLevel)
            {
                case 0:
                    return M3Core.Instance.colors*10 + freq;
                case 1:
                    return freq;
                default:
                    throw new ArgumentOutOfRangeException("flasherLevel");
            }
        }
    }
}
