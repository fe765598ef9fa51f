/*
 * Holds a minimal future, which only carries an optional value that Future.successful fills at
 * once. It also holds ASync.WithDelay, which runs actions as coroutines of one hidden
 * MonoBehaviour created on the first call.
 */
using System;
using System.Collections;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  public class Future<A> {
    /// <summary>The result, once the future has completed.</summary>
    public readonly Option<A> value;

    public Future(Option<A> value) { this.value = value; }
  }

  public static class Future {
    public static Future<A> successful<A>(A value) => new Future<A>(F.some(value));
  }

  public static class ASync {
    static MonoBehaviour behaviour;

    /// <summary>Runs the action once that many seconds of game time have passed.</summary>
    public static void WithDelay(float seconds, Action action) {
      // Reused on later calls; DontDestroyOnLoad keeps its object through scene loads.
      if (behaviour == null) {
        var go = new GameObject("ASync helper");
        UnityEngine.Object.DontDestroyOnLoad(go);
        behaviour = go.AddComponent<MonoBehaviour>();
      }
      behaviour.StartCoroutine(delayed(seconds, action));
    }

    static IEnumerator delayed(float seconds, Action action) {
      yield return new WaitForSeconds(seconds);
      action();
    }
  }
}
