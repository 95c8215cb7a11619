/*
 * Binds the rich-edit user control's markup to named fields. InitializeComponent loads the markup
 * resource once, guarded by _contentLoaded. While loading, WPF calls IComponentConnector.Connect
 * with each connection ID and the element it created, and Connect casts that element and stores it
 * in the matching field. Afterwards, code in the partial class can reach the bar manager, its
 * bars, their button, check, edit and color items, and the DevExpress RichEditControl through
 * these fields. Nothing but Connect assigns them, so they stay null until InitializeComponent has
 * run.
 */
namespace Evtalix.Framework.Ui.Views.Framework {
    
    
    /// <summary>
    /// RichEditView
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class RichEditView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Assigned from connection ID 1; its type is the enclosing control class, so the element
        /// with that ID must be a RichEditView or the cast in Connect throws.
        /// </summary>
        internal Evtalix.Framework.Ui.Views.Framework.RichEditView richTextControl;
        
        /// <summary>
        /// Assigned from connection ID 2, ahead of every bar and item field.
        /// </summary>
        internal DevExpress.Xpf.Bars.BarManager barManager1;
        
        /// <summary>
        /// Toolbar references for connection IDs 3 through 8, following the declaration order of
        /// these fields.
        /// </summary>
        internal DevExpress.Xpf.Bars.Bar barCommon;
        
        internal DevExpress.Xpf.Bars.Bar barClipboard;
        
        internal DevExpress.Xpf.Bars.Bar barParagraph;
        
        internal DevExpress.Xpf.Bars.Bar barLinks;
        
        internal DevExpress.Xpf.Bars.Bar barEditing;
        
        internal DevExpress.Xpf.Bars.Bar barFont;
        
        /// <summary>
        /// Plain command buttons; IDs 9 to 15 cover undo through copy.
        /// </summary>
        internal DevExpress.Xpf.Bars.BarButtonItem biEditUndo;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biEditRedo;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biInsertPicture;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biInsertHyperlink;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biEditPaste;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biEditCut;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biEditCopy;
        
        /// <summary>
        /// The font name and size items, IDs 16 and 17, are the only fields here typed BarEditItem.
        /// </summary>
        internal DevExpress.Xpf.Bars.BarEditItem biFormatFontName;
        
        internal DevExpress.Xpf.Bars.BarEditItem biFormatFontSize;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatClearFormatting;
        
        /// <summary>
        /// Check items carry a checked state, unlike the button items; the font-style toggles take
        /// IDs 19 to 24.
        /// </summary>
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatFontBold;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatFontItalic;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatFontUnderline;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatFontStrikeout;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatFontSuperscript;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatFontSubscript;
        
        /// <summary>
        /// The two color items, IDs 25 and 26, use the Office UI item type rather than a Bars type.
        /// </summary>
        internal DevExpress.Xpf.Office.UI.BarSplitButtonColorEditItem biFormatFontBackColor;
        
        internal DevExpress.Xpf.Office.UI.BarSplitButtonColorEditItem biFormatFontForeColor;
        
        /// <summary>
        /// The list and alignment toggles, IDs 27 to 32, are check items like the font styles.
        /// </summary>
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatBulletedList;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatNumberingList;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatParagraphAlignLeft;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatParagraphAlignCenter;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatParagraphAlignRight;
        
        internal DevExpress.Xpf.Bars.BarCheckItem biFormatParagraphAlignJustify;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatParagraphLineSpacingCustomize;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatParagraphAddSpacingBefore;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatParagraphRemoveSpacingBefore;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatParagraphAddSpacingAfter;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatParagraphRemoveSpacingAfter;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biFormatParagraph;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biEditFind;
        
        internal DevExpress.Xpf.Bars.BarButtonItem biEditReplace;
        
        /// <summary>
        /// The editor surface itself, last in the connection order with ID 41.
        /// </summary>
        internal DevExpress.Xpf.RichEdit.RichEditControl richEditControl1;
        
        /// <summary>
        /// Set before LoadComponent in InitializeComponent so that a second call returns at once;
        /// Connect also sets it when it receives an ID it has no case for.
        /// </summary>
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Evtalix.Framework.Ui.Xaml;component/views/framework/richeditview.xaml", System.UriKind.Relative);
            
        #line 1 "..\..\..\..\Views\Framework\RichEditView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
        #line default
        #line hidden
        }

        /// <summary>
        /// Called by the markup loader once for each element that carries a connection ID; IDs 1 to
        /// 41 map one-to-one onto the fields above, in declaration order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            // Each case returns right after storing its field, so the assignment after the switch
            // runs only for IDs outside 1 to 41.
            switch (connectionId)
            {
            case 1:
            
            #line 10 "..\..\..\..\Views\Framework\RichEditView.xaml"
            // An explicit cast throws InvalidCastException if the element type in markup differs
            // from the field type, so changing one requires changing the other.
            this.richTextControl = ((Evtalix.Framework.Ui.Views.Framework.RichEditView)(target));
            
            #line default
            #line hidden
            return;
            case 2:
            this.barManager1 = ((DevExpress.Xpf.Bars.BarManager)(target));
            return;
            case 3:
            this.barCommon = ((DevExpress.Xpf.Bars.Bar)(target));
            return;
            case 4:
            this.barClipboard = ((DevExpress.Xpf.Bars.Bar)(target));
            return;
            case 5:
            this.barParagraph = ((DevExpress.Xpf.Bars.Bar)(target));
            return;
            case 6:
            this.barLinks = ((DevExpress.Xpf.Bars.Bar)(target));
            return;
            case 7:
            this.barEditing = ((DevExpress.Xpf.Bars.Bar)(target));
            return;
            case 8:
            this.barFont = ((DevExpress.Xpf.Bars.Bar)(target));
            return;
            case 9:
            // Button items for IDs 9 through 15 share one type, so swapping two of their IDs would
            // bind the wrong button without any cast failing.
            this.biEditUndo = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 10:
            this.biEditRedo = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 11:
            this.biInsertPicture = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 12:
            this.biInsertHyperlink = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 13:
            this.biEditPaste = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 14:
            this.biEditCut = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 15:
            this.biEditCopy = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 16:
            
            #line 60 "..\..\..\..\Views\Framework\RichEditView.xaml"
            this.biFormatFontName = ((DevExpress.Xpf.Bars.BarEditItem)(target));
            
            #line default
            #line hidden
            return;
            case 17:
            
            #line 73 "..\..\..\..\Views\Framework\RichEditView.xaml"
            this.biFormatFontSize = ((DevExpress.Xpf.Bars.BarEditItem)(target));
            
            #line default
            #line hidden
            return;
            case 18:
            this.biFormatClearFormatting = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 19:
            this.biFormatFontBold = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 20:
            this.biFormatFontItalic = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 21:
            this.biFormatFontUnderline = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 22:
            this.biFormatFontStrikeout = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 23:
            this.biFormatFontSuperscript = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 24:
            this.biFormatFontSubscript = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 25:
            // Both color items share one type, so swapping IDs 25 and 26 would swap the fields
            // without raising a cast error.
            this.biFormatFontBackColor = ((DevExpress.Xpf.Office.UI.BarSplitButtonColorEditItem)(target));
            return;
            case 26:
            this.biFormatFontForeColor = ((DevExpress.Xpf.Office.UI.BarSplitButtonColorEditItem)(target));
            return;
            case 27:
            this.biFormatBulletedList = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 28:
            this.biFormatNumberingList = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 29:
            
            #line 158 "..\..\..\..\Views\Framework\RichEditView.xaml"
            this.biFormatParagraphAlignLeft = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            
            #line default
            #line hidden
            return;
            case 30:
            this.biFormatParagraphAlignCenter = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 31:
            this.biFormatParagraphAlignRight = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 32:
            this.biFormatParagraphAlignJustify = ((DevExpress.Xpf.Bars.BarCheckItem)(target));
            return;
            case 33:
            this.biFormatParagraphLineSpacingCustomize = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 34:
            this.biFormatParagraphAddSpacingBefore = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 35:
            this.biFormatParagraphRemoveSpacingBefore = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 36:
            this.biFormatParagraphAddSpacingAfter = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 37:
            this.biFormatParagraphRemoveSpacingAfter = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 38:
            this.biFormatParagraph = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 39:
            this.biEditFind = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 40:
            this.biEditReplace = ((DevExpress.Xpf.Bars.BarButtonItem)(target));
            return;
            case 41:
            // Highest handled ID; a new named element needs both a field and a case here, or
            // Connect does nothing with it except set the flag below.
            this.richEditControl1 = ((DevExpress.Xpf.RichEdit.RichEditControl)(target));
            return;
            }
            // Reached only for unmatched IDs; it raises no error and leaves every field unchanged,
            // only marking the content as loaded.
            this._contentLoaded = true;
        }
    }
}
