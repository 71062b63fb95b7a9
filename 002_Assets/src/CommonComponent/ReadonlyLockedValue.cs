/*
 * Uses the same locking pattern as LockedValue, but the value is fixed at construction and the
 * Unlocker only reads it, with Dispose exiting the monitor that Lock entered.
 */
using System;

namespace CommonComponent
{
    internal class ReadonlyLockedValue<T>
    {
        private readonly T value;
        private readonly ReadonlyLockedValue<T>.Unlocker lockObject;
        private readonly object sync;

        public ReadonlyLockedValue(T value)
        {
            this.value = value;
            sync = new object();
            lockObject = new ReadonlyLockedValue<T>.Unlocker(this);
        }

        public ReadonlyLockedValue<T>.Unlocker Lock()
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
            private readonly ReadonlyLockedValue<T> parent;
            /// <summary>
            /// The field is readonly, so this always yields the value passed to the constructor.
            /// </summary>
            public T Value => parent.value;

            public Unlocker(ReadonlyLockedValue<T> parent)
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
