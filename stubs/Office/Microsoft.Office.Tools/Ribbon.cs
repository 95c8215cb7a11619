// Stand-in for the VSTO runtime (Microsoft.Office.Tools.Ribbon): the ribbon types the add-in names. Its ribbon
// is RibbonX (IRibbonExtensibility), so designer ribbons are none and the factory only passes through.
namespace Microsoft.Office.Tools.Ribbon
{
	public interface IRibbonExtension { }

	public class RibbonFactory { }

	public interface RibbonButton
	{
		object Context { get; }

		/// <summary>What the add-in set on the button to tell it apart.</summary>
		object Tag { get; }
	}
}
