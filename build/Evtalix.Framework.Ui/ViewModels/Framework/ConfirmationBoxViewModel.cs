/*
 * Backs a confirmation dialog. The constructor fills Title and Message from UiResx resource
 * strings, and initialization copies Title into DisplayName. Ok closes it through TryClose with
 * true, and Cancel with false.
 */
using System;
using System.ComponentModel;

using Evtalix.Resrces;

namespace Evtalix.Framework.Ui.ViewModels.Framework
{
    public class ConfirmationBoxViewModel : ViewModelBase
    {
        private string m_Title;
        private string m_Message;
        public string Title
        {
            get { return m_Title; }
            // Because the comparison is ordinal, a value that differs only in case still counts as
            // a change and raises PropertyChanged.
            set
            {
                if (string.Equals(m_Title, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_Title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public string Message
        {
            get { return m_Message; }
            set
            {
                if (string.Equals(m_Message, value, StringComparison.Ordinal))
                {
                    return;
                }
                m_Message = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        public ConfirmationBoxViewModel()
        {
            Title = UiResx.ConfirmationBox_Default_Confirm_Title;
            Message = UiResx.ConfirmationBox_Default_Confirm_Message;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // DisplayName is copied from Title only once, here, so a Title assigned after
            // initialization does not reach DisplayName.
            DisplayName = Title;
        }

        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }
    }
}
