// Stand-in for the Office core library (Microsoft.Office.Core): the ribbon contracts. Office asks the add-in for
// IRibbonExtensibility, reads its ribbon XML from GetCustomUI, and hands the add-in an IRibbonUI to refresh it.
namespace Microsoft.Office.Core
{
	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}

	public interface IRibbonUI
	{
		void Invalidate();
		void InvalidateControl(string ControlID);
		void ActivateTab(string ControlID);
	}
}
