/*
 * Small extension helpers for joining, parsing, Unix time and taps. uiClick reuses a GameObject's
 * existing UIClickObservable, so all subscribers share one and each tap calls them in subscription
 * order.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class Exts {
    public static string mkString<A>(this IEnumerable<A> enumerable, string separator) => string.Join(separator, enumerable);
    public static IEnumerable<A> Yield<A>(this A value) { yield return value; }
    public static A clone<A>(this A original) where A : UnityEngine.Object => UnityEngine.Object.Instantiate(original);
    public static UIClickObservable uiClick(this GameObject go) =>
      go.GetComponent<UIClickObservable>() ?? go.AddComponent<UIClickObservable>();

    public static Either<string, uint> parseUInt(this string s) =>
      uint.TryParse(s, out var value) ? new Either<string, uint>(value) : new Either<string, uint>($"'{s}' is not a uint");

    /// <summary>
    /// A date before 1970 gives negative seconds, which the cast to uint wraps into a large value.
    /// </summary>
    public static uint toUnixTimestamp(this DateTime dateTime) => (uint) new DateTimeOffset(dateTime).ToUnixTimeSeconds();
    public static DateTime fromUnixTimestamp(this uint timestamp) => DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
  }

  /// <summary>The taps on its GameObject.</summary>
  public class UIClickObservable : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Starts as an empty delegate so OnPointerClick can call it with no subscribers.
    /// </summary>
    Act<PointerEventData> onClick = _ => { };

    public void subscribe(Act<PointerEventData> act) => onClick += act;
    public void OnPointerClick(PointerEventData eventData) => onClick(eventData);
  }
}
