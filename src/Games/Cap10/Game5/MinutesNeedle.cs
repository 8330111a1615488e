/*
 * Mouse-following minute needle that holds currentMinutes. ResetMinutes copies defaultMinutes,
 * which is never assigned here and so stays 0.
 */
using UnityEngine;
using EduUtils.GameUtil;

namespace Games.Cap10.Game5 {
    public class MinutesNeedle : LookAtMouse {

        public int currentMinutes;
        int defaultMinutes;


        public void ShowMinutes() {
            Debug.Log( string.Format(
                "Minutes: {0}",
                currentMinutes
                )
            );
        }

        public void ResetMinutes() {
            currentMinutes = defaultMinutes;
        }
    }
}
