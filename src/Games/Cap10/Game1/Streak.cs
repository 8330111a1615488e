/*
 * Sizes a streak in the editor from its distance: a distance of 25 gives an x scale of 2.5 and a
 * number of 25. The bound properties expose its collider's centre and corners for placing labels.
 */
using EduUtils.Common;
using EduUtils.Visual;
using DG.Tweening;
using UnityEngine;

namespace Games.Cap10.Game1
{
	[ExecuteInEditMode]
	public class Streak : MonoBehaviour
	{
		public int currentNumber;
		public float distance = 50;

		public BoxCollider2D _collider;

		public Vector3 middle { get { return _collider.bounds.center; } }
		public Vector3 left { get { return _collider.bounds.min; } }
		public Vector3 rigth { get { return _collider.bounds.max; } }

		public void UpdateScale()
		{
			// Only runs in the editor, so play mode keeps the authored scale.
			if (Application.isPlaying) return;

			var localScale = transform.localScale;
			localScale.x = distance/10;
			transform.localScale = localScale;
			
			currentNumber =  Mathf.RoundToInt(distance);
		}
	}
}
