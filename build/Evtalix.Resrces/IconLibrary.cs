/*
 * Pairs each icon compiled into the Evtalix.Resrces assembly with two values: a WPF
 * ComponentResourceKey built from IconLibrary's type plus a string id, and a pack URI string
 * naming the image file inside that assembly. Callers use the key for resource lookups such as
 * DynamicResource, StaticResource or FindResource, and use the URI string where an image source is
 * needed directly. The class keeps no state and every member is an expression-bodied getter, so
 * there is no initialization order to respect and nothing to reset. The key and the URI of one
 * icon are tied only by sitting side by side and sharing a base name; neither is computed from the
 * other.
 */
namespace Evtalix.Resrces
{
    using System.Windows;

    /// <summary>
    /// Being static, the class cannot be instantiated or inherited. At runtime its one role besides
    /// the getters is as typeof(IconLibrary), which every key carries as its TypeInTargetAssembly.
    /// WPF uses the assembly of that type to decide whose theme dictionary is searched for a
    /// ComponentResourceKey, so moving this class to another assembly would move where the keys
    /// resolve.
    /// </summary>
    public static class IconLibrary
    {
        /// <summary>
        /// Every key property builds a new ComponentResourceKey on each read. Lookups still work
        /// because ComponentResourceKey compares by value: two keys are equal when their
        /// TypeInTargetAssembly and ResourceId are equal, so a freshly built key with type
        /// IconLibrary and id "addin.logo" matches an entry stored under an equal key. Comparing
        /// two reads with object.ReferenceEquals gives false, so code must not cache or compare
        /// keys by reference.
        /// </summary>
        public static ComponentResourceKey AddinLogo => new ComponentResourceKey(typeof(IconLibrary), "addin.logo");
        public static string AddinLogo_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/addin.logo.png";

        /// <summary>
        /// The resource id is compared with ordinary string equality, so case and punctuation
        /// count: "assignees" and "Assignees" would be two different keys. In the root Icons folder
        /// each id equals the file's base name, here assignees for assignees.gif.
        /// </summary>
        public static ComponentResourceKey Assignees => new ComponentResourceKey(typeof(IconLibrary), "assignees");
        /// <summary>
        /// This and Avatar_Uri point at .gif files while the other root entries use .png or .ico,
        /// so code that loads by URI must not assume one image format from the property name.
        /// </summary>
        public static string Assignees_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/assignees.gif";

        public static ComponentResourceKey Avatar => new ComponentResourceKey(typeof(IconLibrary), "avatar");
        public static string Avatar_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/avatar.gif";

        /// <summary>
        /// The id keeps its capital letter ("Error"), as do Logo, OK and Problem, while most other
        /// ids here are lower case. A key built by hand as new
        /// ComponentResourceKey(typeof(IconLibrary), "error") would not equal this one; reading the
        /// property avoids that mismatch.
        /// </summary>
        public static ComponentResourceKey Error => new ComponentResourceKey(typeof(IconLibrary), "Error");
        public static string Error_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Error.png";

        public static ComponentResourceKey Logo => new ComponentResourceKey(typeof(IconLibrary), "Logo");
        /// <summary>
        /// Logo.ico is the only .ico file referenced here; every other entry points at a .png or
        /// .gif. A caller that expects a single-frame bitmap behind every URI should not assume it
        /// for this entry.
        /// </summary>
        public static string Logo_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Logo.ico";

        /// <summary>
        /// The property is Ok but the id and file are "OK" and OK.png, so the property name never
        /// decides the id. Searching XAML or dictionaries for the text "Ok" finds nothing; the id
        /// "OK" is what must match.
        /// </summary>
        public static ComponentResourceKey Ok => new ComponentResourceKey(typeof(IconLibrary), "OK");
        public static string Ok_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/OK.png";

        public static ComponentResourceKey Problem => new ComponentResourceKey(typeof(IconLibrary), "Problem");
        public static string Problem_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Problem.png";

        /// <summary>
        /// Worked example of the naming split: Windowicon yields the key (IconLibrary,
        /// "windowIcon") and the URI ending Icons/windowIcon.png. The id is camel case while the
        /// property capitalises only its first letter, so ids cannot be derived from property
        /// names.
        /// </summary>
        public static ComponentResourceKey Windowicon => new ComponentResourceKey(typeof(IconLibrary), "windowIcon");
        public static string Windowicon_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/windowIcon.png";

        /// <summary>
        /// Star32 yields the id "Star_32" and the path Icons/Custom/Star_32.png. The size marker
        /// _32 is part of the id itself here, whereas in the Dx folder the size appears only in the
        /// file name and not in the id.
        /// </summary>
        public static ComponentResourceKey Star32 => new ComponentResourceKey(typeof(IconLibrary), "Star_32");
        public static string Star32_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Custom/Star_32.png";

        /// <summary>
        /// Star_half_32 and Star_off_32 share the Custom folder and the _32 ending with Star_32, so
        /// the three ids differ only in their middle segment and each maps to its own file.
        /// </summary>
        public static ComponentResourceKey StarHalf32 => new ComponentResourceKey(typeof(IconLibrary), "Star_half_32");
        public static string StarHalf32_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Custom/Star_half_32.png";

        public static ComponentResourceKey StarOff32 => new ComponentResourceKey(typeof(IconLibrary), "Star_off_32");
        public static string StarOff32_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Custom/Star_off_32.png";

        /// <summary>
        /// From here the Dx folder entries drop the size from the id while the file name keeps
        /// "_32x32": the key "addfile" maps to Icons/Dx/addfile_32x32.png. An id therefore cannot
        /// be turned into a file name by appending ".png"; the matching _Uri property has to be
        /// used.
        /// </summary>
        public static ComponentResourceKey Addfile => new ComponentResourceKey(typeof(IconLibrary), "addfile");
        public static string Addfile_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/addfile_32x32.png";

        public static ComponentResourceKey Additem => new ComponentResourceKey(typeof(IconLibrary), "additem");
        public static string Additem_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/additem_32x32.png";

        /// <summary>
        /// "add", "additem" and "addfile" are three separate keys. Key equality compares whole
        /// strings, so there is no prefix matching and a lookup for "add" never returns the additem
        /// image.
        /// </summary>
        public static ComponentResourceKey Add => new ComponentResourceKey(typeof(IconLibrary), "add");
        public static string Add_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/add_32x32.png";

        public static ComponentResourceKey Apply => new ComponentResourceKey(typeof(IconLibrary), "apply");
        public static string Apply_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/apply_32x32.png";

        public static ComponentResourceKey Article => new ComponentResourceKey(typeof(IconLibrary), "article");
        public static string Article_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/article_32x32.png";

        public static ComponentResourceKey Assigntome => new ComponentResourceKey(typeof(IconLibrary), "assigntome");
        public static string Assigntome_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/assigntome_32x32.png";

        public static ComponentResourceKey Assignto => new ComponentResourceKey(typeof(IconLibrary), "assignto");
        public static string Assignto_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/assignto_32x32.png";

        /// <summary>
        /// "attachment" and "attach" are two distinct ids with two distinct files,
        /// attachment_32x32.png and attach_32x32.png; one being a prefix of the other has no effect
        /// on lookup.
        /// </summary>
        public static ComponentResourceKey Attachment => new ComponentResourceKey(typeof(IconLibrary), "attachment");
        public static string Attachment_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/attachment_32x32.png";

        public static ComponentResourceKey Attach => new ComponentResourceKey(typeof(IconLibrary), "attach");
        public static string Attach_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/attach_32x32.png";

        public static ComponentResourceKey Backward => new ComponentResourceKey(typeof(IconLibrary), "backward");
        public static string Backward_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/backward_32x32.png";

        public static ComponentResourceKey Bugreport => new ComponentResourceKey(typeof(IconLibrary), "bugreport");
        public static string Bugreport_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/bugreport_32x32.png";

        public static ComponentResourceKey Calendar => new ComponentResourceKey(typeof(IconLibrary), "calendar");
        public static string Calendar_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/calendar_32x32.png";

        public static ComponentResourceKey Cancel => new ComponentResourceKey(typeof(IconLibrary), "cancel");
        public static string Cancel_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/cancel_32x32.png";

        public static ComponentResourceKey Chart => new ComponentResourceKey(typeof(IconLibrary), "chart");
        public static string Chart_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/chart_32x32.png";

        /// <summary>
        /// The Dx "close" key and the ModernUi "appbar.close" key are different ids pointing at
        /// different files, so swapping one property for the other changes both the resolved
        /// resource and the image.
        /// </summary>
        public static ComponentResourceKey Close => new ComponentResourceKey(typeof(IconLibrary), "close");
        public static string Close_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/close_32x32.png";

        public static ComponentResourceKey Comment => new ComponentResourceKey(typeof(IconLibrary), "comment");
        public static string Comment_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/comment_32x32.png";

        public static ComponentResourceKey Contact => new ComponentResourceKey(typeof(IconLibrary), "contact");
        public static string Contact_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/contact_32x32.png";

        public static ComponentResourceKey Content => new ComponentResourceKey(typeof(IconLibrary), "content");
        public static string Content_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/content_32x32.png";

        /// <summary>
        /// Inside this class a bare Convert in an expression binds to this property, not to
        /// System.Convert, because member lookup finds the property first. Code added here that
        /// needs the framework type must write System.Convert. The same applies to Task further
        /// down.
        /// </summary>
        public static ComponentResourceKey Convert => new ComponentResourceKey(typeof(IconLibrary), "convert");
        public static string Convert_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/convert_32x32.png";

        public static ComponentResourceKey Copy => new ComponentResourceKey(typeof(IconLibrary), "copy");
        public static string Copy_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/copy_32x32.png";

        public static ComponentResourceKey Customer => new ComponentResourceKey(typeof(IconLibrary), "customer");
        public static string Customer_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/customer_32x32.png";

        public static ComponentResourceKey Customization => new ComponentResourceKey(typeof(IconLibrary), "customization");
        public static string Customization_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/customization_32x32.png";

        public static ComponentResourceKey Cut => new ComponentResourceKey(typeof(IconLibrary), "cut");
        public static string Cut_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/cut_32x32.png";

        /// <summary>
        /// "delete" here and "appbar.delete" in the ModernUi group are unrelated entries; the
        /// "appbar." prefix is what keeps the two ids from being equal.
        /// </summary>
        public static ComponentResourceKey Delete => new ComponentResourceKey(typeof(IconLibrary), "delete");
        public static string Delete_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/delete_32x32.png";

        public static ComponentResourceKey Download => new ComponentResourceKey(typeof(IconLibrary), "download");
        public static string Download_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/download_32x32.png";

        public static ComponentResourceKey Editproject => new ComponentResourceKey(typeof(IconLibrary), "editproject");
        public static string Editproject_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/editproject_32x32.png";

        public static ComponentResourceKey Edittask => new ComponentResourceKey(typeof(IconLibrary), "edittask");
        public static string Edittask_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/edittask_32x32.png";

        public static ComponentResourceKey Edit => new ComponentResourceKey(typeof(IconLibrary), "edit");
        public static string Edit_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/edit_32x32.png";

        public static ComponentResourceKey Employee => new ComponentResourceKey(typeof(IconLibrary), "employee");
        public static string Employee_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/employee_32x32.png";

        public static ComponentResourceKey Exportfile => new ComponentResourceKey(typeof(IconLibrary), "exportfile");
        public static string Exportfile_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/exportfile_32x32.png";

        public static ComponentResourceKey Findbyid => new ComponentResourceKey(typeof(IconLibrary), "findbyid");
        public static string Findbyid_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/findbyid_32x32.png";

        /// <summary>
        /// "find" maps to Icons/Dx/find_32x32.png. The EditorBar folder holds another file also
        /// named find_32x32.png, reached through FindPng with a different id, so a file name alone
        /// does not identify an image here; the folder is part of it.
        /// </summary>
        public static ComponentResourceKey Find => new ComponentResourceKey(typeof(IconLibrary), "find");
        public static string Find_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/find_32x32.png";

        public static ComponentResourceKey Forcetesting => new ComponentResourceKey(typeof(IconLibrary), "forcetesting");
        public static string Forcetesting_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/forcetesting_32x32.png";

        public static ComponentResourceKey Forward => new ComponentResourceKey(typeof(IconLibrary), "forward");
        public static string Forward_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/forward_32x32.png";

        public static ComponentResourceKey Hide => new ComponentResourceKey(typeof(IconLibrary), "hide");
        public static string Hide_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/hide_32x32.png";

        public static ComponentResourceKey Historyitem => new ComponentResourceKey(typeof(IconLibrary), "historyitem");
        public static string Historyitem_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/historyitem_32x32.png";

        public static ComponentResourceKey Home => new ComponentResourceKey(typeof(IconLibrary), "home");
        public static string Home_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/home_32x32.png";

        /// <summary>
        /// Like the rest of the Dx root group, the id is the file's base name with "_32x32"
        /// removed, so the file is Icons/Dx/ide_32x32.png.
        /// </summary>
        public static ComponentResourceKey Ide => new ComponentResourceKey(typeof(IconLibrary), "ide");
        public static string Ide_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/ide_32x32.png";

        public static ComponentResourceKey Index => new ComponentResourceKey(typeof(IconLibrary), "index");
        public static string Index_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/index_32x32.png";

        public static ComponentResourceKey Info => new ComponentResourceKey(typeof(IconLibrary), "info");
        public static string Info_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/info_32x32.png";

        public static ComponentResourceKey Knowledgebasearticle => new ComponentResourceKey(typeof(IconLibrary), "knowledgebasearticle");
        public static string Knowledgebasearticle_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/knowledgebasearticle_32x32.png";

        public static ComponentResourceKey Kpi => new ComponentResourceKey(typeof(IconLibrary), "kpi");
        public static string Kpi_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/kpi_32x32.png";

        public static ComponentResourceKey Mail => new ComponentResourceKey(typeof(IconLibrary), "mail");
        public static string Mail_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/mail_32x32.png";

        /// <summary>
        /// Newproject and Newtask sit beside Editproject and Edittask; each id is the exact file
        /// stem without its size suffix, so all four keys are distinct.
        /// </summary>
        public static ComponentResourceKey Newproject => new ComponentResourceKey(typeof(IconLibrary), "newproject");
        public static string Newproject_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/newproject_32x32.png";

        public static ComponentResourceKey Newtask => new ComponentResourceKey(typeof(IconLibrary), "newtask");
        public static string Newtask_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/newtask_32x32.png";

        public static ComponentResourceKey Next => new ComponentResourceKey(typeof(IconLibrary), "next");
        public static string Next_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/next_32x32.png";

        public static ComponentResourceKey Notes => new ComponentResourceKey(typeof(IconLibrary), "notes");
        public static string Notes_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/notes_32x32.png";

        public static ComponentResourceKey Paste => new ComponentResourceKey(typeof(IconLibrary), "paste");
        public static string Paste_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/paste_32x32.png";

        public static ComponentResourceKey Preview => new ComponentResourceKey(typeof(IconLibrary), "preview");
        public static string Preview_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/preview_32x32.png";

        public static ComponentResourceKey Previous => new ComponentResourceKey(typeof(IconLibrary), "previous");
        public static string Previous_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/previous_32x32.png";

        /// <summary>
        /// "printdialog", "printviapdf" and "print" are three separate ids; as with "add", sharing
        /// a leading word does not make one key match another.
        /// </summary>
        public static ComponentResourceKey Printdialog => new ComponentResourceKey(typeof(IconLibrary), "printdialog");
        public static string Printdialog_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/printdialog_32x32.png";

        public static ComponentResourceKey Printviapdf => new ComponentResourceKey(typeof(IconLibrary), "printviapdf");
        public static string Printviapdf_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/printviapdf_32x32.png";

        public static ComponentResourceKey Print => new ComponentResourceKey(typeof(IconLibrary), "print");
        public static string Print_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/print_32x32.png";

        public static ComponentResourceKey Projectdirectory => new ComponentResourceKey(typeof(IconLibrary), "projectdirectory");
        public static string Projectdirectory_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/projectdirectory_32x32.png";

        public static ComponentResourceKey Project => new ComponentResourceKey(typeof(IconLibrary), "project");
        public static string Project_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/project_32x32.png";

        public static ComponentResourceKey Properties => new ComponentResourceKey(typeof(IconLibrary), "properties");
        public static string Properties_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/properties_32x32.png";

        /// <summary>
        /// The trailing digit belongs to both the id and the file, so "refresh2" maps to
        /// Icons/Dx/refresh2_32x32.png, distinct from the plain "refresh" entry below.
        /// </summary>
        public static ComponentResourceKey Refresh2 => new ComponentResourceKey(typeof(IconLibrary), "refresh2");
        public static string Refresh2_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/refresh2_32x32.png";

        public static ComponentResourceKey Refresh => new ComponentResourceKey(typeof(IconLibrary), "refresh");
        public static string Refresh_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/refresh_32x32.png";

        public static ComponentResourceKey Removeitem => new ComponentResourceKey(typeof(IconLibrary), "removeitem");
        public static string Removeitem_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/removeitem_32x32.png";

        public static ComponentResourceKey Remove => new ComponentResourceKey(typeof(IconLibrary), "remove");
        public static string Remove_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/remove_32x32.png";

        public static ComponentResourceKey Report => new ComponentResourceKey(typeof(IconLibrary), "report");
        public static string Report_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/report_32x32.png";

        public static ComponentResourceKey Role => new ComponentResourceKey(typeof(IconLibrary), "role");
        public static string Role_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/role_32x32.png";

        /// <summary>
        /// "saveall", "saveto" and "save" are distinct whole-string ids, each with its own _32x32
        /// file in the Dx folder.
        /// </summary>
        public static ComponentResourceKey Saveall => new ComponentResourceKey(typeof(IconLibrary), "saveall");
        public static string Saveall_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/saveall_32x32.png";

        public static ComponentResourceKey Saveto => new ComponentResourceKey(typeof(IconLibrary), "saveto");
        public static string Saveto_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/saveto_32x32.png";

        public static ComponentResourceKey Save => new ComponentResourceKey(typeof(IconLibrary), "save");
        public static string Save_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/save_32x32.png";

        public static ComponentResourceKey Scheduler => new ComponentResourceKey(typeof(IconLibrary), "scheduler");
        public static string Scheduler_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/scheduler_32x32.png";

        public static ComponentResourceKey Showtestreport => new ComponentResourceKey(typeof(IconLibrary), "showtestreport");
        public static string Showtestreport_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/showtestreport_32x32.png";

        public static ComponentResourceKey Show => new ComponentResourceKey(typeof(IconLibrary), "show");
        public static string Show_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/show_32x32.png";

        public static ComponentResourceKey Status => new ComponentResourceKey(typeof(IconLibrary), "status");
        public static string Status_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/status_32x32.png";

        public static ComponentResourceKey Suggestion => new ComponentResourceKey(typeof(IconLibrary), "suggestion");
        public static string Suggestion_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/suggestion_32x32.png";

        /// <summary>
        /// The id keeps its underscore ("sync_completed") and the file is sync_completed_32x32.png,
        /// while the property name becomes SyncCompleted. SyncFailed below follows the same rule.
        /// </summary>
        public static ComponentResourceKey SyncCompleted => new ComponentResourceKey(typeof(IconLibrary), "sync_completed");
        public static string SyncCompleted_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/sync_completed_32x32.png";

        public static ComponentResourceKey SyncFailed => new ComponentResourceKey(typeof(IconLibrary), "sync_failed");
        public static string SyncFailed_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/sync_failed_32x32.png";

        /// <summary>
        /// As with Convert, a bare Task inside an expression in this class binds to this property
        /// rather than to the framework's task type, so code added here that calls Task members
        /// must qualify the type name.
        /// </summary>
        public static ComponentResourceKey Task => new ComponentResourceKey(typeof(IconLibrary), "task");
        public static string Task_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/task_32x32.png";

        public static ComponentResourceKey Team => new ComponentResourceKey(typeof(IconLibrary), "team");
        public static string Team_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/team_32x32.png";

        public static ComponentResourceKey Technology => new ComponentResourceKey(typeof(IconLibrary), "technology");
        public static string Technology_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/technology_32x32.png";

        public static ComponentResourceKey Time => new ComponentResourceKey(typeof(IconLibrary), "time");
        public static string Time_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/time_32x32.png";

        public static ComponentResourceKey Usergroup => new ComponentResourceKey(typeof(IconLibrary), "usergroup");
        public static string Usergroup_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/usergroup_32x32.png";

        public static ComponentResourceKey Viewonweb => new ComponentResourceKey(typeof(IconLibrary), "viewonweb");
        public static string Viewonweb_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/viewonweb_32x32.png";

        /// <summary>
        /// Files in the AppMenu subfolder carry no size suffix, so here the id equals the file
        /// stem: "contact_us" maps to Icons/Dx/AppMenu/contact_us.png. The "_32x32" rule of the Dx
        /// root does not hold in subfolders.
        /// </summary>
        public static ComponentResourceKey ContactUs => new ComponentResourceKey(typeof(IconLibrary), "contact_us");
        public static string ContactUs_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/AppMenu/contact_us.png";

        public static ComponentResourceKey HelpCentral => new ComponentResourceKey(typeof(IconLibrary), "help_central");
        public static string HelpCentral_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/AppMenu/help_central.png";

        public static ComponentResourceKey OnlineHelp => new ComponentResourceKey(typeof(IconLibrary), "online_help");
        public static string OnlineHelp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/AppMenu/online_help.png";

        /// <summary>
        /// The Data and EditorBar folders give many icons in two sizes. The 16-pixel entry keeps
        /// the size in its id ("sortasc_16x16" for sortasc_16x16.png), while the 32-pixel entry
        /// drops it ("sortasc" for sortasc_32x32.png). Picking a size therefore means picking a
        /// different property, not a different suffix.
        /// </summary>
        public static ComponentResourceKey Sortasc16x16 => new ComponentResourceKey(typeof(IconLibrary), "sortasc_16x16");
        public static string Sortasc16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Data/sortasc_16x16.png";

        /// <summary>
        /// Sortasc and Sortdesc are the 32-pixel halves of the pairs; their ids carry no size,
        /// matching the Dx root habit.
        /// </summary>
        public static ComponentResourceKey Sortasc => new ComponentResourceKey(typeof(IconLibrary), "sortasc");
        public static string Sortasc_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Data/sortasc_32x32.png";

        public static ComponentResourceKey Sortdesc16x16 => new ComponentResourceKey(typeof(IconLibrary), "sortdesc_16x16");
        public static string Sortdesc16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Data/sortdesc_16x16.png";

        public static ComponentResourceKey Sortdesc => new ComponentResourceKey(typeof(IconLibrary), "sortdesc");
        public static string Sortdesc_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Data/sortdesc_32x32.png";

        /// <summary>
        /// EditorBar follows the same two-size pattern as Data: Bold16x16 yields "bold_16x16" and
        /// Icons/Dx/EditorBar/bold_16x16.png, and Bold yields "bold" and bold_32x32.png.
        /// </summary>
        public static ComponentResourceKey Bold16x16 => new ComponentResourceKey(typeof(IconLibrary), "bold_16x16");
        public static string Bold16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/bold_16x16.png";

        public static ComponentResourceKey Bold => new ComponentResourceKey(typeof(IconLibrary), "bold");
        public static string Bold_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/bold_32x32.png";

        /// <summary>
        /// The 16-pixel find image lives only in EditorBar; its id "find_16x16" is distinct from
        /// both the Dx "find" key and the "find_png" key below.
        /// </summary>
        public static ComponentResourceKey Find16x16 => new ComponentResourceKey(typeof(IconLibrary), "find_16x16");
        public static string Find16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/find_16x16.png";

        /// <summary>
        /// This is the second find_32x32.png, in EditorBar. Its id is "find_png" rather than
        /// "find", and it has to differ: one ResourceDictionary cannot hold two entries with equal
        /// keys, and "find" is already used by the Dx root entry above.
        /// </summary>
        public static ComponentResourceKey FindPng => new ComponentResourceKey(typeof(IconLibrary), "find_png");
        public static string FindPng_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/find_32x32.png";

        /// <summary>
        /// The id keeps the capital H ("Hyperlink"), and only a 32-pixel file exists for it, unlike
        /// Bold or Italic which come in both sizes.
        /// </summary>
        public static ComponentResourceKey Hyperlink => new ComponentResourceKey(typeof(IconLibrary), "Hyperlink");
        public static string Hyperlink_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/Hyperlink_32x32.png";

        public static ComponentResourceKey Image16x16 => new ComponentResourceKey(typeof(IconLibrary), "image_16x16");
        public static string Image16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/image_16x16.png";

        /// <summary>
        /// Image pairs with Image16x16 above; "image" maps to Icons/Dx/EditorBar/image_32x32.png.
        /// </summary>
        public static ComponentResourceKey Image => new ComponentResourceKey(typeof(IconLibrary), "image");
        public static string Image_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/image_32x32.png";

        /// <summary>
        /// The indent entries come in four: increase and decrease, each at 16 and 32 pixels,
        /// following the two-size pattern of Bold.
        /// </summary>
        public static ComponentResourceKey Indentdecrease16x16 => new ComponentResourceKey(typeof(IconLibrary), "indentdecrease_16x16");
        public static string Indentdecrease16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/indentdecrease_16x16.png";

        public static ComponentResourceKey Indentdecrease => new ComponentResourceKey(typeof(IconLibrary), "indentdecrease");
        public static string Indentdecrease_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/indentdecrease_32x32.png";

        public static ComponentResourceKey Indentincrease16x16 => new ComponentResourceKey(typeof(IconLibrary), "indentincrease_16x16");
        public static string Indentincrease16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/indentincrease_16x16.png";

        public static ComponentResourceKey Indentincrease => new ComponentResourceKey(typeof(IconLibrary), "indentincrease");
        public static string Indentincrease_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/indentincrease_32x32.png";

        public static ComponentResourceKey Italic16x16 => new ComponentResourceKey(typeof(IconLibrary), "italic_16x16");
        public static string Italic16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/italic_16x16.png";

        public static ComponentResourceKey Italic => new ComponentResourceKey(typeof(IconLibrary), "italic");
        public static string Italic_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/italic_32x32.png";

        /// <summary>
        /// Listbullets and Listnumbers each come in both sizes; the 16-pixel ids keep "_16x16", the
        /// 32-pixel ids do not.
        /// </summary>
        public static ComponentResourceKey Listbullets16x16 => new ComponentResourceKey(typeof(IconLibrary), "listbullets_16x16");
        public static string Listbullets16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/listbullets_16x16.png";

        public static ComponentResourceKey Listbullets => new ComponentResourceKey(typeof(IconLibrary), "listbullets");
        public static string Listbullets_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/listbullets_32x32.png";

        public static ComponentResourceKey Listnumbers16x16 => new ComponentResourceKey(typeof(IconLibrary), "listnumbers_16x16");
        public static string Listnumbers16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/listnumbers_16x16.png";

        public static ComponentResourceKey Listnumbers => new ComponentResourceKey(typeof(IconLibrary), "listnumbers");
        public static string Listnumbers_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/listnumbers_32x32.png";

        /// <summary>
        /// The id is "SpellCheck" with a capital C while the property is Spellcheck; the file is
        /// SpellCheck_32x32.png. A hand-built key must copy the id's casing.
        /// </summary>
        public static ComponentResourceKey Spellcheck => new ComponentResourceKey(typeof(IconLibrary), "SpellCheck");
        public static string Spellcheck_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/SpellCheck_32x32.png";

        /// <summary>
        /// Strikeout and Underline close the EditorBar group, each again as a 16 and 32 pixel pair.
        /// </summary>
        public static ComponentResourceKey Strikeout16x16 => new ComponentResourceKey(typeof(IconLibrary), "strikeout_16x16");
        public static string Strikeout16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/strikeout_16x16.png";

        public static ComponentResourceKey Strikeout => new ComponentResourceKey(typeof(IconLibrary), "strikeout");
        public static string Strikeout_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/strikeout_32x32.png";

        public static ComponentResourceKey Underline16x16 => new ComponentResourceKey(typeof(IconLibrary), "underline_16x16");
        public static string Underline16x16_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/underline_16x16.png";

        public static ComponentResourceKey Underline => new ComponentResourceKey(typeof(IconLibrary), "underline");
        public static string Underline_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/EditorBar/underline_32x32.png";

        /// <summary>
        /// The License folder files carry no size suffix, so each id equals its file stem:
        /// "expired" maps to Icons/Dx/License/expired.png.
        /// </summary>
        public static ComponentResourceKey Expired => new ComponentResourceKey(typeof(IconLibrary), "expired");
        public static string Expired_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/License/expired.png";

        public static ComponentResourceKey Licensed => new ComponentResourceKey(typeof(IconLibrary), "licensed");
        public static string Licensed_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/License/licensed.png";

        public static ComponentResourceKey Trial => new ComponentResourceKey(typeof(IconLibrary), "trial");
        public static string Trial_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/License/trial.png";

        /// <summary>
        /// The StatusBar folder follows the same rule as License: "normal" maps to
        /// Icons/Dx/StatusBar/normal.png with no size in either.
        /// </summary>
        public static ComponentResourceKey Normal => new ComponentResourceKey(typeof(IconLibrary), "normal");
        public static string Normal_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/StatusBar/normal.png";

        public static ComponentResourceKey Reading => new ComponentResourceKey(typeof(IconLibrary), "reading");
        public static string Reading_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/StatusBar/reading.png";

        public static ComponentResourceKey Reminder => new ComponentResourceKey(typeof(IconLibrary), "reminder");
        public static string Reminder_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/StatusBar/reminder.png";

        /// <summary>
        /// Ids in the Tasks folder keep the file's capitals and underscores, such as
        /// "Column_Complete" for Column_Complete.png. The folder mixes files with and without
        /// "_32x32", so the rule differs from entry to entry.
        /// </summary>
        public static ComponentResourceKey ColumnComplete => new ComponentResourceKey(typeof(IconLibrary), "Column_Complete");
        public static string ColumnComplete_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Column_Complete.png";

        public static ComponentResourceKey ColumnFlagstatus => new ComponentResourceKey(typeof(IconLibrary), "Column_FlagStatus");
        public static string ColumnFlagstatus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Column_FlagStatus.png";

        public static ComponentResourceKey ColumnIcon => new ComponentResourceKey(typeof(IconLibrary), "Column_Icon");
        public static string ColumnIcon_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Column_Icon.png";

        public static ComponentResourceKey ColumnPriority => new ComponentResourceKey(typeof(IconLibrary), "Column_Priority");
        public static string ColumnPriority_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Column_Priority.png";

        /// <summary>
        /// "Completed" maps to Completed_32x32.png, dropping the size, while "Completed_Flag" below
        /// maps to Completed_Flag.png with no size in the file at all; each entry's own _Uri
        /// property is the only reliable source for its path.
        /// </summary>
        public static ComponentResourceKey Completed => new ComponentResourceKey(typeof(IconLibrary), "Completed");
        public static string Completed_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Completed_32x32.png";

        public static ComponentResourceKey CompletedFlag => new ComponentResourceKey(typeof(IconLibrary), "Completed_Flag");
        public static string CompletedFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Completed_Flag.png";

        public static ComponentResourceKey CustomFlag => new ComponentResourceKey(typeof(IconLibrary), "Custom_Flag");
        public static string CustomFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Custom_Flag.png";

        public static ComponentResourceKey Deferred => new ComponentResourceKey(typeof(IconLibrary), "Deferred");
        public static string Deferred_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Deferred_32x32.png";

        /// <summary>
        /// The id "Gender_Male" keeps its underscore and capitals, matching the file
        /// Gender_Male.png.
        /// </summary>
        public static ComponentResourceKey GenderMale => new ComponentResourceKey(typeof(IconLibrary), "Gender_Male");
        public static string GenderMale_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Gender_Male.png";

        public static ComponentResourceKey Hierarchy => new ComponentResourceKey(typeof(IconLibrary), "Hierarchy");
        public static string Hierarchy_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Hierarchy_32x32.png";

        /// <summary>
        /// The id is "ListByDate" in camel case while the property is Listbydate; the file is
        /// ListByDate_32x32.png.
        /// </summary>
        public static ComponentResourceKey Listbydate => new ComponentResourceKey(typeof(IconLibrary), "ListByDate");
        public static string Listbydate_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/ListByDate_32x32.png";

        /// <summary>
        /// The flag entries NextWeek_Flag, NoDate_Flag, ThisWeek_Flag, Today_Flag and Tomorrow_Flag
        /// all drop no suffix, so each id equals its file stem exactly.
        /// </summary>
        public static ComponentResourceKey NextweekFlag => new ComponentResourceKey(typeof(IconLibrary), "NextWeek_Flag");
        public static string NextweekFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/NextWeek_Flag.png";

        public static ComponentResourceKey NodateFlag => new ComponentResourceKey(typeof(IconLibrary), "NoDate_Flag");
        public static string NodateFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/NoDate_Flag.png";

        public static ComponentResourceKey Overdue => new ComponentResourceKey(typeof(IconLibrary), "Overdue");
        public static string Overdue_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Overdue_32x32.png";

        public static ComponentResourceKey Prioritized => new ComponentResourceKey(typeof(IconLibrary), "Prioritized");
        public static string Prioritized_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Prioritized_32x32.png";

        /// <summary>
        /// "Priority_High" and "Priority_Low" map to files of the same stem; the separate
        /// "Prioritized" entry above maps to Prioritized_32x32.png instead.
        /// </summary>
        public static ComponentResourceKey PriorityHigh => new ComponentResourceKey(typeof(IconLibrary), "Priority_High");
        public static string PriorityHigh_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Priority_High.png";

        public static ComponentResourceKey PriorityLow => new ComponentResourceKey(typeof(IconLibrary), "Priority_Low");
        public static string PriorityLow_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Priority_Low.png";

        public static ComponentResourceKey Simplelist => new ComponentResourceKey(typeof(IconLibrary), "SimpleList");
        public static string Simplelist_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/SimpleList_32x32.png";

        public static ComponentResourceKey ThisweekFlag => new ComponentResourceKey(typeof(IconLibrary), "ThisWeek_Flag");
        public static string ThisweekFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/ThisWeek_Flag.png";

        /// <summary>
        /// "Today" maps to Today_32x32.png while "Today_Flag" maps to Today_Flag.png; the two keys
        /// share a leading word but never match each other.
        /// </summary>
        public static ComponentResourceKey Today => new ComponentResourceKey(typeof(IconLibrary), "Today");
        public static string Today_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Today_32x32.png";

        public static ComponentResourceKey TodayFlag => new ComponentResourceKey(typeof(IconLibrary), "Today_Flag");
        public static string TodayFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Today_Flag.png";

        public static ComponentResourceKey Todolist => new ComponentResourceKey(typeof(IconLibrary), "ToDoList");
        public static string Todolist_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/ToDoList_32x32.png";

        public static ComponentResourceKey TomorrowFlag => new ComponentResourceKey(typeof(IconLibrary), "Tomorrow_Flag");
        public static string TomorrowFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Dx/Tasks/Tomorrow_Flag.png";

        /// <summary>
        /// In the FileTypes folder each id starts with a capital and equals the file stem, so "App"
        /// maps to Icons/FileTypes/App.png. A key built from a lower-case string such as "app" or
        /// "pdf" would not match any of these entries.
        /// </summary>
        public static ComponentResourceKey App => new ComponentResourceKey(typeof(IconLibrary), "App");
        public static string App_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/App.png";

        /// <summary>
        /// Like every FileTypes entry, the id and the file stem are the same string, here "Arh" for
        /// Arh.png.
        /// </summary>
        public static ComponentResourceKey Arh => new ComponentResourceKey(typeof(IconLibrary), "Arh");
        public static string Arh_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Arh.png";

        public static ComponentResourceKey Avi => new ComponentResourceKey(typeof(IconLibrary), "Avi");
        public static string Avi_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Avi.png";

        public static ComponentResourceKey Doc => new ComponentResourceKey(typeof(IconLibrary), "Doc");
        public static string Doc_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Doc.png";

        public static ComponentResourceKey Html => new ComponentResourceKey(typeof(IconLibrary), "Html");
        public static string Html_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Html.png";

        public static ComponentResourceKey Mdb => new ComponentResourceKey(typeof(IconLibrary), "Mdb");
        public static string Mdb_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Mdb.png";

        public static ComponentResourceKey Mp3 => new ComponentResourceKey(typeof(IconLibrary), "Mp3");
        public static string Mp3_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Mp3.png";

        /// <summary>
        /// "Pdf" maps to Icons/FileTypes/Pdf.png; this FileTypes key is unrelated to the Dx
        /// "printviapdf" key above.
        /// </summary>
        public static ComponentResourceKey Pdf => new ComponentResourceKey(typeof(IconLibrary), "Pdf");
        public static string Pdf_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Pdf.png";

        public static ComponentResourceKey Pic => new ComponentResourceKey(typeof(IconLibrary), "Pic");
        public static string Pic_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Pic.png";

        public static ComponentResourceKey Ppt => new ComponentResourceKey(typeof(IconLibrary), "Ppt");
        public static string Ppt_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Ppt.png";

        public static ComponentResourceKey Swf => new ComponentResourceKey(typeof(IconLibrary), "Swf");
        public static string Swf_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Swf.png";

        public static ComponentResourceKey Txt => new ComponentResourceKey(typeof(IconLibrary), "Txt");
        public static string Txt_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Txt.png";

        public static ComponentResourceKey Xls => new ComponentResourceKey(typeof(IconLibrary), "Xls");
        public static string Xls_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Xls.png";

        public static ComponentResourceKey Xml => new ComponentResourceKey(typeof(IconLibrary), "Xml");
        public static string Xml_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/FileTypes/Xml.png";

        /// <summary>
        /// In the ModernUi folder each id equals the file name without ".png", so the path can be
        /// read straight from the id: "appbar.add" maps to Icons/ModernUi/appbar.add.png. The
        /// property name joins the dotted segments in Pascal case.
        /// </summary>
        public static ComponentResourceKey AppbarAdd => new ComponentResourceKey(typeof(IconLibrary), "appbar.add");
        public static string AppbarAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.add.png";

        public static ComponentResourceKey AppbarAlert => new ComponentResourceKey(typeof(IconLibrary), "appbar.alert");
        public static string AppbarAlert_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.alert.png";

        /// <summary>
        /// "appbar.arrow.down" and "appbar.arrow.down.up" are different ids; equality compares
        /// whole strings, so the longer one never matches the shorter.
        /// </summary>
        public static ComponentResourceKey AppbarArrowDown => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.down");
        public static string AppbarArrowDown_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.down.png";

        public static ComponentResourceKey AppbarArrowDownUp => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.down.up");
        public static string AppbarArrowDownUp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.down.up.png";

        public static ComponentResourceKey AppbarArrowLeft => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.left");
        public static string AppbarArrowLeft_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.left.png";

        public static ComponentResourceKey AppbarArrowLeftRight => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.left.right");
        public static string AppbarArrowLeftRight_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.left.right.png";

        /// <summary>
        /// "appbar.arrow.right.left" and "appbar.arrow.left.right" use the same segments in a
        /// different order and are separate keys with separate files.
        /// </summary>
        public static ComponentResourceKey AppbarArrowRightLeft => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.right.left");
        public static string AppbarArrowRightLeft_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.right.left.png";

        public static ComponentResourceKey AppbarArrowRight => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.right");
        public static string AppbarArrowRight_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.right.png";

        public static ComponentResourceKey AppbarArrowUpDown => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.up.down");
        public static string AppbarArrowUpDown_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.up.down.png";

        public static ComponentResourceKey AppbarArrowUp => new ComponentResourceKey(typeof(IconLibrary), "appbar.arrow.up");
        public static string AppbarArrowUp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.arrow.up.png";

        public static ComponentResourceKey AppbarAt => new ComponentResourceKey(typeof(IconLibrary), "appbar.at");
        public static string AppbarAt_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.at.png";

        public static ComponentResourceKey AppbarBookPerspectiveHelp => new ComponentResourceKey(typeof(IconLibrary), "appbar.book.perspective.help");
        public static string AppbarBookPerspectiveHelp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.book.perspective.help.png";

        public static ComponentResourceKey AppbarBookPerspective => new ComponentResourceKey(typeof(IconLibrary), "appbar.book.perspective");
        public static string AppbarBookPerspective_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.book.perspective.png";

        public static ComponentResourceKey AppbarBook => new ComponentResourceKey(typeof(IconLibrary), "appbar.book");
        public static string AppbarBook_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.book.png";

        public static ComponentResourceKey AppbarBrowser => new ComponentResourceKey(typeof(IconLibrary), "appbar.browser");
        public static string AppbarBrowser_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.browser.png";

        public static ComponentResourceKey AppbarBrowserWire => new ComponentResourceKey(typeof(IconLibrary), "appbar.browser.wire");
        public static string AppbarBrowserWire_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.browser.wire.png";

        public static ComponentResourceKey AppbarBug => new ComponentResourceKey(typeof(IconLibrary), "appbar.bug");
        public static string AppbarBug_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.bug.png";

        public static ComponentResourceKey AppbarBugRemove => new ComponentResourceKey(typeof(IconLibrary), "appbar.bug.remove");
        public static string AppbarBugRemove_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.bug.remove.png";

        public static ComponentResourceKey AppbarCabinetFilesVariant => new ComponentResourceKey(typeof(IconLibrary), "appbar.cabinet.files.variant");
        public static string AppbarCabinetFilesVariant_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cabinet.files.variant.png";

        public static ComponentResourceKey AppbarCabinet => new ComponentResourceKey(typeof(IconLibrary), "appbar.cabinet");
        public static string AppbarCabinet_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cabinet.png";

        public static ComponentResourceKey AppbarCabinetVariant => new ComponentResourceKey(typeof(IconLibrary), "appbar.cabinet.variant");
        public static string AppbarCabinetVariant_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cabinet.variant.png";

        public static ComponentResourceKey AppbarChat => new ComponentResourceKey(typeof(IconLibrary), "appbar.chat");
        public static string AppbarChat_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.chat.png";

        /// <summary>
        /// "appbar.check" and the "appbar.checkmark" family are separate ids despite the shared
        /// beginning; the checkmark family has seven entries, each its own file.
        /// </summary>
        public static ComponentResourceKey AppbarCheck => new ComponentResourceKey(typeof(IconLibrary), "appbar.check");
        public static string AppbarCheck_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.check.png";

        public static ComponentResourceKey AppbarCheckmarkCross => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark.cross");
        public static string AppbarCheckmarkCross_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.cross.png";

        public static ComponentResourceKey AppbarCheckmarkPencil => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark.pencil");
        public static string AppbarCheckmarkPencil_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.pencil.png";

        public static ComponentResourceKey AppbarCheckmarkPencilTop => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark.pencil.top");
        public static string AppbarCheckmarkPencilTop_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.pencil.top.png";

        public static ComponentResourceKey AppbarCheckmark => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark");
        public static string AppbarCheckmark_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.png";

        public static ComponentResourceKey AppbarCheckmarkThick => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark.thick");
        public static string AppbarCheckmarkThick_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.thick.png";

        public static ComponentResourceKey AppbarCheckmarkThickUnchecked => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark.thick.unchecked");
        public static string AppbarCheckmarkThickUnchecked_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.thick.unchecked.png";

        public static ComponentResourceKey AppbarCheckmarkUncrossed => new ComponentResourceKey(typeof(IconLibrary), "appbar.checkmark.uncrossed");
        public static string AppbarCheckmarkUncrossed_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.checkmark.uncrossed.png";

        public static ComponentResourceKey AppbarChevronDown => new ComponentResourceKey(typeof(IconLibrary), "appbar.chevron.down");
        public static string AppbarChevronDown_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.chevron.down.png";

        public static ComponentResourceKey AppbarChevronLeft => new ComponentResourceKey(typeof(IconLibrary), "appbar.chevron.left");
        public static string AppbarChevronLeft_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.chevron.left.png";

        public static ComponentResourceKey AppbarChevronRight => new ComponentResourceKey(typeof(IconLibrary), "appbar.chevron.right");
        public static string AppbarChevronRight_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.chevron.right.png";

        public static ComponentResourceKey AppbarChevronUp => new ComponentResourceKey(typeof(IconLibrary), "appbar.chevron.up");
        public static string AppbarChevronUp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.chevron.up.png";

        public static ComponentResourceKey AppbarClipboardPaperCheck => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard.paper.check");
        public static string AppbarClipboardPaperCheck_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.paper.check.png";

        public static ComponentResourceKey AppbarClipboardPaper => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard.paper");
        public static string AppbarClipboardPaper_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.paper.png";

        public static ComponentResourceKey AppbarClipboardPaste => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard.paste");
        public static string AppbarClipboardPaste_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.paste.png";

        public static ComponentResourceKey AppbarClipboard => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard");
        public static string AppbarClipboard_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.png";

        public static ComponentResourceKey AppbarClipboardVariantEdit => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard.variant.edit");
        public static string AppbarClipboardVariantEdit_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.variant.edit.png";

        public static ComponentResourceKey AppbarClipboardVariant => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard.variant");
        public static string AppbarClipboardVariant_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.variant.png";

        public static ComponentResourceKey AppbarClipboardVariantText => new ComponentResourceKey(typeof(IconLibrary), "appbar.clipboard.variant.text");
        public static string AppbarClipboardVariantText_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clipboard.variant.text.png";

        public static ComponentResourceKey AppbarClock => new ComponentResourceKey(typeof(IconLibrary), "appbar.clock");
        public static string AppbarClock_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.clock.png";

        public static ComponentResourceKey AppbarClose => new ComponentResourceKey(typeof(IconLibrary), "appbar.close");
        public static string AppbarClose_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.close.png";

        public static ComponentResourceKey AppbarCog => new ComponentResourceKey(typeof(IconLibrary), "appbar.cog");
        public static string AppbarCog_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cog.png";

        public static ComponentResourceKey AppbarCogs => new ComponentResourceKey(typeof(IconLibrary), "appbar.cogs");
        public static string AppbarCogs_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cogs.png";

        public static ComponentResourceKey AppbarConnect => new ComponentResourceKey(typeof(IconLibrary), "appbar.connect");
        public static string AppbarConnect_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.connect.png";

        public static ComponentResourceKey AppbarControlPause => new ComponentResourceKey(typeof(IconLibrary), "appbar.control.pause");
        public static string AppbarControlPause_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.control.pause.png";

        public static ComponentResourceKey AppbarControlPlay => new ComponentResourceKey(typeof(IconLibrary), "appbar.control.play");
        public static string AppbarControlPlay_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.control.play.png";

        public static ComponentResourceKey AppbarControlResume => new ComponentResourceKey(typeof(IconLibrary), "appbar.control.resume");
        public static string AppbarControlResume_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.control.resume.png";

        public static ComponentResourceKey AppbarControlStop => new ComponentResourceKey(typeof(IconLibrary), "appbar.control.stop");
        public static string AppbarControlStop_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.control.stop.png";

        public static ComponentResourceKey AppbarCursorHand => new ComponentResourceKey(typeof(IconLibrary), "appbar.cursor.hand");
        public static string AppbarCursorHand_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cursor.hand.png";

        public static ComponentResourceKey AppbarCursorInformation => new ComponentResourceKey(typeof(IconLibrary), "appbar.cursor.information");
        public static string AppbarCursorInformation_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cursor.information.png";

        /// <summary>
        /// The id, the file name and the property all spell the segment "cusor", so the three agree
        /// and the entry lines up; a hand-built key spelled any other way would not match.
        /// </summary>
        public static ComponentResourceKey AppbarCusorPointer => new ComponentResourceKey(typeof(IconLibrary), "appbar.cusor.pointer");
        public static string AppbarCusorPointer_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.cusor.pointer.png";

        public static ComponentResourceKey AppbarDatabase => new ComponentResourceKey(typeof(IconLibrary), "appbar.database");
        public static string AppbarDatabase_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.database.png";

        public static ComponentResourceKey AppbarDelete => new ComponentResourceKey(typeof(IconLibrary), "appbar.delete");
        public static string AppbarDelete_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.delete.png";

        public static ComponentResourceKey AppbarDisconnect => new ComponentResourceKey(typeof(IconLibrary), "appbar.disconnect");
        public static string AppbarDisconnect_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.disconnect.png";

        public static ComponentResourceKey AppbarDiskDownload => new ComponentResourceKey(typeof(IconLibrary), "appbar.disk.download");
        public static string AppbarDiskDownload_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.disk.download.png";

        public static ComponentResourceKey AppbarDisk => new ComponentResourceKey(typeof(IconLibrary), "appbar.disk");
        public static string AppbarDisk_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.disk.png";

        public static ComponentResourceKey AppbarDownload => new ComponentResourceKey(typeof(IconLibrary), "appbar.download");
        public static string AppbarDownload_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.download.png";

        public static ComponentResourceKey AppbarEmailHardedge => new ComponentResourceKey(typeof(IconLibrary), "appbar.email.hardedge");
        public static string AppbarEmailHardedge_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.email.hardedge.png";

        public static ComponentResourceKey AppbarEmailMinimal => new ComponentResourceKey(typeof(IconLibrary), "appbar.email.minimal");
        public static string AppbarEmailMinimal_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.email.minimal.png";

        public static ComponentResourceKey AppbarEmailOutlook => new ComponentResourceKey(typeof(IconLibrary), "appbar.email.outlook");
        public static string AppbarEmailOutlook_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.email.outlook.png";

        public static ComponentResourceKey AppbarEmail => new ComponentResourceKey(typeof(IconLibrary), "appbar.email");
        public static string AppbarEmail_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.email.png";

        public static ComponentResourceKey AppbarFilterAlphabetical => new ComponentResourceKey(typeof(IconLibrary), "appbar.filter.alphabetical");
        public static string AppbarFilterAlphabetical_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.filter.alphabetical.png";

        public static ComponentResourceKey AppbarFilter => new ComponentResourceKey(typeof(IconLibrary), "appbar.filter");
        public static string AppbarFilter_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.filter.png";

        public static ComponentResourceKey AppbarFlag => new ComponentResourceKey(typeof(IconLibrary), "appbar.flag");
        public static string AppbarFlag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.flag.png";

        public static ComponentResourceKey AppbarFlagWavy => new ComponentResourceKey(typeof(IconLibrary), "appbar.flag.wavy");
        public static string AppbarFlagWavy_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.flag.wavy.png";

        public static ComponentResourceKey AppbarFolderEllipsis => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder.ellipsis");
        public static string AppbarFolderEllipsis_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.ellipsis.png";

        public static ComponentResourceKey AppbarFolderLock => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder.lock");
        public static string AppbarFolderLock_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.lock.png";

        public static ComponentResourceKey AppbarFolderOpen => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder.open");
        public static string AppbarFolderOpen_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.open.png";

        public static ComponentResourceKey AppbarFolderPeople => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder.people");
        public static string AppbarFolderPeople_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.people.png";

        public static ComponentResourceKey AppbarFolder => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder");
        public static string AppbarFolder_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.png";

        public static ComponentResourceKey AppbarFolderPuzzle => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder.puzzle");
        public static string AppbarFolderPuzzle_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.puzzle.png";

        public static ComponentResourceKey AppbarFolderStar => new ComponentResourceKey(typeof(IconLibrary), "appbar.folder.star");
        public static string AppbarFolderStar_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.folder.star.png";

        /// <summary>
        /// Numeric segments stay in the id and go onto the end of the property name: AppbarGauge0
        /// yields "appbar.gauge.0". The gauge entries are declared in text order (0, 100, 25, 50,
        /// 75), and declaration order has no effect on behaviour.
        /// </summary>
        public static ComponentResourceKey AppbarGauge0 => new ComponentResourceKey(typeof(IconLibrary), "appbar.gauge.0");
        public static string AppbarGauge0_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.gauge.0.png";

        public static ComponentResourceKey AppbarGauge100 => new ComponentResourceKey(typeof(IconLibrary), "appbar.gauge.100");
        public static string AppbarGauge100_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.gauge.100.png";

        public static ComponentResourceKey AppbarGauge25 => new ComponentResourceKey(typeof(IconLibrary), "appbar.gauge.25");
        public static string AppbarGauge25_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.gauge.25.png";

        public static ComponentResourceKey AppbarGauge50 => new ComponentResourceKey(typeof(IconLibrary), "appbar.gauge.50");
        public static string AppbarGauge50_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.gauge.50.png";

        public static ComponentResourceKey AppbarGauge75 => new ComponentResourceKey(typeof(IconLibrary), "appbar.gauge.75");
        public static string AppbarGauge75_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.gauge.75.png";

        public static ComponentResourceKey AppbarGlobe => new ComponentResourceKey(typeof(IconLibrary), "appbar.globe");
        public static string AppbarGlobe_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.globe.png";

        public static ComponentResourceKey AppbarGlobeWire => new ComponentResourceKey(typeof(IconLibrary), "appbar.globe.wire");
        public static string AppbarGlobeWire_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.globe.wire.png";

        public static ComponentResourceKey AppbarGroupAdd => new ComponentResourceKey(typeof(IconLibrary), "appbar.group.add");
        public static string AppbarGroupAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.group.add.png";

        public static ComponentResourceKey AppbarGroupDelete => new ComponentResourceKey(typeof(IconLibrary), "appbar.group.delete");
        public static string AppbarGroupDelete_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.group.delete.png";

        public static ComponentResourceKey AppbarGroupMinus => new ComponentResourceKey(typeof(IconLibrary), "appbar.group.minus");
        public static string AppbarGroupMinus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.group.minus.png";

        public static ComponentResourceKey AppbarGroup => new ComponentResourceKey(typeof(IconLibrary), "appbar.group");
        public static string AppbarGroup_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.group.png";

        public static ComponentResourceKey AppbarHomePeople => new ComponentResourceKey(typeof(IconLibrary), "appbar.home.people");
        public static string AppbarHomePeople_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.home.people.png";

        public static ComponentResourceKey AppbarHome => new ComponentResourceKey(typeof(IconLibrary), "appbar.home");
        public static string AppbarHome_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.home.png";

        public static ComponentResourceKey AppbarHomeVariant => new ComponentResourceKey(typeof(IconLibrary), "appbar.home.variant");
        public static string AppbarHomeVariant_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.home.variant.png";

        public static ComponentResourceKey AppbarImage => new ComponentResourceKey(typeof(IconLibrary), "appbar.image");
        public static string AppbarImage_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.image.png";

        public static ComponentResourceKey AppbarInboxIn => new ComponentResourceKey(typeof(IconLibrary), "appbar.inbox.in");
        public static string AppbarInboxIn_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.inbox.in.png";

        public static ComponentResourceKey AppbarInboxOut => new ComponentResourceKey(typeof(IconLibrary), "appbar.inbox.out");
        public static string AppbarInboxOut_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.inbox.out.png";

        public static ComponentResourceKey AppbarInbox => new ComponentResourceKey(typeof(IconLibrary), "appbar.inbox");
        public static string AppbarInbox_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.inbox.png";

        public static ComponentResourceKey AppbarInformationCircle => new ComponentResourceKey(typeof(IconLibrary), "appbar.information.circle");
        public static string AppbarInformationCircle_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.information.circle.png";

        public static ComponentResourceKey AppbarInformation => new ComponentResourceKey(typeof(IconLibrary), "appbar.information");
        public static string AppbarInformation_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.information.png";

        public static ComponentResourceKey AppbarJournal => new ComponentResourceKey(typeof(IconLibrary), "appbar.journal");
        public static string AppbarJournal_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.journal.png";

        public static ComponentResourceKey AppbarKey => new ComponentResourceKey(typeof(IconLibrary), "appbar.key");
        public static string AppbarKey_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.key.png";

        public static ComponentResourceKey AppbarLifesaver => new ComponentResourceKey(typeof(IconLibrary), "appbar.lifesaver");
        public static string AppbarLifesaver_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.lifesaver.png";

        public static ComponentResourceKey AppbarLightbulb => new ComponentResourceKey(typeof(IconLibrary), "appbar.lightbulb");
        public static string AppbarLightbulb_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.lightbulb.png";

        public static ComponentResourceKey AppbarLink => new ComponentResourceKey(typeof(IconLibrary), "appbar.link");
        public static string AppbarLink_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.link.png";

        public static ComponentResourceKey AppbarListCheck => new ComponentResourceKey(typeof(IconLibrary), "appbar.list.check");
        public static string AppbarListCheck_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.list.check.png";

        public static ComponentResourceKey AppbarListGear => new ComponentResourceKey(typeof(IconLibrary), "appbar.list.gear");
        public static string AppbarListGear_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.list.gear.png";

        public static ComponentResourceKey AppbarListSelect => new ComponentResourceKey(typeof(IconLibrary), "appbar.list.select");
        public static string AppbarListSelect_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.list.select.png";

        public static ComponentResourceKey AppbarListStar => new ComponentResourceKey(typeof(IconLibrary), "appbar.list.star");
        public static string AppbarListStar_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.list.star.png";

        public static ComponentResourceKey AppbarLocationRound => new ComponentResourceKey(typeof(IconLibrary), "appbar.location.round");
        public static string AppbarLocationRound_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.location.round.png";

        public static ComponentResourceKey AppbarLock => new ComponentResourceKey(typeof(IconLibrary), "appbar.lock");
        public static string AppbarLock_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.lock.png";

        public static ComponentResourceKey AppbarMagnifyAdd => new ComponentResourceKey(typeof(IconLibrary), "appbar.magnify.add");
        public static string AppbarMagnifyAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.magnify.add.png";

        public static ComponentResourceKey AppbarMagnifyMinus => new ComponentResourceKey(typeof(IconLibrary), "appbar.magnify.minus");
        public static string AppbarMagnifyMinus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.magnify.minus.png";

        public static ComponentResourceKey AppbarMagnify => new ComponentResourceKey(typeof(IconLibrary), "appbar.magnify");
        public static string AppbarMagnify_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.magnify.png";

        public static ComponentResourceKey AppbarManWalk => new ComponentResourceKey(typeof(IconLibrary), "appbar.man.walk");
        public static string AppbarManWalk_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.man.walk.png";

        public static ComponentResourceKey AppbarMedicalPulse => new ComponentResourceKey(typeof(IconLibrary), "appbar.medical.pulse");
        public static string AppbarMedicalPulse_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.medical.pulse.png";

        public static ComponentResourceKey AppbarMessage => new ComponentResourceKey(typeof(IconLibrary), "appbar.message");
        public static string AppbarMessage_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.message.png";

        public static ComponentResourceKey AppbarMessageSend => new ComponentResourceKey(typeof(IconLibrary), "appbar.message.send");
        public static string AppbarMessageSend_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.message.send.png";

        public static ComponentResourceKey AppbarMessageSmiley => new ComponentResourceKey(typeof(IconLibrary), "appbar.message.smiley");
        public static string AppbarMessageSmiley_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.message.smiley.png";

        public static ComponentResourceKey AppbarMinus => new ComponentResourceKey(typeof(IconLibrary), "appbar.minus");
        public static string AppbarMinus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.minus.png";

        public static ComponentResourceKey AppbarMoney => new ComponentResourceKey(typeof(IconLibrary), "appbar.money");
        public static string AppbarMoney_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.money.png";

        public static ComponentResourceKey AppbarNavigateNext => new ComponentResourceKey(typeof(IconLibrary), "appbar.navigate.next");
        public static string AppbarNavigateNext_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.navigate.next.png";

        public static ComponentResourceKey AppbarNavigatePrevious => new ComponentResourceKey(typeof(IconLibrary), "appbar.navigate.previous");
        public static string AppbarNavigatePrevious_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.navigate.previous.png";

        public static ComponentResourceKey AppbarNetworkDisconnect => new ComponentResourceKey(typeof(IconLibrary), "appbar.network.disconnect");
        public static string AppbarNetworkDisconnect_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.network.disconnect.png";

        public static ComponentResourceKey AppbarNetwork => new ComponentResourceKey(typeof(IconLibrary), "appbar.network");
        public static string AppbarNetwork_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.network.png";

        public static ComponentResourceKey AppbarNetworkPortDisconnect => new ComponentResourceKey(typeof(IconLibrary), "appbar.network.port.disconnect");
        public static string AppbarNetworkPortDisconnect_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.network.port.disconnect.png";

        public static ComponentResourceKey AppbarNetworkPort => new ComponentResourceKey(typeof(IconLibrary), "appbar.network.port");
        public static string AppbarNetworkPort_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.network.port.png";

        public static ComponentResourceKey AppbarNoentry => new ComponentResourceKey(typeof(IconLibrary), "appbar.noentry");
        public static string AppbarNoentry_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.noentry.png";

        public static ComponentResourceKey AppbarNotificationMultiple => new ComponentResourceKey(typeof(IconLibrary), "appbar.notification.multiple");
        public static string AppbarNotificationMultiple_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.notification.multiple.png";

        public static ComponentResourceKey AppbarNotification => new ComponentResourceKey(typeof(IconLibrary), "appbar.notification");
        public static string AppbarNotification_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.notification.png";

        public static ComponentResourceKey AppbarNotificationStar => new ComponentResourceKey(typeof(IconLibrary), "appbar.notification.star");
        public static string AppbarNotificationStar_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.notification.star.png";

        public static ComponentResourceKey AppbarPageAdd => new ComponentResourceKey(typeof(IconLibrary), "appbar.page.add");
        public static string AppbarPageAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.page.add.png";

        public static ComponentResourceKey AppbarPageUpload => new ComponentResourceKey(typeof(IconLibrary), "appbar.page.upload");
        public static string AppbarPageUpload_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.page.upload.png";

        public static ComponentResourceKey AppbarPaperclip => new ComponentResourceKey(typeof(IconLibrary), "appbar.paperclip");
        public static string AppbarPaperclip_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.paperclip.png";

        public static ComponentResourceKey AppbarPaperclipRotated => new ComponentResourceKey(typeof(IconLibrary), "appbar.paperclip.rotated");
        public static string AppbarPaperclipRotated_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.paperclip.rotated.png";

        public static ComponentResourceKey AppbarPeopleArrowLeft => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.arrow.left");
        public static string AppbarPeopleArrowLeft_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.arrow.left.png";

        public static ComponentResourceKey AppbarPeopleArrowRight => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.arrow.right");
        public static string AppbarPeopleArrowRight_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.arrow.right.png";

        public static ComponentResourceKey AppbarPeopleCheckbox => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.checkbox");
        public static string AppbarPeopleCheckbox_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.checkbox.png";

        public static ComponentResourceKey AppbarPeopleDown => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.down");
        public static string AppbarPeopleDown_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.down.png";

        public static ComponentResourceKey AppbarPeopleLeft => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.left");
        public static string AppbarPeopleLeft_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.left.png";

        public static ComponentResourceKey AppbarPeopleMagnify => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.magnify");
        public static string AppbarPeopleMagnify_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.magnify.png";

        public static ComponentResourceKey AppbarPeopleMultipleMagnify => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.multiple.magnify");
        public static string AppbarPeopleMultipleMagnify_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.multiple.magnify.png";

        public static ComponentResourceKey AppbarPeopleMultiple => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.multiple");
        public static string AppbarPeopleMultiple_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.multiple.png";

        public static ComponentResourceKey AppbarPeople => new ComponentResourceKey(typeof(IconLibrary), "appbar.people");
        public static string AppbarPeople_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.png";

        public static ComponentResourceKey AppbarPeopleProfile => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.profile");
        public static string AppbarPeopleProfile_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.profile.png";

        public static ComponentResourceKey AppbarPeopleRight => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.right");
        public static string AppbarPeopleRight_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.right.png";

        public static ComponentResourceKey AppbarPeopleStatus => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.status");
        public static string AppbarPeopleStatus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.status.png";

        public static ComponentResourceKey AppbarPeopleUp => new ComponentResourceKey(typeof(IconLibrary), "appbar.people.up");
        public static string AppbarPeopleUp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.people.up.png";

        public static ComponentResourceKey AppbarPie => new ComponentResourceKey(typeof(IconLibrary), "appbar.pie");
        public static string AppbarPie_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.pie.png";

        public static ComponentResourceKey AppbarPieQuarter => new ComponentResourceKey(typeof(IconLibrary), "appbar.pie.quarter");
        public static string AppbarPieQuarter_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.pie.quarter.png";

        public static ComponentResourceKey AppbarPin => new ComponentResourceKey(typeof(IconLibrary), "appbar.pin");
        public static string AppbarPin_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.pin.png";

        public static ComponentResourceKey AppbarPinRemove => new ComponentResourceKey(typeof(IconLibrary), "appbar.pin.remove");
        public static string AppbarPinRemove_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.pin.remove.png";

        public static ComponentResourceKey AppbarPower => new ComponentResourceKey(typeof(IconLibrary), "appbar.power");
        public static string AppbarPower_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.power.png";

        public static ComponentResourceKey AppbarPrinterBlank => new ComponentResourceKey(typeof(IconLibrary), "appbar.printer.blank");
        public static string AppbarPrinterBlank_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.printer.blank.png";

        public static ComponentResourceKey AppbarPrinter => new ComponentResourceKey(typeof(IconLibrary), "appbar.printer");
        public static string AppbarPrinter_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.printer.png";

        public static ComponentResourceKey AppbarPrinterText => new ComponentResourceKey(typeof(IconLibrary), "appbar.printer.text");
        public static string AppbarPrinterText_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.printer.text.png";

        public static ComponentResourceKey AppbarProgress => new ComponentResourceKey(typeof(IconLibrary), "appbar.progress");
        public static string AppbarProgress_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.progress.png";

        public static ComponentResourceKey AppbarPuzzleRound => new ComponentResourceKey(typeof(IconLibrary), "appbar.puzzle.round");
        public static string AppbarPuzzleRound_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.puzzle.round.png";

        public static ComponentResourceKey AppbarQuestion => new ComponentResourceKey(typeof(IconLibrary), "appbar.question");
        public static string AppbarQuestion_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.question.png";

        public static ComponentResourceKey AppbarRefresh => new ComponentResourceKey(typeof(IconLibrary), "appbar.refresh");
        public static string AppbarRefresh_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.refresh.png";

        public static ComponentResourceKey AppbarSave => new ComponentResourceKey(typeof(IconLibrary), "appbar.save");
        public static string AppbarSave_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.save.png";

        public static ComponentResourceKey AppbarSettings => new ComponentResourceKey(typeof(IconLibrary), "appbar.settings");
        public static string AppbarSettings_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.settings.png";

        public static ComponentResourceKey AppbarShare => new ComponentResourceKey(typeof(IconLibrary), "appbar.share");
        public static string AppbarShare_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.share.png";

        public static ComponentResourceKey AppbarSignParking => new ComponentResourceKey(typeof(IconLibrary), "appbar.sign.parking");
        public static string AppbarSignParking_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sign.parking.png";

        public static ComponentResourceKey AppbarSignStop => new ComponentResourceKey(typeof(IconLibrary), "appbar.sign.stop");
        public static string AppbarSignStop_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sign.stop.png";

        public static ComponentResourceKey AppbarSleep => new ComponentResourceKey(typeof(IconLibrary), "appbar.sleep");
        public static string AppbarSleep_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sleep.png";

        public static ComponentResourceKey AppbarSmileyAngry => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.angry");
        public static string AppbarSmileyAngry_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.angry.png";

        public static ComponentResourceKey AppbarSmileyCry => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.cry");
        public static string AppbarSmileyCry_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.cry.png";

        public static ComponentResourceKey AppbarSmileyFrown => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.frown");
        public static string AppbarSmileyFrown_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.frown.png";

        public static ComponentResourceKey AppbarSmileyGlasses => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.glasses");
        public static string AppbarSmileyGlasses_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.glasses.png";

        public static ComponentResourceKey AppbarSmileyGrin => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.grin");
        public static string AppbarSmileyGrin_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.grin.png";

        public static ComponentResourceKey AppbarSmileyGrumpy => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.grumpy");
        public static string AppbarSmileyGrumpy_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.grumpy.png";

        public static ComponentResourceKey AppbarSmileyHappy => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.happy");
        public static string AppbarSmileyHappy_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.happy.png";

        public static ComponentResourceKey AppbarSmileyKiki => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.kiki");
        public static string AppbarSmileyKiki_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.kiki.png";

        public static ComponentResourceKey AppbarSmileySquint => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.squint");
        public static string AppbarSmileySquint_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.squint.png";

        public static ComponentResourceKey AppbarSmileyTounge => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.tounge");
        public static string AppbarSmileyTounge_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.tounge.png";

        public static ComponentResourceKey AppbarSmileyWhat => new ComponentResourceKey(typeof(IconLibrary), "appbar.smiley.what");
        public static string AppbarSmileyWhat_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.smiley.what.png";

        public static ComponentResourceKey AppbarSocialBasecamp => new ComponentResourceKey(typeof(IconLibrary), "appbar.social.basecamp");
        public static string AppbarSocialBasecamp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.social.basecamp.png";

        public static ComponentResourceKey AppbarSocialUservoice => new ComponentResourceKey(typeof(IconLibrary), "appbar.social.uservoice");
        public static string AppbarSocialUservoice_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.social.uservoice.png";

        public static ComponentResourceKey AppbarSortAlphabeticalAscending => new ComponentResourceKey(typeof(IconLibrary), "appbar.sort.alphabetical.ascending");
        public static string AppbarSortAlphabeticalAscending_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sort.alphabetical.ascending.png";

        public static ComponentResourceKey AppbarSortAlphabeticalDescending => new ComponentResourceKey(typeof(IconLibrary), "appbar.sort.alphabetical.descending");
        public static string AppbarSortAlphabeticalDescending_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sort.alphabetical.descending.png";

        public static ComponentResourceKey AppbarSortAlphabetical => new ComponentResourceKey(typeof(IconLibrary), "appbar.sort.alphabetical");
        public static string AppbarSortAlphabetical_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sort.alphabetical.png";

        /// <summary>
        /// The sound entries "appbar.sound.0" to "appbar.sound.3" follow the same numbering rule as
        /// the gauges; each number selects a different file.
        /// </summary>
        public static ComponentResourceKey AppbarSound0 => new ComponentResourceKey(typeof(IconLibrary), "appbar.sound.0");
        public static string AppbarSound0_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sound.0.png";

        public static ComponentResourceKey AppbarSound1 => new ComponentResourceKey(typeof(IconLibrary), "appbar.sound.1");
        public static string AppbarSound1_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sound.1.png";

        public static ComponentResourceKey AppbarSound2 => new ComponentResourceKey(typeof(IconLibrary), "appbar.sound.2");
        public static string AppbarSound2_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sound.2.png";

        public static ComponentResourceKey AppbarSound3 => new ComponentResourceKey(typeof(IconLibrary), "appbar.sound.3");
        public static string AppbarSound3_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.sound.3.png";

        public static ComponentResourceKey AppbarSpeakerphone => new ComponentResourceKey(typeof(IconLibrary), "appbar.speakerphone");
        public static string AppbarSpeakerphone_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.speakerphone.png";

        public static ComponentResourceKey AppbarStarAdd => new ComponentResourceKey(typeof(IconLibrary), "appbar.star.add");
        public static string AppbarStarAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.star.add.png";

        public static ComponentResourceKey AppbarStarDelete => new ComponentResourceKey(typeof(IconLibrary), "appbar.star.delete");
        public static string AppbarStarDelete_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.star.delete.png";

        public static ComponentResourceKey AppbarStarInvincible => new ComponentResourceKey(typeof(IconLibrary), "appbar.star.invincible");
        public static string AppbarStarInvincible_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.star.invincible.png";

        public static ComponentResourceKey AppbarStarMinus => new ComponentResourceKey(typeof(IconLibrary), "appbar.star.minus");
        public static string AppbarStarMinus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.star.minus.png";

        public static ComponentResourceKey AppbarStar => new ComponentResourceKey(typeof(IconLibrary), "appbar.star");
        public static string AppbarStar_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.star.png";

        public static ComponentResourceKey AppbarStarRemove => new ComponentResourceKey(typeof(IconLibrary), "appbar.star.remove");
        public static string AppbarStarRemove_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.star.remove.png";

        public static ComponentResourceKey AppbarStop => new ComponentResourceKey(typeof(IconLibrary), "appbar.stop");
        public static string AppbarStop_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.stop.png";

        public static ComponentResourceKey AppbarTagLabel => new ComponentResourceKey(typeof(IconLibrary), "appbar.tag.label");
        public static string AppbarTagLabel_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.tag.label.png";

        public static ComponentResourceKey AppbarTag => new ComponentResourceKey(typeof(IconLibrary), "appbar.tag");
        public static string AppbarTag_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.tag.png";

        public static ComponentResourceKey AppbarTardis => new ComponentResourceKey(typeof(IconLibrary), "appbar.tardis");
        public static string AppbarTardis_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.tardis.png";

        public static ComponentResourceKey AppbarThermometer => new ComponentResourceKey(typeof(IconLibrary), "appbar.thermometer");
        public static string AppbarThermometer_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.thermometer.png";

        public static ComponentResourceKey AppbarThumbsDown => new ComponentResourceKey(typeof(IconLibrary), "appbar.thumbs.down");
        public static string AppbarThumbsDown_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.thumbs.down.png";

        public static ComponentResourceKey AppbarThumbsUp => new ComponentResourceKey(typeof(IconLibrary), "appbar.thumbs.up");
        public static string AppbarThumbsUp_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.thumbs.up.png";

        /// <summary>
        /// AppbarTimer1 to AppbarTimer5 yield ids "appbar.timer.1" to "appbar.timer.5"; the plain
        /// "appbar.timer" key below is a separate entry.
        /// </summary>
        public static ComponentResourceKey AppbarTimer1 => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.1");
        public static string AppbarTimer1_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.1.png";

        public static ComponentResourceKey AppbarTimer2 => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.2");
        public static string AppbarTimer2_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.2.png";

        public static ComponentResourceKey AppbarTimer3 => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.3");
        public static string AppbarTimer3_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.3.png";

        public static ComponentResourceKey AppbarTimer4 => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.4");
        public static string AppbarTimer4_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.4.png";

        public static ComponentResourceKey AppbarTimer5 => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.5");
        public static string AppbarTimer5_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.5.png";

        public static ComponentResourceKey AppbarTimerAlert => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.alert");
        public static string AppbarTimerAlert_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.alert.png";

        public static ComponentResourceKey AppbarTimerCheck => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.check");
        public static string AppbarTimerCheck_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.check.png";

        public static ComponentResourceKey AppbarTimerForward => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.forward");
        public static string AppbarTimerForward_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.forward.png";

        public static ComponentResourceKey AppbarTimerPause => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.pause");
        public static string AppbarTimerPause_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.pause.png";

        public static ComponentResourceKey AppbarTimerPlay => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.play");
        public static string AppbarTimerPlay_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.play.png";

        /// <summary>
        /// "appbar.timer" is a whole id of its own; it is not a group key and does not match any of
        /// the longer "appbar.timer." ids around it.
        /// </summary>
        public static ComponentResourceKey AppbarTimer => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer");
        public static string AppbarTimer_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.png";

        public static ComponentResourceKey AppbarTimerRecord => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.record");
        public static string AppbarTimerRecord_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.record.png";

        public static ComponentResourceKey AppbarTimerRewind => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.rewind");
        public static string AppbarTimerRewind_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.rewind.png";

        public static ComponentResourceKey AppbarTimerStop => new ComponentResourceKey(typeof(IconLibrary), "appbar.timer.stop");
        public static string AppbarTimerStop_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.timer.stop.png";

        public static ComponentResourceKey AppbarTools => new ComponentResourceKey(typeof(IconLibrary), "appbar.tools");
        public static string AppbarTools_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.tools.png";

        public static ComponentResourceKey AppbarTransformRotateClockwise => new ComponentResourceKey(typeof(IconLibrary), "appbar.transform.rotate.clockwise");
        public static string AppbarTransformRotateClockwise_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.transform.rotate.clockwise.png";

        public static ComponentResourceKey AppbarTransformRotateCounterclockwise => new ComponentResourceKey(typeof(IconLibrary), "appbar.transform.rotate.counterclockwise");
        public static string AppbarTransformRotateCounterclockwise_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.transform.rotate.counterclockwise.png";

        public static ComponentResourceKey AppbarTransitHazard => new ComponentResourceKey(typeof(IconLibrary), "appbar.transit.hazard");
        public static string AppbarTransitHazard_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.transit.hazard.png";

        public static ComponentResourceKey AppbarTrophy => new ComponentResourceKey(typeof(IconLibrary), "appbar.trophy");
        public static string AppbarTrophy_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.trophy.png";

        public static ComponentResourceKey AppbarUnlockKeyhole => new ComponentResourceKey(typeof(IconLibrary), "appbar.unlock.keyhole");
        public static string AppbarUnlockKeyhole_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.unlock.keyhole.png";

        public static ComponentResourceKey AppbarUserAdd => new ComponentResourceKey(typeof(IconLibrary), "appbar.user.add");
        public static string AppbarUserAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.user.add.png";

        public static ComponentResourceKey AppbarUserDelete => new ComponentResourceKey(typeof(IconLibrary), "appbar.user.delete");
        public static string AppbarUserDelete_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.user.delete.png";

        public static ComponentResourceKey AppbarUserMinus => new ComponentResourceKey(typeof(IconLibrary), "appbar.user.minus");
        public static string AppbarUserMinus_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.user.minus.png";

        public static ComponentResourceKey AppbarUser => new ComponentResourceKey(typeof(IconLibrary), "appbar.user");
        public static string AppbarUser_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.user.png";

        public static ComponentResourceKey AppbarWarningCircle => new ComponentResourceKey(typeof(IconLibrary), "appbar.warning.circle");
        public static string AppbarWarningCircle_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.warning.circle.png";

        public static ComponentResourceKey AppbarWarning => new ComponentResourceKey(typeof(IconLibrary), "appbar.warning");
        public static string AppbarWarning_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/ModernUi/appbar.warning.png";

        /// <summary>
        /// The Status folder keeps the ModernUi rule that the id equals the file stem: "status.add"
        /// maps to Icons/Status/status.add.png. "status.error" here and the root "Error" key are
        /// separate ids with separate files.
        /// </summary>
        public static ComponentResourceKey StatusAdd => new ComponentResourceKey(typeof(IconLibrary), "status.add");
        public static string StatusAdd_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Status/status.add.png";

        /// <summary>
        /// The trailing 2 is part of both id and file, so "status.add2" maps to status.add2.png and
        /// never equals "status.add".
        /// </summary>
        public static ComponentResourceKey StatusAdd2 => new ComponentResourceKey(typeof(IconLibrary), "status.add2");
        public static string StatusAdd2_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Status/status.add2.png";

        public static ComponentResourceKey StatusCreated => new ComponentResourceKey(typeof(IconLibrary), "status.created");
        public static string StatusCreated_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Status/status.created.png";

        public static ComponentResourceKey StatusError => new ComponentResourceKey(typeof(IconLibrary), "status.error");
        public static string StatusError_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Status/status.error.png";

        /// <summary>
        /// "status.new" maps to Icons/Status/status.new.png. Like every entry, its key and URI are
        /// separate values, so changing one does not change the other.
        /// </summary>
        public static ComponentResourceKey StatusNew => new ComponentResourceKey(typeof(IconLibrary), "status.new");
        public static string StatusNew_Uri => @"pack://application:,,,/Evtalix.Resrces;component/Icons/Status/status.new.png";
    }
}
