/*
 * Shows one character on a letter slot by selecting the child at that character's position in a
 * fixed alphabet string.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap3.Game2
{
    public class RainCloud : MonoBehaviour
    {
        public ObjectSequence[] letters;
        public GameObject rain;

        private string allChars = "aăâbcdefghiîjklmnopqrsștțuvwxyz";
        
        public void SetLetter(int index, string character)
        {
            // char.Parse needs a string of exactly one character; a character missing from
            // allChars gives index -1.
            letters[index].setCurrentChildIndex(allChars.IndexOf(char.Parse(character)));
        }
    }
}
