/*
 * Lets a Run's Text be driven by a bindable attached property, because the change callback copies
 * each new value onto the Run.
 */
using System.Windows;
using System.Windows.Documents;

namespace Evtalix.Framework.Ui.Behaviours.Binding
{
	public class RunBinding : DependencyObject
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text",
			typeof(string), typeof(RunBinding),
			new FrameworkPropertyMetadata(
				default(string),
				OnThisPropertyChanged)
			);

		protected static void OnThisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// A null value is ignored, so the Run keeps its previous text.
			if( e.NewValue != null ) {
				var val = (string)e.NewValue;
				// The cast requires the property to be set on a Run.
				var run = (Run)d;
				run.Text = val;
			}
		}

		public static string GetText(DependencyObject obj) {
			return (string)obj.GetValue(TextProperty);
		}

		public static void SetText(DependencyObject obj, string value) {
			obj.SetValue(TextProperty, value);
		}
	}
}
