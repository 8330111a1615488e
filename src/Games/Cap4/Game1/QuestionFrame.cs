/*
 * A clickable frame whose inherited question value names its category; on mouse-up, and only while
 * interactable is set, it passes that value and itself to OnQuestionFrameClick subscribers.
 */
using EduUtils.Events;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap4.Game1
{
    public class QuestionFrame : BrownieQuestion
    {
        public bool interactable = false;
        public event UnityAction<Question, QuestionFrame> OnQuestionFrameClick;

        public void Start()
        {
            gameObject.AddComponent<MouseEventSystem>().MouseEvent += OnFrameClick;
        }

        private void OnFrameClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && interactable)
            {
                if (OnQuestionFrameClick != null)
                {
                    OnQuestionFrameClick.Invoke(question, this);
                }
            }
        }
    }
}
