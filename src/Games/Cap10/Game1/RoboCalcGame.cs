/*
 * Builds chained additions along two robot paths, then asks the player to pick the robot whose
 * total is smaller. LoadWays instantiates one random red and one random blue RoboWayCalc, and
 * ShowCalc shows the current step of ways[wayIndex]. Correct answers carry the sum forward as the
 * next first term. When a way finishes, its total goes to the matching robot display and the next
 * way starts. After both ways the calculator hides and robot clicks are enabled. A correct pick
 * animates the robot along its path. PathDone then destroys the ways and fades the screen, and
 * FScreen_FadeEvent rebuilds a new round. The game ends once askedWays reaches toAsk.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Visual.FadeScreen;
using UnityEngine;
using UnityEngine.U2D;
using Random = UnityEngine.Random;

namespace Games.Cap10.Game1
{
	public class RoboCalcGame : Clasa2MainGameScript<int>
	{
		[Header("References")]
		public AudioClip goodFXClip;
		public AudioClip badFXClip;
		public ParticleSystemEvent starsFX;

		public ObjectSequenceNumberDisplay[] robotNumbers;
		public ObjectSequenceNumberDisplay firstTerm;
		public ObjectSequenceNumberDisplay secondTerm;
		public ObjectSequenceNumberDisplay resultTerm;

		public GameObject[] robots;
		public GameObject outline;
		public GameObject calc;
		public GameObject equal;
		public GameObject checkButton;
		
		public RoboWayCalc[] redWayCalcPrefabs;
		public RoboWayCalc[] blueWayCalcPrefabs;
		public Blinker[] blinkers;

		public MathKeyboard kBoard;
		
		[Header("Settings")]
		public int toAsk;
		public int askedWays;
		public float calcOffsetX;

		private Randomizer redWayRandom;
		private Randomizer blueWayRandom;

		private List<RoboWayCalc> ways;
		private RoboWayCalc currentWay;

		private ObjectResetter[] objectsToReset;

		private bool canType = true;
		/// <summary>
		/// Counts digits typed into the result; digit n fills the 10^n place.
		/// </summary>
		private int currentTypingPosition;
		/// <summary>
		/// Index into ways, and into robotNumbers and robots, which are paired by position.
		/// </summary>
		private int wayIndex;

		/// <summary>
		/// The running total shown as the first term; zero means ShowCalc should take the way's own
		/// first number.
		/// </summary>
		private int firstTermNumber;

		/// <summary>
		/// Robots accept clicks only after both ways are finished.
		/// </summary>
		private bool canClick;

		private FadeScreen fScreen;
		

		private SoundClip goodFXSoundClip;
		private SoundClip badFXSoundClip;

		public void Start()
		{
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
			
			redWayRandom = new Randomizer(redWayCalcPrefabs, false);
			blueWayRandom = new Randomizer(blueWayCalcPrefabs, false);

			objectsToReset = FindObjectsOfType<ObjectResetter>();

			foreach (var resetter in objectsToReset)
			{
				// Each resetter records its object's starting state here; ShowCalc and the
				// way-finish step call DoReset later.
				resetter.GetOriginal();
			}

			kBoard.MathKeyPressed += Keyboard_MathKeyPressed;
			checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCheck;
			
			foreach (var robot in robots)
			{
				robot.AddComponent<MouseEventSystem>().MouseEvent += OnRobotClick;
			}
			
			fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
			fScreen.FadeEvent += FScreen_FadeEvent;
			
			LoadWays();

			ShowCalc();

		}


		private void OnRobotClick(GameObject target, MouseEventType type)
		{
			if(canClick == false) return;
			if (type != MouseEventType.CLICK) return;


			ObjectSequenceNumberDisplay selectedRobot;
			ObjectSequenceNumberDisplay otherRobot;
			
			// Any target other than robots[0] is treated as robots[1].
			if (target == robots[0])
			{
				selectedRobot = robotNumbers[0];
				otherRobot = robotNumbers[1];
			}
			else
			{
				selectedRobot = robotNumbers[1];
				otherRobot = robotNumbers[0];
			}


			// The robot with the smaller total is the correct pick; with equal totals neither pick
			// is correct.
			if (selectedRobot.currentNumber < otherRobot.currentNumber)
			{
				canClick = false;
				Debug.Log("GOOD!");
				goodFXSoundClip.Play();
				selectedRobot.gameObject.SetActive(false);
				// The robot follows the waypoints of the way at its own index, so ways must stay
				// in the same order as robots.
				var way = ways[(target == robots[0] ? 0 : 1)].GetWayPoints();
				target.transform.DOPath(way, 5f, PathType.CatmullRom, pathMode: PathMode.Full3D, resolution: 10)
					.OnComplete(() =>
					{
						ParticleSystemEvent stars =
							Instantiate(starsFX, Vector3.zero, transform.rotation);
						stars.ParticleSystemDone += PathDone;
					});
				// The answer is recorded at once, while the five-second path is still playing; the
				// round only moves on when the stars finish.
				RegisterAnswer(true, selectedRobot.currentNumber);
			}
			else
			{
				if (IsUniqueBadAnswer(selectedRobot.currentNumber))
				{
					RegisterAnswer(false, selectedRobot.currentNumber);
					Debug.Log("BAD!");
					badFXSoundClip.Play();
				}
			}
		}

		private void PathDone(ParticleSystemEvent target)
		{
			wayIndex = 0;
			// Each round asks about two ways, so the count rises by 2; with toAsk of 6, the game
			// ends after three rounds.
			askedWays+=2;
			if (askedWays >= toAsk)
			{
				// end game!
				Debug.Log("END GAME!");
				die();
				return;
			}

			// Old ways are destroyed before the fade because LoadWays will create two fresh ones.
			var waysMaps = FindObjectsOfType<RoboWayCalc>();
			for (int i = 0; i < waysMaps.Length; i++)
			{
				Destroy(waysMaps[i].gameObject);
			}

			fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
		}

		private void FScreen_FadeEvent(FadeScreen target, FadeState state)
		{
			if (state == FadeState.INVISIBLE)
			{
				canType = true;
			}
			// Only the INVISIBLE state rebuilds the round; any other fade state stops here.
			if (state != FadeState.INVISIBLE) return;

			
			foreach (var robot in robots)
			{
				// Robots are dimmed while the calculator is in use; after both ways are done they
				// return to full opacity.
				robot.GetComponent<SpriteRenderer>().DOFade(0.5f, 0);
			}
			
			calc.SetActive(true);
			checkButton.SetActive(true);
			foreach (var blinker in blinkers)
			{
				blinker.gameObject.SetActive(true);
			}
			
			LoadWays(); //reset the game
			ShowCalc();
		}


		private void DoCheck(GameObject target, MouseEventType type)
		{
			if (!canType || type != MouseEventType.CLICK) return;

			// The check uses the carried total, not the first-term display: with 7 carried and a
			// second term of 5, the answer must be 12.
			var sum = firstTermNumber + secondTerm.currentNumber;

			if (resultTerm.currentNumber == sum)
			{
				canType = false;
				Debug.Log("GOOD!");
				goodFXSoundClip.Play();
			
				foreach (var blinker in blinkers)
				{
					blinker.blink = false;
					blinker.blinkerRenderer.color = blinker.fullColor;
				}
				
				ParticleSystemEvent stars = Instantiate(starsFX, Vector3.zero, transform.rotation);
				stars.ParticleSystemDone += RoboCalcGame_ParticleSystemDone;
				RegisterAnswer(true, resultTerm.currentNumber);
				// The next step of the way starts from this sum, because ShowCalc keeps any
				// nonzero firstTermNumber.
				firstTermNumber = sum;
			}
			else
			{
				if (IsUniqueBadAnswer(resultTerm.currentNumber))
				{
					RegisterAnswer(false, resultTerm.currentNumber);
					resultTerm.setNumber(0);
					resultTerm.gameObject.SetActive(false);
					// After a wrong answer the player types again from the units digit.
					currentTypingPosition = 0;
					
					//Resetting blinkers
					blinkers[1].blink = false;
				
					Debug.Log("Bad answer!");
					badFXSoundClip.Play();
				}
			}			
		}

		private void RoboCalcGame_ParticleSystemDone(ParticleSystemEvent target)
		{

			currentWay.HideNumbers();
		if (currentWay.WayFinished())
			{
				Debug.Log("Way finished!");
				// The way's final typed total becomes that robot's number, which OnRobotClick
				// compares later.
				robotNumbers[wayIndex].gameObject.SetActive(true);
				robotNumbers[wayIndex].currentNumber = resultTerm.currentNumber;

				// Zeroing the running total makes the next way start from its own first number.
				firstTermNumber = 0;
				wayIndex++;
				foreach (var resetter in objectsToReset)
				{
					resetter.DoReset();
				}
				// After the last way, the calculator UI is hidden and robot clicks are enabled;
				// ShowCalc is skipped.
				if (wayIndex >= ways.Count)
				{
					foreach (var robot in robots)
					{
						robot.GetComponent<SpriteRenderer>().DOFade(1f, 0);
					}
					calc.SetActive(false);
					checkButton.SetActive(false);
					foreach (var blinker in blinkers)
					{
						blinker.gameObject.SetActive(false);
					}
					canClick = true;
					return;
				}
			}
		else
			{
				// Advance reveals the next number on the path before ShowCalc reads the new step.
				currentWay.Advance();
			}
			ShowCalc();
		}

		private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
		{
			if (!canType) return;
			
			if (keyType == MathKeyType.NUMBER)
			{
				if (currentTypingPosition < blinkers.Length)
				{
					// Digits fill from the units place upward: typing 3 and then 5 gives 3 + 5 *
					// 10 = 53.
					var result = keyValue * (int)Mathf.Pow(10, (currentTypingPosition));
					resultTerm.setNumber(resultTerm.currentNumber + result);
					resultTerm.gameObject.SetActive(true);

					blinkers[currentTypingPosition].blink = false;
					blinkers[currentTypingPosition].blinkerRenderer.color = blinkers[currentTypingPosition].fullColor;
					currentTypingPosition++;
				}
			}
			else if (keyType == MathKeyType.CLEAR)
			{
				if (currentTypingPosition <= 0) return;
				// Drops the most recently typed digit. For 53 at position 2, the divisor is 10 and
				// 53 % 10 leaves 3. At position 1 the divisor is 1, so the value becomes 0 and the
				// display hides.
				var divisor = (int)Mathf.Pow(10, currentTypingPosition - 1);
				resultTerm.setNumber(resultTerm.currentNumber % divisor);
				currentTypingPosition--;
				if (currentTypingPosition <= 0)
				{
					currentTypingPosition = 0;
					resultTerm.setNumber(0);
					resultTerm.gameObject.SetActive(false);
				}

				// Stops the blinker one place above the new position; Update then makes the
				// blinker at the current position blink.
				if (currentTypingPosition + 1 < blinkers.Length)
				{
					blinkers[currentTypingPosition + 1].blink = false;
					blinkers[currentTypingPosition + 1].blinkerRenderer.color = blinkers[currentTypingPosition].fullColor;
				}
			}

		}

		public void Update()
		{
			if (canType)
			{
				if (currentTypingPosition < blinkers.Length)
				{
					blinkers[currentTypingPosition].blink = true;
				}
				
				// The outline shows only before the first digit has been typed.
				outline.SetActive(currentTypingPosition == 0);
				
			}
		}
		private void LoadWays()
		{
			ways = new List<RoboWayCalc>();
			// The two Randomizers were built over the prefab arrays, so each returns an index into
			// its own array.
			var way1 = Instantiate(redWayCalcPrefabs[redWayRandom.getRandom()]);
			var way2 = Instantiate(blueWayCalcPrefabs[blueWayRandom.getRandom()]);
			
			way1.HideNumbers();
			way2.HideNumbers();
		
			ways.Add(way1);
			ways.Add(way2);

			// reset the first term
			firstTermNumber = 0;

		}
		private void ShowCalc()
		{
			// wayIndex must be valid for ways here; PathDone resets it to 0 before a new round is
			// loaded.
			currentWay = ways[wayIndex];
			currentWay.GenerateCalc();

			if (firstTermNumber == 0)
			{
				firstTermNumber = currentWay.FirstTerm;
			}
			
			firstTerm.currentNumber = firstTermNumber;
			secondTerm.currentNumber = currentWay.SecondTerm;
			resultTerm.setNumber(0);
			currentTypingPosition = 0;
			resultTerm.gameObject.SetActive(false);

			// Resetters run before the offsets below, so each question's shifts act on the
			// positions they restore.
			foreach (var resetter in objectsToReset)
			{
				resetter.DoReset();
			}


			// A single-digit second term moves the second term, the equals sign, the result, both
			// blinkers and the outline left by calcOffsetX.
			if (secondTerm.currentNumber < 10)
			{
				var targetObjectsToModifyPosition = new[]
				{
					secondTerm.transform, equal.transform, resultTerm.transform, blinkers[0].transform,
					blinkers[1].transform, outline.transform
				};

				bool isSecondTermLessThanTen = true;
				
				SetCalcOffset(isSecondTermLessThanTen, targetObjectsToModifyPosition);
			}

			canType = true;
			
			// Single-digit results shift only the result display left; the result typed is the running sum.
			if (firstTermNumber + currentWay.SecondTerm < 10)
			{
				SetCalcOffset();
			}
			
			
			RegisterQuestion();
			
		}


		/// <summary>
		/// In the first mode every given transform moves left by calcOffsetX; with no arguments
		/// only the result display moves. Both modes set z to 0.
		/// </summary>
		private void SetCalcOffset(bool isSecondLessThan_10 = false, object[] targets = null)
		{
			if (isSecondLessThan_10)
			{
				foreach (var target in targets)
				{
					var targetTransform = target as Transform;

					var targetPosition =
						new Vector3(targetTransform.position.x - calcOffsetX, targetTransform.position.y);

					targetTransform.position = targetPosition;
				}
			}
			else
			{
				var targetPosition =
					new Vector3(resultTerm.transform.position.x - calcOffsetX, resultTerm.transform.position.y);
				
				resultTerm.transform.position = targetPosition;
			}
		}
	}
}
