using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Xenoflight
{
	/// <summary>
	/// Writes messages to the console, prefixed with their facility's name. Messages of facilities
	/// that were not registered are dropped.
	/// </summary>
	class Log:GameComponent
	{
		private static Dictionary<string,string> _facilities;

		public Log(GameState gameState,Dictionary<string,string> facilities):base(gameState._game)
		{
			_facilities=facilities;
		}

		public static void log(string facility,string message)
		{
			string name;
			if(_facilities.TryGetValue(facility,out name))
				Console.WriteLine("["+name+"] "+message);
		}
	}
}
