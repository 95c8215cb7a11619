// The add-in's start, Outlook's part of it and no more: Outlook (the stand-in) runs with a profile, builds the
// add-in (ThisAddIn) through VSTO's factory with a service provider that serves its Application, loads it
// (Initialize, Startup), asks it for its ribbon (IRibbonExtensibility, GetCustomUI of the main window) and runs
// its dispatcher, on which the add-in's delayed start and first sync run; then it prints the add-in's store.
// Usage: OutlookHost [serviceRoot user password]. With the three arguments they are saved as the user's settings
// before the add-in loads; without them the saved settings are used.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Threading;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Office.Outlook.Addin;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Exception = System.Exception;

namespace OutlookHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 3)
            {
                SaveSettings(new Uri(args[0]), args[1], args[2]);
                Console.WriteLine($"Settings saved: {args[0]} as {args[1]}.");
            }

            var outlook = new ApplicationClass("Outlook", args.Length == 3 ? args[1] : Environment.UserName);
            var services = new ServiceContainer();
            services.AddService(typeof(Application), outlook);
            var addin = new ThisAddIn(new Factory(), services);
            var stopped = false;
            try
            {
                Console.WriteLine("Outlook loads the add-in (Initialize, Startup).");
                addin.Load();
                var ribbon = (IRibbonExtensibility)((IServiceProvider)addin).GetService(typeof(IRibbonExtensibility));
                Console.WriteLine($"Outlook asks for the ribbon: {ribbon.GetCustomUI("Microsoft.Outlook.Explorer").Length} characters of XML.");
                Console.WriteLine("Outlook runs its dispatcher: the add-in's delayed start and first sync.");
                RunUntilSynced(outlook);
            }
            catch (Exception e)
            {
                stopped = true;
                var method = e.TargetSite;
                Console.WriteLine($"The add-in stopped in {method?.DeclaringType}.{method?.Name} ({method?.DeclaringType?.Assembly.GetName().Name}):");
                Console.WriteLine($"  {e.GetType().FullName}: {e.Message}");
            }

            PrintStores(outlook);
            return stopped ? 1 : 0;
        }

        /// <summary>
        /// The user's saved settings (the service, its address and the sign-in), written through the
        /// settings provider as the settings window writes them.
        /// </summary>
        private static void SaveSettings(Uri serviceRoot, string user, string password)
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new EventAggregator()).As<IEventAggregator>();
            builder.RegisterInstance(new EasyProjectsAddinProductInfo()).As<IProductInfo>();
            builder.UseJsonSettingsProvider();
            using (var container = builder.Build())
            {
                container.Resolve<ISettingsProvider>().UpdateSettings<ClientSettings>(s =>
                {
                    s.Service = ConnectTo.EasyProjects;
                    s.EasyProjectsRoot = serviceRoot;
                    s.UserName = user;
                    s.Password = password;
                });
            }
        }

        /// <summary>
        /// Outlook's message loop: the dispatcher runs until the add-in's store holds items that have
        /// not changed for five seconds (its first sync is over), at most two minutes.
        /// </summary>
        private static void RunUntilSynced(ApplicationClass outlook)
        {
            var frame = new DispatcherFrame();
            var until = DateTime.Now.AddMinutes(2);
            var last = -1;
            var quiet = 0;
            var timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (s, e) =>
            {
                var count = AddinStores(outlook).Sum(store => Tree(store.GetRootFolder()).Sum(f => f.Items.Count));
                quiet = count > 0 && count == last ? quiet + 1 : 0;
                last = count;
                frame.Continue = quiet < 5 && DateTime.Now < until;
            }, Dispatcher.CurrentDispatcher);
            Dispatcher.PushFrame(frame);
            timer.Stop();
        }

        /// <summary>
        /// The stores the add-in added to the profile (all but the profile's own).
        /// </summary>
        private static IEnumerable<Store> AddinStores(ApplicationClass outlook)
        {
            return outlook.Session.Stores.Cast<Store>().Where(s => s.StoreID != outlook.Session.DefaultStore.StoreID);
        }

        private static IEnumerable<MAPIFolder> Tree(MAPIFolder folder)
        {
            return new[] { folder }.Concat(folder.Folders.Cast<MAPIFolder>().SelectMany(Tree));
        }

        private static void PrintStores(ApplicationClass outlook)
        {
            var stores = AddinStores(outlook).ToList();
            Console.WriteLine($"The add-in's stores in the profile: {stores.Count}");
            foreach (var store in stores)
            {
                Console.WriteLine(store.DisplayName);
                Print(store.GetRootFolder(), "  ");
            }
        }

        private static void Print(MAPIFolder folder, string indent)
        {
            foreach (MAPIFolder child in folder.Folders)
            {
                Console.WriteLine($"{indent}{child.Name}/");
                foreach (dynamic item in child.Items)
                    Console.WriteLine($"{indent}  {item.MessageClass}: {item.Subject}");
                Print(child, indent + "  ");
            }
        }
    }
}
