/*
 * Shows one calculation with one member hidden and offers lanterns as answer choices. setCalc
 * fills the visible terms, puts the right value and generated close values on the lanterns in
 * random order, and returns the right value. Lantern clicks are forwarded through LanternClick so
 * the game can judge them. Reset restores the lanterns between questions.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using MathUtil;
using UnityEngine;

namespace Games.Cap8.Game1
{
    public class LanternCalc : MonoBehaviour
    {
        public HiddenMemeberEnum HiddenMember;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequenceNumberDisplay resultTerm;
        public Lantern[] options;
        public enum HiddenMemeberEnum
        {
            FIRST,
            RESUL
        }

        public event UnityEngine.Events.UnityAction<Lantern> LanternClick;
        // Use this for initialization
        void Start()
        {
            foreach (Lantern lantern in options)
            {
                // GetOrAddComponent reuses a LanternMouseEvent already on the lantern, so a
                // lantern never gets a second one.
                lantern.gameObject.GetOrAddComponent<LanternMouseEvent>().MouseEvent += doLanternClick;
            }
        }

        void doLanternClick(Lantern target, MouseEventType type)
        {
            // Only CLICK events are forwarded. Every other mouse event type is dropped here.
            if (type == MouseEventType.CLICK)
            {
                if (LanternClick != null)
                    LanternClick(target);
            }
        }

        public void setCorrectAnswer(int correctAnswer, NumberRange answerRange)
        {
            var wrongAnswers = SimpleCalcGenerator.GenerateCloseNumbers(correctAnswer, answerRange, 2);
            System.Collections.Generic.List<int> answers = new System.Collections.Generic.List<int>(wrongAnswers);
            answers.Add(correctAnswer);
            // The shuffle keeps the right answer from always landing on the last lantern.
            ArrayUtils.randomizeList(ref answers);
            // Lantern i takes answers[i], so there must be no more lanterns than generated values
            // plus one.
            for (int i = 0; i < options.Length; i++)
            {
                options[i].number.setNumber(answers[i]);
            }
        }

        public int setCalc(SimpleCalc calc,SimpleCalcGenerator generator)
        {
            int correctAnswer = -1;
            secondTerm.setNumber(calc.SecondTerm);
            // FIRST shows the second term and the result and asks for the first term, drawn around
            // firstTermRange. Any other value shows both terms and asks for the result, drawn
            // around resultRange.
            if (HiddenMember == HiddenMemeberEnum.FIRST)
            {
                resultTerm.setNumber(calc.getResult());
                setCorrectAnswer(calc.FirstTerm, generator.firstTermRange);
                correctAnswer = calc.FirstTerm;
            }
            else
            {
                firstTerm.setNumber(calc.FirstTerm);
                setCorrectAnswer(calc.getResult(), generator.resultRange);
                correctAnswer = calc.getResult();
            }
            return correctAnswer;
        }

        public void Reset()
        {
            foreach (Lantern lantern in options)
            {
                lantern.reseter.DoReset();
                // Setting the amount back to 1 undoes the tween to 0 that LanternCalcGame runs on
                // a correctly chosen lantern.
                lantern.effect._EffectAmount = 1.0f;
            }
        }
    }
    /// <summary>
    /// The concrete subclass lets a lantern's mouse events carry the Lantern itself, which matches
    /// the signature of doLanternClick.
    /// </summary>
    public class LanternMouseEvent : GenericMouseEvent<Lantern>
    {

    }
}
