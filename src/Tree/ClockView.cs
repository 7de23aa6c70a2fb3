/*
 * Shows a countdown: Open stores a UTC deadline and activates the object, and each frame Update
 * writes the remaining time to Text until the deadline passes.
 */
using System;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Tree
{
    public class ClockView : MonoBehaviour
    {
        public tk2dTextMesh Text;
        private DateTime _till;

        public void Open(DateTime till)
        {
            _till = till;
            gameObject.SetActive(true);
        }

        void Update()
        {
            if (DateTime.UtcNow <= _till)
            {
                Text.text = TimeFormat.Format((_till - DateTime.UtcNow).Seconds);
            }
        }
    }
}
