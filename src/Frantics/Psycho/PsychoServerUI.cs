/*
 * Subclass of UIServerGameSpecific that adds no members of its own.
 */
namespace Frantics.Psycho
{
	using UIServer;
	using Core;

	public class PsychoServerUI : UIServerGameSpecific
	{
	}
}
