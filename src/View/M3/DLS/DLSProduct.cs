using MeldeFen.TK2DEasyBinding.MonoView;
using State;
using UnityEngine;

namespace View.M3.DLS
{
    /// <summary>
    /// A prize of the lucky boxes and of the tree's floor chest: Amount of Resource, one of the
    /// names ResourceEmitterView uses ("Hints", "Coins" or "Lives").
    /// </summary>
    public class DLSProduct : MonoBehaviour
    {
        public string Resource;
        public int Amount;

        /// <summary>
        /// Adds the prize to the save and saves. Lives stay capped at 5, as everywhere else.
        /// </summary>
        public void Aquire()
        {
            var save = AbstractLazySingleton<StateHolder>.Instance.Save;
            switch (Resource)
            {
                case "Hints":
                    save.AddHints(Amount);
                    break;
                case "Coins":
                    save.coins += Amount;
                    break;
                case "Lives":
                    save.lives = Mathf.Clamp(save.lives + Amount, 0, 5);
                    break;
            }
            AbstractLazySingleton<StateHolder>.Instance.SaveGame();
        }
    }
}
