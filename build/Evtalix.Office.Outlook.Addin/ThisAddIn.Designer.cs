using System;
using System.Collections.Generic;
using Evtalix.Office.Common;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace Evtalix.Office.Outlook.Addin
{
    /// <summary>
    /// The part of the add-in class that VSTO generates: Outlook builds it with the VSTO factory
    /// and a service provider that serves its Application, then runs Initialize and raises
    /// Startup.
    /// </summary>
    public sealed partial class ThisAddIn : EvtalixOutlookAddinBase
    {
        private readonly Factory _factory;

        public ThisAddIn(Factory factory, IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            _factory = factory;
        }

        /// <summary>
        /// Makes the add-in and its factory reachable through Globals and hooks the start and
        /// shutdown (InternalStartup) before Outlook raises Startup.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Globals.Factory = _factory;
            Globals.ThisAddIn = this;
            InternalStartup();
        }

        /// <summary>
        /// The add-in's Outlook form regions (Globals.FormRegions): it declares none, its task
        /// window is the linked-task pane.
        /// </summary>
        internal IList<object> GetFormRegions()
        {
            return new List<object>();
        }
    }

    internal sealed partial class Globals
    {
        private static ThisAddIn _ThisAddIn;

        private static ThisRibbonCollection _ThisRibbonCollection;

        private static ThisFormRegionCollection _ThisFormRegionCollection;
    }

    /// <summary>
    /// The designer ribbons of the add-in (Globals.Ribbons): none, its ribbon is the XML of
    /// EasyProjectsRibbonViewModel.
    /// </summary>
    internal sealed partial class ThisRibbonCollection
    {
        internal ThisRibbonCollection(RibbonFactory factory)
        {
        }
    }

    /// <summary>
    /// The form regions of the add-in (Globals.FormRegions).
    /// </summary>
    internal sealed partial class ThisFormRegionCollection : List<object>
    {
        internal ThisFormRegionCollection(IList<object> formRegions)
            : base(formRegions)
        {
        }
    }
}
