/*
 * Plays short DOTween effects on objects taken from M3Core's pool: a text that pops, rises and
 * fades, and a burst of coins that scatter from a point and then fly to a target. Each spawned
 * object goes back to the same pool from a tween callback, so callers never despawn it. The core's
 * hideFloadingText flag switches floating text off. The shorter overloads fall back to the origin
 * and to the cell mechanic node's Text prefab.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Assets.TK2DEasyBinding.Core;
using MeldeFen.Match3.Code.Pool;
using MeldeFen.Match3.Code.Mechanic.Node;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using MeldeFen.Match3.Code.Token;

namespace Assets.MeldeFen.Match3
{
    public static class FxUtils
    {
        #region Hide

        public static void ShowFloatingText(string text)
        {
            ShowFloatingText(text, Vector3.zero);
        }

        public static void ShowFloatingText(string text, Vector3 initPos)
        {
            ShowFloatingText(text, initPos, AbstractMechanicNode<CellMechanicNode>.Instance.Text);
        }

        public static void ShowFloatingText(string text, Vector3 initPos, Transform prefab)
        {
            // Returns before spawning, so no pooled object is taken while the flag is set.
            if(Singleton<M3Core>.Instance.hideFloadingText)
            {
                return;
            }

            var pool = Singleton<M3Core>.Instance.Pool;
            var tr = pool.Spawn(prefab);
            var mesh = tr.GetComponent<tk2dTextMesh>();
            mesh.text = text;
            tr.position = initPos;
            var initialPosOfY = initPos.y;

            // Timeline: on start the text gets local z -50 and scale 1.5 and is shown. It is
            // hidden at once, grows to 1.8 in 0.1 s while fading in, rises 100 units over 1.5 s
            // and then fades out over 0.6 s, about 2.2 s in all.
            var seq = DOTween.Sequence();
            seq.OnStart(() =>
            {          
                tr.SetLocalZ(-50);
                var currentScale = mesh.scale;
                currentScale.x = 1.5f;
                currentScale.y = 1.5f;
                mesh.scale = currentScale;
                mesh.Commit();

                mesh.gameObject.SetActive(true);
            });
            seq.Append(mesh.DOFade(0, 0));
            seq.Append(DOTween.To(() => mesh.scale, value =>
            {
                var currentScale = mesh.scale;
                currentScale.x = value.x;
                currentScale.y = value.y;
                currentScale.z = value.z;
                mesh.scale = currentScale;

            }, new Vector3(1.8f, 1.8f, 1), 0.1f));
            seq.Join(mesh.DOFade(1, 0.1f));
            seq.Append(tr.DOMoveY(initialPosOfY + 100f, 1.5f));
            seq.Append(mesh.DOFade(0, 0.6f));

            // Returns the text to the pool when the sequence is killed, which under DOTween's
            // default auto-kill happens once it finishes.
            seq.OnKill(() =>
            {
                pool.Despawn(tr);
            });
        }

        /// <summary>
        /// Color is a struct, so it is copied, given the new alpha and assigned back as a whole.
        /// </summary>
        public static void SetAlpha(this tk2dBaseSprite sprite, float value)
        {
            var color = sprite.color;
            color.a = value;
            sprite.color = color;
        }

        public static void CreateRippleFx(Vector3 targetPos)
        {

        }

        public static void CreateCoins(Transform prefab, Vector3 initPos, Vector3 targetPosition, int amount, bool isSoundOff = false, bool isInShopView = false, Action callback = null, Action innerCallback = null)
        {
            var radius = 100;
            var pool = Singleton<M3Core>.Instance.Pool;

            // Caps the burst at 30 coins; a negative amount becomes 0.
            amount = Mathf.Clamp(amount, 0, 30);

            var endPosition = targetPosition;
            var y = -90;

            initPos.z = y;
            endPosition.z = y;

            var seq = DOTween.Sequence();

            for(var i = 0; i < amount; ++i)
            {
                var coin = pool.Spawn(prefab.transform);
                coin.transform.position = initPos;
                // radius is used as the angular step in degrees, centred on 0. For amount 3,
                // amount*radius/2 - radius/2 = 150 - 50 = 100, giving -100, 0 and 100. Large
                // amounts pass 360 and wrap around.
                var angle = i * radius - (amount * radius / 2 - radius / 2);
                // Places the scatter point 150 units out along the angle, with 0 pointing up, plus
                // 10 to 40 on each axis, because the int Random.Range(1, 5) returns 1 to 4.
                var scatterPosition = new Vector3(Mathf.Sin(angle * Mathf.PI / 180) * 150 + 10 * UnityEngine.Random.Range(1, 5), Mathf.Cos(angle * Mathf.PI / 180) * 150 + 10 * UnityEngine.Random.Range(1, 5));
                scatterPosition = scatterPosition + initPos;
                var coinSeq = DOTween.Sequence();
                coinSeq.Append(coin.DOMove(scatterPosition, 0.3f).SetEase(Ease.OutCirc).OnComplete(delegate {}));
                // The flight lasts 0.9 to 1.2 s, so the coins land at staggered times.
                coinSeq.Append(coin.DOMove(new Vector3(endPosition.x, endPosition.y, endPosition.z), .8f + 0.1f * UnityEngine.Random.Range(1, 5)).SetEase(Ease.InCubic).OnComplete(delegate { }));
                coinSeq.OnKill(() =>
                {
                    if(coin != null)
                    {
                        pool.Despawn(coin);
                        coin = null;
                    }
                });
                // Each landing coin runs innerCallback and is despawned. coin is then nulled so
                // the kill callback does not despawn it a second time.
                coinSeq.OnComplete(() =>
                {
                    if(innerCallback != null)
                    {
                        innerCallback();
                    }

                    if(coin != null)
                    {
                        pool.Despawn(coin);
                        coin = null;
                    }
                });

                // Joined coin sequences run in parallel, so callback fires once, after the slowest
                // coin lands.
                seq.Join(coinSeq);
            }

            seq.OnComplete(() =>
            {
                if(callback != null)
                {
                    callback();
                }
            });
        }

        #endregion
    }
}
