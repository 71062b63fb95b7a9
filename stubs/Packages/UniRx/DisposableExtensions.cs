// Stand-in for UniRx's DisposableExtensions: a subscription kept until its GameObject is destroyed.
using System;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            ObservableDestroyTrigger trigger = gameObjectComponent.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObjectComponent.gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
