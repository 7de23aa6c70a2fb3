/*
 * Shows a modal message with one or two buttons and queues messages that arrive while another one
 * is showing. Both convenience overloads wrap their arguments into a MessageViewParams. The params
 * overload pushes the visible message onto a stack and binds text, colours and clicks. The private
 * Close shrinks the panel and then reopens the most recently stacked message. Each button's action
 * is set to null after it runs, and DoButton1OnClose lets the back button run the first button's
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Assets.Scripts.View.Attribute;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.View
{
    public class MessageView
    {
        public static object IsVisible;
        public static object Click;
        public static object ClickText;
        public static object Click1;
        public static object Click1Text;
        public static object Back;
        public static object Text;
        public static object HasPriceText;
        public static object HasTextAndPrice;
        public static object ClickColor;
        public static object Has2Buttons;
        public static object PriceIconSprite;
    }

    /// <summary>
    /// The defaults give an "OK" button with an empty action, white colour, no price text and the
    /// "IconMagnifyingGlass" sprite, so new ButtonValues() alone is a usable button.
    /// </summary>
    public class ButtonValues
    {
        public string text = "OK";
        public Action action = ()=>{};
        public bool hasPriceText;
        public Color color = Color.white;
        public string priceIconSprite = "IconMagnifyingGlass";
    }

    /// <summary>
    /// Only the first two entries of Values are bound to buttons.
    /// </summary>
    public class MessageViewParams
    {
        public string Text;
        public bool HasTextAndPrice;
        public ButtonValues[] Values;
        public bool DoButton1OnClose;
    }
    [BindingValue("MessageView")]
    public class MessageViewHandler : MyViewHandler<MessageViewHandler>
    {
        private MessageViewParams _params;
        /// <summary>
        /// Holds messages that a newer one displaced; one is popped each time a shown message
        /// finishes closing.
        /// </summary>
        Stack<MessageViewParams> _stack=new Stack<MessageViewParams>();

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => MessageView.IsVisible; }
        }

        public override bool OnBackButton()
        {
            Close(true);
            return true;
        }

        public override int ZOrder
        {
            get { return 2; }
        }

        /// <summary>
        /// One-button shortcut: hasPriceText only affects that button, while hasTextAndPrice
        /// toggles the view's combined text-and-price area.
        /// </summary>
        public void Open(string text, Action action, bool hasPriceText=false, bool hasTextAndPrice=false)
        {
            Open(text, hasTextAndPrice, new []
            {
                new ButtonValues
                {
                    hasPriceText = hasPriceText,
                    action = action,
                    color = Color.white,
                    text = "OK"
                }
            });
        }

        public void Open(string text, bool hasTextAndPrice,  ButtonValues[] values, bool doButton1OnClose=false)
        {
            Open(new MessageViewParams
            {
                Text = text,
                HasTextAndPrice = hasTextAndPrice,
                Values = values,
                DoButton1OnClose = doButton1OnClose,
            });
        }

        public void Open(MessageViewParams viewParams)
        {
            // With true, any running tween on the panel jumps to its end and fires its callbacks
            // now, so a close in progress finishes before activeSelf is checked.
            gameObject.transform.DOComplete(true);

            // A message in its close animation was hidden just above, so only a shown one is
            // pushed, to be reopened after the new one closes.
            if (gameObject.activeSelf)
            {
                _stack.Push(_params);
            }
            _params = viewParams;

            // A null Values array is replaced by one default OK button before the first button is
            // read.
            if (_params.Values == null)
            {
                _params.Values=new []{new ButtonValues()};
            }

            base.Open();
            Constants.ShakeScale(1, gameObject.transform);
            binding.SetText(() => MessageView.Text, _params.Text);
            binding.SetVisible(() => MessageView.HasTextAndPrice, _params.HasTextAndPrice);
            binding.SetOnClick(()=>MessageView.Back, ()=>Close(true));

            // Has2Buttons is true only for exactly two entries.
            binding.SetVisible(()=>MessageView.Has2Buttons, _params.Values.Length==2);
            //button1
            var btn1 = _params.Values[0];
            binding.SetVisible(() => MessageView.HasPriceText, btn1.hasPriceText);
            binding.SetColor(() => MessageView.ClickColor, btn1.color);
            // Running the action and then nulling it means a second click during the close
            // animation, or the close-time call for button one, does not run it again.
            binding.SetOnClick(() => MessageView.Click, () =>
            {
                if (btn1.action != null)
                {
                    btn1.action();
                }
                btn1.action = null;
                Close();
            });
            binding.SetText(() => MessageView.ClickText, btn1.text);
            binding.SetSprite(() => MessageView.PriceIconSprite, btn1.priceIconSprite);
            if (_params.Values.Length > 1)
            {
                //button2
                var btn2 = _params.Values[1];
                binding.SetOnClick(() => MessageView.Click1, () =>
                {
                    if (btn2.action != null)
                    {
                        btn2.action();
                    }
                    btn2.action = null;
                    Close();
                });
                binding.SetText(() => MessageView.Click1Text, btn2.text);
            }
        }

        /// <summary>
        /// Back presses pass callEvent true, which runs the first button's action once when
        /// DoButton1OnClose is set; button clicks call without it because their action has already
        /// run. After the 0.3-second shrink to 0.1 scale the view closes, and the latest stacked
        /// message, if there is one, is opened again.
        /// </summary>
        private void Close(bool callEvent=false)
        {
            if (callEvent && _params.DoButton1OnClose && _params.Values.Length>0 && _params.Values[0].action!=null)
            {
                _params.Values[0].action();
                _params.Values[0].action = null;
            }
            
            var transform = gameObject.transform;
            transform.DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f).OnComplete(() =>
            {
                base.Close();
                if (_stack.Count>0)
                {
                    Open(_stack.Pop());
                }
            });
        }
    }
}
