/*
 * Wraps a callback as an IDisposable, so that each call to Dispose runs that callback.
 */
using System;

namespace Velviza.Extensions.Realms
{
    internal class DisposableAction : IDisposable
    {
        private readonly Action action;

        public DisposableAction(Action onDispose)
        {
            this.action = onDispose;
        }

        public void Dispose()
        {
            action();
        }
    }
}
