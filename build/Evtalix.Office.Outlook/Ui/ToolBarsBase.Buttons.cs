using System;
using Evtalix.Framework.Ui;
using Microsoft.Office.Core;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class Toolbars
    {
        /// <summary>
        /// The ribbon view model whose callbacks the buttons run, so the toolbars do what the ribbon
        /// does.
        /// </summary>
        protected ServiceRibbonViewModelBase _ribbonViewModel;

        /// <summary>
        /// Adds a button to a command bar or popup (parent) that runs action when clicked. The
        /// button is kept in _eventSenders, so its click event stays hooked while the toolbar lives.
        /// </summary>
        protected void AddButton(dynamic parent, string caption, int faceId, Action action,
            bool beginGroup = false, MsoButtonStyle style = MsoButtonStyle.msoButtonAutomatic)
        {
            dynamic button = parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = caption;
            button.FaceId = faceId;
            button.Style = style;
            button.BeginGroup = beginGroup;
            button.Click += new _CommandBarButtonEvents_ClickEventHandler(
                (CommandBarButton ctrl, ref bool cancelDefault) => _logger.DoWithReport(action, caption));
            _eventSenders.Add(button);
        }
    }
}
