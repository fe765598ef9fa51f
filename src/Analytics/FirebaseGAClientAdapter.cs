/*
 * Adapts the IGAClient analytics calls to Firebase Analytics events. Each hit kind is flattened
 * into a parameter dictionary and passed to the string-named Event overload. That overload builds
 * a FirebaseEvent, logs it at debug level on every platform, and hands it to the Firebase
 * singleton only on Android. Events that fail to build are reported as warnings instead, and Item
 * hits are only logged as errors.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  public class FirebaseGAClientAdapter : IGAClient {
    readonly ILog log;

    public FirebaseGAClientAdapter(FirebaseUserId userId, Duration sessionTimeout, ILog log) {
      this.log = log;
      // Off Android the Firebase singleton is never touched, so the user id and session timeout
      // stay unset; the log is assigned first, so the other methods still work.
      if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android) return;
      var firebase = FirebaseAnalytics.instance;
      firebase.setUserId(userId);
      firebase.setSessionTimeoutDuration(sessionTimeout);
    }

    public void Event(string name, IDictionary<string, OneOf<string, long, double>> parameters) {
      var event_ = FirebaseEvent.create(name, parameters);
      if (log.isDebug) log.debug($"Firebase event: {event_}");
      // rightValue holds the built event only when creation succeeded; the return inside the loop
      // keeps a valid event out of the failure branch, even off Android, where it is just dropped.
      foreach (var fireEvent in event_.rightValue) {
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
          FirebaseAnalytics.instance.logEvent(fireEvent);
        return;
      }

      // Reached only when creation failed; the failures are joined one per line.
      var failures = event_.leftOrThrow.mkString("\n");
      if (log.isWarn) log.warn($"{nameof(FirebaseGAClientAdapter)}:\n{failures}");
    }

    public void Event(GAEvent data) {
      var parameters = FirebaseEvent.createEmptyParams();
      parameters.Add("type", FirebaseEvent.param("event"));
      if (data.category != null) parameters.Add("category", FirebaseEvent.param(data.category));
      if (data.action != null) parameters.Add("action", FirebaseEvent.param(data.action));
      if (data.label != null) parameters.Add("label", FirebaseEvent.param(data.label));
      if (data.value.HasValue)
        parameters.Add("value", FirebaseEvent.param(data.value.Value));
      Event("event", parameters);
    }

    public void AppView(GAAppView data) {
      var parameters = FirebaseEvent.createEmptyParams();
      if (data.screenName != null) parameters.Add("screen_name", FirebaseEvent.param(data.screenName));
      Event("app_view", parameters);
    }

    public void Item(GAItem data) {
      log.error($"{nameof(FirebaseGAClientAdapter)} does not support {nameof(GAItem)}!");
    }

    public void Timing(GATiming data) {
      var parameters = FirebaseEvent.createEmptyParams();
      parameters.Add("type", FirebaseEvent.param("timing"));
      // time_ms is always sent, while the other fields are added only when non-null.
      parameters.Add("time_ms", FirebaseEvent.param(data.timeMs));
      if (data.category != null) parameters.Add("category", FirebaseEvent.param(data.category));
      if (data.name != null) parameters.Add("name", FirebaseEvent.param(data.name));
      if (data.label != null) parameters.Add("label", FirebaseEvent.param(data.label));
      Event("timing", parameters);
    }
  }
}
