/*
 * Runs a sentence-to-symbol matching round. DoAsk shows a random sentence bubble and slides the
 * symbol frames in, and each frame reports its symbol type to OnFrameClick. A match sends the
 * frames back, flies a copy of the chosen symbol to the centre and plays stars. When the stars
 * finish, the game either ends or fades the sentence's teleport effect before DoAsk asks again. A
 * mismatch greys out only the clicked frame.
 */
using UnityEngine;
using EduUtils.Visual;
using EduUtils.GameUtil;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Sound;

namespace Games.Cap4.Game5
{
	public class ExclamationSymbolGame : Clasa2MainGameScript<SymbolFrame>
	{
		public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemCleaner spofFX;
        public ParticleSystemCleaner starsFX;

		public ObjectSequence brownie;
		public ObjectSequence bubbleSentence;
		public SymbolFrame[] symbolFrames;

		public int toAsk;
		[ReadOnly]
		public int asked;

		private Randomizer sentenceRandom;
		private GameObject symbol;
		private _2dxFX_NewTeleportation teleportation_2dxFX;
		private SymbolType sentenceType;

        private SoundClip goodFXSoundClip, badFXSoundClip;

		public void Start() {
			SoundManager.reset ();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

			foreach (SymbolFrame frame in symbolFrames) {
				frame.OnFrameClick += new SymbolFrame.FrameClickDelegate (OnFrameClick);
			}
			sentenceRandom = new Randomizer (bubbleSentence.children, false);
			DoAsk ();
		}
		
		private void OnFrameClick(SymbolFrame frame, SymbolType.Type symbolType) {
			// The answer is right when the clicked frame's type equals the SymbolType component on
			// the current sentence.
			if (symbolType == sentenceType.symbolType) {
				goodFXSoundClip.Play ();
				// All frames stop taking clicks and slide back to their start heights, so no
				// second answer can arrive during the reward.
				foreach (SymbolFrame sFrame in symbolFrames) {
					sFrame.interactable = false;
					sFrame.Show (0,true);
				}
				// Child 1 of a frame is its symbol. A clone flies to the centre while the original
				// is hidden; DoAsk later destroys the clone and shows the original again.
				symbol = Instantiate (frame.transform.GetChild (1).gameObject, frame.transform.GetChild (1).transform.position, transform.rotation);
				frame.transform.GetChild (1).gameObject.SetActive (false);
				symbol.transform.DOMove (Vector3.zero, 0.5f);

				Instantiate (starsFX, bubbleSentence.transform.position, transform.rotation).ParticleSystemDone+=ParticleSystemDone;

				RegisterAnswer (true, frame);
			} else {
				if (IsUniqueBadAnswer (frame)) {
					RegisterAnswer (false, frame);
					badFXSoundClip.Play ();
				}
				frame.DisableFrame ();
				Debug.Log ("Bad");
			}

		}

		private void ParticleSystemDone(ParticleSystemEvent target) {
			if (asked >= toAsk) {
				Debug.Log ("GAME DONE!");
				die ();
			} else {
                // _Fade is tweened to 1 over one second, and only then does DoAsk pick the next
                // sentence, which tweens it back to 0.
                DOTween.To(() => teleportation_2dxFX._Fade, x => teleportation_2dxFX._Fade = x, 1,1).OnComplete(new TweenCallback(DoAsk));
			}
		}

		private void DoAsk() {
            if (symbol != null)
            {
                Destroy(symbol.gameObject);
                Instantiate(spofFX, Vector3.zero, transform.rotation);
            }
            brownie.setRandomCurrentChildIndex ();
			bubbleSentence.setCurrentChildIndex (sentenceRandom.getRandom (false));
			sentenceType = bubbleSentence.CurrentChild.GetComponent<SymbolType> ();
			teleportation_2dxFX = bubbleSentence.CurrentChild.GetComponent<_2dxFX_NewTeleportation> ();
			DOTween.To (() => teleportation_2dxFX._Fade, x => teleportation_2dxFX._Fade = x, 0, 1);

			for (int i=0;i<symbolFrames.Length;i++) {
				// Frames slide in staggered by 0.1 s each, so the fourth frame starts after 0.3 s.
				// Each frame becomes clickable when its own slide ends.
				symbolFrames [i].Show (i * 0.1f,false);
				symbolFrames[i].transform.GetChild(1).gameObject.SetActive(true);
				symbolFrames [i].EnableFrame ();
			}
			// asked counts the question being shown, so the game ends after toAsk answers.
			asked++;
			RegisterQuestion (false);
		}
	}
}
