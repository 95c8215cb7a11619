/*
 * Declares the control's Text dependency property, which defaults to an empty string and binds
 * two-way unless a binding says otherwise.
 */
namespace Evtalix.Framework.Ui.Views.Framework {
    
    
    public partial class RichEditView {
        
        public static readonly System.Windows.DependencyProperty TextProperty = System.Windows.DependencyProperty.Register("Text", typeof(string), typeof(RichEditView), new System.Windows.FrameworkPropertyMetadata("", System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        public RichEditView() {
            InitializeComponent();
        }
        
        public string Text {
            get {
                // Registration with type string means the stored value is a string or null, so
                // this cast holds.
                return (string)this.GetValue(TextProperty);
            }
            set {
                this.SetValue(TextProperty, value);
            }
        }
    }
}
