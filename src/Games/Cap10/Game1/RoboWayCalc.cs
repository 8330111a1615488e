/*
 * Stores one robot path and the chain of additions read from its numbered children. On Awake, each
 * pair of neighbouring number displays becomes a RoboCalc, and the results are summed into
 * finalResult. The game calls GenerateCalc to select the current step and Advance to move to the
 * next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap10.Game1
{
	public class RoboWayCalc : MonoBehaviour
	{
		public Transform[] waypoints;

		public ObjectSequenceNumberDisplay[] numberCalcs;

		public List<RoboCalc> calcs = new List<RoboCalc>();

		private RoboCalc currentCalc;
		private int currentCalcIndex;

		public int finalResult;

		public int FirstTerm { get { return currentCalc.firstNumber; } }
		public int SecondTerm { get { return currentCalc.secondNumber; } }

		public int Result { get { return currentCalc.resultNumber; } }

		public void Awake()
		{
			// Displays are taken in hierarchy order, including inactive ones, and that order
			// defines the chain.
			numberCalcs = GetComponentsInChildren<ObjectSequenceNumberDisplay>(true);
			LoadAllCalcs();

			for (int i = 0; i < calcs.Count; i++)
			{
				finalResult += calcs[i].resultNumber; 
			}
		}

		private void LoadAllCalcs()
		{
			// Neighbouring displays form each calculation: with displays 3, 4 and 6, the calcs are
			// 3 + 4 and 4 + 6. The last display is left visible here.
			for (int i = 0; i < numberCalcs.Length - 1; i++)
			{
				RoboCalc calc = new RoboCalc();
				var term1 = numberCalcs[i];
				var term2 = numberCalcs[i + 1];
				calc.SetCalc(term1.currentNumber, term2.currentNumber);
				calcs.Add(calc);
				numberCalcs[i].gameObject.SetActive(false);
			}
		}

		public void HideNumbers()
		{
			foreach (var numberCalc in numberCalcs)
			{
				numberCalc.gameObject.SetActive(false);
			}
		}

		public bool WayFinished()
		{
			// True while on the last calc; with 2 calcs, index 1 counts as finished.
			return currentCalcIndex >= calcs.Count - 1;
		}


		public void Advance()
		{
			currentCalcIndex++;
			if (currentCalcIndex < calcs.Count)
			{
				// Shows the right-hand number of the new step; the earlier numbers were shown by
				// GenerateCalc and previous calls.
				numberCalcs[currentCalcIndex + 1].gameObject.SetActive(true);
			}
		}


		public Vector3[] GetWayPoints()
		{
			Vector3[] points = new Vector3[waypoints.Length];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = waypoints[i].position;
			}
			return points;
		}

		public void GenerateCalc()
		{
			currentCalc = calcs[currentCalcIndex];
			// Only the first step reveals both of its numbers; later steps get their new number
			// from Advance.
			if (currentCalcIndex == 0)
			{
				numberCalcs[currentCalcIndex].gameObject.SetActive(true);
				numberCalcs[currentCalcIndex + 1].gameObject.SetActive(true);
			}
		}
	}

	[Serializable]
	public class RoboCalc
	{
		public int firstNumber;
		public int secondNumber;

		public int resultNumber { get { return firstNumber + secondNumber; } }
		public string calc { get { return firstNumber + " + " + secondNumber + " = " + resultNumber; } }

		public void SetCalc(int firstNumber, int secondNumber)
		{
			this.firstNumber = firstNumber;
			this.secondNumber = secondNumber;
		}
	}
}
