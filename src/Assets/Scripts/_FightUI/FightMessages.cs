using System.Collections.Generic;

namespace FightUI
{
	//Сообщения боя (кто кого уничтожил)
	public static class FightMessages
	{
		private static readonly List<string> _messages = new List<string>();

		public static void Clear()
		{
			_messages.Clear();
		}
	}
}
