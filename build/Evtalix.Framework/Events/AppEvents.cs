using System.Threading.Tasks;
using Caliburn.Micro;
using Autofac;

namespace Evtalix.Framework.Events
{

    /// <summary>
    /// Invoked when new <see cref="Autofac"/> container is created. Registers all types that that could be auto-injected.
    /// </summary>
    public class AppInitialized : EventBase
    {
        public AccountInfo AccountInfo { get; set; }
    }

    /// <summary>
    /// When the application language has changed. 
    /// Not yet used. Use NotifyPropertyChanged( () => Whatever) in UI instead OR implement IHAndle&lt;AppLocalizing&gt; in the view model
    /// </summary>
    public class AppLocalizing : EventBase {  }

  
    /// <summary>
    /// Common base; both startable handlers accept only message types derived from it.
    /// </summary>
    public class EventBase { }


    /// <summary>
    /// Injectable event message starting automatically when the creating <see cref="IContainer"/> is ready.
    /// </summary>
    /// <remarks>Created 2020-09-07</remarks>
    /// <typeparam name="T"></typeparam>
    /// <remarks>This kind of implementation is known as the "multiple port workaround"</remarks>
    public abstract class StartableEventBase<T> : EventBase, IHandle<T>, IStartable where T : EventBase
    {
        /// <summary>
        /// Called when autofac creation context is built
        /// </summary>
        void IStartable.Start() { }

        /// <summary>
        /// Autofac calls the empty IStartable.Start when the container is built, so the instance is
        /// created at that point. Each published T then arrives here through Caliburn.Micro.
        /// </summary>
        public abstract void Handle(T message);
    }


    /// <summary>
    /// Injectable event message starting automatically when the creating <see cref="IContainer"/> is ready.
    /// </summary>
    /// <remarks>Do not return asynchronously. wait for https://github.com/dotnet/csharplang/issues/43 </remarks>
    /// <typeparam name="T"></typeparam>
    public abstract class StartableAsyncEventBase<T> : EventBase, IHandleWithTask<T>, IStartable where T : EventBase
    {
        /// <summary>
        /// Called when autofac creation context is built
        /// </summary>
        void IStartable.Start() { }

        /// <summary>
        /// Like the synchronous base, but the handler returns a Task instead of finishing before it
        /// returns.
        /// </summary>
        public abstract Task Handle(T message);
    }
}
