// Stand-in for the Caliburn.Micro ReactiveUI bridge: ReactiveScreen, a screen whose properties ReactiveUI can observe.
using ReactiveUI;

namespace Caliburn.Micro.ReactiveUI
{
    public class ReactiveScreen : Screen, IReactiveNotifyPropertyChanged
    {
    }
}
