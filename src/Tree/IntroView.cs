/*
 * Steps through intro pages. Open shows the page at _current and activates the view, and each Next
 * hides that page and shows the following one. Next on the last page instead fades all its text
 * and sprites over one second, then hides the view and starts Blackie's start-the-game tutorial.
 */
using DG.Tweening;
using Gamelogic.Extensions;
using TMPro;
using UnityEngine;

namespace Tree
{
    public class IntroView : MonoBehaviour
    {
        public GameObject[] Pages;
        private int _current;

        public GameObject CurrentPage => Pages[_current];
        
        
        public void Open()
        {
            CurrentPage.SetActive(true);
            gameObject.SetActive(true);
        }
        
        public void Next()
        {
            // Next closes instead of advancing only on the last page, so _current never passes the
            // final index.
            if (_current + 1 >= Pages.Length)
            {
                Close();
                return;
            }
            CurrentPage.SetActive(false);
            _current++;
            CurrentPage.SetActive(true);
        }

        private void Close()
        {
            var seq = DOTween.Sequence();
            foreach (var tmp in CurrentPage.GetComponentsInChildren<TextMeshPro>())
            {
                seq.Join(tmp.DOFade(0, 1));
            }

            foreach (var sp in CurrentPage.GetComponentsInChildren<tk2dBaseSprite>())
            {
                seq.Join(sp.DOFade(0, 1));
            }

            seq.OnKill(() =>
            {
                gameObject.SetActive(false);
                Singleton<TreeView>.Instance.Blackie.ShowStartTheGameTutorial();
            });
        }
    }
}
