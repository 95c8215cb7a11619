// Stand-in for DevExpress WPF rich edit and the XtraRichEdit API it exposes: a WPF RichTextBox with the document API
// the project calls (a paragraph break counts as one position), HTML export, the bar commands as WPF editing
// commands, document capabilities, the spell checker and the context menu event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.RichEdit.Menu;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Export.Html;
using DevExpress.XtraSpellChecker;
using Id = DevExpress.XtraRichEdit.Commands.RichEditCommandId;

namespace DevExpress.XtraRichEdit
{
    /// <summary>
    /// DevExpress's DocumentCapability also has a Disabled value, which leaves a feature's commands
    /// visible but unavailable; this stub has no such value.
    /// </summary>
    public enum DocumentCapability { Default, Enabled, Hidden }

    public enum RichEditBookmarkVisibility { Hidden, Visible }

    /// <summary>Kept for the callers; the editor has no bookmarks.</summary>
    public class BookmarkOptions
    {
        public RichEditBookmarkVisibility Visibility { get; set; }
    }

    /// <summary>Hidden character formatting or paragraphs turn their commands off; the editor has no tables,
    /// sections, headers, footers, bookmarks or character styles to hide.</summary>
    public class DocumentCapabilitiesOptions
    {
        /// <summary>
        /// In this stub the control reads only CharacterFormatting, Paragraphs and InlinePictures,
        /// and reacts only to Hidden. Every other capability here is stored and ignored, whereas
        /// DevExpress applies each one.
        /// </summary>
        public DocumentCapability Bookmarks { get; set; }

        public DocumentCapability CharacterFormatting { get; set; }

        public DocumentCapability CharacterStyle { get; set; }

        public DocumentCapability HeadersFooters { get; set; }

        public DocumentCapability Hyperlinks { get; set; }

        public DocumentCapability InlinePictures { get; set; }

        public DocumentCapability Paragraphs { get; set; }

        public DocumentCapability Sections { get; set; }

        public DocumentCapability Tables { get; set; }
    }

    public class RichEditControlOptions
    {
        public BookmarkOptions Bookmarks { get; } = new BookmarkOptions();

        public DocumentCapabilitiesOptions DocumentCapabilities { get; } = new DocumentCapabilitiesOptions();
    }

    public class BeforeExportEventArgs : EventArgs
    {
        public BeforeExportEventArgs(object options) => Options = options;

        public object Options { get; }
    }
}

namespace DevExpress.XtraRichEdit.Export
{
    public class HtmlDocumentExporterOptions
    {
        public ExportRootTag ExportRootTag { get; set; }

        public CssPropertiesExportType CssPropertiesExportType { get; set; }
    }
}

namespace DevExpress.XtraRichEdit.Export.Html
{
    /// <summary>Html writes a whole page; Body writes the body element only.</summary>
    public enum ExportRootTag { Html, Body }

    /// <summary>Style writes CSS classes in a style element; Inline writes style attributes.</summary>
    public enum CssPropertiesExportType { Style, Inline }
}

namespace DevExpress.XtraRichEdit.Commands
{
    public enum RichEditCommandId
    {
        EditUndo, EditRedo, EditCut, EditCopy, EditPaste, EditFind, EditReplace, CheckSpelling, InsertPicture,
        FormatFontName, FormatFontSize, FormatFontBold, FormatFontItalic, FormatFontUnderline, FormatFontStrikeout,
        FormatFontSubscript, FormatFontSuperscript, FormatFontForeColor, FormatFontBackColor, FormatClearFormatting,
        FormatBulletedList, FormatNumberingList, FormatParagraphAlignLeft, FormatParagraphAlignCenter, FormatParagraphAlignRight,
        FormatParagraphAlignJustify, FormatParagraphAddSpacingBefore, FormatParagraphRemoveSpacingBefore,
        FormatParagraphAddSpacingAfter, FormatParagraphRemoveSpacingAfter, FormatParagraphLineSpacingCustomize,
        IncreaseIndent, DecreaseIndent, ShowFontForm, ShowHyperlinkForm, ShowParagraphForm, CreateBookmark, CreateHyperlink,
        ReplaceMisspelledWord, IgnoreAllMisspelledWords
    }
}

namespace DevExpress.XtraRichEdit.SpellChecker
{
    /// <summary>Named when the spell checker is told which controller serves the rich edit control.</summary>
    public class RichEditSpellCheckController { }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public class DocumentPosition
    {
        private readonly int _position;

        internal DocumentPosition(int position) => _position = position;

        public int ToInt() => _position;
    }

    public class DocumentRange
    {
        internal readonly int End;

        internal DocumentRange(int start, int end)
        {
            Start = new DocumentPosition(start);
            End = end;
        }

        public DocumentPosition Start { get; }
    }

    /// <summary>The editor's text. Positions count characters, and a paragraph break as one.</summary>
    public class Document
    {
        private readonly RichTextBox _box;

        internal Document(RichTextBox box) => _box = box;

        public string Text
        {
            get
            {
                var text = new TextRange(_box.Document.ContentStart, _box.Document.ContentEnd).Text;
                return text.EndsWith(Environment.NewLine) ? text.Substring(0, text.Length - Environment.NewLine.Length) : text;
            }
        }

        public int Length => PositionOf(_box.Document.ContentEnd);

        public DocumentRange Range => new DocumentRange(0, Length);

        public DocumentRange Selection
        {
            get => new DocumentRange(PositionOf(_box.Selection.Start), PositionOf(_box.Selection.End));
            set => _box.Selection.Select(At(value.Start.ToInt()), At(value.End));
        }

        public DocumentPosition CreatePosition(int position) => new DocumentPosition(position);

        public DocumentRange CreateRange(int start, int length) => new DocumentRange(start, start + length);

        public DocumentRange CreateRange(DocumentPosition start, int length) => CreateRange(start.ToInt(), length);

        public string GetText(DocumentRange range) => Span(range).Text;

        public void Replace(DocumentRange range, string text) => Span(range).Text = text;

        private TextPointer Start => _box.Document.ContentStart.GetInsertionPosition(LogicalDirection.Forward);

        private TextRange Span(DocumentRange range) => new TextRange(At(range.Start.ToInt()), At(range.End));

        private TextPointer At(int position)
        {
            var pointer = Start;
            for (var next = pointer; position-- > 0 && (next = pointer.GetNextInsertionPosition(LogicalDirection.Forward)) != null;) pointer = next;
            return pointer;
        }

        private int PositionOf(TextPointer target)
        {
            var position = 0;
            for (var p = Start.GetNextInsertionPosition(LogicalDirection.Forward); p != null && p.CompareTo(target) <= 0; p = p.GetNextInsertionPosition(LogicalDirection.Forward))
                position++;
            return position;
        }
    }
}

namespace DevExpress.Xpf.RichEdit.Menu
{
    public class RichEditMenuItem : BarButtonItem { }
}

namespace DevExpress.Xpf.RichEdit
{
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(PopupMenu menu) => Menu = menu;

        public PopupMenu Menu { get; }
    }

    /// <summary>
    /// A rich edit command for bar items, with the editor as command parameter. Each runs a WPF routed command on
    /// the editor; the dialogs (find, replace, paragraph, line spacing, hyperlink) and the colour pickers are not
    /// part of the stand-in, so those commands never execute.
    /// </summary>
    public class RichEditUICommand : ICommand
    {
        internal readonly RoutedCommand Routed;
        private readonly object _parameter;

        internal RichEditUICommand(Id id, RoutedCommand routed = null, object parameter = null)
        {
            CommandId = id;
            Routed = routed ?? new RoutedCommand(id.ToString(), typeof(RichEditControl));
            _parameter = parameter;
        }

        public static readonly RichEditUICommand
            EditUndo = new RichEditUICommand(Id.EditUndo, ApplicationCommands.Undo),
            EditRedo = new RichEditUICommand(Id.EditRedo, ApplicationCommands.Redo),
            EditCut = new RichEditUICommand(Id.EditCut, ApplicationCommands.Cut),
            EditCopy = new RichEditUICommand(Id.EditCopy, ApplicationCommands.Copy),
            EditPaste = new RichEditUICommand(Id.EditPaste, ApplicationCommands.Paste),
            EditFind = new RichEditUICommand(Id.EditFind, ApplicationCommands.Find),
            EditReplace = new RichEditUICommand(Id.EditReplace, ApplicationCommands.Replace),
            CheckSpelling = new RichEditUICommand(Id.CheckSpelling),
            InsertHyperlink = new RichEditUICommand(Id.ShowHyperlinkForm),
            InsertPicture = new RichEditUICommand(Id.InsertPicture),
            FormatFontName = new RichEditUICommand(Id.FormatFontName),
            FormatFontSize = new RichEditUICommand(Id.FormatFontSize),
            FormatFontBold = new RichEditUICommand(Id.FormatFontBold, EditingCommands.ToggleBold),
            FormatFontItalic = new RichEditUICommand(Id.FormatFontItalic, EditingCommands.ToggleItalic),
            FormatFontUnderline = new RichEditUICommand(Id.FormatFontUnderline, EditingCommands.ToggleUnderline),
            FormatFontStrikeout = new RichEditUICommand(Id.FormatFontStrikeout),
            FormatFontSubscript = new RichEditUICommand(Id.FormatFontSubscript, EditingCommands.ToggleSubscript),
            FormatFontSuperscript = new RichEditUICommand(Id.FormatFontSuperscript, EditingCommands.ToggleSuperscript),
            FormatFontForeColor = new RichEditUICommand(Id.FormatFontForeColor),
            FormatFontBackColor = new RichEditUICommand(Id.FormatFontBackColor),
            FormatClearFormatting = new RichEditUICommand(Id.FormatClearFormatting),
            FormatBulletedList = new RichEditUICommand(Id.FormatBulletedList, EditingCommands.ToggleBullets),
            FormatNumberingList = new RichEditUICommand(Id.FormatNumberingList, EditingCommands.ToggleNumbering),
            FormatParagraph = new RichEditUICommand(Id.ShowParagraphForm),
            FormatParagraphAlignLeft = new RichEditUICommand(Id.FormatParagraphAlignLeft, EditingCommands.AlignLeft),
            FormatParagraphAlignCenter = new RichEditUICommand(Id.FormatParagraphAlignCenter, EditingCommands.AlignCenter),
            FormatParagraphAlignRight = new RichEditUICommand(Id.FormatParagraphAlignRight, EditingCommands.AlignRight),
            FormatParagraphAlignJustify = new RichEditUICommand(Id.FormatParagraphAlignJustify, EditingCommands.AlignJustify),
            FormatParagraphAddSpacingBefore = new RichEditUICommand(Id.FormatParagraphAddSpacingBefore),
            FormatParagraphRemoveSpacingBefore = new RichEditUICommand(Id.FormatParagraphRemoveSpacingBefore),
            FormatParagraphAddSpacingAfter = new RichEditUICommand(Id.FormatParagraphAddSpacingAfter),
            FormatParagraphRemoveSpacingAfter = new RichEditUICommand(Id.FormatParagraphRemoveSpacingAfter),
            FormatParagraphLineSpacingCustomize = new RichEditUICommand(Id.FormatParagraphLineSpacingCustomize);

        public Id CommandId { get; }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => parameter is IInputElement editor && Routed.CanExecute(_parameter, editor);

        public void Execute(object parameter) => Execute(_parameter, parameter as IInputElement);

        /// <summary>Runs the command on the editor with a value, such as a font name from a bar edit item.</summary>
        internal void Execute(object value, IInputElement editor)
        {
            if (editor != null && Routed.CanExecute(value, editor)) Routed.Execute(value, editor);
        }
    }

    /// <summary>Font size box of a rich edit bar: sizes in points.</summary>
    public class RichEditFontSizeEditSettings : BaseEditSettings
    {
        internal override FrameworkElement CreateEditor(BarEditItem item) => Bind(new ComboBox
        {
            IsEditable = true,
            ItemsSource = new[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 36, 48, 72 }
        }, ComboBox.TextProperty, item);
    }

    public class RichEditControl : RichTextBox
    {
        public static readonly DependencyProperty BarManagerProperty = DependencyProperty.Register(nameof(BarManager), typeof(BarManager), typeof(RichEditControl));

        private static readonly ICommand[] CharacterCommands =
        {
            EditingCommands.ToggleBold, EditingCommands.ToggleItalic, EditingCommands.ToggleUnderline, EditingCommands.ToggleSubscript,
            EditingCommands.ToggleSuperscript, EditingCommands.IncreaseFontSize, EditingCommands.DecreaseFontSize,
            RichEditUICommand.FormatFontName.Routed, RichEditUICommand.FormatFontSize.Routed, RichEditUICommand.FormatFontStrikeout.Routed,
            RichEditUICommand.FormatClearFormatting.Routed
        };

        private static readonly ICommand[] ParagraphCommands =
        {
            EditingCommands.AlignLeft, EditingCommands.AlignCenter, EditingCommands.AlignRight, EditingCommands.AlignJustify,
            EditingCommands.ToggleBullets, EditingCommands.ToggleNumbering, EditingCommands.IncreaseIndentation, EditingCommands.DecreaseIndentation,
            RichEditUICommand.FormatParagraphAddSpacingBefore.Routed, RichEditUICommand.FormatParagraphRemoveSpacingBefore.Routed,
            RichEditUICommand.FormatParagraphAddSpacingAfter.Routed, RichEditUICommand.FormatParagraphRemoveSpacingAfter.Routed
        };

        private readonly string _ignoreFile = Path.Combine(Path.GetTempPath(), "ignore-" + Guid.NewGuid().ToString("N") + ".lex");
        private ISpellChecker _spellChecker;

        public RichEditControl()
        {
            Document = new Document(this);
            ContextMenu = new PopupMenu();
            TextChanged += (s, e) => HtmlTextChanged?.Invoke(this, EventArgs.Empty);
            CommandManager.AddPreviewCanExecuteHandler(this, (s, e) =>
            {
                var capabilities = Options.DocumentCapabilities;
                if (capabilities.CharacterFormatting == DocumentCapability.Hidden && CharacterCommands.Contains(e.Command)
                    || capabilities.Paragraphs == DocumentCapability.Hidden && ParagraphCommands.Contains(e.Command)
                    || capabilities.InlinePictures == DocumentCapability.Hidden && e.Command == RichEditUICommand.InsertPicture.Routed)
                {
                    e.CanExecute = false;
                    e.Handled = true;
                }
            });
            CommandManager.AddPreviewExecutedHandler(this, (s, e) =>
            {
                if (e.Command == EditingCommands.IgnoreSpellingError)
                    Checker?.OnAfterCheckWord(SpellCheckOperation.IgnoreAll, GetSpellingErrorRange(CaretPosition)?.Text);
            });
            DataObject.AddPastingHandler(this, (s, e) =>
            {
                if (Options.DocumentCapabilities.CharacterFormatting == DocumentCapability.Hidden && e.DataObject.GetDataPresent(DataFormats.UnicodeText))
                    e.FormatToApply = DataFormats.UnicodeText;
            });
            On(RichEditUICommand.FormatFontName, v =>
            {
                if (v != null) Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, v as FontFamily ?? new FontFamily(v.ToString()));
            });
            On(RichEditUICommand.FormatFontSize, v =>
            {
                if (double.TryParse(Convert.ToString(v, CultureInfo.CurrentCulture), out var points))
                    Selection.ApplyPropertyValue(TextElement.FontSizeProperty, points * 96 / 72);
            });
            On(RichEditUICommand.FormatFontStrikeout, v =>
            {
                var struck = Selection.GetPropertyValue(Inline.TextDecorationsProperty) is TextDecorationCollection lines
                    && lines.Any(l => l.Location == TextDecorationLocation.Strikethrough);
                Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, struck ? new TextDecorationCollection() : TextDecorations.Strikethrough);
            });
            On(RichEditUICommand.FormatClearFormatting, v => Selection.ClearAllProperties());
            On(RichEditUICommand.FormatParagraphAddSpacingBefore, v => Spacing(12, 0));
            On(RichEditUICommand.FormatParagraphRemoveSpacingBefore, v => Spacing(-12, 0));
            On(RichEditUICommand.FormatParagraphAddSpacingAfter, v => Spacing(0, 12));
            On(RichEditUICommand.FormatParagraphRemoveSpacingAfter, v => Spacing(0, -12));
            On(RichEditUICommand.InsertPicture, v =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp" };
                if (dialog.ShowDialog() == true)
                    new InlineUIContainer(new Image { Source = new BitmapImage(new Uri(dialog.FileName)), Stretch = Stretch.None }, CaretPosition);
            });
            // DevExpress opens its spelling dialog for this command. The stub instead turns WPF
            // checking on and selects the first misspelled word after the caret, or failing that
            // the first one from the start of the document. It does nothing more when there is no
            // error, and it ignores SpellingFormType.
            On(RichEditUICommand.CheckSpelling, v =>
            {
                System.Windows.Controls.SpellCheck.SetIsEnabled(this, true);
                var error = GetNextSpellingErrorPosition(CaretPosition, LogicalDirection.Forward) ?? GetNextSpellingErrorPosition(base.Document.ContentStart, LogicalDirection.Forward);
                var word = error == null ? null : GetSpellingErrorRange(error);
                if (word != null) Selection.Select(word.Start, word.End);
            });
        }

        public BarManager BarManager
        {
            get => (BarManager)GetValue(BarManagerProperty);
            set => SetValue(BarManagerProperty, value);
        }

        public RichEditControlOptions Options { get; } = new RichEditControlOptions();

        public new Document Document { get; }

        /// <summary>The document as HTML, written with the options the BeforeExport handlers set.</summary>
        public string HtmlText
        {
            get
            {
                var options = new HtmlDocumentExporterOptions();
                BeforeExport?.Invoke(this, new BeforeExportEventArgs(options));
                return HtmlWriter.Write(base.Document, options);
            }
        }

        public ISpellChecker SpellChecker
        {
            get => _spellChecker;
            set
            {
                if (Checker != null) Checker.Changed -= ApplySpelling;
                _spellChecker = value;
                if (Checker != null) Checker.Changed += ApplySpelling;
                ApplySpelling();
            }
        }

        public event EventHandler<BeforeExportEventArgs> BeforeExport;

        public event EventHandler HtmlTextChanged;

        /// <summary>Raised before the context menu opens, with its items; handlers may remove some.</summary>
        public event EventHandler<PopupMenuShowingEventArgs> PopupMenuShowing;

        private global::DevExpress.Xpf.SpellChecker.SpellChecker Checker => _spellChecker as global::DevExpress.Xpf.SpellChecker.SpellChecker;

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var menu = (PopupMenu)ContextMenu;
            menu.ItemLinks.Clear();
            menu.Items.Clear();
            void Add(object content, RichEditUICommand command) => menu.ItemLinks.Add(new BarButtonItemLink
                { Item = new RichEditMenuItem { Content = content, Command = command, CommandParameter = this } });
            var error = GetSpellingError(CaretPosition);
            if (error != null)
            {
                foreach (var suggestion in error.Suggestions) Add(suggestion, new RichEditUICommand(Id.ReplaceMisspelledWord, EditingCommands.CorrectSpellingError, suggestion));
                Add("Ignore All", new RichEditUICommand(Id.IgnoreAllMisspelledWords, EditingCommands.IgnoreSpellingError));
            }
            Add("Cut", RichEditUICommand.EditCut);
            Add("Copy", RichEditUICommand.EditCopy);
            Add("Paste", RichEditUICommand.EditPaste);
            Add("Increase Indent", new RichEditUICommand(Id.IncreaseIndent, EditingCommands.IncreaseIndentation));
            Add("Decrease Indent", new RichEditUICommand(Id.DecreaseIndent, EditingCommands.DecreaseIndentation));
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(menu));
            base.OnContextMenuOpening(e);
        }

        private void On(RichEditUICommand command, Action<object> run)
            => CommandBindings.Add(new CommandBinding(command.Routed, (s, e) => run(e.Parameter), (s, e) => e.CanExecute = true));

        private void Spacing(double before, double after)
        {
            for (var paragraph = Selection.Start.Paragraph; paragraph != null; paragraph = paragraph.NextBlock as Paragraph)
            {
                var m = paragraph.Margin;
                paragraph.Margin = new Thickness(m.Left, Math.Max(0, m.Top + before), m.Right, Math.Max(0, m.Bottom + after));
                if (paragraph.ContentEnd.CompareTo(Selection.End) >= 0) break;
            }
        }

        /// <summary>WPF checks as the user types in AsYouType mode, for the checker's culture, skipping its ignore list.</summary>
        private void ApplySpelling()
        {
            var checker = Checker;
            // Checking is done by WPF with the system's dictionaries for the checker's culture, so
            // the checker's Hunspell dictionaries play no part, unlike in DevExpress, which checks
            // against them. OnDemand mode switches WPF's as-you-type underlining off, and a
            // missing checker or another ISpellChecker type turns spelling off entirely.
            System.Windows.Controls.SpellCheck.SetIsEnabled(this, checker?.SpellCheckMode == SpellCheckMode.AsYouType);
            if (checker == null) return;
            try
            {
                Language = XmlLanguage.GetLanguage(checker.Culture.IetfLanguageTag);
                // The ignore list reaches WPF as a custom lexicon file whose first line gives the
                // locale ID. The file is rewritten and registered again on each culture, mode or
                // ignore list change, and a failure is passed to the checker's UnhandledException
                // event rather than thrown.
                File.WriteAllLines(_ignoreFile, new[] { "#LID " + checker.Culture.LCID }.Concat(checker.IgnoreList));
                var dictionaries = System.Windows.Controls.SpellCheck.GetCustomDictionaries(this);
                dictionaries.Clear();
                dictionaries.Add(new Uri(_ignoreFile));
            }
            catch (Exception exception)
            {
                checker.OnUnhandledException(exception);
            }
        }
    }

    /// <summary>Writes a flow document as HTML: paragraphs, lists, runs with their font, and links, line breaks and images.</summary>
    internal sealed class HtmlWriter
    {
        private readonly StringBuilder _html = new StringBuilder();
        private readonly List<string> _classes = new List<string>();
        private readonly HtmlDocumentExporterOptions _options;

        private HtmlWriter(HtmlDocumentExporterOptions options) => _options = options;

        internal static string Write(FlowDocument document, HtmlDocumentExporterOptions options)
        {
            var writer = new HtmlWriter(options);
            writer.Blocks(document.Blocks);
            var style = writer._classes.Count == 0 ? "" : "<style>" + string.Concat(writer._classes.Select((c, i) => ".cs" + i + "{" + c + "}")) + "</style>";
            return options.ExportRootTag == ExportRootTag.Body
                ? "<body>" + style + writer._html + "</body>"
                : "<html><head><meta charset=\"utf-8\">" + style + "</head><body>" + writer._html + "</body></html>";
        }

        private void Blocks(IEnumerable<Block> blocks)
        {
            foreach (var block in blocks)
            {
                switch (block)
                {
                    case Paragraph p:
                        _html.Append("<p").Append(Attribute("text-align:" + p.TextAlignment.ToString().ToLowerInvariant() + ";margin:" + Number(p.Margin.Top)
                            + "px 0 " + Number(p.Margin.Bottom) + "px " + Number(p.Margin.Left) + "px;")).Append('>');
                        Inlines(p.Inlines);
                        _html.Append("</p>");
                        break;
                    case List list:
                        var tag = list.MarkerStyle == TextMarkerStyle.Decimal ? "ol" : "ul";
                        _html.Append('<').Append(tag).Append('>');
                        foreach (var item in list.ListItems)
                        {
                            _html.Append("<li>");
                            Blocks(item.Blocks);
                            _html.Append("</li>");
                        }
                        _html.Append("</").Append(tag).Append('>');
                        break;
                    case Section section:
                        Blocks(section.Blocks);
                        break;
                }
            }
        }

        private void Inlines(IEnumerable<Inline> inlines)
        {
            foreach (var inline in inlines)
            {
                switch (inline)
                {
                    case Run run:
                        _html.Append("<span").Append(Attribute(Css(run))).Append('>').Append(WebUtility.HtmlEncode(run.Text)).Append("</span>");
                        break;
                    case LineBreak _:
                        _html.Append("<br>");
                        break;
                    case Hyperlink link:
                        _html.Append("<a href=\"").Append(WebUtility.HtmlEncode(link.NavigateUri?.ToString() ?? "")).Append("\">");
                        Inlines(link.Inlines);
                        _html.Append("</a>");
                        break;
                    case Span span:
                        Inlines(span.Inlines);
                        break;
                    case InlineUIContainer container when container.Child is Image image:
                        _html.Append("<img src=\"").Append(WebUtility.HtmlEncode(image.Source?.ToString() ?? "")).Append("\">");
                        break;
                }
            }
        }

        private static string Css(Run run)
        {
            var css = new StringBuilder("font-family:'").Append(run.FontFamily.Source).Append("';font-size:").Append(Number(run.FontSize * 72 / 96)).Append("pt;");
            if (run.FontWeight.ToOpenTypeWeight() >= 600) css.Append("font-weight:bold;");
            if (run.FontStyle != FontStyles.Normal) css.Append("font-style:italic;");
            var lines = new List<TextDecorationLocation>();
            for (DependencyObject e = run; e is Inline inline; e = inline.Parent) lines.AddRange(inline.TextDecorations?.Select(d => d.Location) ?? new TextDecorationLocation[0]);
            if (lines.Count > 0)
            {
                css.Append("text-decoration:").Append(lines.Contains(TextDecorationLocation.Underline) ? "underline " : "")
                    .Append(lines.Contains(TextDecorationLocation.Strikethrough) ? "line-through" : "").Append(';');
            }
            var variant = Typography.GetVariants(run);
            if (variant == FontVariants.Subscript || variant == FontVariants.Superscript) css.Append("vertical-align:").Append(variant == FontVariants.Subscript ? "sub;" : "super;");
            if (run.Foreground is SolidColorBrush foreground) css.Append("color:").Append(Hex(foreground.Color)).Append(';');
            if (run.Background is SolidColorBrush background) css.Append("background-color:").Append(Hex(background.Color)).Append(';');
            return css.ToString();
        }

        private string Attribute(string css)
        {
            if (_options.CssPropertiesExportType == CssPropertiesExportType.Inline) return " style=\"" + css + "\"";
            var index = _classes.IndexOf(css);
            if (index < 0)
            {
                _classes.Add(css);
                index = _classes.Count - 1;
            }
            return " class=\"cs" + index + "\"";
        }

        private static string Number(double value) => value.ToString("0.#", CultureInfo.InvariantCulture);

        private static string Hex(Color c) => "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
    }
}
