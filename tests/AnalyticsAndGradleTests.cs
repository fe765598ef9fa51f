/*
 * Checks that FirebaseGAClientAdapter turns GA hits into Firebase events only on Android and logs
 * the hits it rejects. It also checks that FirebaseEvent.create reports every broken limit at
 * once, and tests the text that GradleTemplates produces. TestLog captures warnings and errors so
 * the tests can count rejections.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.BuildTools.Gradle;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using Xunit;

namespace Tests {
  public class AnalyticsAndGradleTests {
    /// <summary>
    /// Records only warnings and errors, prefixed with their level; debug output is dropped and
    /// isDebug is false.
    /// </summary>
    class TestLog : ILog {
      public readonly List<string> lines = new List<string>();
      public bool isDebug => false;
      public bool isWarn => true;
      public void debug(object message) { }
      public void warn(object message) => lines.Add($"warn {message}");
      public void error(object message) => lines.Add($"error {message}");
    }

    [Fact]
    public void adapterSendsGAHitsAsFirebaseEventsOnAndroidOnly() {
      var events = FirebaseAnalytics.instance.events;
      events.Clear();
      var log = new TestLog();
      Application.platform = RuntimePlatform.Android;
      var adapter = new FirebaseGAClientAdapter(new FirebaseUserId("user"), new Duration(1000), log);
      // A null label is left out of the event's parameters, while the value 3 is kept.
      adapter.Event(new GAEvent("menu", "tap", null, 3));
      adapter.AppView(new GAAppView("shop"));
      adapter.Timing(new GATiming("load", "level", 250, "first"));
      adapter.Item(new GAItem());
      adapter.Event(new GAEvent("menu", "tap", new string('x', 101)));
      Assert.Equal(new[] {
        "event([type, event], [category, menu], [action, tap], [value, 3])",
        "app_view([screen_name, shop])",
        "timing([type, timing], [time_ms, 250], [category, load], [name, level], [label, first])"
      }, events.Select(e => e.ToString()));
      // Of five hits only three are sent: the GAItem produces the error line and the 101-character
      // label produces the warning.
      Assert.Equal(2, log.lines.Count);
      Assert.StartsWith("error", log.lines[0]);
      Assert.Contains("'label' value is longer than 100", log.lines[1]);

      // On a non-Android platform the adapter sends nothing, so the count stays at three.
      Application.platform = RuntimePlatform.LinuxPlayer;
      new FirebaseGAClientAdapter(new FirebaseUserId("user"), new Duration(1000), log).Event(new GAEvent("menu", "tap", "ok"));
      Assert.Equal(3, events.Count);
    }

    [Fact]
    public void firebaseEventCreateListsEveryBrokenLimit() {
      var parameters = FirebaseEvent.createEmptyParams();
      for (var i = 0; i < 25; i++) parameters.Add($"p{i}", FirebaseEvent.param(new string('x', 100)));
      // A 40-character event name with 25 parameters of 100-character values sits exactly at the
      // limits and is accepted.
      Assert.False(FirebaseEvent.create(new string('e', 40), parameters).rightValue.isEmpty);

      parameters.Add("1st", FirebaseEvent.param(1));
      parameters.Add(new string('p', 41), FirebaseEvent.param(1));
      parameters.Add("firebase_x", FirebaseEvent.param(new string('x', 101)));
      // Reserved event name, too many parameters, two bad parameter names, a reserved one, a long value.
      Assert.Equal(6, FirebaseEvent.create("ga_event", parameters).leftOrThrow.Count);
    }

    /// <summary>
    /// Fixed template data with versionCode 42, package com.example.game, one dependency libA and
    /// trailing text "// end"; only minSdkVersion varies.
    /// </summary>
    static GradleTemplates.MainTemplateData mainData(int minSdkVersion) => new GradleTemplates.MainTemplateData(
      minSdkVersion, 42, new GradleTemplates.BuildScriptData(ImmutableList<string>.Empty), "com.example.game",
      ImmutableList.Create("libA".asLibraryDependency()), "// end"
    );

    [Fact]
    public void gradleTemplates() {
      // The app module comes first, followed by the libraries in the order given, not sorted.
      Assert.Equal("include ':app', ':libB', ':libA'", GradleTemplates.settingsGradleTemplate("app", new[] { "libB", "libA" }));
      var main = GradleTemplates.mainTemplate(mainData(14));
      Assert.Contains("versionCode 42\n", main);
      Assert.Contains("applicationId = \"com.example.game\"", main);
      Assert.Contains("compile project(':libA')", main);
      Assert.EndsWith("// end", main);
      // minSdkVersion 13 throws while 14 passes, so 14 is the lowest value accepted.
      Assert.Throws<Exception>(() => GradleTemplates.mainTemplate(mainData(13)));
      // The Windows path's backslashes become forward slashes in the compile files entry.
      Assert.Contains("compile files('C:/unity/classes.jar')", GradleTemplates.libTemplate(
        new GradleTemplates.LibTemplateData(new PathStr(@"C:\unity\classes.jar"), ImmutableList<string>.Empty)
      ));
    }
  }
}
