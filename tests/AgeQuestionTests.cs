/*
 * Drives the age questionnaire through Init.showInterstitial, the debug console's AgeQuestion
 * commands, PlayerPrefs and the recorded Firebase events. The constructor points PlayerPrefs at a
 * temp file and clears it, sets the platform to Android, clears recorded events, builds an Init,
 * takes the newest questionnaire clone as the view, then resets saved settings. Helpers tap
 * components, pick dropdown options by label text and format sent events as "action label". Each
 * test then reads the value stored under KEY to check what an answer saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// AgeQuestionAdNet, the stand-in engine and Firebase keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
  public class AgeQuestionTests {
    /// <summary>
    /// PlayerPrefs key for when to show the questionnaire next; the tests expect "shown",
    /// "next-session" or a Unix timestamp string, and any other value makes showInterstitial throw.
    /// </summary>
    const string KEY = "AgeQuestion_NextShowAt";
    readonly Init init;
    readonly AgeQuestionBinding view;

    public AgeQuestionTests() {
      PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "age-question-tests.json");
      PlayerPrefs.DeleteAll();
      Application.platform = RuntimePlatform.Android;
      FirebaseAnalytics.instance.events.Clear();
      init = new GameObject("Init").AddComponent<Init>();
      // Last picks the most recently created clone, so clones made by earlier test instances are
      // skipped.
      view = GameObject.all.Last(go => go.name == "AgeQuestion(Clone)").GetComponent<AgeQuestionBinding>();
      // An earlier test's show keeps next-session questionnaires hidden for the rest of the run.
      run("Reset saved settings");
    }

    /// <summary>
    /// The console is shown before the lookup, and Single throws if no command or more than one
    /// command has the full "AgeQuestion/..." name.
    /// </summary>
    static object run(string command) {
      DConsole.instance.show();
      return DConsole.instance.commands.Single(c => c.name == $"AgeQuestion/{command}").run();
    }

    /// <summary>
    /// Every click handler on the object is invoked, not just the first one found.
    /// </summary>
    static void tap(Component component) {
      foreach (var handler in component.gameObject.GetComponents<IPointerClickHandler>())
        handler.OnPointerClick(new PointerEventData());
    }

    /// <summary>
    /// The dropdown is opened first; then Single needs exactly one active item whose only child's
    /// Text equals the option, so inactive items never match and a missing label throws.
    /// </summary>
    void choose(string option) {
      tap(view.dropDown);
      tap(view.content.Cast<Transform>().Single(item =>
        item.gameObject.activeSelf && item.Cast<Transform>().Single().gameObject.GetComponent<Text>().text == option
      ));
    }

    /// <summary>
    /// Visibility is read from the submit button's parent, the container that holds the button.
    /// </summary>
    bool submitShown => view.submit.transform.parent.gameObject.activeSelf;

    /// <summary>
    /// An event without a label still gets the space, so "not_now" is formatted as "not_now ".
    /// </summary>
    static IEnumerable<string> sentEvents() =>
      FirebaseAnalytics.instance.events.Select(e => $"{e.parameters["action"]} {e.parameters["label"]}");

    [Fact]
    public void answeringSendsTheAnswerAndGenderThenHides() {
      Assert.True(init.showInterstitial());
      Assert.True(view.questionText.gameObject.activeInHierarchy);
      choose("18 or older");
      tap(view.girlToggle);
      tap(view.submit);
      Assert.Equal(new[] { "answer 18_plus", "gender Female" }, sentEvents());
      Assert.True(view.gameObject.activeSelf);
      // The view stays active until the hide animation's full duration has passed.
      Time.pass(view.animation.duration);
      Assert.False(view.gameObject.activeSelf);
      Assert.False(init.showInterstitial());
    }

    [Fact]
    public void notNowWaitsForTheNextSessionOrTheGivenSeconds() {
      init.showInterstitial();
      choose("Not now");
      tap(view.submit);
      Assert.Equal("next-session", PlayerPrefs.GetString(KEY));
      Assert.False(init.showInterstitial());

      run("Reset saved settings");
      init.showInterstitial();
      choose("Ask me in a minute");
      tap(view.submit);
      // The stored value is a Unix timestamp about a minute ahead; allowing 59 to 60 covers a
      // second ticking over between submit and this check.
      Assert.InRange(uint.Parse(PlayerPrefs.GetString(KEY)) - DateTime.Now.toUnixTimestamp(), 59u, 60u);
      Assert.False(init.showInterstitial());
      Assert.Equal(new[] { "not_now ", "not_now " }, sentEvents());
    }

    [Fact]
    public void neverIsStoredAsShown() {
      init.showInterstitial();
      choose("Never ask again");
      tap(view.submit);
      Assert.Equal("shown", PlayerPrefs.GetString(KEY));
      Assert.False(init.showInterstitial());
      Assert.Equal(new[] { "never_again " }, sentEvents());
    }

    [Fact]
    public void debugConsoleResetsAndShowsTheTestQuestionnaire() {
      // Showing the console twice must still leave exactly three AgeQuestion commands, so showing
      // does not register them again.
      DConsole.instance.show();
      DConsole.instance.show();
      Assert.Equal(3, DConsole.instance.commands.Count(c => c.name.StartsWith("AgeQuestion/")));

      PlayerPrefs.SetString(KEY, "shown");
      Assert.False(init.showInterstitial());
      run("Reset saved settings");
      Assert.True(init.showInterstitial());

      run("Show Test Questionnaire");
      var test = GameObject.all.Last(go => go.name == "AgeQuestion(Clone)").GetComponent<AgeQuestionBinding>();
      Assert.NotSame(view, test);
      Assert.True(test.gameObject.activeSelf);
      Assert.Equal("Do you like chicks?", test.questionText.text);
      // Submitting the test questionnaire leaves the shown one working.
      tap(test.submit);
      choose("Under 13");
      tap(view.submit);
      Assert.Equal(new[] { "answer under_13", "gender not defined" }, sentEvents());
    }

    [Fact]
    public void selectionDecidesSubmitAndGenderTogglesAndGenderDefaultsToNotDefined() {
      init.showInterstitial();
      // Submit stays hidden until an option is chosen, and the gender radio buttons appear only
      // for an age answer such as "Under 13", not for "Not now".
      Assert.False(submitShown);
      choose("Not now");
      Assert.True(submitShown);
      Assert.False(view.radioButtons.activeSelf);
      choose("Under 13");
      Assert.True(view.radioButtons.activeSelf);
      tap(view.submit);
      Assert.Equal(new[] { "answer under_13", "gender not defined" }, sentEvents());
    }

    [Fact]
    public void aStoredValueThatIsNoneOfTheThreeThrows() {
      PlayerPrefs.SetString(KEY, "tomorrow");
      Assert.Throws<InvalidOperationException>(() => init.showInterstitial());
    }
  }
}
