/*
 * Hands the control and recognized handler straight to the FNGestureRecognizer base constructor,
 * adding no behavior of its own.
 */
using System;
using IxlaRel.OpenGL.UI.Controls;

namespace IxlaRel.OpenGL.UI
{
	public class FNPressAndTapGestureRecognizer : FNGestureRecognizer
	{
		#region Constructors

		public FNPressAndTapGestureRecognizer(FNControl control, EventHandler recognizedHandler)
			: base(control, recognizedHandler)
		{
		}

		#endregion



	}
}
