namespace Xenoflight
{
	/// <summary>
	/// Builds a Map from a file for a given game state.
	/// </summary>
	interface MapLoader
	{
		Map Load(GameState gameState,string filename);
	}
}
