/*
 * Adds user, session, device and version details to telemetry items before they are sent through
 * Application Insights, and sends the session-start event.
 */
using System;
using Evtalix.Framework;
using Evtalix.Office.Common;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Office.Core;
using Microsoft.VisualBasic.Devices;

namespace Evtalix.Office.Outlook
{
	public class UserSessionInitializer: ITelemetryInitializer
	{
		public UserSessionInitializer()
		{
		}

		/// <summary>
		/// Each call creates a new GUID, so every item passed in gets its own session id. If
		/// reading the screen or memory fails, the error is ignored and the version is still set.
		/// </summary>
		public void Initialize(ITelemetry context)
		{
			context.Context.User.Id = Environment.UserName;
			context.Context.Session.Id = Guid.NewGuid().ToString();
			// adds OS version
			context.Context.Device.OperatingSystem = EvtalixApplication.GetOSVersion();
			
			try
			{
				// get screen and RAM info
				var info = new ComputerInfo();
				context.Context.Device.ScreenResolution = System.Windows.Forms.Screen.PrimaryScreen.Bounds.ToString();
				// Total physical memory is stored in Device.Type as whole megabytes, so 8589934592
				// bytes becomes 8192MB.
				context.Context.Device.Type = $"{info.TotalPhysicalMemory / 1024 / 1024}MB";
			}
			catch (Exception)
			{
			}
			// get version info
			context.Context.Component.Version = EvtalixApplication.GetVersion().ToString();
		}

		/// <summary>
		/// Sends a session-start event through EvtalixApplication.Telemetry.
		/// </summary>
		public static void StartTelemetrySession()
		{
			EvtalixApplication.Telemetry.Track(new Microsoft.ApplicationInsights.DataContracts.SessionStateTelemetry(Microsoft.ApplicationInsights.DataContracts.SessionState.Start));
		}

	}
}
