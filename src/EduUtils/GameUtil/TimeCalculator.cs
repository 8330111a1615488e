using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Movement times at one speed, given as the seconds that a reference distance takes.
    /// </summary>
    public class TimeCalculator
    {
        private readonly float referenceDistance;
        private readonly float referenceTime;

        /// <summary>
        /// Moves at referenceDistance units a second.
        /// </summary>
        public TimeCalculator(float referenceDistance) : this(referenceDistance, 1f)
        {
        }

        /// <summary>
        /// The move from one point to the other takes referenceTime.
        /// </summary>
        public TimeCalculator(Vector3 from, Vector3 to, float referenceTime) : this(Vector3.Distance(from, to), referenceTime)
        {
        }

        public TimeCalculator(float referenceDistance, float referenceTime)
        {
            this.referenceDistance = referenceDistance;
            this.referenceTime = referenceTime;
        }

        public float calcTime(Vector3 from, Vector3 to)
        {
            return calcTime(Vector3.Distance(from, to));
        }

        public float calcTime(float distance)
        {
            return distance / referenceDistance * referenceTime;
        }
    }
}
