/*
 * Base for tutorial steps. It keeps the controller passed to the constructor and gives subclasses
 * a static shortcut to the core singleton.
 */
using MeldeFen.Match3.Code.Core;
using MeldeFen.Match3.Code.Mechanic.Node;
using MeldeFen.Match3.Code.Mechanic.Token;
using MeldeFen.Match3.Code.Token;
using DG.Tweening;
using DG.Tweening.Core;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace MeldeFen.Match3.Code.Tutorial {
    public abstract class AbstractTutorial {
        protected readonly TutorialController _controller;
        /// <summary>
        /// Static, so every call reads the current singleton instance.
        /// </summary>
        protected static M3Core M3Core { get { return Singleton<M3Core>.Instance; } }

        public AbstractTutorial(TutorialController controller) {
            _controller = controller;
        }
    }
}
