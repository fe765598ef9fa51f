/*
 * The set of every value of the RuntimePlatform enum, built once.
 */
using System;
using System.Collections.Immutable;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Platform {
  public static class RuntimePlatform2 {
    public static readonly ImmutableHashSet<RuntimePlatform> all = Enum.GetValues<RuntimePlatform>().ToImmutableHashSet();
  }
}
