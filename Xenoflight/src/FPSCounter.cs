using System;
using Microsoft.Xna.Framework;

namespace Xenoflight
{
	/// <summary>
	/// Counts drawn frames and shows the rate in the window title once a second.
	/// </summary>
	class FPSCounter:DrawableGameComponent
	{
		private GameState _gameState;
		private int _frames;
		private double _seconds;

		public FPSCounter(GameState gameState):base(gameState._game)
		{
			_gameState=gameState;
		}

		public override void Draw(GameTime gameTime)
		{
			_frames++;
			_seconds+=gameTime.ElapsedGameTime.TotalSeconds;
			if(_seconds>=1)
			{
				_gameState._game.Window.Title="Xenoflight - "+Math.Round(_frames/_seconds)+" FPS";
				_frames=0;
				_seconds=0;
			}
			base.Draw(gameTime);
		}
	}
}
