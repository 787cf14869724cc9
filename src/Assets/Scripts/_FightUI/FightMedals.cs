/*
 * Holds a process-wide list of medal entries for a fight, and Clear empties it so a new fight
 * starts with none.
 */
using System.Collections.Generic;

namespace FightUI
{
	//Медали, полученные за бой
	public static class FightMedals
	{
		private static readonly List<string> _medals = new List<string>();

		public static void Clear()
		{
			_medals.Clear();
		}
	}
}
