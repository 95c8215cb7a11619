// Stand-in for Caliburn.Micro 2.x: ScreenExtensions.ConductWith/DeactivateWith and EnumerableExtensions.Apply.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public static class ScreenExtensions
    {
        /// <summary>
        /// The child is activated each time the parent is, deactivated with it, and let go of when
        /// the parent closes.
        /// </summary>
        public static void ConductWith(this IScreen child, IScreen parent)
        {
            if (!(parent is Screen screen)) return;

            EventHandler<ActivationEventArgs> activated = (sender, e) => child.Activate();
            Action<bool> deactivated = null;
            deactivated = close =>
            {
                child.Deactivate(close);
                if (!close) return;
                screen.Activated -= activated;
                screen.Deactivated -= deactivated;
            };
            screen.Activated += activated;
            screen.Deactivated += deactivated;
        }

        /// <summary>The child is deactivated each time the parent is, and let go of when the parent closes.</summary>
        public static void DeactivateWith(this IScreen child, IScreen parent)
        {
            if (!(parent is Screen screen)) return;

            Action<bool> deactivated = null;
            deactivated = close =>
            {
                child.Deactivate(close);
                if (close) screen.Deactivated -= deactivated;
            };
            screen.Deactivated += deactivated;
        }
    }

    public static class EnumerableExtensions
    {
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }
    }
}
