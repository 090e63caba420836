using System.Xml.Serialization;

namespace IxlaRel.OpenGL.UI.Settings
{
	#region Enumerations

	/// <summary>
	/// Item states.
	/// </summary>
	public enum FNItemState
	{
		/// <summary>
		/// Normal is the zero value, so unset item states read as Normal.
		/// </summary>
		Normal,
		Good,
		Bad
	}

	#endregion
}
