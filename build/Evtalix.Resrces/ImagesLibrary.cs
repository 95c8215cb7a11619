/*
 * Names each bundled image twice: once as a ComponentResourceKey built from this class's type and
 * a string id, and once as a pack URI string that points at the image file inside this assembly.
 * The two members of a pair never reference each other. The key finds an image only if some
 * resource dictionary holds an entry under an equal key, while the URI loads the file straight
 * from the assembly. No state is kept: every getter builds its key or returns its literal again on
 * each read, so members can be read in any order. Files sit under Images, Images/GetStarted and
 * Images/ToolbarItems.
 */
using System.Windows;

namespace Evtalix.Resrces
{
    /// <summary>
    /// Gives a list with image resources
    /// </summary>
    public static class ImagesLibrary
    {
        /// <summary>
        /// Each key property pairs with a _Uri property of the same prefix. The key's id usually
        /// equals the file's base name, but the property names use their own casing, so take the id
        /// from the string literal and not from the property name.
        /// </summary>
        public static ComponentResourceKey AppbarKeyBig
        {
            get
            {
                // A new key object is built on every read. It still works as a dictionary key
                // because ComponentResourceKey compares by its type and its resource id: two reads
                // of AppbarKeyBig give two distinct objects that are Equal and hash alike. The
                // typeof argument is part of that identity, so a key made with another type and
                // the same "appbar.key.big" id would not match.
                return new ComponentResourceKey(typeof (ImagesLibrary), "appbar.key.big");
            }
        }

        /// <summary>
        /// In this pack URI, ",,," stands for the escaped "///" of the application authority.
        /// "Evtalix.Resrces;component" names the assembly by its short name, spelled exactly as the
        /// built assembly is named. The rest is the file's path inside that assembly. The value is
        /// a plain string, so callers build the Uri themselves, for example new
        /// Uri(AppbarKeyBig_Uri), which is absolute and needs no UriKind.
        /// </summary>
        public static string AppbarKeyBig_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/appbar.key.big.png";
            }
        }

        /// <summary>
        /// The id "avatar" is all lower case while most ids here start with a capital. String ids
        /// compare by exact characters, so a dictionary entry keyed "Avatar" would not be found by
        /// this key.
        /// </summary>
        public static ComponentResourceKey Avatar
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "avatar");
            }
        }

        /// <summary>
        /// This file sits directly under Images, like the logo entries. The GetStarted and
        /// ToolbarItems groups further down add a subfolder to the path.
        /// </summary>
        public static string Avatar_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/avatar.png";
            }
        }

        public static ComponentResourceKey Back
        {
            get
            {
                // Id and file base name are both "Back", so Back_Uri ends in Back.png. This match
                // is a naming pattern only; nothing in the code ties the two strings together.
                return new ComponentResourceKey(typeof (ImagesLibrary), "Back");
            }
        }

        public static string Back_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/Back.png";
            }
        }

        /// <summary>
        /// The property is spelled Easyredminelogo but its id is "EasyRedmineLogo". Any resource
        /// dictionary entry that serves this key must use the id spelling, capitals included.
        /// </summary>
        public static ComponentResourceKey Easyredminelogo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "EasyRedmineLogo");
            }
        }

        public static string Easyredminelogo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/EasyRedmineLogo.png";
            }
        }

        /// <summary>
        /// The id "EPLogo" keeps both leading capitals, while the property and its _Uri partner are
        /// spelled Eplogo.
        /// </summary>
        public static ComponentResourceKey Eplogo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "EPLogo");
            }
        }

        public static string Eplogo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/EPLogo.png";
            }
        }

        /// <summary>
        /// The id "ep_outlook_logo" uses underscores, and the property turns them into
        /// EpOutlookLogo. YoutrackLogo, EpLeftside and later entries follow the same pattern, so
        /// searching for a property name will not find its id.
        /// </summary>
        public static ComponentResourceKey EpOutlookLogo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "ep_outlook_logo");
            }
        }

        public static string EpOutlookLogo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ep_outlook_logo.png";
            }
        }

        /// <summary>
        /// Dots stay inside the id "logo.circle.only", just as in "appbar.key.big". The file name
        /// keeps them too, with .png added after them.
        /// </summary>
        public static ComponentResourceKey LogoCircleOnly
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "logo.circle.only");
            }
        }

        public static string LogoCircleOnly_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/logo.circle.only.png";
            }
        }

        /// <summary>
        /// Logo and LogoPng are separate entries for the same base name. This key "Logo" pairs with
        /// Logo_Uri, which names Logo.ico, while LogoPng uses the id "Logo_png" for Logo.png. The
        /// ids must differ, because one resource dictionary cannot hold two entries with equal
        /// keys.
        /// </summary>
        public static ComponentResourceKey Logo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Logo");
            }
        }

        /// <summary>
        /// This URI ends in .ico, not .png. Code that assumes every _Uri here names a PNG file is
        /// wrong for this entry and for YoutrackLogo_Uri, which ends in .gif.
        /// </summary>
        public static string Logo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/Logo.ico";
            }
        }

        public static ComponentResourceKey LogoPng
        {
            get
            {
                // The "_png" suffix exists only in the id, to keep it apart from "Logo". The file
                // itself is plain Logo.png.
                return new ComponentResourceKey(typeof (ImagesLibrary), "Logo_png");
            }
        }

        public static string LogoPng_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/Logo.png";
            }
        }

        public static ComponentResourceKey Planologo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "PlanoLogo");
            }
        }

        public static string Planologo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/PlanoLogo.png";
            }
        }

        /// <summary>
        /// Redmineaddinlogo, Redminelogo and Redminelogofluid are three distinct keys for three
        /// distinct files, even though their property names differ only after the common prefix.
        /// </summary>
        public static ComponentResourceKey Redmineaddinlogo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "RedmineAddinLogo");
            }
        }

        public static string Redmineaddinlogo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/RedmineAddinLogo.png";
            }
        }

        public static ComponentResourceKey Redminelogo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "RedmineLogo");
            }
        }

        public static string Redminelogo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/RedmineLogo.png";
            }
        }

        /// <summary>
        /// The id "RedmineLogoFluid" and the file RedmineLogoFluid.png both keep the capital F that
        /// the property name drops.
        /// </summary>
        public static ComponentResourceKey Redminelogofluid
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "RedmineLogoFluid");
            }
        }

        public static string Redminelogofluid_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/RedmineLogoFluid.png";
            }
        }

        /// <summary>
        /// The id "YouTrack_logo" mixes capitals and an underscore. It must be copied exactly,
        /// because the property name YoutrackLogo spells it differently.
        /// </summary>
        public static ComponentResourceKey YoutrackLogo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "YouTrack_logo");
            }
        }

        public static string YoutrackLogo_Uri
        {
            get
            {
                // This is the only .gif entry. Its partner key id carries no extension, so nothing
                // on the key side shows the format.
                return "pack://application:,,,/Evtalix.Resrces;component/Images/YouTrack_logo.gif";
            }
        }

        /// <summary>
        /// From here on the files sit in the GetStarted subfolder. Their ids are the lower-case
        /// base names with underscores, for example "ep_leftside" for GetStarted/ep_leftside.png.
        /// </summary>
        public static ComponentResourceKey EpLeftside
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "ep_leftside");
            }
        }

        /// <summary>
        /// The subfolder appears only in this URI string. The key id holds no folder, so moving the
        /// file changes this path but not the id.
        /// </summary>
        public static string EpLeftside_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/ep_leftside.png";
            }
        }

        /// <summary>
        /// "ep_ribbon" and "ep_taskdetails" complete the Ep set begun by "ep_leftside". Together
        /// they form three images, each with its own key and its own file.
        /// </summary>
        public static ComponentResourceKey EpRibbon
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "ep_ribbon");
            }
        }

        public static string EpRibbon_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/ep_ribbon.png";
            }
        }

        public static ComponentResourceKey EpTaskdetails
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "ep_taskdetails");
            }
        }

        public static string EpTaskdetails_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/ep_taskdetails.png";
            }
        }

        /// <summary>
        /// The Redmine entries mirror the Ep set: leftside, ribbon and taskdetails. Each Redmine id
        /// differs from its Ep counterpart only in the "redmine_" prefix, and so does each file
        /// name.
        /// </summary>
        public static ComponentResourceKey RedmineLeftside
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "redmine_leftside");
            }
        }

        public static string RedmineLeftside_Uri
        {
            get
            {
                // The GetStarted path is repeated in full in every URI of this group. A folder
                // rename has to touch each of these strings one by one.
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/redmine_leftside.png";
            }
        }

        public static ComponentResourceKey RedmineRibbon
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "redmine_ribbon");
            }
        }

        public static string RedmineRibbon_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/redmine_ribbon.png";
            }
        }

        public static ComponentResourceKey RedmineTaskdetails
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "redmine_taskdetails");
            }
        }

        public static string RedmineTaskdetails_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/redmine_taskdetails.png";
            }
        }

        /// <summary>
        /// TypeEpAddress and TypeRedmineAddress follow the same prefix pattern, mapping to
        /// type_ep_address.png and type_redmine_address.png in GetStarted.
        /// </summary>
        public static ComponentResourceKey TypeEpAddress
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "type_ep_address");
            }
        }

        public static string TypeEpAddress_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/type_ep_address.png";
            }
        }

        public static ComponentResourceKey TypeRedmineAddress
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "type_redmine_address");
            }
        }

        public static string TypeRedmineAddress_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/GetStarted/type_redmine_address.png";
            }
        }

        /// <summary>
        /// The remaining entries live in ToolbarItems and come in pairs: a plain image and a
        /// "Selected" image, each with its own id and its own file. For example, "About" goes with
        /// About.png and "AboutSelected" with AboutSelected.png.
        /// </summary>
        public static ComponentResourceKey About
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "About");
            }
        }

        public static string About_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/About.png";
            }
        }

        /// <summary>
        /// The Selected image is a separate resource, not a state of the About one. To show it,
        /// code must look up this key or load this URI on its own.
        /// </summary>
        public static ComponentResourceKey Aboutselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "AboutSelected");
            }
        }

        public static string Aboutselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/AboutSelected.png";
            }
        }

        /// <summary>
        /// "Bug" and "BugSelected" follow the pair pattern. The property Bugselected lowers the S
        /// that the id and the file name keep.
        /// </summary>
        public static ComponentResourceKey Bug
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Bug");
            }
        }

        public static string Bug_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Bug.png";
            }
        }

        public static ComponentResourceKey Bugselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "BugSelected");
            }
        }

        public static string Bugselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/BugSelected.png";
            }
        }

        /// <summary>
        /// "Code" and "CodeSelected" are another pair. As with every key here, the two ids differ,
        /// so both can sit in the same resource dictionary.
        /// </summary>
        public static ComponentResourceKey Code
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Code");
            }
        }

        public static string Code_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Code.png";
            }
        }

        public static ComponentResourceKey Codeselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "CodeSelected");
            }
        }

        public static string Codeselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/CodeSelected.png";
            }
        }

        /// <summary>
        /// "Demo" and "DemoSelected" form another pair in ToolbarItems, with the same lower-case s
        /// in the property name Demoselected.
        /// </summary>
        public static ComponentResourceKey Demo
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Demo");
            }
        }

        public static string Demo_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Demo.png";
            }
        }

        public static ComponentResourceKey Demoselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "DemoSelected");
            }
        }

        public static string Demoselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/DemoSelected.png";
            }
        }

        /// <summary>
        /// Email and Mail, further down, are separate pairs with separate files, Email.png and
        /// Mail.png. Neither key resolves to the other's image.
        /// </summary>
        public static ComponentResourceKey Email
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Email");
            }
        }

        public static string Email_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Email.png";
            }
        }

        public static ComponentResourceKey Emailselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "EmailSelected");
            }
        }

        public static string Emailselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/EmailSelected.png";
            }
        }

        /// <summary>
        /// "FlowDirection" here is only a resource id string. As a key it is distinct from the WPF
        /// FlowDirection property that shares the name, so the two don't collide in lookups.
        /// </summary>
        public static ComponentResourceKey Flowdirection
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "FlowDirection");
            }
        }

        public static string Flowdirection_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/FlowDirection.png";
            }
        }

        public static ComponentResourceKey Flowdirectionselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "FlowDirectionSelected");
            }
        }

        public static string Flowdirectionselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/FlowDirectionSelected.png";
            }
        }

        /// <summary>
        /// "Help" and "HelpSelected" continue the ToolbarItems pattern. Each URI repeats the full
        /// pack prefix and folder.
        /// </summary>
        public static ComponentResourceKey Help
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Help");
            }
        }

        public static string Help_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Help.png";
            }
        }

        public static ComponentResourceKey Helpselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "HelpSelected");
            }
        }

        public static string Helpselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/HelpSelected.png";
            }
        }

        /// <summary>
        /// "Home" and "HomeSelected" are paired the same way. The property Homeselected returns the
        /// path for HomeSelected.png.
        /// </summary>
        public static ComponentResourceKey Home
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Home");
            }
        }

        public static string Home_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Home.png";
            }
        }

        public static ComponentResourceKey Homeselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "HomeSelected");
            }
        }

        public static string Homeselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/HomeSelected.png";
            }
        }

        /// <summary>
        /// "Info" and "InfoSelected" form a pair that is separate from About and Help, with files
        /// of their own.
        /// </summary>
        public static ComponentResourceKey Info
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Info");
            }
        }

        public static string Info_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Info.png";
            }
        }

        public static ComponentResourceKey Infoselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "InfoSelected");
            }
        }

        public static string Infoselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/InfoSelected.png";
            }
        }

        public static ComponentResourceKey Mail
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Mail");
            }
        }

        public static string Mail_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Mail.png";
            }
        }

        public static ComponentResourceKey Mailselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "MailSelected");
            }
        }

        public static string Mailselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/MailSelected.png";
            }
        }

        /// <summary>
        /// Next and Prev, below, are two independent pairs. Each direction has its own plain and
        /// Selected image, so four keys and four files in all.
        /// </summary>
        public static ComponentResourceKey Next
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Next");
            }
        }

        public static string Next_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Next.png";
            }
        }

        public static ComponentResourceKey Nextselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "NextSelected");
            }
        }

        public static string Nextselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/NextSelected.png";
            }
        }

        /// <summary>
        /// "Options" and "OptionsSelected" follow the same pattern. The id and file name of the
        /// Selected variant simply append "Selected" to the base.
        /// </summary>
        public static ComponentResourceKey Options
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Options");
            }
        }

        public static string Options_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Options.png";
            }
        }

        public static ComponentResourceKey Optionsselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "OptionsSelected");
            }
        }

        public static string Optionsselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/OptionsSelected.png";
            }
        }

        public static ComponentResourceKey Prev
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Prev");
            }
        }

        public static string Prev_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Prev.png";
            }
        }

        public static ComponentResourceKey Prevselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "PrevSelected");
            }
        }

        public static string Prevselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/PrevSelected.png";
            }
        }

        /// <summary>
        /// "Support" and "SupportSelected" are one more pair. The Selected path differs from the
        /// plain one only by that suffix before .png.
        /// </summary>
        public static ComponentResourceKey Support
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Support");
            }
        }

        public static string Support_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Support.png";
            }
        }

        public static ComponentResourceKey Supportselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "SupportSelected");
            }
        }

        public static string Supportselected_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/SupportSelected.png";
            }
        }

        /// <summary>
        /// "Themes" and "ThemesSelected" form the last pair, with the same key and URI layout as
        /// the other toolbar entries.
        /// </summary>
        public static ComponentResourceKey Themes
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "Themes");
            }
        }

        public static string Themes_Uri
        {
            get
            {
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/Themes.png";
            }
        }

        public static ComponentResourceKey Themesselected
        {
            get
            {
                return new ComponentResourceKey(typeof (ImagesLibrary), "ThemesSelected");
            }
        }

        public static string Themesselected_Uri
        {
            get
            {
                // To add an image, add a key property with an id not used by any other key and a
                // _Uri property with the file's path in this assembly. The URI is a plain string
                // and is not checked at build time, so a wrong path shows up only when the URI is
                // loaded.
                return "pack://application:,,,/Evtalix.Resrces;component/Images/ToolbarItems/ThemesSelected.png";
            }
        }

    }
}
