/*
 * Owns the tutorial guide of the board: the instructor, its pointing finger and the mask, which
 * the scene holds on M3Prefabs. A level starts with the guide hidden, and clearing the board stops
 * the finger and hides the guide again, so no step of an earlier level stays on screen. Steps are
 * AbstractTutorial subclasses made with this controller.
 */
using Assets.MeldeFen.Match3;
using Gamelogic.Extensions;

namespace MeldeFen.Match3.Code.Tutorial {
    public class TutorialController {
        public void Start() {
            HideGuide();
        }

        public void Clear() {
            var finger = Singleton<M3Prefabs>.Instance.instructorFinger;
            if (finger != null) finger.Kill();
            HideGuide();
        }

        /// <summary>
        /// The guide's parts are inspector fields, and a scene may leave any of them unset.
        /// </summary>
        private static void HideGuide() {
            var prefabs = Singleton<M3Prefabs>.Instance;
            if (prefabs.instructorBlock != null) prefabs.instructorBlock.gameObject.SetActive(false);
            if (prefabs.instructorFinger != null) prefabs.instructorFinger.gameObject.SetActive(false);
            if (prefabs.instructorMask != null) prefabs.instructorMask.gameObject.SetActive(false);
        }
    }
}
