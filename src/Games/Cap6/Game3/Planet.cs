/*
 * A planet choice that can switch appearance as an ObjectSequence. It holds a calculation made of
 * two number displays and an operator sign, and gives the Rocket a Runway landing point. Result
 * multiplies the two displayed numbers.
 */
using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap6.Game3
{
    public class Planet : ObjectSequence
    {
        public Transform Runway;
        public ObjectSequenceNumberDisplay firstNumber;
        public ObjectSequenceNumberDisplay secondNumber;
        public GameObject op;

        public int Result
        {
            get
            {
                return firstNumber.currentNumber * secondNumber.currentNumber;
            }
        }

        public void ShowPlanetNumbers()
        {
            firstNumber.gameObject.SetActive(true);
            secondNumber.gameObject.SetActive(true);
            op.SetActive(true);
        }

        public void HidePlanetNumbers()
        {
            firstNumber.gameObject.SetActive(false);
            secondNumber.gameObject.SetActive(false);
            op.SetActive(false);
        }
    }

    /// <summary>
    /// Mouse event component whose handlers, such as CosmosCalc.PlanetClick, receive the clicked
    /// Planet.
    /// </summary>
    public class PlanetMouseEventSystem : GenericMouseEvent<Planet> { }
}
