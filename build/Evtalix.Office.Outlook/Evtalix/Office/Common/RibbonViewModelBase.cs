using Evtalix.Framework;
using Caliburn.Micro;
using Microsoft.Office.Core;
using NLog;
using System;
using System.Runtime.InteropServices;
using Evtalix.Framework.Licensing;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Framework.Core;
using Evtalix.Framework.Events;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Events;

namespace Evtalix.Office.Common
{
	/// <summary>
	/// Represents a base class for implementing <see cref="IRibbonViewModel"></see>.
	/// </summary>
	[ComVisible(true)]
	public abstract class RibbonViewModelBase : IRibbonViewModel
	{
		#region Protected fields

		/// <summary>
		/// Log calls go nowhere unless this is replaced. It is static, so one assignment affects
		/// every derived view model.
		/// </summary>
		protected static Logger _logger = LogManager.CreateNullLogger();

		#endregion

		#region Private fields

		private IRibbonUI _ribbonUi;
		/// <summary>
		/// Null until the first getTabLabel with product info, so the version check runs at most
		/// once per instance.
		/// </summary>
		private bool? _isOl2013;
		private bool _isOl2010;
		#endregion

		#region Public properties

		public IEventAggregator EventAggregator { get; set; }

		#endregion

		#region IRibbonViewModel implementation

		/// <summary>
		/// Gets the IRibbonUI associated with the "current" Ribbon ( e.g. the ExplorerRibbon).
		/// </summary>
		public IRibbonUI RibbonUi
		{
			get { return _ribbonUi; }
		}

		static RibbonViewModelBase()
		{
			EvtalixOutlookAddinBase.WriteTimingLogWithMs("static RibbonViewModelBase() -->");
		}

		public void OpenAbout(IRibbonControl sender)
		{
			EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.About);

			PublishEvent(new ShowAboutEvent());
		}

		public void ReportBug(IRibbonControl sender)
		{
			EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ReportABug);

			PublishEvent(new ReportABugRequest());
		}

		public void KnowledgeBase(IRibbonControl sender)
		{
			EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.KnowledgeBase);

			PublishEvent(new ShowPageEvent() { Link = ProductLinks.KnowledgeBase });
		}

		public void SuggestAFeature(IRibbonControl sender)
		{
			EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.SuggestAFeature);

			PublishEvent(new SuggestAFeatureRequest());
		}

		/// <summary>
		/// Nothing is published while EventAggregator is unset, so the ribbon actions then only
		/// record telemetry. The event is queued to the UI thread without waiting for handlers.
		/// </summary>
		protected void PublishEvent(object ev)
		{
			_logger.DoWithReport(() =>
			{
				var handler = EventAggregator;
				if (handler == null)
				{
					return;
				}

				handler.BeginPublishOnUIThread(ev);
			}, "PublishEvent");
		}

		public void InvalidateFolderContextMenu()
		{
			// RibbonUi is null until Ribbon_Load. Errors from Invalidate go to telemetry and are
			// not rethrown; Telemetry itself may be null.
			if (RibbonUi != null)
			{
				try
				{
					RibbonUi.Invalidate();
				}
				catch (Exception ex)
				{
					EvtalixApplication.Telemetry?.TrackUnhandledException(ex);
				}
			}
		}

		/// <summary>
		/// Called by the system at the load-time of the Ribbon Control.
		/// </summary>
		/// <param name="ribbonUi"></param>
		public void Ribbon_Load(IRibbonUI ribbonUi)
		{
			EvtalixOutlookAddinBase.WriteTimingLogWithMs($"Ribbon_Load  -->");
			_ribbonUi = ribbonUi;
			EvtalixOutlookAddinBase.WriteTimingLogWithMs($"Ribbon_Load  <--");
		}

		/// <summary>
		/// Called by the System to obtain the Ribbon Tab label.
		/// </summary>
		/// <param name="ribbon"></param>
		/// <returns>The ribbon tab label</returns>
		public string getTabLabel(IRibbonControl ribbon)
		{
			// Without product info, the title is returned as is, with no version detection or
			// upper-casing.
			if (ProductInfo.Current == null)
			{
				EvtalixOutlookAddinBase.WriteTimingLogWithMs($"getTabLabel ProductInfo.Current == null  <--");

				return GetTabTitle();
			}

			return _logger.DoAndHandleAsCriticalException(() =>
			{
				var text = GetTabTitle();
				if (!_isOl2013.HasValue)
				{
					// Context is late-bound through dynamic. Its Application is cast to the
					// Outlook Application only to test the version.
					var explorer = (Microsoft.Office.Interop.Outlook.Application)((dynamic)ribbon.Context).Application;
					_isOl2013 = explorer.IsOutlook2013();
					_isOl2010 = explorer.IsOutlook2010();
				}

				// On Outlook 2013 the tab label is upper-cased, for example "Time" becomes "TIME".
				if (_isOl2013 != null && _isOl2013.Value)
				{
					text = text.ToUpper();
				}

				return text;
			}, "getTabLabel", false, false);
		}

		/// <summary>
		/// Called by the System to obtain the Ribbon Control label.
		/// </summary>
		/// <param name="control"></param>
		/// <returns>The ribbon control label</returns>
		/// <see cref="GetLabelText"/>
		public string getLabel(IRibbonControl control)
		{
			return GetLabelText(control.Id, control.Tag);
		}

		/// <summary>
		/// Called by the System to obtain the Ribbon Control supertip.
		/// </summary>
		/// <param name="control"></param>
		/// <returns>The ribbon control supertip</returns>
		/// <see cref="GetLabelText"/>
		public string getSupertip(IRibbonControl control)
		{
			// Supertip text is looked up under the control id plus "_supertip", so "btnAbout"
			// gives "btnAbout_supertip".
			return GetLabelText(control.Id + "_supertip", control.Tag);
		}

		public abstract string GetTabTitle();

		public abstract string GetCustomUI(string RibbonID);

		public abstract string GetLabelText(string LabelID, string tag = null);

		#endregion
	}
}
