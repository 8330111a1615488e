/*
 * Holds four shape counts that the counting game compares typed answers against.
 */
using UnityEngine;

namespace Games.Cap1.Game4
{
	public class Buratino : MonoBehaviour
	{
		/// <summary>
		/// Indexed the same way as the game's shape displays and check buttons.
		/// </summary>
		public int[] shapeCount = new int[4];
	}
}
