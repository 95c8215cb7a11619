// Stand-in for Caliburn.Micro.Extras: the file dialog services (IOpenFileService, ISaveFileSerivce as the project spells it).
using Microsoft.Win32;

namespace Caliburn.Micro.Extras
{
    public interface IOpenFileService
    {
        /// <summary>The dialog's filter, pairs of text and pattern separated by '|'.</summary>
        string Filter { get; set; }

        /// <summary>Whether more than one file may be chosen.</summary>
        bool IsMultiSelect { get; set; }

        /// <summary>The files chosen by the last successful DetermineFile (full paths).</summary>
        string[] FileNames { get; }

        /// <summary>Asks the user for the files to open; false when the user cancels.</summary>
        bool DetermineFile();
    }

    /// <summary>Shows an open dialog on the UI thread.</summary>
    public class OpenFileService : IOpenFileService
    {
        public string Filter { get; set; }

        public bool IsMultiSelect { get; set; }

        public string[] FileNames { get; private set; } = new string[0];

        public bool DetermineFile()
        {
            var chosen = false;
            PlatformProvider.Current.OnUIThread(() =>
            {
                var dialog = new OpenFileDialog { Filter = Filter, Multiselect = IsMultiSelect };
                chosen = dialog.ShowDialog() == true;
                if (chosen)
                    FileNames = dialog.FileNames;
            });
            return chosen;
        }
    }

    public interface ISaveFileSerivce
    {
        /// <summary>The dialog's filter, pairs of text and pattern separated by '|'.</summary>
        string Filter { get; set; }

        /// <summary>The file chosen by the last successful DetermineFile.</summary>
        string SafeFileName { get; }

        /// <summary>Asks the user for a file to save to; false when the user cancels.</summary>
        bool DetermineFile();
    }

    /// <summary>
    /// Shows a save dialog on the UI thread. SafeFileName is the full path of the chosen file, since
    /// the caller writes the export to it.
    /// </summary>
    public class SaveFileService : ISaveFileSerivce
    {
        public string Filter { get; set; }

        public string SafeFileName { get; private set; }

        public bool DetermineFile()
        {
            var chosen = false;
            PlatformProvider.Current.OnUIThread(() =>
            {
                var dialog = new SaveFileDialog { Filter = Filter };
                chosen = dialog.ShowDialog() == true;
                if (chosen)
                    SafeFileName = dialog.FileName;
            });
            return chosen;
        }
    }
}
