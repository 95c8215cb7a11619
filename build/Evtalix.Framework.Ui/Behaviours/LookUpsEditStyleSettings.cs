/*
 * Search lookup edit style that commits a popup selection when the mouse button is released.
 */
using DevExpress.Xpf.Editors.Internal;
using DevExpress.Xpf.Editors.Popups;
using DevExpress.Xpf.Grid.LookUp;

namespace Evtalix.Framework.Ui.Behaviours
{
    public class LookUpsEditStyleSettings : SearchLookUpEditStyleSettings
    {
        protected override SelectionEventMode GetSelectionEventMode(ISelectorEdit edit)
        {
            return SelectionEventMode.MouseUp;
        }
    }
}
