/*
 * Singleton dialog whose visibility is the active state of its Body child, not of the component
 * itself, so the button handlers stay subscribed while it is hidden. Open stores a callback, shows
 * the body and sets the input text. The confirm button runs that callback and then hides the
 * dialog; the close button only hides it.
 */
using System;
using Gamelogic.Extensions;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mock
{
    public class SimpleDialog : Singleton<SimpleDialog>
    {
        public tk2dUITextInput TextInput;
        public tk2dUIItem Button;
        public tk2dUIItem ButtonClose;

        private Transform _body;

        public bool IsVisible
        {
            get { return _body.gameObject.activeSelf; }
        }

        private void Awake()
        {
            // Body must exist; IsVisible, Open and Close all rely on it.
            _body = transform.Find("Body");
        }

        void OnEnable()
        {
            Button.OnClick += OnClick;
            ButtonClose.OnClick += Close;
        }

        private void OnDisable()
        {
            Button.OnClick -= OnClick;
            ButtonClose.OnClick -= Close;
        }

        private Action _onClick;
        private void OnClick()
        {
            if (_onClick != null) _onClick();
            Close();
        }

        public void Open(string text, Action onClick)
        {
            _onClick = onClick;
            _body.gameObject.SetActive(true);
            TextInput.Text = text;
        }

        private void Close()
        {
            _body.gameObject.SetActive(false);
        }


    }
}
