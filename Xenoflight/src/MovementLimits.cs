namespace Xenoflight
{
	/// <summary>
	/// Top speed (units per second) and acceleration (units per second squared) in one direction.
	/// </summary>
	class MovementLimits
	{
		private float _speed;
		private float _acceleration;

		public MovementLimits(float speed,float acceleration)
		{
			_speed=speed;
			_acceleration=acceleration;
		}

		public float Speed
		{
			get{return _speed;}
		}

		public float Acceleration
		{
			get{return _acceleration;}
		}
	}
}
