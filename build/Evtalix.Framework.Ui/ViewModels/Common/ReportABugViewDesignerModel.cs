/*
 * Builds a ReportABugViewModel through its protected parameterless constructor and fills only
 * Message with a fixed multi-line sample report. No mail service is injected and Email stays null,
 * so this instance can show the bug-report text but cannot send it. Nothing else in the type sets
 * state, so every other property keeps its default.
 */
namespace Evtalix.Framework.Ui.ViewModels.Common
{
	/// <summary>
	/// Represnets a designer model for <see cref="ReportABugViewModel"/>.
	/// </summary>
	public class ReportABugViewDesignerModel : ReportABugViewModel
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of <see cref="ReportABugViewDesignerModel" />.
		/// </summary>
		public ReportABugViewDesignerModel()
		{
			// The parameterless base constructor leaves Message null, so it is set here. If the
			// base OnInitialize later runs on this instance, it replaces this text with the body
			// built from Exception. SendCommand also requires a non-null Email, which stays null
			// here, so sending stays disabled.
			this.Message = "Hello,\r\n\r\n" +
					"Steps for reproduce:\r\n\r\n" +
					"This report also contains technical information about the state of the application.\r\n\r\n" +
					"Environment:\r\n" +
					"Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown Version: 1.0.2.1938\r\n" +
					"OS Version: Microsoft Windows NT 6.1.7601 Service Pack 1\r\n" +
					"QuickBooks: QB not installed Unknown\r\n" +
					"Easy Projects URL: http://workspace.example/demo\r\n";
		}

		#endregion
	}
}
