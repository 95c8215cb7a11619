using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Ui
{
    /// <summary>
    /// What the Redmine ribbon's tagging buttons do to the items a control is for (the selected
    /// ones, or the item of its inspector): a tag, a follow-up flag or a star is an Outlook
    /// category of the item, added once.
    /// </summary>
    public static class OutlookHelper
    {
        /// <summary>
        /// Flags the items for follow-up by whom (Redmine.Or, Redmine.My): the category
        /// "flag: whom".
        /// </summary>
        public static void SetFollowUpFlagForSelectedItem(IRibbonControl control, string whom, string flag)
        {
            AddCategory(Items(control), $"{flag}: {whom}");
        }

        public static void AddTag(IRibbonControl control, string tag)
        {
            AddCategory(Items(control), tag);
        }

        /// <summary>
        /// Tags each item linked to a task ("#id"): an add-in task with its own id, a mail with the
        /// id of the task it is linked to.
        /// </summary>
        public static void AddEasyRedmineIdTag(IRibbonControl control)
        {
            foreach (var item in Items(control))
            {
                int? id = null;
                if (AddinItemsFilter.IsValidItem(item))
                {
                    id = new TaskAdapter((TaskItem)item).TaskId;
                }
                else if (item is MailItem mail)
                {
                    id = MailItemLink.GetLinkedId(mail);
                }

                if (id.IsNotEmptyOrNullId())
                {
                    AddCategory(new[] { item }, $"#{id}");
                }
            }
        }

        /// <summary>
        /// Stars the items with the star of that colour (an Outlook category colour number).
        /// </summary>
        public static void AddColoredStarsAttribute<T>(IEnumerable<T> items, int color)
        {
            AddCategory(items.Cast<object>(), $"Star {color}");
        }

        private static IEnumerable<object> Items(IRibbonControl control)
        {
            switch (control?.Context)
            {
                case Selection selection:
                    return selection.Cast<object>().ToList();
                case Inspector inspector:
                    return new[] { inspector.CurrentItem };
                default:
                    return Enumerable.Empty<object>();
            }
        }

        private static void AddCategory(IEnumerable<object> items, string category)
        {
            foreach (dynamic item in items.Where(x => x is MailItem || x is TaskItem || x is AppointmentItem))
            {
                var categories = ((string)item.Categories ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                if (categories.Contains(category))
                {
                    continue;
                }

                categories.Add(category);
                item.Categories = string.Join(", ", categories);
                item.Save();
            }
        }
    }

    /// <summary>
    /// The names the Redmine ribbon tags with and lays out: whose follow-up a flag is (the
    /// originator's or mine) and the id of its tab.
    /// </summary>
    public static class Redmine
    {
        public const string Or = "Originator";

        public const string My = "Me";

        public const string Label = "Redmine_tab";
    }
}
