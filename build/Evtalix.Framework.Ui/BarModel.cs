using System;
using Caliburn.Micro;

namespace Evtalix.Framework.Ui
{
    /// <summary>
    /// One bar of a BarViewModel: its commands, and whether it is the main menu and takes a whole
    /// row.
    /// </summary>
    public class BarModel
    {
        public bool IsMainMenu { get; set; }

        public bool UseWholeRowBool { get; set; }

        public BindableCollection<BarCommand> Commands { get; set; } = new BindableCollection<BarCommand>();
    }

    /// <summary>
    /// A button of a bar: the command with its caption, tool tip and image.
    /// </summary>
    public class BarCommand : DelegateCommand
    {
        public BarCommand(Action func) : base(func)
        {
        }

        public BarCommand(Action func, Func<bool> canExecute) : base(func, canExecute)
        {
        }

        public string Content { get; set; }

        public string ToolTip { get; set; }

        public string Glyph { get; set; }

        /// <summary>Shown at the far (right) end of its bar.</summary>
        public bool AlignFar { get; set; }
    }

    /// <summary>A bar button with a drop-down menu.</summary>
    public class BarSplitMenuCommand : BarCommand
    {
        public BarSplitMenuCommand(Action func) : base(func)
        {
        }
    }

    /// <summary>A text shown in a bar.</summary>
    public class BarText : BarCommand
    {
        public BarText(Action func) : base(func)
        {
        }
    }

    /// <summary>A check box in a bar.</summary>
    public class BarCheckBox : BarCommand
    {
        public BarCheckBox(Action func) : base(func)
        {
        }
    }

    /// <summary>A combo box in a bar.</summary>
    public class BarComboBox : BarCommand
    {
        public BarComboBox(Action func) : base(func)
        {
        }
    }
}
