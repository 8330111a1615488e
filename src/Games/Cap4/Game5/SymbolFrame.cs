/*
 * Gives sentences and frames a symbol type. SymbolFrame adds a clickable frame that reports its
 * own type on release, tilts while hovered, slides between its start height and SCREEN_Y, and
 * greys its sprites when disabled. A frame accepts input only after a slide onto the screen
 * completes, until DisableFrame or the caller clears interactable.
 */
using UnityEngine;
using DG.Tweening;
using EduUtils.Visual;
using System;
using EduUtils.Events;
using EduUtils.GameUtil;

namespace Games.Cap4.Game5
{
	public class SymbolType : MonoBehaviour {
		public enum Type {
			NONE,SALUT,MIRARE,RUGAMINTE,SFAT,PORUNCA,URARE
		}
		public Type symbolType;
	}
	public class SymbolFrame : SymbolType
	{
		public delegate void FrameClickDelegate(SymbolFrame frame, Type symbolType);
		public FrameClickDelegate OnFrameClick;
		private Vector3 startPosition;
		public bool interactable;

		public float SCREEN_Y;

		public void Awake() {
			gameObject.AddComponent<MouseEventSystem> ().MouseEvent += new GenericMouseEvent<GameObject>.MouseDelegate (OnSymbolFrameClick);
			MouseEventProccessor.Instance.captureMouseMouveEvents = true;

			// The position at wake-up is what Show with reset true returns the frame to.
			startPosition = transform.position;
		}

		private void OnSymbolFrameClick(GameObject target,MouseEventType type) {
			if (type == MouseEventType.MOUSE_UP && interactable) {
				if (OnFrameClick != null) {
					OnFrameClick (this, symbolType);
				}
			}
			if (type == MouseEventType.ENTER && interactable) {
				transform.DOKill ();
				transform.DORotate (new Vector3 (0, 0, -5), 0.1f);
			}
			if (type == MouseEventType.EXIT && interactable) {
				transform.DOKill ();
				transform.DORotate (new Vector3 (0, 0, 0), 0.1f);
			}
		}

		public void Show(float delay,bool reset) {
			// With reset, the frame slides back to its start height and is straightened at the
			// end. Without reset, it slides to SCREEN_Y and only becomes clickable when that slide
			// ends.
			transform.DOMoveY (reset?startPosition.y:SCREEN_Y , 0.5f, false).SetDelay (delay).SetEase (Ease.OutExpo).OnComplete(() => {
				if(reset) {
					this.transform.eulerAngles = Vector3.zero;
				} else {
					interactable = true;
				}
			});
		}
		public void DisableFrame() {
			interactable = false;
			transform.eulerAngles = Vector3.zero;
			// Grayscale is added to active sprite children only; EnableFrame removes it again.
			foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer> ()) {
				sp.gameObject.AddComponent<_2dxFX_AL_GrayScale>();
			}
		}
		public void EnableFrame() {
			foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer> ()) {
				if (sp.gameObject.GetComponent<_2dxFX_AL_GrayScale>() != null) {
					Destroy (sp.gameObject.GetComponent<_2dxFX_AL_GrayScale> ());
				}
			}
		}

		private void LateUpdate() {
			// While the frame is not clickable, any leftover hover tilt is undone every frame.
			if (!interactable) {
				if (transform.eulerAngles != Vector3.zero) {
					transform.eulerAngles = Vector3.zero;
				}
			}
		}
	}

}
