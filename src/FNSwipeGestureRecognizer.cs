/*
 * Hands the control and gesture handler to the FNGestureRecognizer base and stores a swipe
 * direction that callers can read or change through Direction.
 */
using System;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	public class FNSwipeGestureRecognizer : FNGestureRecognizer
	{
		#region Constructors

		public FNSwipeGestureRecognizer(FNControl control, EventHandler gestureHandler)
			: base(control, gestureHandler)
		{
			// Left is the direction until a caller assigns Direction.
			direction = FNSwipeDirection.Left;
		}

		#endregion



		#region Public methods

		public FNSwipeDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		#endregion



		#region Private variables

		private FNSwipeDirection direction;

		#endregion
	}
}
