/*
 * Plays the floor-cleared celebration. Open plays a sound, locks the tree view, punches the text
 * and then shows and grows the chest. A chest click spawns a random prize from Prizes at the chest
 * and floats it upward. Close then unlocks the tree, scrolls to the active floor and fades the
 * text out. The flag given to Open decides whether the scroll callback moves Blackie and has it
 * speak.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Utils;
using Assets.Scripts.View;
using MeldeFen.TK2DEasyBinding.MonoView;
using DG.Tweening;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using View.M3.DLS;

namespace Tree.Code
{
    public class FloorClearedView : MonoBehaviour
    {
        public TextMeshPro Text;
        public tk2dUIItem Chest;
        public List<DLSProduct> Prizes;
        private bool _skipNewRoomAvailableMsg;
        public AudioClip HappySound;

        void OnEnable()
        {
            Chest.OnClick += OnClick;
        }

        private void OnClick()
        {
            // Unsubscribing first means repeated clicks before the chest hides cannot grant a
            // second prize.
            Chest.OnClick -= OnClick;
            AquirePrize();
            Close();
        }

        private void AquirePrize()
        {
            var product = Prizes.RandomItem();
            var instance = Instantiate(product);
            instance.transform.position = Chest.transform.position;
            instance.Aquire();
            var anim = new FadeInAnimationBundle
            {
                Transform = instance.transform,
                Duration = 1
            };

            var seq = DOTween.Sequence();
            seq.AppendInterval(0.5f);
            seq.Append(anim.Tween());
            // Join runs the upward move alongside the fade, so both start after the half-second
            // interval.
            seq.Join(instance.transform.DOMove(Vector3.up * 100, 1));
        }


        void Close()
        {
            TreeView.Unlock(this);
            Singleton<TreeView>.Instance.ScrollToActiveFloorAndDo(() =>
            {
                if (_skipNewRoomAvailableMsg) return;
                Singleton<TreeView>.Instance.MoveBlackieToActiveRoom();
                Singleton<TreeView>.Instance.Blackie.Say("well_done");
            }, 6);
            Chest.gameObject.SetActive(false);
            // The object is deactivated only when the fade tween is killed, so the text stays
            // visible while it fades.
            Text.DOFade(0, 0.45f).OnKill(() => gameObject.SetActive(false));
        }

        void OnDisable() {
            Chest.OnClick -= OnClick;
        }

        public void Open(bool skipNewRoomAvailableMsg = false)
        {
            AudioManager.Instance.PlayOneShot(HappySound, 0.5f);
            _skipNewRoomAvailableMsg = skipNewRoomAvailableMsg;
            // A zero-duration fade restores full opacity after an earlier Close faded the text to
            // zero.
            Text.DOFade(1, 0);
            gameObject.SetActive(true);
            var bg = Chest.transform.Find("Bg");
            bg.localScale = Vector3.one * 0.8f;
            // The chest stays hidden until the text punch ends, when the sequence callback shows
            // it.
            Chest.gameObject.SetActive(false);
            TreeView.Lock(this);
            var seq = DOTween.Sequence();
            seq.Append(Text.transform.DOPunchScale(new Vector3(0.3f, 0), 1.0f, 10));
            seq.AppendCallback(() => Chest.gameObject.SetActive(true));
            seq.Append(bg.transform.DOScale(Vector3.one * 1.5f, 1));
        }
    }
}
