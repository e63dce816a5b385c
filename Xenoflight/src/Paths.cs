using System;
using System.IO;

namespace Xenoflight
{
	/// <summary>
	/// Data folders. The build copies data/ beside the executable, so they don't depend on the
	/// working directory.
	/// </summary>
	static class Paths
	{
		public static string Data=Path.Combine(AppContext.BaseDirectory,"data");
		public static string Tiles=Path.Combine(Data,"Tiles");
		public static string Maps=Path.Combine(Data,"maps");
		public static string Sprites=Path.Combine(Data,"sprites");
	}
}
