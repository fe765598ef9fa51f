/*
 * Builds analytics events only after checking them against Firebase Analytics' naming and size
 * limits. create collects every broken rule as a message and returns either that list or the
 * event; the constructor is private, so no unchecked event can be made. Parameter values are a
 * string, long or double, and only strings are checked for length. nameFailures applies the same
 * name rules to the event name and to each parameter key.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics {
  public struct FirebaseUserId {
    public readonly string id;

    public FirebaseUserId(string id) { this.id = id; }
  }

  public class FirebaseEvent {
    const int MAX_PARAMS = 25, MAX_VALUE_LENGTH = 100;
    /// <summary>
    /// One letter, then up to 39 letters, digits or underscores. The pattern uses \z instead of $
    /// so that a name with a trailing newline fails.
    /// </summary>
    static readonly Regex validName = new Regex("^[A-Za-z][A-Za-z0-9_]{0,39}\\z");
    static readonly string[] reservedPrefixes = { "firebase_", "google_", "ga_" };

    public readonly string name;
    public readonly IDictionary<string, OneOf<string, long, double>> parameters;

    FirebaseEvent(string name, IDictionary<string, OneOf<string, long, double>> parameters) {
      this.name = name;
      this.parameters = parameters;
    }

    public static IDictionary<string, OneOf<string, long, double>> createEmptyParams() =>
      new Dictionary<string, OneOf<string, long, double>>();

    public static OneOf<string, long, double> param(string value) => new OneOf<string, long, double>(value);
    public static OneOf<string, long, double> param(long value) => new OneOf<string, long, double>(value);

    /// <summary>Checks Firebase Analytics' limits and lists every failure.</summary>
    public static Either<ImmutableList<string>, FirebaseEvent> create(
      string name, IDictionary<string, OneOf<string, long, double>> parameters
    ) {
      var failures = nameFailures("Event", name).ToList();
      // Too many parameters adds one failure, yet every parameter is still checked, so one call
      // lists all problems.
      if (parameters.Count > MAX_PARAMS)
        failures.Add($"Event '{name}' has {parameters.Count} parameters, at most {MAX_PARAMS} are allowed");
      foreach (var param in parameters) {
        failures.AddRange(nameFailures("Parameter", param.Key));
        // Only a string value can be too long; long and double values give false here.
        if (param.Value.aValue.fold(false, s => s.Length > MAX_VALUE_LENGTH))
          failures.Add($"Parameter '{param.Key}' value is longer than {MAX_VALUE_LENGTH} characters");
      }
      return failures.Count == 0
        ? new Either<ImmutableList<string>, FirebaseEvent>(new FirebaseEvent(name, parameters))
        : new Either<ImmutableList<string>, FirebaseEvent>(failures.ToImmutableList());
    }

    static IEnumerable<string> nameFailures(string kind, string name) {
      if (!validName.IsMatch(name))
        yield return $"{kind} name '{name}' must be 1 to 40 letters, digits or underscores, starting with a letter";
      // The prefix check is case-sensitive, so "GA_level" passes; a name like "ga_a-b" gets both
      // messages.
      if (reservedPrefixes.Any(name.StartsWith))
        yield return $"{kind} name '{name}' must not start with {reservedPrefixes.mkString(", ")}";
    }

    public override string ToString() => $"{name}({parameters.mkString(", ")})";
  }
}
