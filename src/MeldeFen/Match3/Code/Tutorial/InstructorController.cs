/*
 * Shows the tutorial guide: it sets localized text, switches the guide's sprite between named
 * expressions, and places the guide on screen.
 */
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Tutorial {
    public class InstructorController : MonoBehaviour {
        public TMPro.TextMeshPro TextMesh;
        public tk2dBaseSprite Sprite;

        /// <summary>
        /// The key is prefixed with "Learn/" before lookup, so "swap" becomes "Learn/swap".
        /// </summary>
        public void SetText(string key) {
            TextMesh.text = string.Empty;
            var text = Singleton<M3Core>.Instance.LocalizationProvider.Get("Learn/" + key);
            TextMesh.text = text;
        }

        /// <summary>
        /// Every expression method goes through this method, passing a fixed sprite name.
        /// </summary>
        private void SetSprite(string spriteName) {
            Sprite.SetSprite(spriteName);
        }

        public void SetDefault() {
            SetSprite("Instructor");
        }

        public void SetWinking() {
            SetSprite("InstructorWinking");
        }

        public void SetWorried() {
            SetSprite("InstructorWorried");
        }

        public void SetPenguin() {
            SetSprite("Penguin");
        }

        /// <summary>
        /// Sets local position, relative to the parent, not world position.
        /// </summary>
        public void SetPosition(Vector3 pos) {
            transform.localPosition = pos;
        }
    }
}
