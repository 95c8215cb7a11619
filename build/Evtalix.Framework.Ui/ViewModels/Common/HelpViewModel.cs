/*
 * Loads a product-specific user guide in XPS format from the application's base directory and
 * exposes it as a bindable document sequence. The file name comes from the product info, so each
 * product gets its own guide. HelpViewDesignerModel supplies a fixed product info object, giving a
 * parameterless instance.
 */
namespace Evtalix.Framework.Ui.ViewModels.Common
{
    using System;
    using System.IO;
    using System.Windows.Documents;
    using System.Windows.Xps.Packaging;
    using Evtalix.Framework.Licensing;
    using NLog;
    using Resrces;

    public class HelpViewDesignerModel : HelpViewModel
    {
        public HelpViewDesignerModel() 
            : base(new RedmineQbConnectorProductInfo())
        {
        }
    }

    public class HelpViewModel : ViewModelBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IProductInfo _productInfo;
        private FixedDocumentSequence _document;

        public HelpViewModel(IProductInfo productInfo)
        {
            _productInfo = productInfo;
            DisplayName = UiResx.HelpView_Title;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The prefix is trimmed before the suffix is added, so a prefix of " ABC " looks for
            // "ABC-UserGuide.xps".
            string filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _productInfo.DefaultPrefix.Trim() + "-UserGuide.xps");
            if (!File.Exists(filename))
            {
                // A missing file is logged only; Document stays null and no exception reaches the
                // caller.
                _logger.Error("Help file not found. {0}", filename);
            }
            else
            {
                XpsDocument xpsDocument = new XpsDocument(filename, FileAccess.Read);
                this.Document = xpsDocument.GetFixedDocumentSequence();    
            }
        }

        public FixedDocumentSequence Document
        {
            get
            {
                return _document;
            }
            set
            {
                if (Equals(_document, value))
                {
                    return;
                }
                _document = value;
                this.OnPropertyChanged(() => Document);
            }
        }
    }
}
