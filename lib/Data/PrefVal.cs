/*
 * Persists typed values in PlayerPrefs through caller-given string conversions.
 * PrefVal.player.custom builds a PrefVal for a key. read deserializes the stored string, or gives
 * the default when the key is absent. write stores and saves at once.
 */
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  public static class PrefVal {
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  public class PrefValStorage {
    public PrefVal<A> custom<A>(string key, A defaultValue, Fn<A, string> serialize, Fn<string, A> deserialize) =>
      new PrefVal<A>(key, defaultValue, serialize, deserialize);
  }

  /// <summary>A value kept in PlayerPrefs as a string, parsed on every read.</summary>
  public class PrefVal<A> {
    readonly string key;
    readonly A defaultValue;
    readonly Fn<A, string> serialize;
    readonly Fn<string, A> deserialize;

    public PrefVal(string key, A defaultValue, Fn<A, string> serialize, Fn<string, A> deserialize) {
      this.key = key;
      this.defaultValue = defaultValue;
      this.serialize = serialize;
      this.deserialize = deserialize;
    }

    /// <summary>
    /// Nothing is cached: every read calls deserialize again on the stored string.
    /// </summary>
    public A read => PlayerPrefs.HasKey(key) ? deserialize(PlayerPrefs.GetString(key)) : defaultValue;

    public void write(A value) {
      PlayerPrefs.SetString(key, serialize(value));
      PlayerPrefs.Save();
    }

    public override string ToString() => $"PrefVal({key}: {PlayerPrefs.GetString(key)})";
  }
}
