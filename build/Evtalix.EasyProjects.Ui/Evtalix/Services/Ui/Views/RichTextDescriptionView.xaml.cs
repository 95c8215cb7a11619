using System.Windows.Controls;

namespace Evtalix.Services.Ui.Views
{
    /// <summary>
    /// The description editor: the text in the chosen rich-text format, files dropped on it attached.
    /// </summary>
    public partial class RichTextDescriptionView : UserControl
    {
        public RichTextDescriptionView()
        {
            InitializeComponent();
        }
    }
}
