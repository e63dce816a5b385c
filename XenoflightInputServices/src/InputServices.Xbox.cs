/*
 * Maps the abstract controls onto the gamepad of one player index, polling a fresh state on every
 * query so nothing but the index is kept between calls. A disconnected pad reports every control
 * as released, and so does any value outside the listed cases.
 */
using Microsoft.Xna.Framework.Input;

namespace Xenoflight.InputServices
{
	public class XboxInputService : InputServiceProvider
	{

		private Microsoft.Xna.Framework.PlayerIndex _index;

		public XboxInputService(Microsoft.Xna.Framework.PlayerIndex player)
		{
			_index = player;
		}

		#region InputServiceProvider implementation

		public bool IsKeyDown(InputControls control)
		{
			GamePadState gps = GamePad.GetState(_index);
			if (!gps.IsConnected)
				return false;
			switch (control) {
				// Either stick or the D-pad counts, so any positive Y on either stick, such as
				// 0.1, reads as Up.
				case InputControls.Up: return ((gps.ThumbSticks.Right.Y > 0f || gps.ThumbSticks.Left.Y > 0f) || gps.DPad.Up == ButtonState.Pressed);
				case InputControls.Down: return ((gps.ThumbSticks.Right.Y < 0f || gps.ThumbSticks.Left.Y < 0f) || gps.DPad.Down == ButtonState.Pressed);
				case InputControls.Left: return ((gps.ThumbSticks.Left.X < 0f || gps.ThumbSticks.Right.X < 0f) || gps.DPad.Left == ButtonState.Pressed);
				case InputControls.Right: return ((gps.ThumbSticks.Left.X > 0f || gps.ThumbSticks.Right.X > 0f) || gps.DPad.Right == ButtonState.Pressed);
				case InputControls.Menu: return gps.Buttons.Start == ButtonState.Pressed;
				// A also drives Fire1, so pressing it reports Select and Fire1 together.
				case InputControls.Select: return gps.Buttons.A == ButtonState.Pressed;
				case InputControls.Fire1: return (gps.Triggers.Right != 0f || gps.Buttons.RightShoulder == ButtonState.Pressed || gps.Buttons.A == ButtonState.Pressed || gps.Buttons.X == ButtonState.Pressed);
				case InputControls.Fire2: return (gps.Triggers.Left != 0f || gps.Buttons.LeftShoulder == ButtonState.Pressed || gps.Buttons.B == ButtonState.Pressed || gps.Buttons.Y == ButtonState.Pressed);
			}
			return false;
		}

		public bool IsKeyUp(InputControls control)
		{
			// The negation means a disconnected pad, or an unlisted control, reads as up.
			return !IsKeyDown(control);
		}

		#endregion
	}
}
