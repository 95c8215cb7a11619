/*
 * Runs as a VSTO post-deployment action after the add-in is installed, but only when an MSI or
 * ClickOnce installation succeeded. It sets up logging and looks up an MSI product by a fixed
 * GUID. If a product code is found, it launches msiexec to uninstall it. Any exception in that
 * step is logged as a warning, and it does not stop the final call to UpdateClickOnceAppIcon with
 * the add-in path.
 */
using System;
using System.Diagnostics;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Microsoft.VisualStudio.Tools.Applications.Deployment;
using NLog;

namespace Evtalix.Office.Outlook.Addin
{
    public class AddinInstaller : IAddInPostDeploymentAction
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public static void UpdateClickOnceAppIcon(string basePath)
        {
        }

        public void Execute(AddInPostDeploymentActionArgs args)
        {
            if (args.InstallationStatus == AddInInstallationStatus.MsiInstallSucceeded ||
                args.InstallationStatus == AddInInstallationStatus.ClickOnceInstallSucceeded)
            {
                try
                {
                    // Logging is configured first so that the debug and warning messages below
                    // have a target during installation.
                    LogManager.Configuration = NLogBootstrapper.GetDefaultConfiguration("EasyProjects Addin");
                    var productCode = RegistryHelper.GetProductCode(Guid.Parse("{E43639E5-19AC-47EF-BDAD-3DD4AA028E5C}"));
                    if (productCode.HasValue)
                    {
                        _logger.Debug("Msi product code found.");
                        // "/x" asks msiexec to uninstall, the "B" format writes the GUID in
                        // braces, and "/qb" runs it with a basic UI and no prompts.
                        var p = Process.Start("msiexec.exe", "/x " + productCode.Value.ToString("B") + " /qb");
                        p.WaitForExit(60);
                    }
                }
                catch (Exception e)
                {
                    _logger.Warn(e, "An error while uninstalling old product");
                }

                UpdateClickOnceAppIcon(args.AddInPath);
            }
        }
    }

}
