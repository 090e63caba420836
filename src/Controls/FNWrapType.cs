/*
 * Declares four wrapping modes as an enumeration: none, ellipsis, character and word.
 */
using System.Xml.Serialization;
using IxlaRel.OpenGL.UI.Settings;

namespace IxlaRel.OpenGL.UI.Controls
{
	#region Enumerations

	/// <summary>
	/// Wrapping types.
	/// </summary>
	public enum FNWrapType
	{
		/// <summary>
		/// None comes first, so it takes value zero and is the enum's default.
		/// </summary>
		None,
		Ellipsis,
		Character,
		Word
	}

	#endregion
}
