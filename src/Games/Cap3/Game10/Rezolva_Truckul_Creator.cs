/*
 * Positions two number displays along a bar split by a movable middle marker, and drives a physics
 * truck whose wheel motors react to named trigger zones. BornaRenderer places the middle marker in
 * proportion to the first term's share of the sum, then centres each display in its half. Truck,
 * on Awake in play mode, picks one child variant, listens for that child's trigger hits and caches
 * its wheel joints, which Move and the trigger handler then switch on or off.
 */
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap3.Game10
{
    public class BornaRenderer : MonoBehaviour
    {
        public Transform middleBorna;
        public Transform lastBorna;

        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        private const float TERM_POS_OFFSET = .02f;
        private const float NR_DISPLAY_WIDTH = .87f; 

        /// <summary>
        /// Returns false when the middle marker lands left of local x = 1. By then the marker has
        /// already been moved, but the displays are left unchanged. Example: first 3, second 7 and
        /// last marker at x 10 give percent 30 and middle x 3. The first display then goes to 1.5 -
        /// 0.435 + 0.02 = 1.085. With the markers on one line, the second goes to 3 + 3.5 - 0.435 +
        /// 0.02 = 6.085.
        /// </summary>
        public bool RenderNumbers(int first, int second)
        {
            int result = first + second;
            float percent = first * 100f / result;

            Vector3 mbPos = middleBorna.localPosition;
            mbPos.x = percent * lastBorna.localPosition.x / 100f;
            middleBorna.localPosition = mbPos;

            if(mbPos.x < 1)
            {
                Debug.Log("Cannot render!");
                return false;
            }

            firstTerm.currentNumber = first;


            
            Vector3 firstTermPos = firstTerm.transform.localPosition;
            firstTermPos.x = (middleBorna.localPosition.x / 2) -  NR_DISPLAY_WIDTH/2 + TERM_POS_OFFSET;
            firstTerm.transform.localPosition = firstTermPos;


            secondTerm.currentNumber = second;

            Vector3 secondTermPos = secondTerm.transform.localPosition;
            // Vector3.Distance measures across all three axes, so this half-width equals half the
            // x gap only when both markers share y and z.
            secondTermPos.x = middleBorna.localPosition.x + Vector3.Distance(middleBorna.localPosition, lastBorna.localPosition) / 2 - NR_DISPLAY_WIDTH / 2 + TERM_POS_OFFSET;
            secondTerm.transform.localPosition = secondTermPos;

            return true;
        }
    }

    public class Truck : ObjectSequence
    {
        public event UnityAction OnFirstPointReached;
        public event UnityAction OnTruckEndReached;
        public event UnityAction OnBadPointTriggered;  
        public event UnityAction OnBackPointTriggered;

        public WheelJoint2D[] wheelJoints;

        /// <summary>
        /// Nothing is added or cached outside play mode; Move and the trigger handler rely on
        /// wheelJoints being filled here.
        /// </summary>
        public void Awake()
        {
            if(Application.isPlaying)
            {
                setRandomCurrentChildIndex();
                CurrentChild.AddComponent<ColliderEventSystem>().TriggerEntered += OnTruckTriggerEnter;
                wheelJoints = CurrentChild.GetComponents<WheelJoint2D>();
            }
        }

        void OnTruckTriggerEnter(ColliderEventSystem eventTarget, Collider2D other)
        {
            if(other.name == "firstPoint")
            {
                foreach (WheelJoint2D joint in wheelJoints)
                {
                    joint.useMotor = false;
                }
                OnFirstPointReached?.Invoke();
            }

            if(other.name == "endPoint")
            {
                foreach (WheelJoint2D joint in wheelJoints)
                {
                    joint.useMotor = false;
                }
                // Destroy takes effect at the end of the frame, so OnTruckEndReached listeners
                // still run against a live object.
                Destroy(gameObject);
                OnTruckEndReached?.Invoke();
            }

            if(other.name == "badPoint")
            {
                foreach (WheelJoint2D joint in wheelJoints)
                {
                    joint.useMotor = true;
                    // A badPoint hit drives the wheels at fixed speed 300 and torque 1000; a later
                    // backPoint hit turns the motors off again.
                    joint.motor = new JointMotor2D { motorSpeed = 300, maxMotorTorque = 1000 };
                }
                OnBadPointTriggered?.Invoke();
            }

            if(other.name == "backPoint")
            {
                foreach (WheelJoint2D joint in wheelJoints)
                {
                    joint.useMotor = false;
                }
                OnBackPointTriggered?.Invoke();
            }
        }

        public void Move(float maxTorque, float maxSpeed)
        {
            foreach (WheelJoint2D joint in wheelJoints)
            {
                joint.useMotor = true;
                joint.motor = new JointMotor2D { motorSpeed = maxSpeed, maxMotorTorque = maxTorque };
            }
        }
    }
}
