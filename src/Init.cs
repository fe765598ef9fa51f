/*
 * Sets up the age questionnaire at start. Awake builds the questionnaire's view in code and stores
 * it as AgeQuestionAdNet's prefab, then makes an analytics adapter and a seven-option config. It
 * creates the interstitial only on a platform the factory lists. The view is a tree of named
 * RectTransform objects under one inactive root, with each part kept in a field of the binding.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELGame.Configuration.AgeQuestionCfg;

namespace com.beltelor.LORVARELGame {
  /// <summary>Starts the game's age questionnaire and analytics.</summary>
  public class Init : MonoBehaviour {
    Option<InterstitialFns> ageQuestion;

    void Awake() {
      AgeQuestionAdNet.prefab = F.some(createAgeQuestionPrefab());
      // Uses the device id as the Firebase user id, with a 30-minute session timeout: 30 × 60 ×
      // 1000 = 1,800,000 ms.
      var analytics = new FirebaseGAClientAdapter(
        new FirebaseUserId(SystemInfo.deviceUniqueIdentifier), new Duration(30 * 60 * 1000), Log.@default
      );
      // Left(Unit) means ask again next session, while Right(60) below means after 60 seconds, as
      // NotNow's field says.
      var nextSession = new Either<Unit, int>(new Unit());
      // Options keep this list's order; only the first, "Choose…", has allowSubmit false.
      var config = new GameConfig(new AgeQuestionCfg(
        "How old are you?", "Your answer helps us show ads that suit your age.",
        ImmutableList.Create(
          new Opt("Choose…", new OneOf<NotNow, Never, Answer>(new NotNow(false, nextSession))),
          new Opt("Not now", new OneOf<NotNow, Never, Answer>(new NotNow(true, nextSession))),
          new Opt("Ask me in a minute", new OneOf<NotNow, Never, Answer>(new NotNow(true, new Either<Unit, int>(60)))),
          new Opt("Never ask again", new OneOf<NotNow, Never, Answer>(new Never())),
          new Opt("Under 13", new OneOf<NotNow, Never, Answer>(new Answer("under_13"))),
          new Opt("13 to 17", new OneOf<NotNow, Never, Answer>(new Answer("13_17"))),
          new Opt("18 or older", new OneOf<NotNow, Never, Answer>(new Answer("18_plus")))
        )
      ));
      var factory = AgeQuestionAdNet.factory;
      // On other platforms ageQuestion stays None, so showInterstitial gives false.
      if (factory.platforms.Contains(Application.platform))
        ageQuestion = factory.create(new AdNetworkProvider.FactoryInitData(config, analytics));
    }

    /// <summary>Shows the age questionnaire, as the game does at a break; gives whether it was shown.</summary>
    public bool showInterstitial() => ageQuestion.fold(false, fns => fns.show().value.fold(false, shown => shown));

    /// <summary>The questionnaire's view, which a Unity prefab holds in the game.</summary>
    static AgeQuestionBinding createAgeQuestionPrefab() {
      var root = new GameObject("AgeQuestion", typeof(RectTransform));
      // Made inactive before any component is added, so the template stays hidden; Instantiate
      // keeps this flag on its clones.
      root.SetActive(false);
      var binding = root.AddComponent<AgeQuestionBinding>();
      binding.animation = root.AddComponent<DOTweenAnimation>();
      binding.animation.duration = 0.5f;
      binding.questionText = add<Text>("Question", root.transform);
      binding.dropDown = rect("DropDown", root.transform);
      binding.selectionTransform = rect("Selection", binding.dropDown);
      binding.selectionText = add<Text>("Label", binding.selectionTransform);
      binding.template = rect("Template", binding.dropDown);
      binding.content = rect("Content", binding.template);
      binding.itemTemplate = add<Button>("Item", binding.content);
      binding.itemTemplateText = add<Text>("Label", binding.itemTemplate.transform);
      binding.disclaimerText = add<Text>("Disclaimer", root.transform);
      binding.radioButtons = rect("RadioButtons", root.transform).gameObject;
      binding.boyToggle = add<Toggle>("Boy", binding.radioButtons.transform);
      binding.girlToggle = add<Toggle>("Girl", binding.radioButtons.transform);
      // The button sits inside its own SubmitPanel, which the binding does not keep.
      binding.submit = add<Button>("Submit", rect("SubmitPanel", root.transform));
      add<Text>("Label", binding.submit.transform).text = "Submit";
      return binding;
    }

    static RectTransform rect(string name, Transform parent) {
      var go = new GameObject(name, typeof(RectTransform));
      // false keeps the child's local position, rotation and scale rather than its world ones.
      go.transform.SetParent(parent, false);
      // The cast holds because a GameObject created with RectTransform gets no plain Transform
      // besides it.
      return (RectTransform) go.transform;
    }

    static A add<A>(string name, Transform parent) where A : Component => rect(name, parent).gameObject.AddComponent<A>();
  }
}
