using System.ComponentModel;
using System.Threading.Tasks;

namespace Evtalix.Framework.Ui.ViewModels
{
    /// <summary>
    /// A tab of the settings window: shown in TabOrder, saved when it has changes, reset to its
    /// defaults on request.
    /// </summary>
    public interface ISettingsTabViewModel : INotifyPropertyChanged
    {
        int TabOrder { get; }

        bool IsChangedSettings { get; }

        void Reset();

        Task SubmitModelAsync();
    }
}
