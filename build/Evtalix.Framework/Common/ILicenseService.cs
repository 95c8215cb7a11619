using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Evtalix.Framework.Core;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// The licence this copy runs under; raises PropertyChanged when it changes.
    /// </summary>
    public interface ILicenseService : INotifyPropertyChanged
    {
        ExtraLicense License { get; }

        Task Activate(string serialNumber);

        void Deactivate();

        Task GetTrialLicense();

        Task UpdateFromServer();

        bool ShouldAutoActivation(AccountInfo accountInfo);

        Uri GetClientPortalWebUrl();
    }
}
