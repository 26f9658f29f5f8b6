/*
 * Distinguishes localised text by font category: plain text or buttons.
 */
namespace Localisation
{
	public enum TextFontType
	{
		simpleText,
		buttons
	}
}
