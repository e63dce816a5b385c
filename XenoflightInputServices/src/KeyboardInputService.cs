/*
 * Maps the abstract controls onto fixed keyboard keys, reading the keyboard state anew on each
 * query.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Xenoflight.InputServices
{

	public class KeyboardInputService : InputServiceProvider
	{

		public bool IsKeyDown(InputControls control)
		{			
			KeyboardState ks = Keyboard.GetState();
			switch (control) {
				case InputControls.Up: return ks.IsKeyDown(Keys.Up);
				case InputControls.Down: return ks.IsKeyDown(Keys.Down);
				case InputControls.Left: return ks.IsKeyDown(Keys.Left);
				case InputControls.Right: return ks.IsKeyDown(Keys.Right);
				// X is shared with Fire1, so pressing X reports both Select and Fire1.
				case InputControls.Select: return ks.IsKeyDown(Keys.X) || ks.IsKeyDown(Keys.Enter);
				case InputControls.Fire1: return ks.IsKeyDown(Keys.X);
				case InputControls.Fire2: return ks.IsKeyDown(Keys.Z);
				case InputControls.Menu: return ks.IsKeyDown(Keys.Escape);
			}
			// Only a value outside the eight enum members reaches here, for example a cast integer
			// such as (InputControls)8.
			throw new NotImplementedException("That control is not implemented by the current InputServiceProvider.");
		}

		#region InputServiceProvider implementation

		public bool IsKeyUp(InputControls control)
		{
			return !IsKeyDown(control);
		}

		#endregion
	}
}
