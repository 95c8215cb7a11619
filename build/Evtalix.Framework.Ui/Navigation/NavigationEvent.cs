using System;

namespace Evtalix.Framework.Ui.Navigation
{
    /// <summary>
    /// Base class for all INavigationEvents. Providies information describing how the navigation should occur.
    /// </summary>   
    public class NavigationEvent
    {
        /// <summary>
        /// Is this being used to display a browsable page or dialog box for example?
        /// </summary>
        public bool DoNotJournal { get; set; }
    }
    
    /// <summary>
    /// Generic implementation of <see cref="NavigationEvent"/>
    /// </summary>
    /// <typeparam name="TGenericViewModel">The type of ViewModel that will result from this event.</typeparam>
    public class NavigationEvent<TGenericViewModel> : NavigationEvent, INavigationEvent<TGenericViewModel>
    {
        /// <summary>
        /// The generic argument itself. NavigableConductor compares it by exact type against the
        /// screens it already holds.
        /// </summary>
        public Type ViewModelType
        {
            get
            {
                return typeof(TGenericViewModel) ?? throw new System.InvalidOperationException("[NullGuard] Return value of property 'System.Type Evtalix.Framework.Ui.Navigation.NavigationEvent`1::ViewModelType()' is null.");
            }
        }
    }
}
