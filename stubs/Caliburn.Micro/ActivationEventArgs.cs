// Stand-in for Caliburn.Micro 2.x: the arguments of an activation event.
using System;

namespace Caliburn.Micro
{
    public class ActivationEventArgs : EventArgs
    {
        public bool WasInitialized;
    }
}
