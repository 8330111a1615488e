/*
 * Controls one banknote stack whose count, 0 to 9, times baseValue is its money value. Init must
 * run after CheckValue is assigned, and it hooks both buttons. A click proposes count plus or
 * minus one, clamps it, asks CheckValue about the resulting money value and applies it only if
 * accepted, then reports through OperationClick whether anything changed. Update redraws the digit
 * whenever currentCount is changed from outside.
 */
using System;
using EduUtils.Visual;
using EduUtils.Events;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap10.Game6
{
	public class BanknoteControler : MonoBehaviour
	{
		public bool canClick = true;
		public int baseValue;
		[Range(0, 9)]
		public int currentCount;

		public ObjectSequence numberDisplay;

		public GameObject addButton, subtractButton;

		[SerializeField, ReadOnly]
		private int actualValue;

		/// <summary>
		/// int.MinValue never equals a valid count, so the first Update always draws the digit.
		/// </summary>
		private int oldCount = int.MinValue;
		
		public delegate bool CheckValueDelegate(int newValue, BanknoteControler target);

		public CheckValueDelegate CheckValue;

		public event UnityAction<BanknoteControler, bool> OperationClick;
		
		/// <summary>
		/// Reading this also refreshes the serialized field; e.g. count 3 with baseValue 50 gives
		/// 150.
		/// </summary>
		public int ActualValue => actualValue = currentCount * baseValue;

		public void Init()
		{
			if (CheckValue == null)
			{
				throw new Exception("Cannot initialize! CheckValue is null, operations cannot be verified!");
			}
			
			addButton.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doOpClick;
			subtractButton.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doOpClick;
		}

		private void doOpClick(GameObject target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK && canClick)
			{
				int value = target == addButton ? currentCount + 1 : currentCount - 1;

				// Clamped to 0–9; e.g. subtract at count 0 gives -1, clamped back to 0, which
				// equals currentCount, so CheckValue is skipped and done stays false.
				value = value > 9 ? 9 : value;
				value = value < 0 ? 0 : value;

				bool done = false;
				if (value != currentCount)
				{
					int realValue = value * baseValue;
					if (CheckValue(realValue, this))
					{
						currentCount = value;
						// oldCount is updated too, so Update does not redraw the same value.
						oldCount = value;
						numberDisplay.setCurrentChildIndex(currentCount);
						actualValue = currentCount * baseValue;
						done = true;
					}
				}

				OperationClick?.Invoke(this, done);
			}
		}

		private void Update()
		{
			if (currentCount != oldCount)
			{
				oldCount = currentCount;
				numberDisplay.setCurrentChildIndex(currentCount);
				actualValue = currentCount * baseValue;
			}
		}
	}
}
