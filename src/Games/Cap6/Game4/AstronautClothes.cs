/*
 * Shows clothing pieces on the astronaut figure. HideAll turns every piece off, and ShowItem turns
 * one piece on and returns it, or null if none matches.
 */
using UnityEngine;

namespace Games.Cap6.Game4
{
    public class AstronautClothes : MonoBehaviour
    {
        public GameObject Suit;
        public GameObject Boots;
        public GameObject Gloves;

        public GameObject[] Helmets;

        public void HideAll()
        {
            Suit.SetActive(false);
            Boots.SetActive(false);
            Gloves.SetActive(false);

            foreach (GameObject g in Helmets)
                g.SetActive(false);
        }

        public GameObject ShowItem(string name, int boyIndex)
        {
            // The helmet depends on which boy is shown, so it is picked by index. Other items are
            // the first direct child whose name starts with the given name.
            if (name == "casca")
            {
                Helmets[boyIndex].SetActive(true);
                return Helmets[boyIndex];
            }

            foreach (Transform t in transform)
            {
                if (t.name.StartsWith(name))
                {
                    t.transform.gameObject.SetActive(true);
                    return t.gameObject;
                }
            }

            Debug.LogError("Did not find clothing match!");
            return null;
        }
    }
}
