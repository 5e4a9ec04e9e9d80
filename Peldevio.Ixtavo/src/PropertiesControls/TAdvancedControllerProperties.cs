/*
 * Declares an empty abstract base type with only a public parameterless constructor.
 */
namespace Peldevio.Ixtavo.PropertiesControls
{
	public abstract class TAdvancedControllerProperties
	{
		public TAdvancedControllerProperties()
		{}


	}
}
