// Stand-in for the VSTO deployment contract (Microsoft.VisualStudio.Tools.Applications.Deployment): the action
// an installer runs after it has put the add-in in place, with what it did.
namespace Microsoft.VisualStudio.Tools.Applications.Deployment
{
	public enum AddInInstallationStatus { MsiInstallSucceeded, ClickOnceInstallSucceeded }

	public class AddInPostDeploymentActionArgs
	{
		public AddInPostDeploymentActionArgs(string addInPath, AddInInstallationStatus installationStatus)
		{
			AddInPath = addInPath;
			InstallationStatus = installationStatus;
		}

		public string AddInPath { get; }
		public AddInInstallationStatus InstallationStatus { get; }
	}

	public interface IAddInPostDeploymentAction
	{
		void Execute(AddInPostDeploymentActionArgs args);
	}
}
