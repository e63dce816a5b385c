/*
 * Checks that the keyboard service maps held keys onto game controls, with one key able to serve
 * more than one control, and that it throws NotImplementedException for a control it has no
 * mapping for.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xenoflight.InputServices;
using Xunit;

namespace InputServicesTests
{
	public class InputServicesTests
	{
		// MonoGame keeps the keys that SDL's key events report in a list; the test hands it its own.
		private static void hold(params Keys[] keys)
		{
			// SetKeys is non-public and static, so it is found with binding flags and invoked with
			// a null target.
			typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(keys) });
		}

		[Fact]
		public void KeyboardMapsControlsAndRefusesUnknownOnes()
		{
			InputServiceProvider keyboard = new KeyboardInputService();
			hold(Keys.X);
			Assert.True(keyboard.IsKeyDown(InputControls.Fire1));
			Assert.True(keyboard.IsKeyDown(InputControls.Select));
			Assert.False(keyboard.IsKeyUp(InputControls.Select));
			Assert.True(keyboard.IsKeyUp(InputControls.Fire2));
			// With no keys the list is empty and every key counts as released, so Fire1 reads up
			// again.
			hold();
			Assert.False(keyboard.IsKeyDown(InputControls.Fire1));
			Assert.Throws<NotImplementedException>(() => keyboard.IsKeyDown((InputControls)99));
			Assert.Throws<NotImplementedException>(() => keyboard.IsKeyUp((InputControls)99));
		}
	}
}
