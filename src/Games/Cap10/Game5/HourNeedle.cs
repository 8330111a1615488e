/*
 * Mouse-following hour needle whose currentHours pair can be logged as day and night time or reset
 * to the default pair { 15, 3 }.
 */
using UnityEngine;
using EduUtils.GameUtil;

namespace Games.Cap10.Game5 {
    public class HourNeedle : LookAtMouse {

        public int[] currentHours;
        int[] defaultHours = new int[] { 15, 3 };

        public void ShowHours() {
            Debug.Log(string.Format("Day time:{0} | Night time: {1} ",currentHours[0], currentHours[1]));
        }

        public void ResetHours() {
            currentHours = defaultHours;
        }

    }
}
