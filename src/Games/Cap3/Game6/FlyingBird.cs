/*
 * Swaps a perched bird for a flying copy and tweens that copy toward flyTarget, holding isFlying
 * true until the tween completes. Reset puts the perched bird back and returns the flying copy to
 * the position saved in Start, so Start must have run first. Level, Sentence and Word walk down
 * nested ObjectSequences from the level that LevelIndex selects.
 */
using UnityEngine;

using EduUtils.GameUtil;
using MathUtil;
using DG.Tweening;
using EduUtils.Sound;
using UnityEngine.UI;
using DG.Tweening.Plugins;
using EduUtils.Events;
using EduUtils.Common;
using EduUtils.Visual;

namespace Games.Cap3.Game6
{
	public class FlyingBird : MonoBehaviour
	{

		public GameObject BirdHolder;
		public GameObject BirdFlying;

		public ObjectSequence[] Levels;

		public Transform flyTarget;

		public int LevelIndex;

		public bool isFlying;

		private Vector3 flyingBirdInitPosition;
		public ObjectSequence Level
		{
			get { return Levels [LevelIndex]; }
		}

		public ObjectSequence Sentence
		{
			get { return Level.GetCurrentSavedComponent<ObjectSequence> (); }
		}

		public ObjectSequence Word
		{
			get { return Sentence.GetCurrentSavedComponent<ObjectSequence> (); }
		}



		void Start ()
		{
			flyingBirdInitPosition = BirdFlying.transform.position;
		}

		public void Reset ()
		{
			BirdFlying.transform.position = flyingBirdInitPosition;
			BirdFlying.SetActive (false);

			BirdHolder.SetActive (true);

			gameObject.GetComponent<UnityEngine.Rendering.SortingGroup> ().enabled = true;
		}

		public void DoFlyAway ()
		{
			BirdHolder.SetActive (false);
			BirdFlying.SetActive (true);
			isFlying = true;

			// Turning the sorting group off lets the flying bird sort apart from this object's
			// group while it flies; Reset turns it back on.
			gameObject.GetComponent<UnityEngine.Rendering.SortingGroup> ().enabled = false;


			// The flying copy starts 1.18 units above this object's local origin and moves
			// linearly for 2.5 seconds.
			BirdFlying.transform.localPosition = new Vector3 (0f, 1.18f, 0f);
			BirdFlying.transform.DOLocalMove (flyTarget.transform.position, 2.5f).SetEase (Ease.Linear).OnComplete (() =>
			{
				isFlying = false;

			});


		}




	}
}
