using System.Collections.Generic;
using EduUtils.Interface.Navigation;
using UnityEngine;

/// <summary>
/// Base of every game: records the questions and answers, scores them, and ends the game in Outro.
/// A question scores when it got no wrong answer; the share of those gives 100, 75, 50 or 0.
/// </summary>
public abstract class Clasa2MainGameScript<T> : MonoBehaviour
{
    public const float FADE_IN_OUT_DURATION = 0.7f;
    public const float FADE_TARGET = 0.5f;

    protected bool gameIsDead = false;

    private int questionsAsked = 0;
    private int questionsMissed = 0;
    private bool currentMissed = false;
    private readonly List<T> badAnswers = new List<T>();

    /// <summary>
    /// Opens a question; keepBadAnswers leaves the wrong answers already given in force, for a new
    /// question on the same picture.
    /// </summary>
    protected void RegisterQuestion(bool keepBadAnswers = false)
    {
        questionsAsked++;
        currentMissed = false;
        if (!keepBadAnswers)
            badAnswers.Clear();
        Debug.Log("Question " + questionsAsked);
    }

    protected void RegisterAnswer(bool correct, T answer)
    {
        Debug.Log((correct ? "Right answer: " : "Wrong answer: ") + answer);
        if (correct)
            return;

        badAnswers.Add(answer);
        if (!currentMissed && questionsAsked > 0)
        {
            currentMissed = true;
            questionsMissed++;
        }
    }

    /// <summary>
    /// True when this wrong answer was not given yet in the current question.
    /// </summary>
    protected bool IsUniqueBadAnswer(T answer)
    {
        return !badAnswers.Contains(answer);
    }

    protected void die()
    {
        if (gameIsDead)
            return;

        gameIsDead = true;
        Clasa2ScoreHolder.LastScore = Score();
        Debug.Log("Score: " + Clasa2ScoreHolder.LastScore);
        Navigator.getInstance().LoadLevel("Outro");
    }

    private int Score()
    {
        float share = questionsAsked == 0 ? 1f : (questionsAsked - questionsMissed) / (float)questionsAsked;
        if (share >= 1f)
            return 100;
        if (share >= 0.75f)
            return 75;
        return share >= 0.5f ? 50 : 0;
    }
}
