/*
 * Attaches behaviors to a DevExpress GridControl that track its data context as an IGridViewModel.
 * The base class subscribes to DataContextChanged on attach and removes that handler on detach,
 * and subclasses override the handler to react when the view model changes. The print behavior
 * hooks the view model's Print event, then opens a modal preview of a printable link built from
 * the grid, and registers the same preview factory with PrintingService. The summary behavior
 * copies the grid's first total summary value into a bindable Count property when a custom summary
 * pass finishes.
 */
using System;
using System.Windows;
using Evtalix.Framework.Ui.Controls;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;

namespace Evtalix.Framework.Ui.Code
{
	public abstract class GridControlBehaviorBase : Behavior<GridControl>
	{
		protected IGridViewModel ViewModel;

		/// <inheritdoc />
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;
		}

		protected virtual void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			ViewModel = AssociatedObject.DataContext as IGridViewModel;
		}

		/// <inheritdoc />
		protected override void OnDetaching()
		{
			AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
			base.OnDetaching();
		}
	}

	public class GridControlPrint: GridControlBehaviorBase
	{
		private GridControl printGridControl;

		/// <inheritdoc />
		protected override void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// Unsubscribe from the previous view model before the base replaces it, so an old
			// model no longer opens previews.
			if (ViewModel != null)
			{
				ViewModel.Print -= ViewModel_Print;
			}
			base.AssociatedObjectOnDataContextChanged(sender, dependencyPropertyChangedEventArgs);
			if (ViewModel == null)
			{
				return;
			}
			// The factory is set whenever an IGridViewModel arrives and is cleared only on detach.
			PrintingService.PreviewModelAction = GetLinkPreviewModel;
			// Each data context change moves the subscription to the new view model.
			ViewModel.Print += ViewModel_Print;
		}

		/// <inheritdoc />
		protected override void OnDetaching()
		{
			if (ViewModel != null)
			{
				PrintingService.PreviewModelAction = null;
				ViewModel.Print -= ViewModel_Print;
			}
			base.OnDetaching();
		}

		private LinkPreviewModel GetLinkPreviewModel()
		{
			return new LinkPreviewModel(new PrintableControlLink(GetPrintGridControl().View));
		}

		private void ViewModel_Print(object sender, EventArgs e)
		{
			var printableControlLink = new DocumentPreview {Model = GetLinkPreviewModel()};
			var window = new Controls.Window {Content = printableControlLink};
			((LinkPreviewModel) printableControlLink.Model).Link.CreateDocument(false);
			// The document is built before ShowDialog blocks, so the preview already has pages
			// when the window opens.
			window.ShowDialog();
		}

		private GridControl GetPrintGridControl()
		{
			// A TableView grid prints itself; any other view uses a grid from resources, styled
			// once and then cached.
			if (AssociatedObject.View is TableView)
			{
				return AssociatedObject;
			}
			if (printGridControl == null)
			{
				printGridControl = AssociatedObject.TryFindResource("printGridControl") as GridControl;
				if (printGridControl == null)
				{
					return null;
				}
				printGridControl.Style = AssociatedObject.TryFindResource("gridControlStyle") as Style;
			}
			// The cached grid follows the current data context.
			printGridControl.DataContext = AssociatedObject.DataContext;
			return printGridControl;
		}
	}

	public class StatusBarSummaryUpdate: GridControlBehaviorBase
	{
		public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(StatusBarSummaryUpdate), new PropertyMetadata(0));

		/// <inheritdoc />
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.CustomSummary += AssociatedObject_CustomSummary;
		}

		public int Count
		{
			get => (int) GetValue(CountProperty);
			set => SetValue(CountProperty, value);
		}

		private void AssociatedObject_CustomSummary(object sender, DevExpress.Data.CustomSummaryEventArgs e)
		{
			switch (e.SummaryProcess)
			{
				case DevExpress.Data.CustomSummaryProcess.Start:
				{
					// Start resets Count; Finalize reads the first total summary item, so the grid
					// needs at least one.
					Count = 0;
					break;
				}
				case DevExpress.Data.CustomSummaryProcess.Finalize:
				{
					Count = (int) AssociatedObject.GetTotalSummaryValue(AssociatedObject.TotalSummary[0]);
					break;
				}
			}
		}

		/// <inheritdoc />
		protected override void OnDetaching()
		{
			AssociatedObject.CustomSummary -= AssociatedObject_CustomSummary;
			base.OnDetaching();
		}
	}
}
