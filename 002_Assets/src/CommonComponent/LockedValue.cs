/*
 * Guards a mutable value with a monitor: Lock enters it on a private object and returns one shared
 * Unlocker, whose Value reads and writes the wrapped field and whose Dispose exits the monitor, so
 * a using block scopes access.
 */
using System;
using JetBrains.Annotations;

namespace CommonComponent
{
    internal class LockedValue<T>
    {
        private readonly LockedValue<T>.Unlocker lockObject;
        private readonly object sync;
        private T value;

        public LockedValue(T value)
        {
            this.value = value;
            sync = new object();
            lockObject = new LockedValue<T>.Unlocker(this);
        }

        /// <summary>
        /// Monitor is reentrant, so one thread may Lock again, but every Lock needs one Dispose on
        /// that same thread.
        /// </summary>
        public LockedValue<T>.Unlocker Lock()
        {
            System.Threading.Monitor.Enter(sync);
            return lockObject;
        }

        private void Unlock()
        {
            System.Threading.Monitor.Exit(sync);
        }

        public class Unlocker : IDisposable
        {
            private readonly LockedValue<T> parent;
            [CanBeNull]
            public T Value
            {
                get => parent.value;
                set => parent.value = value;
            }

            public Unlocker(LockedValue<T> parent)
            {
                this.parent = parent;
            }

            public void Dispose()
            {
                parent.Unlock();
            }
        }
    }
}
