// Stand-in for the DevExpress spell checker: culture, checking mode, ignore list and dictionaries, with the culture
// and mode kept in an XML file. A RichEditControl given a checker turns WPF's own spell checking on for its culture.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.Linq;
using DevExpress.XtraSpellChecker;

namespace DevExpress.XtraSpellChecker
{
    public interface ISpellChecker { }

    public enum SpellCheckMode { OnDemand, AsYouType }

    public enum SpellingFormType { Outlook }

    public enum SpellCheckOperation { Ignore, IgnoreAll }

    /// <summary>A Hunspell word list; WPF checks spelling with the system's dictionaries, so only its path is kept.</summary>
    public class HunspellDictionary
    {
        public HunspellDictionary(string dictionaryPath, string grammarPath, CultureInfo culture) => DictionaryPath = dictionaryPath;

        public string DictionaryPath { get; }
    }
}

namespace DevExpress.XtraSpellChecker.Native
{
    /// <summary>Which spell check controller serves which editor type.</summary>
    public class SpellCheckTextControllersManager
    {
        private readonly Dictionary<Type, Type> _controllers = new Dictionary<Type, Type>();

        public static SpellCheckTextControllersManager Default { get; } = new SpellCheckTextControllersManager();

        public void RegisterClass(Type editorType, Type controllerType) => _controllers[editorType] = controllerType;
    }
}

namespace DevExpress.Xpf.SpellChecker
{
    public class AfterCheckWordEventArgs : EventArgs
    {
        public AfterCheckWordEventArgs(SpellCheckOperation operation, string originalWord)
        {
            Operation = operation;
            OriginalWord = originalWord;
        }

        public SpellCheckOperation Operation { get; }

        public string OriginalWord { get; }
    }

    public class SpellCheckerUnhandledExceptionEventArgs : EventArgs
    {
        public SpellCheckerUnhandledExceptionEventArgs(Exception exception) => Exception = exception;

        public Exception Exception { get; }
    }

    /// <summary>The spelling options; the stand-in has none to change.</summary>
    public class SpellingOptions
    {
        public event EventHandler OptionChanged;
    }

    public class SpellChecker : ISpellChecker
    {
        private CultureInfo _culture = CultureInfo.CurrentCulture;
        private SpellCheckMode _mode = SpellCheckMode.AsYouType;

        public SpellChecker() => IgnoreList.CollectionChanged += (s, e) => Changed?.Invoke();

        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                if (Equals(_culture, value)) return;
                _culture = value;
                CultureChanged?.Invoke(this, EventArgs.Empty);
                Changed?.Invoke();
            }
        }

        public SpellCheckMode SpellCheckMode
        {
            get => _mode;
            set
            {
                if (_mode == value) return;
                _mode = value;
                SpellCheckModeChanged?.Invoke(this, EventArgs.Empty);
                Changed?.Invoke();
            }
        }

        public SpellingFormType SpellingFormType { get; set; }

        public List<HunspellDictionary> Dictionaries { get; } = new List<HunspellDictionary>();

        public ObservableCollection<string> IgnoreList { get; } = new ObservableCollection<string>();

        public SpellingOptions OptionsSpelling { get; } = new SpellingOptions();

        public event EventHandler CultureChanged;

        public event EventHandler SpellCheckModeChanged;

        /// <summary>Raised when the user ignores a misspelled word in an editor.</summary>
        public event EventHandler<AfterCheckWordEventArgs> AfterCheckWord;

        /// <summary>Raised when an editor cannot apply this checker's settings.</summary>
        public event EventHandler<SpellCheckerUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Culture, mode or ignore list changed; editors using the checker apply it again.</summary>
        internal event Action Changed;

        public void SaveToXML(string fileName) => new XElement("SpellChecker",
            new XAttribute("Culture", Culture.Name), new XAttribute("SpellCheckMode", SpellCheckMode)).Save(fileName);

        public void RestoreFromXML(string fileName)
        {
            var options = XElement.Load(fileName);
            Culture = CultureInfo.GetCultureInfo((string)options.Attribute("Culture"));
            SpellCheckMode = (SpellCheckMode)Enum.Parse(typeof(SpellCheckMode), (string)options.Attribute("SpellCheckMode"));
        }

        internal void OnAfterCheckWord(SpellCheckOperation operation, string word) => AfterCheckWord?.Invoke(this, new AfterCheckWordEventArgs(operation, word));

        internal void OnUnhandledException(Exception exception) => UnhandledException?.Invoke(this, new SpellCheckerUnhandledExceptionEventArgs(exception));
    }
}
