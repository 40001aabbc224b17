/*
 * Small MonoBehaviour and GameObject helpers. Invoke runs an action after a delay in seconds on a
 * coroutine owned by the given behaviour, so stopping its coroutines, or deactivating or
 * destroying its GameObject, cancels the action. GetOrAddComponent returns an existing component
 * or adds a new one.
 */
using System;
using System.Collections;
using UnityEngine;
namespace AR.Utils
{
    public static class MonoBehaviorEx
    {
        public static void Invoke(this MonoBehaviour monoBehaviour, Action action, float time)
        {
            monoBehaviour.StartCoroutine(InvokeDelay(action, time));
        }

        private static IEnumerator InvokeDelay(Action action, float time)
        {
            yield return new WaitForSeconds(time);
            action();
        }
        public static T GetOrAddComponent<T>(this GameObject o) where T : Component
        {
            var component = o.GetComponent<T>();
            if (component == null)
            {
                component = o.AddComponent<T>();
            }
            return component;
        }
    }
}
