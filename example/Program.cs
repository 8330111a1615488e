using UnityEngine;

namespace Clasa2.Example
{
    /// <summary>
    /// The start: does the Unity player's part for the program's real path.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Player.Reset();
            Debug.Log("Player ready at time " + Time.time);
        }
    }
}
