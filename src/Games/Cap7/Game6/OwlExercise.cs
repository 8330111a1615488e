/*
 * Holds one exercise's number displays and works out its expected answer from the numbers they
 * currently show, using the integer division that exerciseType selects. GetNumber draws values
 * from a Randomizer that Awake builds over acceptedAnswers, so Awake must have run before
 * GetNumber is called.
 */
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap7.Game6
{
    public class OwlExercise : MonoBehaviour
    {
        public enum ExerciseType
        {
            HALF,
            QUARTER,
            QUOTIENT,
            DEVISION_TO_3,
            COMPARISON,
        }

        public ObjectSequenceNumberDisplay[] Numbers;
        public GameObject sign;
        public int[] acceptedAnswers;
        public ExerciseType exerciseType;
        Randomizer numberRandom;
        // Use this for initialization
        public void Awake()
        {
            // Unity runs Awake before any Start, so GetNumber already has a source when other
            // scripts start.
            numberRandom = new Randomizer(acceptedAnswers);
        }

        public int GetNumber()
        {
            return numberRandom.getRandom();
        }

        public void ShowNumbers()
        {
            foreach (ObjectSequenceNumberDisplay display in Numbers)
            {
                display.gameObject.SetActive(true);
            }
        }

        public int GetResult()
        {
            // Integer division truncates: HALF on 9 gives 4 and QUARTER on 10 gives 2. COMPARISON
            // divides the second display by the first, the reverse of QUOTIENT.
            switch (exerciseType)
            {
                case ExerciseType.COMPARISON:
                    return Numbers[1].currentNumber / Numbers[0].currentNumber;
                case ExerciseType.DEVISION_TO_3:
                    return Numbers[0].currentNumber / 3;
                case ExerciseType.HALF:
                    return Numbers[0].currentNumber / 2;
                case ExerciseType.QUARTER:
                    return Numbers[0].currentNumber / 4;
                case ExerciseType.QUOTIENT:
                    return Numbers[0].currentNumber / Numbers[1].currentNumber;
                default:
                    // -1 is returned for a type with no rule here.
                    return -1;
            }
        }
    }
}
