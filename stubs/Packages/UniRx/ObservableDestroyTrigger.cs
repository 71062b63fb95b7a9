// Stand-in for UniRx's ObservableDestroyTrigger: disposes what was added to its GameObject when the object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly List<IDisposable> disposablesOnDestroy = new List<IDisposable>();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            disposablesOnDestroy.Add(disposable);
        }

        private void OnDestroy()
        {
            disposablesOnDestroy.ForEach(d => d.Dispose());
            disposablesOnDestroy.Clear();
        }
    }
}
