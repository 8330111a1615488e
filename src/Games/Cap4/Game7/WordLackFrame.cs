/*
 * Makes a word frame clickable. Releasing the mouse reports the frame's wordType and the frame
 * itself through FrameClick. Hovering tilts the frame 5° and leaving straightens it. AddGray and
 * RemoveGray switch the cached grayscale effect fully on or off.
 */
using UnityEngine;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.GameUtil;

namespace Games.Cap4.Game7
{
	public class WordLackFrame : WordLackType
	{
		public delegate void FrameClickDelegate(WordType lackWordType,WordLackFrame frame);
		public FrameClickDelegate FrameClick;

		private EDUGrayscale _edgrayscale;
		private void Awake() {
			_edgrayscale = GetComponent<EDUGrayscale>();
		}
		public void Start ()
		{
			gameObject.AddComponent<MouseEventSystem>().MouseEvent += OnFrameClick;
			MouseEventProccessor.Instance.captureMouseMouveEvents = true;
		}

		public void AddGray() {
			// Stops any hover rotation and clears its tilt so a greyed frame sits straight.
			transform.DOKill ();
			transform.eulerAngles = Vector3.zero;
			_edgrayscale.Intensity = 1;
		}
		public void RemoveGray() {
			_edgrayscale.Intensity = 0;
		}

		private void OnFrameClick(GameObject target, MouseEventType type) {
			if (type == MouseEventType.MOUSE_UP) {
				// No greyed or enabled state is checked here, so every release is passed to the
				// subscriber.
				if(FrameClick!=null) FrameClick(wordType,this);
			}
			if (type == MouseEventType.ENTER) {
				transform.DOKill ();
				transform.DORotate (new Vector3 (0, 0, 5), 0.25f);
			}
			if (type == MouseEventType.EXIT) {
				transform.DOKill ();
				transform.DORotate (new Vector3 (0, 0, 0), 0.25f);
			}
		}
		
	}

}
