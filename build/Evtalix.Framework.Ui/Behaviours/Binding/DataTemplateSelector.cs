/*
 * Finds the DataTemplate WPF would pick for an item, using a new ContentPresenter placed under the
 * given container on each call.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Behaviours.Binding
{
	internal class DataTemplateSelector
	{
		private class HelperPresenter : ContentPresenter
		{
			public DataTemplate SelectTemplate(object item, DependencyObject container) {
				Content = item;
				var method = typeof(ContentPresenter).GetMethod("ChangeLogicalParent", BindingFlags.NonPublic | BindingFlags.Instance);
				// Content is set first, then the presenter is parented under the container through
				// this non-public method before ChooseTemplate runs.
				method.Invoke(this, new object[] { container });
				return ChooseTemplate();
			}
		}

		public static DataTemplate SelectTemplate(object item, DependencyObject container) {
			var presenter = new HelperPresenter();
			return presenter.SelectTemplate(item, container);
		}
	}
}
