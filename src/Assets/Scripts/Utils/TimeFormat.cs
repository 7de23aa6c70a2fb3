/*
 * Formats a count of seconds as translated day, hour, minute and second parts, and runs an action
 * after a delay through a coroutine on a lazily created singleton.
 */
using State;
using System;
using System.Collections;
using Gamelogic.Extensions;
using UnityEngine;
using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.Utils
{
    public static class TimeFormat
    {
        public static string Format(int seconds)
        {
            int totalHours = seconds / 3600;
            
            var day = totalHours / 24;
            var hours = totalHours % 24;
            
            var totalMinutes = seconds % 3600;

            var minutes = totalMinutes / 60;
            var sec = totalMinutes % 60;
            
            var result = string.Empty;
            
            if (day > 0)
            {
                result += day + StateHolder.GetTranslation("d") + " ";
            }

            result += hours == 0 ? string.Empty : hours  + StateHolder.GetTranslation("h") + " ";
            
            // Minutes appear only when there are no days and are left out when zero; seconds
            // appear only with zero hours and at most 3 minutes. For 125 seconds this gives 2 with
            // "m" and then 5 with "s"; for 90061 seconds it gives 1 with "d" and 1 with "h" and
            // nothing more.
            if (day == 0)
            {
                result += (hours == 0 && minutes == 0) || (hours > 0 && minutes == 0) ? string.Empty : minutes  + StateHolder.GetTranslation("m") + " ";
            }

            if (hours <= 0 && minutes <= 3)
            {
                result += sec  + StateHolder.GetTranslation("s");
            }   

            return result;
        }
    }

    public class Timer : AbstractLazySingleton<Timer>
    {
        public void DoAfterTime(float seconds, Action action)
        {
            StartCoroutine(ExecuteAfterTime(seconds, action));
        }

        IEnumerator ExecuteAfterTime(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);

            action();
        }
    }
}
