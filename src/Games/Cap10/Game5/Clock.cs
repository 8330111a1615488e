/*
 * Lets the player set an analog clock by clicking a needle to select it and clicking again to
 * place it on the nearest hour mark. Start attaches click handlers to both needles and caches each
 * needle's first child as its head. A click on a needle while none is selected turns on AutoLook
 * for that needle. The next click, on either needle or on empty space, calls SnapToClosestTime,
 * which writes both needles' values from their nearest marks and raises OnClockSet. selectedNeedle
 * is the state shared by these steps.
 */
using EduUtils.Events;
using EduUtils.GameUtil;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap10.Game5
{
	public class Clock : MonoBehaviour
	{
		public HourNeedle hourNeedle;
		public MinutesNeedle minutesNeedle;
		public Hour[] hours;
		public float rotationSpeed = 1f;

		/// <summary>
		/// Null while no needle is selected; when set, the next click ends placement instead of
		/// selecting.
		/// </summary>
		private LookAtMouse selectedNeedle;
		/// <summary>
		/// Each head is the first child of its needle, and its position is what gets compared with
		/// the Hour marks.
		/// </summary>
		private Transform hourNeedleHead, minutesNeedleHead, currentSelectedNeedleHead;

		public event UnityAction<HourNeedle, MinutesNeedle> OnClockSet;
		
		public void Start()
		{
			hourNeedle.gameObject.AddComponent<MouseEventSystem>().MouseEvent += OnHourNeedleClick;
			minutesNeedle.gameObject.AddComponent<MouseEventSystem>().MouseEvent += OnMinuteNeedleClick;

			// GetClosestTargetHour reads these heads, so Start must run before any snap.
			hourNeedleHead = hourNeedle.transform.GetChild(0);
			minutesNeedleHead = minutesNeedle.transform.GetChild(0);
		}

		private void OnMinuteNeedleClick(GameObject target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK)
			{
				// With a needle already selected, a click on either needle snaps the selected one,
				// not the needle that was clicked.
				if (!selectedNeedle)
				{
					selectedNeedle = target.GetComponent<LookAtMouse>();
					selectedNeedle.AutoLook = true;
					currentSelectedNeedleHead = selectedNeedle.transform.GetChild(0);
				}
				else
				{
					SnapToClosestTime();
				}
			}
		}

		private void OnHourNeedleClick(GameObject target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK)
			{
				if (!selectedNeedle)
				{
					selectedNeedle = target.GetComponent<LookAtMouse>();
					selectedNeedle.AutoLook = true;
					currentSelectedNeedleHead = selectedNeedle.transform.GetChild(0);
				}
				else
				{
					SnapToClosestTime();
				}
			}
		}

		public void Update()
		{
			// Clicks that hit a collider are left to the MouseEventSystem handlers, so one click
			// on a needle does not snap from both places; only clicks on empty space snap here.
			if (selectedNeedle && Input.GetMouseButtonDown(0))
			{
				Vector2 mouseInWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				RaycastHit2D hit = Physics2D.Raycast(mouseInWorld, Vector2.zero);
				if (hit.collider != null)
				{
					return; // You clicked a game object, no need to snap here
				}
				SnapToClosestTime();
			}
		}

		private void SnapToClosestTime()
		{
			if (!selectedNeedle)
			{
				Debug.LogError("Needle is not selected! First select one!");
				return;
			}

			// The selected needle is aimed at the mark nearest its head, then both heads are
			// measured again, so the unselected needle's value is also refreshed from where it
			// points.
			selectedNeedle.AutoLook = false;
			selectedNeedle.LookAtObject(GetClosestTargetHour(currentSelectedNeedleHead).gameObject);
			Hour minuteHand = GetClosestTargetHour(minutesNeedleHead);
			Hour hourHand = GetClosestTargetHour(hourNeedleHead);

			hourNeedle.currentHours = hourHand.hours;
			minutesNeedle.currentMinutes = minuteHand.minutes;

			OnClockSet?.Invoke(hourNeedle, minutesNeedle);

			// Clearing the selection lets the next needle click select again.
			selectedNeedle = null;
		}

		/// <summary>
		/// Linear scan for the mark nearest the given head; strict &lt; keeps the first of equally
		/// near marks, and an empty hours array returns null.
		/// </summary>
		private Hour GetClosestTargetHour(Transform target)
		{
			Hour closest = null;
			
			float oldDist = Mathf.Infinity;
			Vector3 targetPos = target.position;
			foreach (Hour h in hours)
			{
				float newDist = Vector3.Distance(h.transform.position, targetPos);
				if (newDist < oldDist)
				{
					closest = h;
					oldDist = newDist;
				}
			}

			return closest;
		}

		public void DoReset()
		{
			hourNeedle.ResetHours();
			minutesNeedle.ResetMinutes();
			// Requires at least 12 entries in hours.
			hourNeedle.LookAtObject(hours[2].gameObject);
			minutesNeedle.LookAtObject(hours[11].gameObject);
		}
	}
}
