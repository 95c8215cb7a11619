/*
 * Turns a DevExpress rich edit control into a plain-text editor for Markdown or Textile markup,
 * where formatting is typed as marker characters rather than stored as rich formatting. Toolbar
 * commands reach DoFormatCommand, which reads the whole document text and the selection, converts
 * the selection into string indexes and line numbers, and asks the FormatSpec for that command in
 * the static Specs table to rewrite the full text. It then replaces the document with the result
 * and moves the caret. The FormatSpec subclasses differ in how they apply markers: around the
 * selection, around an inserted argument, on lines around a block, or as a line prefix. All
 * instances share one spell checker through a static weak reference; it is built from settings,
 * installed input languages and dictionary files, and it writes option, culture, mode and
 * ignored-word changes back to settings and files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Code;
using Caliburn.Micro;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Native;
using DevExpress.Xpf.RichEdit.Menu;
using DevExpress.Xpf.SpellChecker;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.SpellChecker;
using NLog;
using ISpellChecker = DevExpress.XtraSpellChecker.ISpellChecker;
using System.Windows.Input;

namespace Evtalix.Framework.Ui.Controls
{
    /// <summary>
    /// Interaction logic for MarkupEdit.xaml
    /// </summary>
    public partial class MarkupEdit : UserControl
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set in the constructor to a command that passes its FormatCommands parameter to
        /// DoFormatCommand.
        /// </summary>
        public static readonly DependencyProperty FormatCommandProperty = DependencyProperty.Register("FormatCommand",
            typeof (ICommand), typeof (MarkupEdit), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Set in the constructor; the string parameter becomes the arg of the InsertPicture spec,
        /// so it is written inside the picture markup, for example "![](a.png) " for Markdown.
        /// </summary>
        public static readonly DependencyProperty InsertInlineImageCommandProperty = DependencyProperty.Register(
            "InsertInlineImageCommand", typeof (ICommand), typeof (MarkupEdit), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Binds two-way by default, so a binding on Text returns edits to its source without
        /// needing Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof (string), typeof (MarkupEdit), new FrameworkPropertyMetadata(default(string),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty InlineSourcesProperty = DependencyProperty.Register("InlineSources",
            typeof (List<IRichTextInlineSource>), typeof (MarkupEdit), new PropertyMetadata(default(List<IRichTextInlineSource>)));

        /// <summary>
        /// Chooses which symbol set each FormatSpec uses; GetSymbol compares against Markdown only,
        /// so any other value gets the Textile symbols.
        /// </summary>
        public static readonly DependencyProperty TypeOfRichTextProperty = DependencyProperty.Register(
            "TypeOfRichText", typeof (TypeOfRichText), typeof (MarkupEdit),
            new PropertyMetadata(default(TypeOfRichText)));

        /// <summary>
        /// Invoked by richEditControl_Drop with a FileDropEventArgs; the handler may fill
        /// AddedFileNames, and each name is then inserted as a picture.
        /// </summary>
        public static readonly DependencyProperty FileDroppedProperty = DependencyProperty.Register("FileDropped",
            typeof (ICommand), typeof (MarkupEdit), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty IsEditBoxFocusProperty = DependencyProperty.Register("IsEditBoxFocus", typeof(bool), typeof(MarkupEdit), new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Holds the spell checker shared by every MarkupEdit. Because the reference is weak, the
        /// checker can be collected once no loaded control holds it in its SpellChecker property,
        /// and the next Loaded builds a new one.
        /// </summary>
        private static WeakReference _spellChecker;

        public ICommand FormatCommand
        {
            get { return (ICommand)GetValue(FormatCommandProperty); }
            set { SetValue(FormatCommandProperty, value); }
        }

        public ICommand InsertInlineImageCommand
        {
            get { return (ICommand)GetValue(InsertInlineImageCommandProperty); }
            set { SetValue(InsertInlineImageCommandProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public List<IRichTextInlineSource> InlineSources
        {
            get { return (List<IRichTextInlineSource>)GetValue(InlineSourcesProperty); }
            set { SetValue(InlineSourcesProperty, value); }
        }

        public TypeOfRichText TypeOfRichText
        {
            get { return (TypeOfRichText)GetValue(TypeOfRichTextProperty); }
            set { SetValue(TypeOfRichTextProperty, value); }
        }

        public ICommand FileDropped
        {
            get { return (ICommand) GetValue(FileDroppedProperty); }
            set { SetValue(FileDroppedProperty, value); }
        }

        public bool IsEditBoxFocus
        {
            get { return (bool)GetValue(IsEditBoxFocusProperty); }
            set { SetValue(IsEditBoxFocusProperty, value); }
        }

        public MarkupEdit()
        {
            // Registers RichEditSpellCheckController for RichEditControl with the spell-check
            // manager, so a spell checker assigned to the control can check its text. This runs on
            // every construction.
            SpellCheckTextControllersManager.Default.RegisterClass(typeof(RichEditControl),
                typeof(RichEditSpellCheckController));

            FormatCommand = new DelegateCommand<FormatCommands>(c => DoFormatCommand(c));
            InsertInlineImageCommand = new DelegateCommand<string>(s => DoFormatCommand(FormatCommands.InsertPicture, s), s => true);
            InitializeComponent();

            // Hides bookmarks, character formatting, tables, sections, hyperlinks, pictures and
            // headers/footers while enabling paragraphs, so the document holds only paragraphs of
            // text and all formatting stays as markup characters.
            richEditControl.Options.Bookmarks.Visibility = RichEditBookmarkVisibility.Visible;
            richEditControl.Options.DocumentCapabilities.Bookmarks = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.CharacterFormatting = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.CharacterStyle = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.Tables = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.Sections = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.Hyperlinks = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.Paragraphs = DocumentCapability.Enabled;
            richEditControl.Options.DocumentCapabilities.InlinePictures = DocumentCapability.Hidden;
            richEditControl.Options.DocumentCapabilities.HeadersFooters = DocumentCapability.Hidden;

            // The shared checker is attached on Loaded through the logger's
            // DoInBackgroundApplicationDispatcher helper. It is cleared on Unloaded, so an
            // unloaded control does not keep the weakly referenced checker alive.
            richEditControl.Loaded += (sender, args) => _logger.DoInBackgroundApplicationDispatcher(() =>
            {
                richEditControl.SpellChecker = GetSpellCheckerInstance();
            });
            richEditControl.Unloaded += (sender, args) =>
            {
                richEditControl.SpellChecker = null;
            };
        }

        public static DevExpress.Xpf.SpellChecker.SpellChecker GetSpellCheckerInstance()
        {
            // Creates a new checker on first use or after the previous one was collected;
            // otherwise every caller gets the same instance.
            if (_spellChecker == null || !_spellChecker.IsAlive)
            {
                _spellChecker = new WeakReference(CreateDefaultSpellChecker());
            }
            return (DevExpress.Xpf.SpellChecker.SpellChecker) _spellChecker.Target;
        }

        /// <summary>
        /// Resolves the culture in order: the SpellCheckCulture UI setting, then the Localization
        /// setting, then "en-US". For example, an empty SpellCheckCulture with Localization "de-DE"
        /// gives de-DE. If reading settings throws, the warning is logged and the method falls back
        /// to as-you-type mode, en-US and dictionaries for installed input languages only.
        /// </summary>
        public static DevExpress.Xpf.SpellChecker.SpellChecker CreateDefaultSpellChecker()
        {
            CultureInfo defaultCulture = null;
            bool spellCheckAsYouType = true;
            List<string> defaultCultures = new List<string>();
            try
            {
                var commonUiSetting = IoC.Get<ISettingsProvider<CommonUiSetting>>().Get("CreateDefaultSpellChecker");
                spellCheckAsYouType = commonUiSetting.SpellCheckAsYouType;
                var setting = IoC.Get<ISettingsProvider<CommonSettings>>().Get("CreateDefaultSpellChecker");
                string spellCheckCulture = commonUiSetting.SpellCheckCulture;
                spellCheckCulture = string.IsNullOrEmpty(spellCheckCulture) ? setting.Localization : spellCheckCulture;
                spellCheckCulture = string.IsNullOrEmpty(spellCheckCulture) ? "en-US" : spellCheckCulture;
                defaultCulture = CultureInfo.GetCultureInfo(spellCheckCulture);
                // Both setting values are added even when empty; empty entries are removed later,
                // and this list decides which dictionaries are loaded.
                defaultCultures.Add(commonUiSetting.SpellCheckCulture);
                defaultCultures.Add(setting.Localization);
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Error getting default spell checker culture and options.");
            }
            // Adds the culture of each installed keyboard input language, so a dictionary is tried
            // for every language the user can type.
            foreach (var inputLanguage in System.Windows.Forms.InputLanguage.InstalledInputLanguages)
            {
                defaultCultures.Add(((System.Windows.Forms.InputLanguage) inputLanguage).Culture.Name);
            }
            // Removes duplicates, then null and empty names; for example ["", "de-DE", "de-DE",
            // "en-US"] becomes ["de-DE", "en-US"].
            defaultCultures = defaultCultures.Distinct().Where(x => !string.IsNullOrEmpty(x)).ToList();
            defaultCulture = defaultCulture ?? CultureInfo.GetCultureInfo("en-US");
            var spellChecker = new DevExpress.Xpf.SpellChecker.SpellChecker
            {
                Culture = defaultCulture,
                SpellCheckMode = spellCheckAsYouType ? SpellCheckMode.AsYouType : SpellCheckMode.OnDemand,
                SpellingFormType = SpellingFormType.Outlook
            };
            // A culture without both dictionary files is skipped silently inside LoadDictionary.
            foreach (var cult in defaultCultures)
            {
                LoadDictionary(spellChecker, new CultureInfo(cult));
            }
            spellChecker.UnhandledException += (sender, args) => { _logger.Warn(args.Exception, "Unhandled error spell checker."); };
            // Options are stored as XML in the product folder, and ignored words are stored there
            // too, one per line.
            var xmlFile = Path.Combine(EvtalixApplication.GetProductFolder(), "SpellChecker.xml");
            var xmlIgnoreListFile = Path.Combine(EvtalixApplication.GetProductFolder(), "SpellCheckerIgnoreList.txt");
            // A failed restore is only logged; the checker is still returned with the options set
            // above.
            try
            {
                if (File.Exists(xmlFile))
                {
                    spellChecker.RestoreFromXML(xmlFile);
                }
                if (File.Exists(xmlIgnoreListFile))
                {
                    foreach (var ignore in File.ReadAllLines(xmlIgnoreListFile))
                    {
                        spellChecker.IgnoreList.Add(ignore);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Error restoring spell checker options.");
            }
            // Rewrites the whole options XML on each option change, so the next checker created
            // here restores those options.
            spellChecker.OptionsSpelling.OptionChanged += (sender, args) =>
            {
                try
                {
                    spellChecker.SaveToXML(xmlFile);
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex, "Error saving spell checker options.");
                }
            };
            // On Ignore or IgnoreAll, the word is appended to the ignore-list file first and then
            // added to IgnoreList. If the append throws, the in-memory list is not updated either.
            spellChecker.AfterCheckWord += (sender, args) =>
            {
                if (args.Operation == SpellCheckOperation.IgnoreAll || args.Operation == SpellCheckOperation.Ignore)
                {
                    try
                    {
                        File.AppendAllLines(xmlIgnoreListFile, new[] {args.OriginalWord});
                        spellChecker.IgnoreList.Add(args.OriginalWord);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn(ex, "Error storing ignored spell checker word.");
                    }
                }
            };
            // Persists the new culture as SpellCheckCulture, which has the highest priority when
            // the next checker is created.
            spellChecker.CultureChanged += (sender, args) =>
            {
                try
                {
                    IoC.Get<ISettingsProvider<CommonUiSetting>>().UpdateSettings(x => { x.SpellCheckCulture = spellChecker.Culture.Name; }, "CreateDefaultSpellChecker");
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex, "Error saving spell checker culture.");
                }
            };
            // Persists the mode as the SpellCheckAsYouType flag read at the start of
            // CreateDefaultSpellChecker.
            spellChecker.SpellCheckModeChanged += (sender, args) =>
            {
                try
                {
                    IoC.Get<ISettingsProvider<CommonUiSetting>>().UpdateSettings(
                        x => { x.SpellCheckAsYouType = spellChecker.SpellCheckMode == SpellCheckMode.AsYouType; },
                        "CreateDefaultSpellChecker");
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex, "Error saving spell checker mode.");
                }
            };
            return spellChecker;
        }

        /// <summary>
        /// Expects Hunspell files named after the culture, with .dic and .aff extensions, in the
        /// Dictionaries folder under the application base path, and maps neutral "en" to "en-US"
        /// (culture "en" loads en-US.dic). Both files must exist, and a dictionary already present
        /// with the same path is not added twice.
        /// </summary>
        private static void LoadDictionary(DevExpress.Xpf.SpellChecker.SpellChecker spellChecker, CultureInfo culture)
        {
            var dictionaries = spellChecker.Dictionaries;
            string cult = culture.ToString() == "en" ? "en-US" : culture.ToString();
            string dictionaryPath = Path.Combine(EvtalixApplication.GetApplicationBasePath(), "Dictionaries\\" + cult + ".dic");
            string grammerFile = Path.Combine(EvtalixApplication.GetApplicationBasePath(), "Dictionaries\\" + cult + ".aff");

            if (File.Exists(dictionaryPath) && File.Exists(grammerFile))
            {
                if (dictionaries.Any(x => x.DictionaryPath == dictionaryPath))
                {
                    return;
                }
                HunspellDictionary dict = new HunspellDictionary(dictionaryPath, grammerFile, culture);
                dictionaries.Add(dict);
            }

        }

        /// <summary>
        /// The document text separates paragraphs with Environment.NewLine, but the conversion here
        /// counts each separator as a single document position. For "ab\r\ncd" with the caret at
        /// position 4, cleanedText is "ab\rcd", its first 4 characters re-expand to "ab\r\nc", and
        /// selStartIndex becomes 5.
        /// </summary>
        private void DoFormatCommand(FormatCommands formatCommands, string arg = null)
        {
            var formatSpec = FormatSpec.Specs[formatCommands];
            var text = richEditControl.Document.Text ?? string.Empty;
            // The selection length is taken from the selected text, so it counts full newline
            // sequences and matches string indexes into text.
            var length = richEditControl.Document.GetText(richEditControl.Document.Selection).Length;

            var cleanedText = text.Replace(Environment.NewLine, "\r");
            var selStart = richEditControl.Document.Selection.Start.ToInt();
            // Clamps the position to the collapsed text length so Substring cannot throw when the
            // position is past the last character.
            selStart = selStart > cleanedText.Length ? cleanedText.Length : selStart;
            var selStartIndex = cleanedText.Substring(0, selStart).Replace("\r", Environment.NewLine).Length;

            var lineStart = text.Substring(0, selStartIndex).Split(new[]{Environment.NewLine}, StringSplitOptions.None).Length - 1;
            var lineEnd = lineStart;
            if (length != 0)
            {
                // Finds the line at the selection end. A selection that ends just after a
                // separator reaches the next line: selecting "ab\r\n" from 0 splits into ["ab",
                // ""], so lineEnd is 1.
                lineEnd = text.Substring(0, selStartIndex + length).Split(new[] { Environment.NewLine }, StringSplitOptions.None).Length - 1;
            }
            var newStart = 0;
            // The spec returns the complete new text, and newStart is a string index into it, not
            // a document position.
            string replacementText = formatSpec.Process(TypeOfRichText, text, selStartIndex, length, lineStart, lineEnd, arg, out newStart);
            var shiftedSelection = false;
            // Replaces the whole document. If that range throws ArgumentOutOfRangeException, the
            // loop below retries with ranges that end 2 to 19 positions before the document end
            // and stops at the first success. If every attempt throws, the text is left unchanged
            // and only the caret move runs.
            try
            {
                richEditControl.Document.Replace(richEditControl.Document.Range, replacementText);
            }
            catch (ArgumentOutOfRangeException)
            {
                shiftedSelection = true;
            }
            if (shiftedSelection)
            {
                for (int i = 2; i < 20; i++)
                {
                    try
                    {
                        richEditControl.Document.Replace(richEditControl.Document.CreateRange(0, richEditControl.Document.Length - i), replacementText);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        continue;
                    }
                    break;
                }
            }
            // Clamps the caret index to the new text, then collapses each newline back to one
            // position, reversing the mapping used for selStart above.
            newStart = replacementText.Length > newStart ? newStart : replacementText.Length;
            var newSelStart = replacementText.Substring(0, newStart).Replace(Environment.NewLine, "\r").Length;
            var docPos = richEditControl.Document.CreatePosition(newSelStart);
            // Sets a zero-length selection, so after any format command the caret is placed and
            // nothing stays selected.
            richEditControl.Document.Selection = richEditControl.Document.CreateRange(docPos, 0);
        }

        /// <summary>
        /// Holds one marker for each markup language. The base version puts the same marker on both
        /// sides of the selection and is used for bold, italic, strikeout and code.
        /// </summary>
        public class FormatSpec
        {
            /// <summary>
            /// Indexed directly by DoFormatCommand, so a command missing from this table throws
            /// KeyNotFoundException. CleanupLine also reads the symbols of other commands from
            /// here. Headings and lists list each other in RemoveOthers, so a line switches between
            /// them instead of collecting markers.
            /// </summary>
            public static readonly Dictionary<FormatCommands, FormatSpec> Specs = new Dictionary<FormatCommands, FormatSpec>
            {
                {FormatCommands.Bold, new FormatSpec("**", "*")},
                {FormatCommands.Italic, new FormatSpec("*", "_")},
                {FormatCommands.Strikeout, new FormatSpec("~~", "-")},
                {FormatCommands.Code, new FormatSpec("'", "@")},
                {FormatCommands.H1, new PrependLineFormatSpec("#", "h1.") { RemoveOthers = new[] {FormatCommands.H1, FormatCommands.H2, FormatCommands.H3}}},
                {FormatCommands.H2, new PrependLineFormatSpec("##", "h2.") { RemoveOthers = new[] {FormatCommands.H1, FormatCommands.H2, FormatCommands.H3}}},
                {FormatCommands.H3, new PrependLineFormatSpec("###", "h3.") { RemoveOthers = new[] {FormatCommands.H1, FormatCommands.H2, FormatCommands.H3}}},
                {FormatCommands.BulletedList, new PrependLineFormatSpec("*", "*") { RemoveOthers = new[] {FormatCommands.BulletedList, FormatCommands.NumberingList}}},
                {FormatCommands.NumberingList, new PrependLineFormatSpec("1.", "#") { RemoveOthers = new[] {FormatCommands.BulletedList, FormatCommands.NumberingList}}},
                {FormatCommands.IncreaseIndent, new IndentFormatSpec(">", ">")},
                {FormatCommands.DecreaseIndent, new IndentFormatSpec(">", ">") { Unindent = true}},
                {FormatCommands.PreformattedText, new SelBlockFormatSpec("~~~", "~~~", "<pre>", "</pre>")},
                {FormatCommands.InsertPicture, new SelFormatSpec("![](", ") ", "!", "! ")},
                {FormatCommands.InsertHyperlink, new SelFormatSpec("[", "](http://) ", "\"", "\":http://")}
            };

            public FormatSpec(string markdown, string textile)
            {
                Markdown = markdown;
                Textile = textile;
            }

            public string Markdown { get; set; }
            public string Textile { get; set; }

            public string GetSymbol(TypeOfRichText typeOfRichText)
            {
                return typeOfRichText == TypeOfRichText.Markdown ? Markdown : Textile;
            }

            /// <summary>
            /// The line arguments are unused here and in SelFormatSpec; only the block and line
            /// specs override Process and use them.
            /// </summary>
            public virtual string Process(TypeOfRichText typeOfRichText, string text, int selStart, int selLength,
                int selLineStart, int selLineEnd, string arg, out int newSelStart)
            {
                var removedBlank = false;
                // A selection ending in a space is shortened by that space so the closing marker
                // goes before it. The caret is then moved one further to land after the space.
                // Example: "word " selected for Bold gives "**word** " with the caret at 9. An
                // empty selection is left as it is.
                if (selLength >= 1 && text.Substring(selStart + selLength - 1, 1) == " ")
                {
                    selLength--;
                    removedBlank = true;
                }
                var newText = ProcessSelection(typeOfRichText, text, selStart, selLength, arg, out newSelStart);
                if (removedBlank)
                {
                    newSelStart = newSelStart + 1;
                }
                return newText;
            }

            /// <summary>
            /// Inserts the closing marker first so selStart still points at the original text when
            /// the opening marker goes in. For Markdown Bold on "abc" selected from 0, the result
            /// is "**abc**" with the caret at 0+2+3+2 = 7. An empty selection gives "****" with the
            /// caret at 2, between the markers.
            /// </summary>
            protected virtual string ProcessSelection(TypeOfRichText typeOfRichText, string text, int selStart, int selLength, string arg, out int newSelStart)
            {
                var symbol = GetSymbol(typeOfRichText);
                text = text.Insert(selStart + selLength, symbol);
                text = text.Insert(selStart, symbol);
                if (selLength == 0)
                {
                    newSelStart = selStart + symbol.Length;
                }
                else
                {
                    newSelStart = selStart + symbol.Length + selLength + symbol.Length;
                }
                return text;
            }
        }

        /// <summary>
        /// Uses different opening and closing parts, and an optional argument such as a file name.
        /// With an argument, the selection is kept as plain text and the markup is inserted at its
        /// end.
        /// </summary>
        public class SelFormatSpec : FormatSpec
        {
            private readonly string _markdownPost;
            private readonly string _textilePost;

            public SelFormatSpec(string markdown, string markdownPost, string textile, string textilePost) : base(markdown, textile)
            {
                _markdownPost = markdownPost;
                _textilePost = textilePost;
            }

            protected override string ProcessSelection(TypeOfRichText typeOfRichText, string text, int selStart, int selLength, string arg, out int newSelStart)
            {
                var symbol = GetSymbol(typeOfRichText);
                var post = typeOfRichText == TypeOfRichText.Markdown ? _markdownPost : _textilePost;
                if (!string.IsNullOrEmpty(arg))
                {
                    selStart += selLength;
                    selLength = 0;
                }
                // The inserts run from right to left, so the result reads symbol, then arg, then
                // post.
                text = text.Insert(selStart + selLength, post);
                if (!string.IsNullOrEmpty(arg))
                {
                    text = text.Insert(selStart, arg);
                }
                text = text.Insert(selStart, symbol);
                if (selLength == 0 && string.IsNullOrEmpty(arg))
                {
                    newSelStart = selStart + symbol.Length;
                }
                else if (!string.IsNullOrEmpty(arg))
                {
                    newSelStart = selStart + arg.Length + symbol.Length + post.Length;
                }
                else
                {
                    newSelStart = selStart + selLength + symbol.Length + post.Length;
                }
                return text;
            }
        }

        /// <summary>
        /// Puts opening and closing markers on lines of their own around the selected lines. It
        /// overrides Process, so the trailing-space trimming of the base class does not apply.
        /// </summary>
        public class SelBlockFormatSpec : FormatSpec
        {
            private readonly string _markdownPost;
            private readonly string _textilePost;

            public SelBlockFormatSpec(string markdown, string markdownPost, string textile, string textilePost) : base(markdown, textile)
            {
                _markdownPost = markdownPost;
                _textilePost = textilePost;
            }

            public override string Process(TypeOfRichText typeOfRichText, string text, int selStart, int selLength,
                int selLineStart, int selLineEnd, string arg, out int newSelStart)
            {
                var symbol = GetSymbol(typeOfRichText);
                var post = typeOfRichText == TypeOfRichText.Markdown ? _markdownPost : _textilePost;
                var lines = text.Split(new[] {Environment.NewLine}, StringSplitOptions.None).ToList();
                // Inserts the closing line after selLineEnd before inserting the opening line, so
                // the opening insert does not shift the index used for the closing one.
                lines.Insert(selLineEnd + 1, post);
                lines.Insert(selLineStart, symbol);
                // For "code" with the caret at 0, the lines become "~~~", "code", "~~~", and the
                // caret lands at 0+3+2 = 5, the start of "code".
                if (selLength == 0)
                {
                    newSelStart = selStart + symbol.Length + Environment.NewLine.Length;
                }
                else
                {
                    newSelStart = selStart + Environment.NewLine.Length + symbol.Length + selLength + Environment.NewLine.Length + post.Length + 1;
                }
                return string.Join(Environment.NewLine, lines);
            }
        }

        /// <summary>
        /// Rewrites each line from selLineStart to selLineEnd by stripping competing markers and
        /// then prefixing the symbol and a space. It ignores the character selection, and the line
        /// indexes must be valid for the same text, as DoFormatCommand computes them.
        /// </summary>
        public class PrependLineFormatSpec : FormatSpec
        {
            public PrependLineFormatSpec(string markdown, string textile) : base(markdown, textile)
            {
            }

            /// <summary>
            /// Lists the commands whose markers are removed from the start of a line before the new
            /// one is added. Because a command lists itself, applying H2 to "## Title" keeps a
            /// single "## ". When this is null, as for indenting, no cleanup is done.
            /// </summary>
            public FormatCommands[] RemoveOthers { get; set; }

            public override string Process(TypeOfRichText typeOfRichText, string text, int selStart, int selLength, int selLineStart, int selLineEnd, string arg, out int newSelStart)
            {
                return ProcessLinesBlock(typeOfRichText, text, selLineStart, selLineEnd, out newSelStart);
            }

            protected string ProcessLinesBlock(TypeOfRichText typeOfRichText, string text, int selLineStart, int selLineEnd, out int newSelStart)
            {
                var symbol = GetSymbol(typeOfRichText);
                var parsedText = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                for (var line = selLineStart; line <= selLineEnd; line++)
                {
                    var strLine = parsedText[line];
                    strLine = CleanupLine(typeOfRichText, strLine);
                    strLine = ProcessLine(symbol, strLine);
                    parsedText[line] = strLine;
                }
                // Places the caret at the end of the last processed line. For lines ["ab", "##
                // cd"] and selLineEnd 1, that is 2+5+1*2 = 9.
                newSelStart = parsedText.Take(selLineEnd + 1).Sum(x => x.Length) + (selLineEnd * Environment.NewLine.Length);
                return string.Join(Environment.NewLine, parsedText);
            }

            protected virtual string ProcessLine(string symbol, string line)
            {
                return line.Insert(0, symbol + " ");
            }

            private string CleanupLine(TypeOfRichText typeOfRichText, string line)
            {
                if (RemoveOthers != null)
                {
                    // Checks markers longest first and against the already-trimmed line. For
                    // Markdown H2 on "# Title", "###" and "##" do not match, "# " is removed, and
                    // ProcessLine then gives "## Title".
                    foreach (var removeOther in RemoveOthers.Select(x => FormatSpec.Specs[x].GetSymbol(typeOfRichText)).OrderByDescending(x => x.Length))
                    {
                        if (line.StartsWith(removeOther + " "))
                        {
                            line = line.Substring(removeOther.Length + 1);
                        }
                        else if (line.StartsWith(removeOther) && !line.StartsWith(removeOther + removeOther))
                        {
                            line = line.Substring(removeOther.Length);
                        }
                    }
                }
                return line;
            }
        }

        /// <summary>
        /// Adds or removes one quote level per line. There is no RemoveOthers, so no cleanup
        /// happens before ProcessLine.
        /// </summary>
        public class IndentFormatSpec : PrependLineFormatSpec
        {
            public IndentFormatSpec(string markdown, string textile) : base(markdown, textile)
            {
            }

            public bool Unindent { get; set; }

            protected override string ProcessLine(string symbol, string line)
            {
                // Unindent removes one marker and its space if present: ">> a" becomes "> a", and
                // "> a" becomes "a". A line without a marker is unchanged.
                if (Unindent)
                {
                    if (line.StartsWith(symbol + " "))
                    {
                        return line.Substring(symbol.Length + 1);
                    }
                    if (line.StartsWith(symbol))
                    {
                        return line.Substring(symbol.Length);
                    }
                    return line;
                }
                // A line that is already quoted gets another marker with no space ("> a" becomes
                // ">> a"); otherwise the base adds "> ".
                if (line.StartsWith(symbol))
                {
                    return line.Insert(0, symbol);
                }
                return base.ProcessLine(symbol, line);
            }
        }

        /// <summary>
        /// Removes the indent, font, paragraph, hyperlink and bookmark commands from the context
        /// menu. Links are copied with ToList first so they can be removed while iterating, and
        /// items that are not rich edit menu items stay.
        /// </summary>
        private void richEditControl_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            foreach (var item in e.Menu.ItemLinks.OfType<BarItemLink>().ToList())
            {
                var richMenuItem = item.Item as RichEditMenuItem;
                if (richMenuItem != null)
                {
                    var commandId = (richMenuItem.Command as RichEditUICommand).CommandId;
                    if (commandId == RichEditCommandId.DecreaseIndent ||
                        commandId == RichEditCommandId.IncreaseIndent ||
                        commandId == RichEditCommandId.ShowFontForm ||
                        commandId == RichEditCommandId.ShowHyperlinkForm ||
                        commandId == RichEditCommandId.ShowParagraphForm ||
                        commandId == RichEditCommandId.CreateBookmark ||
                        commandId == RichEditCommandId.CreateHyperlink)
                    {
                        e.Menu.ItemLinks.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens unless FileDropped is set and CanExecute returns true. Each name
        /// returned in AddedFileNames is inserted as picture markup in turn; since each insertion
        /// leaves the caret after its text, the next one follows it.
        /// </summary>
        private void richEditControl_Drop(object sender, System.Windows.DragEventArgs e)
        {
            var args = new FileDropEventArgs {DragEventArgs = e};
            if (FileDropped != null)
            {
                if (FileDropped.CanExecute(args))
                {
                    FileDropped.Execute(args);
                    if (args.AddedFileNames != null)
                    {
                        foreach (var addedFileName in args.AddedFileNames)
                        {
                            DoFormatCommand(FormatCommands.InsertPicture, addedFileName);
                        }
                    }
                }
            }
        }
    }
}
