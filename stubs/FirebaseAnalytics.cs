// Stand-in for the Firebase Analytics SDK: it keeps and prints what it is given and sends nothing.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics {
  public class FirebaseAnalytics {
    public static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
    public readonly List<FirebaseEvent> events = new List<FirebaseEvent>();

    public void setUserId(FirebaseUserId userId) => Debug.Log($"Firebase Analytics: user id {userId.id}");
    public void setSessionTimeoutDuration(Duration duration) => Debug.Log($"Firebase Analytics: session timeout {duration}");

    public void logEvent(FirebaseEvent firebaseEvent) {
      events.Add(firebaseEvent);
      Debug.Log($"Firebase Analytics: logged {firebaseEvent}");
    }
  }
}
