/*
 * Entry point: runs the Xenoflight game loop and disposes the game once it returns.
 */
namespace Xenoflight
{
	static class Program
	{
		static void Main(string[] args)
		{
			using(Xenoflight game=new Xenoflight())
			{
				game.Run();
			}
		}
	}
}
