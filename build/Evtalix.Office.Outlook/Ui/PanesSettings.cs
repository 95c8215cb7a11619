/*
 * Stores the linked task pane settings: whether it is shown, auto-show and auto-hide behaviour,
 * width and dock side. Every setter returns early on an unchanged value, so property-change
 * notifications fire only for real changes. Each DefaultValue attribute carries the same value as
 * its field's initializer.
 */
using Evtalix.Framework;
using Microsoft.Office.Core;
using System.ComponentModel;

namespace Evtalix.Office.Outlook.Ui
{
    public class PanesSettings : NotifyObjectBase
    {
        /// <summary>
        /// False by default, so the pane stays hidden until Open or saved state turns it on.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowLinkedTaskPane { get { return _showLinkedTaskPane; } set { if (_showLinkedTaskPane == value) return; _showLinkedTaskPane = value; NotifyOfPropertyChange(nameof(ShowLinkedTaskPane));} }

        private bool _showLinkedTaskPane = false;

        [DefaultValue(true)]
        public bool AutoShow_TaskPane { get { return _AutoShow_TaskPane; } set { if (_AutoShow_TaskPane == value) return; _AutoShow_TaskPane = value; NotifyOfPropertyChange(nameof(AutoShow_TaskPane)); } }
        private bool _AutoShow_TaskPane = true;


        [DefaultValue(true)]
        public bool AutoHide { get { return _AutoHide; } set { if (_AutoHide == value) return; _AutoHide = value; NotifyOfPropertyChange(nameof(AutoHide)); } }
        private bool _AutoHide = true;

        [DefaultValue(500)]
        public int Pane_Width { get { return _Pane_Width; } set { if (_Pane_Width == value) return; _Pane_Width = value; NotifyOfPropertyChange(nameof(Pane_Width)); } }

        private int _Pane_Width = 500;


        /// <summary>
        /// Docks on the right unless changed.
        /// </summary>
        [DefaultValue(MsoCTPDockPosition.msoCTPDockPositionRight)]
        public MsoCTPDockPosition DockPosition { get { return _DockPosition; } set { if (_DockPosition == value) return; _DockPosition = value; NotifyOfPropertyChange(nameof(DockPosition));} }

        private MsoCTPDockPosition _DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

    }
}
