/*
 * Keeps a frame's displayed word in step with wordType. Each Update finds the child ObjectSequence
 * if needed, and when wordType differs from the last applied value it shows the child whose index
 * is the enum's position.
 */
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.GameUtil;
using DG.Tweening;

namespace Games.Cap4.Game7
{
	public class WordLackType : MonoBehaviour
	{
		public enum WordType
		{
			DINTR_O,DINTR_UN,INTR_O,INTR_UN
		}
		public WordType wordType;
		private ObjectSequence frameWordsSequence;
		private WordType lastType;

		public void Update() {
			if (frameWordsSequence == null) {
				frameWordsSequence = GetComponentInChildren<ObjectSequence> ();
			}
			if (wordType != lastType) {
				frameWordsSequence.setCurrentChildIndex ((int)wordType);
				lastType = wordType;
			}
		}
	}

}
