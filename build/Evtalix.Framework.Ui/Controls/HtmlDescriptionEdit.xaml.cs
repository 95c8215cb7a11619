/*
 * Wraps a DevExpress rich edit control in a WPF user control whose Text dependency property
 * carries the editor's HTML and binds two-way by default. Edits in the editor reach Text only
 * after a 100 ms delay, through a background task that hands the assignment to the UI dispatcher
 * at background priority. Two flags let the property callback and the editor's change handler tell
 * an outside change from the editor's own write. Exports are set to body-rooted HTML with inline
 * CSS, and a spell checker is attached when the editor loads.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Export.Html;
using NLog;

namespace Evtalix.Framework.Ui.Controls
{
    /// <summary>
    /// HtmlDescriptionEdit.xaml 的交互逻辑
    /// </summary>
    public partial class HtmlDescriptionEdit : UserControl
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #region [文本描述]

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register
        (nameof(Text), typeof(string), typeof(HtmlDescriptionEdit),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, TextPropertyChangedCallback));

        /// <summary>
        /// A change to Text from outside the editor sets this, so the next HtmlTextChanged event is swallowed instead of
        /// being written back to Text.
        /// </summary>
        private bool skipNextChangeNotify;

        /// <summary>
        /// True only while UpdateWithDelay assigns Text, so the callback sees that write as the
        /// editor's own and leaves skipNextChangeNotify unset.
        /// </summary>
        private bool writingFromEditor;

        private static void TextPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is HtmlDescriptionEdit control && !control.writingFromEditor)
            {
                control.skipNextChangeNotify = true;
            }
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion

        #region [是否编辑框焦点]

        public static readonly DependencyProperty IsEditBoxFocusProperty = DependencyProperty.Register
        (nameof(IsEditBoxFocus), typeof(bool), typeof(HtmlDescriptionEdit),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsEditBoxFocus
        {
            get => (bool) GetValue(IsEditBoxFocusProperty);
            set => SetValue(IsEditBoxFocusProperty, value);
        }

        #endregion


        public HtmlDescriptionEdit()
        {
            InitializeComponent();
        }

        private void richEditControl1_BeforeExport(object sender, BeforeExportEventArgs e)
        {
            if (e.Options is HtmlDocumentExporterOptions options)
            {
                // The exported HTML is the body element with each style written inline on its
                // element, so Text is a fragment that needs no separate style sheet.
                options.ExportRootTag = ExportRootTag.Body;
                options.CssPropertiesExportType = CssPropertiesExportType.Inline;
            }
        }

        /// <summary>
        /// Set by every counted editor change and cleared once a delayed write has waited; a change
        /// landing after that clear makes the continuation schedule one more write.
        /// </summary>
        private bool changed;

        private void richEditControl1_HtmlTextChanged(object sender, EventArgs e)
        {
            if (skipNextChangeNotify)
            {
                skipNextChangeNotify = false;
                return;
            }

            changed = true;
            
            this.UpdateWithDelay();
        }
        
        private void UpdateWithDelay()
        {
            // Each counted change starts its own delayed write: three keystrokes 30 ms apart start
            // three, and each copies whatever HtmlText the editor holds when it runs.
            Task.Run(async () =>
                    {
                        await Task.Delay(100);
                        changed = false;
                        // Text and the editor belong to the UI thread, so the copy runs on the
                        // dispatcher and the pool task awaits it.
                        await this.Dispatcher.InvokeAsync(() =>
                        {
                            writingFromEditor = true;
                            try
                            {
                                Text = richEditControl1.HtmlText;
                            }
                            finally
                            {
                                writingFromEditor = false;
                            }
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    })
                        .ContinueWith((t) => {
                            if(changed) this.UpdateWithDelay();
                        }, TaskContinuationOptions.PreferFairness);
        }

        private void richEditControl1_Loaded(object sender, RoutedEventArgs e)
        {
            _logger.DoInBackgroundApplicationDispatcher(()=>{
                richEditControl1.SpellChecker = MarkupEdit.GetSpellCheckerInstance();
            }, "richEditControl1_Loaded");
        }
    }
}
