/*
 * A FlowDocument that reports itself enabled even when its host is disabled.
 */
using System.Windows.Documents;

namespace Evtalix.Framework.Ui.Behaviours.Binding
{
	public class EnabledFlowDocument : FlowDocument
	{
		protected override bool IsEnabledCore {
			get { return true; }
		}
	}
}
