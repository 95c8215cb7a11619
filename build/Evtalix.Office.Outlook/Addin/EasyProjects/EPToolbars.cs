/*
 * Fills the two popup menus of an Outlook command-bar toolbar by overriding two hooks of the
 * Toolbars base, each adding Project, Task, Issue and Request buttons. Buttons in the New popup
 * call the ribbon view model's CreateNew methods, and buttons in the Convert Into EP popup call
 * its CopyNew methods. Every call passes null.
 */
using Evtalix.Office.Outlook.Ui;
using Autofac;
using Microsoft.Office.Core;

namespace Evtalix.Office.Outlook.Addin.EasyProjects
{
    public class EPToolbars : Toolbars
    {
        public EPToolbars(ServiceRibbonViewModelBase ribbonViewModel,
            Framework.Licensing.IProductInfo productInfo)
            : base(ribbonViewModel, productInfo)
        {
            // Keeps the view model so the button lambdas, which run later on a click, can reach
            // it. The base also receives it.
            _ribbonViewModel = ribbonViewModel;
        }

        protected override void FillNewActivityPopup(CommandBarPopup newActivityPopup)
        {
            newActivityPopup.Caption = "New";

            AddButton(newActivityPopup,
                "Project",
                721,
                () => _ribbonViewModel.CreateNewProject(null));


            // Task is the only button given beginGroup, in both popups, so the two menus are laid
            // out alike.
            AddButton(newActivityPopup,
                "Task",
                1997,
                () => _ribbonViewModel.CreateNewTask(null),
                beginGroup: true);

            AddButton(newActivityPopup,
                "Issue",
                329,
                () => _ribbonViewModel.CreateNewIssue(null));

            AddButton(newActivityPopup,
                "Request",
                2985,
                () => _ribbonViewModel.CreateNewRequest(null));
        }

        protected override void FillConvertItemPopup(CommandBarPopup convertIntoPopup)
        {
            convertIntoPopup.Caption = "Convert Into EP";

            // Unlike the New popup, these buttons set the icon-and-caption style explicitly. Each
            // kind reuses the same number as its New entry.
            AddButton(convertIntoPopup,
                "Project",
                721,
                () => _ribbonViewModel.CopyNewProject(null),
                style: MsoButtonStyle.msoButtonIconAndCaption);

            AddButton(convertIntoPopup,
                "Task",
                1997,
                () => _ribbonViewModel.CopyNewTask(null),
                beginGroup: true,
                style: MsoButtonStyle.msoButtonIconAndCaption);

            AddButton(convertIntoPopup,
                "Issue",
                329,
                () => _ribbonViewModel.CopyNewIssue(null),
                style: MsoButtonStyle.msoButtonIconAndCaption);

            AddButton(convertIntoPopup,
                "Request",
                2985,
                () => _ribbonViewModel.CopyNewRequest(null),
                style: MsoButtonStyle.msoButtonIconAndCaption);

        }
    }
}
