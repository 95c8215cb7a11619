/*
 * Holds a print preview model built by a static factory that other code places in PrintingService;
 * UpdatePrintModel asks that factory for a fresh model, stores it so bound views are notified,
 * then builds its document.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Printing;
using System;
using System.Linq.Expressions;

namespace Evtalix.Framework.Ui
{
    public class PrintViewModel : DevExpress.Mvvm.ViewModelBase
    {
        private LinkPreviewModel printModel;
        public LinkPreviewModel PrintModel
        {
            get => printModel;
            set
            {
                if (Equals(printModel, value)) 
                    return;

                SetProperty(ref printModel, value, () => PrintModel);

                RaisePropertyChanged(nameof(PrintModel));
            }
        }

        public void UpdatePrintModel()
        {
            // With no registered factory, the current model is left unchanged.
            if (null != PrintingService.PreviewModelAction)
            {
                PrintModel = PrintingService.PreviewModelAction();

                // Builds the document only after the new model is stored.
                PrintModel.Link.CreateDocument(true);
            }
        }
    }

    public static class PrintingService
    {
        public static Func<LinkPreviewModel> PreviewModelAction;

        public static bool HasPrinting => null != PreviewModelAction;
    }
}
