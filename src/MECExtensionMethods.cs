/*
 * CancelWith wraps an IEnumerator<float> coroutine so it advances only while every given
 * GameObject exists and is active in the hierarchy. Objects are checked before each step. Once any
 * is destroyed or inactive, or the inner coroutine finishes, the wrapper ends, and the inner one
 * is never advanced again.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MECExtensionMethods
{
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        while (gameObject && gameObject.activeInHierarchy && coroutine.MoveNext())
        {
            yield return coroutine.Current;
        }
    }

    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2)
    {
        while (gameObject1 && gameObject1.activeInHierarchy && gameObject2 && gameObject2.activeInHierarchy && coroutine.MoveNext())
        {
            yield return coroutine.Current;
        }
    }

    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2, GameObject gameObject3)
    {
        while (gameObject1 && gameObject1.activeInHierarchy && gameObject2 && gameObject2.activeInHierarchy && gameObject3 && gameObject3.activeInHierarchy && coroutine.MoveNext())
        {
            yield return coroutine.Current;
        }
    }
}
