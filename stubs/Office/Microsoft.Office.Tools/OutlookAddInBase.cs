// Stand-in for the VSTO runtime (Microsoft.Office.Tools.Outlook): the base of an Outlook add-in and the factory
// handed to it. Outlook builds the add-in with a service provider that serves its Application, then loads it
// (Load: Initialize, then the Startup event), asks it for its ribbon by the interface's id (the add-in as an
// IServiceProvider) and raises Shutdown when it closes (Unload).
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools.Outlook
{
	public class OutlookAddInBase : IServiceProvider
	{
		protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
		{
			Application = serviceProvider?.GetService(typeof(Microsoft.Office.Interop.Outlook.Application)) as Microsoft.Office.Interop.Outlook.Application;
		}

		/// <summary>The Outlook the add-in was loaded into.</summary>
		public Microsoft.Office.Interop.Outlook.Application Application { get; }

		public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

		public event EventHandler Startup;

		public event EventHandler Shutdown;

		/// <summary>Outlook's part when it loads the add-in.</summary>
		public void Load()
		{
			Initialize();
			Startup?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Outlook's part when it closes.</summary>
		public void Unload() => Shutdown?.Invoke(this, EventArgs.Empty);

		/// <summary>Outlook's part when it asks the add-in for a service (its ribbon: IRibbonExtensibility).</summary>
		object IServiceProvider.GetService(Type serviceType) => RequestService(serviceType.GUID);

		/// <summary>Runs before Startup; the add-in's generated part hooks in here.</summary>
		protected virtual void Initialize() { }

		protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

		protected virtual IRibbonExtension[] CreateRibbonObjects() => new IRibbonExtension[0];

		/// <summary>Office asks for the ribbon by the IRibbonExtensibility interface id.</summary>
		protected virtual object RequestService(Guid serviceGuid) => serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;

		protected virtual object RequestComAddInAutomationService() => null;
	}

	public class Factory
	{
		private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

		public RibbonFactory GetRibbonFactory() => _ribbonFactory;
	}
}
