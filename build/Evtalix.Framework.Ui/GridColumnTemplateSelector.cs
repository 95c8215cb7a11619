/*
 * Chooses the cell template for a grid column from its GridColumnModel.ColumnType. Image,
 * Progress, FileSize, Avatar and IsDone map to their template properties, and every other type
 * falls back to DefaultTemplate.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;


#endregion

namespace Evtalix.Framework.Ui
{
	public class GridColumnTemplateSelector : DataTemplateSelector
	{
		public DataTemplate DefaultTemplate { get; set; }

		public DataTemplate ImageTemplate { get; set; }
		public DataTemplate ProgressTemplate { get; set; }
		public DataTemplate FileSizeTemplate { get; set; }
		public DataTemplate AvatarTemplate { get; set; }
		public DataTemplate IsDoneTemplate { get; set; }

		public DataTemplate UserNameAndEMailTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var frameworkElement = container as FrameworkElement;
			// A direct cast: an item of another type throws InvalidCastException. A null item, or
			// a container that is not a FrameworkElement, gets DefaultTemplate.
			var model = (GridColumnModel)item;
			if (frameworkElement != null && model != null)
			{
				switch (model.ColumnType)
				{
					case GridColumnType.Image:
						return this.ImageTemplate;
					case GridColumnType.Progress:
						return this.ProgressTemplate;
					case GridColumnType.FileSize:
						return this.FileSizeTemplate;
					case GridColumnType.Avatar:
						return this.AvatarTemplate;
					case GridColumnType.IsDone:
						return this.IsDoneTemplate;
				}
			}

			return this.DefaultTemplate;
		}
	}
}
