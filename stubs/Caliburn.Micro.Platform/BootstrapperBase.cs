// Stand-in for Caliburn.Micro 2.x: BootstrapperBase, which starts the framework and hands IoC to the application's container.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Initialize switches the framework to the WPF platform, hooks the application's Startup
    /// (when asked to and an application exists), takes the assemblies views are looked up in,
    /// runs Configure and points IoC at GetInstance, GetAllInstances and BuildUp.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;
        private bool _isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        public void Initialize()
        {
            if (_isInitialized) return;
            _isInitialized = true;

            PlatformProvider.Current = new XamlPlatformProvider();
            if (_useApplication && Application.Current != null)
                PrepareApplication();
            StartRuntime();
        }

        protected virtual void PrepareApplication()
        {
            Application.Current.Startup += OnStartup;
        }

        protected virtual void StartRuntime()
        {
            ViewLocator.Assemblies.Clear();
            ViewLocator.Assemblies.AddRange(SelectAssemblies());
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected virtual void Configure() { }

        /// <summary>The assemblies views are looked up in: by default the bootstrapper's own.</summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies() => new[] { GetType().Assembly };

        protected virtual object GetInstance(Type service, string key) => Activator.CreateInstance(service);

        protected virtual IEnumerable<object> GetAllInstances(Type service) => new[] { Activator.CreateInstance(service) };

        protected virtual void BuildUp(object instance) { }

        protected virtual void OnStartup(object sender, StartupEventArgs e) { }
    }
}
