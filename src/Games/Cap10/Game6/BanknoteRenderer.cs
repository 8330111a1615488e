/*
 * Reads the shown note's value from the current child's name, up to its first underscore.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap10.Game6
{
	public class BanknoteRenderer : ObjectSequence
	{
		public int NoteValue => int.Parse(CurrentChild.name.Split('_')[0]);
	}
}
