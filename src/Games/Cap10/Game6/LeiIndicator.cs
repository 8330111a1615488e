/*
 * Watches a number display and switches a two-state indicator on the last two digits: state 1 when
 * they are 20 or more, otherwise 0.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Games.Cap10.Game6
{
	public class LeiIndicator : MonoBehaviour
	{
		public ObjectSequenceNumberDisplay linkedDisplay;
		public ObjectSequence indicator;
		private int oldValue = int.MinValue;
		private void Update()
		{
			if (linkedDisplay.currentNumber != oldValue)
			{
				oldValue = linkedDisplay.currentNumber;
				UpdateIndicator();
			}
		}

		private void UpdateIndicator()
		{
			int value = linkedDisplay.currentNumber;

			// E.g. 345 becomes 45, giving 1; 112 becomes 12, giving 0.
			while (value >= 100) { value -= 100; }

			indicator.setCurrentChildIndex(value >= 20 ? 1 : 0);
		}
	}
}
