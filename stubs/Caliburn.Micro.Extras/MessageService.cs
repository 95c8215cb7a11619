// Stand-in for Caliburn.Micro.Extras: IMessageService and MessageService, a message box shown on the UI thread.
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro.Extras
{
    // The values are those of WPF's MessageBoxButton, MessageBoxImage and MessageBoxResult.
    public enum MessageButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64
    }

    public enum MessageResult
    {
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public interface IMessageService
    {
        MessageResult Show(string text, string caption, MessageButton button, MessageImage icon);

        Task<MessageResult> ShowAsync(string text, string caption, MessageButton button, MessageImage icon);
    }

    /// <summary>Asks the user with a message box; a box closed without a choice counts as Cancel.</summary>
    public class MessageService : IMessageService
    {
        public MessageResult Show(string text, string caption, MessageButton button, MessageImage icon)
        {
            var result = MessageBoxResult.None;
            PlatformProvider.Current.OnUIThread(() => result = MessageBox.Show(text, caption, (MessageBoxButton)button, (MessageBoxImage)icon));
            return result == MessageBoxResult.None ? MessageResult.Cancel : (MessageResult)result;
        }

        /// <summary>Queues the box on the UI thread; the task ends with the user's choice.</summary>
        public Task<MessageResult> ShowAsync(string text, string caption, MessageButton button, MessageImage icon)
        {
            var completion = new TaskCompletionSource<MessageResult>();
            PlatformProvider.Current.BeginOnUIThread(() =>
            {
                try
                {
                    completion.SetResult(Show(text, caption, button, icon));
                }
                catch (System.Exception e)
                {
                    completion.SetException(e);
                }
            });
            return completion.Task;
        }
    }
}
