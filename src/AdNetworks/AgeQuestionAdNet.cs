/*
 * Shows an age question popup through the interstitial ad provider interface and remembers the
 * player's response across runs. Creating the factory data clones the prefab once, builds one list
 * button per configured option, and wires up the dropdown, gender toggles and submit button. Each
 * show call first checks the persisted nextShowAt schedule, then reactivates the instance and
 * restarts its tween. Submitting sends analytics events when init data exists, writes the new
 * schedule, and hides the popup after the reverse tween. The debug console can reset the schedule
 * or build a separate test questionnaire.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Platform;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELGame.AdNetworks
{
  internal partial class AgeQuestionAdNet : AdNetworkProviderHelpers
  {
    private const string C_AGE_QUESTIONNAIRE = "AgeQuestionaire";
    public static Option<AgeQuestionBinding> prefab = F.none<AgeQuestionBinding>();
    private const AdNetwork NETWORK = AdNetwork.AgeQuestion;
    /// <summary>
    /// Set by each successful show and cleared only by the console reset. A NextSession schedule
    /// shows only while this is false, so a "next session" response waits until the app runs again.
    /// </summary>
    private static bool shownThisSession = false;
    // Kept for each questionnaire, so the console's test questionnaire leaves the shown one as it is.
    private static readonly Dictionary<AgeQuestionBinding, bool> enableClick = new Dictionary<AgeQuestionBinding, bool>();
    /// <summary>
    /// Holds the option index last chosen for each instance. getData selects index 0 on creation,
    /// so the show path and the submit handler can read it without a missing key.
    /// </summary>
    private static readonly Dictionary<AgeQuestionBinding, int> selectedIndex = new Dictionary<AgeQuestionBinding, int>();

    public enum Gender { Male, Female }

    partial struct ShouldShow
    {
      /// <summary>
      /// Shown means never again, NextSession means on the next run, and a DateTime means once the
      /// clock reaches it.
      /// </summary>
      public readonly OneOf<Shown, NextSession, DateTime> showOn;

      public ShouldShow(OneOf<Shown, NextSession, DateTime> showOn) { this.showOn = showOn; }

      public bool shouldShow => showOn.fold(
        _ => false,
        _ => !shownThisSession,
        showAt => DateTime.Now >= showAt
      );
    }

    /// <summary>
    /// Pairs the cloned popup with the config its options were built from, because show and submit
    /// index into that config by the selected index.
    /// </summary>
    struct FactoryData
    {
      public readonly AgeQuestionBinding instance;
      public readonly AgeQuestionCfg config;

      public FactoryData(AgeQuestionBinding instance, AgeQuestionCfg config) {
        this.instance = instance;
        this.config = config;
      }
    }

    /// <summary>
    /// Persisted as text: "shown", "next-session", or the Unix timestamp of the DateTime. Any other
    /// text is parsed as an unsigned integer, which throws when parsing fails. The NextSession
    /// default lets a fresh install show the popup once per run until the player gives a lasting
    /// response.
    /// </summary>
    private static readonly PrefVal<ShouldShow> nextShowAt = PrefVal.player.custom(
      "AgeQuestion_NextShowAt",
      new ShouldShow(new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(new ShouldShow.NextSession())),
      // ReSharper disable once PossibleNullReferenceException
      v => v.showOn.fold(
        _ => "shown",
        _ => "next-session",
        dt => dt.toUnixTimestamp().ToString()
      ),
      s => new ShouldShow(
        s == "shown" ? new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(new ShouldShow.Shown()) :
        s == "next-session" ? new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(new ShouldShow.NextSession()) :
        // ReSharper disable once PossibleNullReferenceException
        new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(s.parseUInt().rightOrThrow.fromUnixTimestamp())
      )
    );

    /// <summary>
    /// Builds the data once from the init config. When the prefab is unset, the data is none and
    /// every show request resolves to false.
    /// </summary>
    public static AdNetworkProvider.IFactory factory = 
      new AdNetworkProvider.Factory<Option<FactoryData>>(
        AdNetwork.AgeQuestion, RuntimePlatform2.all,
        initData => createData(getData(F.some(initData), initData.cfg.ageQuestion)),
        null,
        dataOpt => new InterstitialFns(
          NETWORK,
          () => { },
          () => {
            foreach (var data in dataOpt) {
              // For example, a schedule of now plus 3600 seconds keeps this false for an hour, so
              // the future resolves to false without touching the UI.
              if (!nextShowAt.read.shouldShow) {
                if (Log.isDebug) Log.rdebug($"Not showing age questionaire because {nameof(nextShowAt)} is {nextShowAt}");
                return Future.successful(false);
              }

              // Restores submit visibility for the kept selection. Submit stays visible unless
              // aValue holds a value whose allowSubmit is false.
              var allowSubmit = data.config.options[selectedIndex[data.instance]].details.aValue.fold(true, notNow => notNow.allowSubmit);
              data.instance.submit.transform.parent.gameObject.SetActive(allowSubmit);

              // Turns clicks back on after the previous submit turned them off during its hide
              // animation.
              enableClick[data.instance] = true;
              showQuestionnaire(data.instance);
              shownThisSession = true;
              return Future.successful(true);
            }
            if (Log.isDebug) Log.rdebug($"Not showing age questionaire because {nameof(dataOpt)} is None");
            return Future.successful(false);
          }
        ),
        null,
        null
      );

    static AgeQuestionAdNet() {
      // Registration runs each time the console opens. The test config uses fixed options, so it
      // does not depend on the loaded config.
      DConsole.instance.onShow += dc => {
        var dConsoleCfg = new AgeQuestionCfg(
          "Do you like chicks?", "This is a test questionnaire.",
          ImmutableList.Create(
            new AgeQuestionCfg.Opt("Not now", new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(new AgeQuestionCfg.NotNow())),
            new AgeQuestionCfg.Opt("Never", new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(new AgeQuestionCfg.Never())),
            new AgeQuestionCfg.Opt("Yes", new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(new AgeQuestionCfg.Answer("Yes"))),
            new AgeQuestionCfg.Opt("No", new OneOf<AgeQuestionCfg.NotNow, AgeQuestionCfg.Never, AgeQuestionCfg.Answer>(new AgeQuestionCfg.Answer("No")))
          )
        );

        var registrar = dc.registrarFor(AdNetwork.AgeQuestion.ToString());

        registrar.register("Reset saved settings", () => {
          shownThisSession = false;
          // Writing the current time rather than NextSession makes shouldShow true at once, even
          // within this session.
          nextShowAt.write(new ShouldShow(new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(DateTime.Now)));
        });
        registrar.register($"{nextShowAt}?", () => nextShowAt);
        registrar.register("Show Test Questionnaire", () => {
          // Passing no init data means this instance sends no analytics events. It is a new clone,
          // separate from the one the factory holds.
          var dataOpt = getData(F.none<AdNetworkProvider.FactoryInitData>(), dConsoleCfg);
          foreach (var data in dataOpt) showQuestionnaire(data.instance);
          return dataOpt;
        });
      };
    }

    private static void showQuestionnaire(AgeQuestionBinding instance) {
      instance.gameObject.SetActive(true);
      // Restarts the tween from the beginning, since a submit leaves it played backwards.
      instance.animation.DORestart(false);
    }

    static Option<FactoryData> getData(Option<AdNetworkProvider.FactoryInitData> initData, AgeQuestionCfg cfg) {
      var dataOpt = prefab.map(_prefab => {
        var instance = _prefab.clone();
        instance.radioButtons.SetActive(false);
        enableClick[instance] = true;
        // Keeps the popup alive across scene loads so the factory's single instance stays usable.
        UnityEngine.Object.DontDestroyOnLoad(instance);

        // Opening the dropdown hides the current selection, the radio buttons and submit until an
        // option is picked, which then calls onSelectionButtonPress.
        instance.dropDown.gameObject.uiClick().subscribe(_ => {
          if (!enableClick[instance]) return;
          instance.radioButtons.SetActive(false);
          instance.selectionTransform.gameObject.SetActive(false);
          instance.template.gameObject.SetActive(true);
          instance.submit.transform.parent.gameObject.SetActive(false);
        });

        // Applies a picked option. Submit follows that option's allowSubmit in the same way as the
        // show path, the radio buttons follow details.isC, and the list closes back to the chosen
        // text.
        Act<int> onSelectionButtonPress = selectionIndex => {
          var details = cfg.options[selectionIndex].details;
          instance.submit.transform.parent.gameObject.SetActive(details.aValue.fold(true, notNow => notNow.allowSubmit));
          instance.radioButtons.SetActive(details.isC);

          selectedIndex[instance] = selectionIndex;
          instance.selectionText.text = cfg.options[selectionIndex].text;
          instance.selectionTransform.gameObject.SetActive(true);
          instance.template.gameObject.SetActive(false);
        };

        // Captured by the toggle listeners and read on submit. It stays none, and is reported as
        // "not defined", if neither toggle ever changes.
        Option<Gender> selectedGender = F.none<Gender>();
        Act<Gender> onGenderButtonPress = gender => { selectedGender = F.some(gender); };
        // Any value change, including turning a toggle off, records that toggle's gender.
        instance.boyToggle.onValueChanged.AddListener(_ => onGenderButtonPress.Invoke(Gender.Male));
        instance.girlToggle.onValueChanged.AddListener(_ => onGenderButtonPress.Invoke(Gender.Female));

        for (var idx = 0; idx < cfg.options.Count; idx++) {
          var optionIdx = idx;
          // The template's text is set before cloning, so each clone starts with its own option
          // label. optionIdx is a per-iteration copy, so each listener keeps its own index.
          instance.itemTemplateText.text = cfg.options[idx].text;
          var newOption = instance.itemTemplate.clone();
          newOption.onClick.AddListener(() => onSelectionButtonPress.Invoke(optionIdx));
          newOption.transform.SetParent(instance.content, false);
        }

        // Hidden after the loop so only the generated copies appear in the list.
        instance.itemTemplate.gameObject.SetActive(false);
        instance.gameObject.SetActive(false);
        instance.questionText.text = cfg.questionText;
        instance.disclaimerText.text = cfg.disclaimerText;
        // Starts on option 0, so options must not be empty.
        onSelectionButtonPress.Invoke(0);

        instance.submit.onClick.AddListener(() => {
          // Blocks repeat submits while the hide tween runs, and until the next show sets the flag
          // again.
          if (!enableClick[instance]) return;

          cfg.options[selectedIndex[instance]].details.voidFold(
            notNow => {
              foreach (var initD in initData) initD.analytics.Event(new GAEvent(C_AGE_QUESTIONNAIRE, "not_now", ""));

              // For example, a nextShowAfter of 600 seconds writes now plus ten minutes, so a show
              // request inside that window returns false.
              nextShowAt.write(new ShouldShow(
                notNow.nextShowAfter.fold<OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>>(
                  // Will be shown after new session, i.e. next run
                  _ => new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(new ShouldShow.NextSession()),
                  // Will be shown after given amount of seconds
                  afterS => new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(
                    DateTime.Now.AddSeconds(afterS)
                  )
                )
              ));
            },
            never => {
              foreach (var initD in initData) initD.analytics.Event(new GAEvent(C_AGE_QUESTIONNAIRE, "never_again", ""));

              // Shown makes shouldShow false from then on, so no later request displays the popup.
              nextShowAt.write(new ShouldShow(new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(new ShouldShow.Shown())));
            },
            answer => {
              foreach (var initD in initData) {
                initD.analytics.Event(new GAEvent(C_AGE_QUESTIONNAIRE, "answer", answer.value));

                // Gender is reported with every answer, even when unset.
                initD.analytics.Event(new GAEvent(
                  C_AGE_QUESTIONNAIRE, "gender",
                  selectedGender.fold("not defined", gender => gender.ToString())
                ));
              }

              nextShowAt.write(new ShouldShow(new OneOf<ShouldShow.Shown, ShouldShow.NextSession, DateTime>(new ShouldShow.Shown())));
            }
          );

          instance.animation.DOPlayBackwards();
          enableClick[instance] = false;
          // Deactivation waits for the tween duration so the backward animation can play out
          // first.
          ASync.WithDelay(instance.animation.duration, () => instance.gameObject.SetActive(false));
        });

        return new FactoryData(instance, cfg);
      });

      // The error is logged, but the none result is still returned, and callers treat it as
      // nothing to show.
      if (dataOpt.isEmpty) Log.error($"Initializing {nameof(AgeQuestionAdNet)}, however prefab is not set!");

      return dataOpt;
    }
  }
}
