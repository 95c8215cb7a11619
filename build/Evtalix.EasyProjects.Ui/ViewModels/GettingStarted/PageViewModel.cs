/*
 * Holds the slide image path and body text for one static wizard page, raising change
 * notifications only when an ordinal comparison finds a different value.
 */
using Evtalix.Framework.Ui;

namespace Evtalix.EasyProjects.Ui.ViewModels.GettingStarted
{
    public class PageViewModel : ViewModelBaseOneActive
    {
        private string _slide;
        private string _content;

        public string Slide
        {
            get => _slide;
            set
            {
                if (string.Equals(_slide, value, System.StringComparison.Ordinal))
                    return;
                _slide = value;
                OnPropertyChanged(nameof(Slide));
            }
        }

        public string Content
        {
            get => _content;
            set
            {
                if(string.Equals(_content, value, System.StringComparison.Ordinal))
                    return;
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }
    }

    /// <summary>
    /// Adds no members. GettingStartedViewModel creates it for the first page, so that page differs
    /// from the others only by its runtime type.
    /// </summary>
    public class WelcomeViewModel : PageViewModel
    {
    }
}
