/*
 * Abstract game controls and an interface reporting whether each one is currently held or
 * released.
 */
namespace Xenoflight.InputServices
{
	public interface InputServiceProvider
	{
		bool IsKeyDown(InputControls control);
		bool IsKeyUp(InputControls control);
	}

	public enum InputControls : int
	{
		Up,
		Down,
		Left,
		Right,
		Fire1,
		Fire2,
		Menu,
		Select
	}
}
