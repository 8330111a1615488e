/*
 * Places a streak and its number label in the editor. The active child, 0 for horizontal and 1 for
 * vertical, chooses how the label is placed. Short labels shift further: with the defaults, a
 * horizontal label under 10 moves left by 0.45 + 0.35 = 0.8 from the streak's centre.
 */
using EduUtils.Common;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap10.Game1
{
	[ExecuteInEditMode]
	public class StreakController : ObjectSequence 
	{
		public enum StreakType
		{
			HORIZONTAL,
			VECRTICAL
		}
		
		[Range(5, 50)]
		public float distance = 50;

		public ObjectSequenceNumberDisplay streakNumber;

		public float MIDDLE_OFFSET = 0.45f; 
		public float OPTIONAL_OFFSET = 0.35f; //if the distance is less than ten.
		public float OFFSET_Y;
		public float OFFSET_X;

		public StreakType streackType;

		public Streak CurrentStreak { get { return GetSavedComponentAt<Streak>((int)CurrentChildIndex); } }

		public void Update()
		{
			if (Application.isPlaying) return;
			// The child index is cast directly to the enum, so the child order must match the enum
			// order.
			streackType = (StreakType)CurrentChildIndex;
			
		
			
			streakNumber.setNumber(Mathf.RoundToInt(distance));
			CurrentStreak.distance = distance;
			CurrentStreak.UpdateScale();

			if (streackType == StreakType.HORIZONTAL)
			{
				float offset = 0;
				if (streakNumber.currentNumber < 10)
				{
					offset = MIDDLE_OFFSET + OPTIONAL_OFFSET;
				}
				else
				{
					offset = MIDDLE_OFFSET;
				}

				streakNumber.transform.position =
					new Vector3(CurrentStreak.middle.x - offset, CurrentStreak.middle.y + OFFSET_Y);
			}
			else
			{
				float offset = 0;
				float offset2 = 0.25f;
				if (streakNumber.currentNumber < 10)
				{
					// Single-digit labels on vertical streaks sit 0.25 closer to the streak.
					offset = OFFSET_X - offset2;
				}
				else
				{
					offset = OFFSET_X;
				}

				streakNumber.transform.position =
					new Vector3(CurrentStreak.middle.x + offset, CurrentStreak.middle.y);
			}

			
		}

	}
}
