// The host's part: plays Unity for the game's start. It starts Init, then reads commands from
// standard input and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.BuildTools.Gradle;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Filesystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Must come before the next line: adding Init runs its Awake at once, and Awake reads
// Application.platform.
if (args.Contains("--android")) Application.platform = RuntimePlatform.Android;
var init = new GameObject("Init").AddComponent<Init>();
// GameObjects that take taps, in the order the last printScreen listed them; "tap N" uses the Nth,
// counting from 1.
var tappable = new List<GameObject>();
const string help = "Commands: show | tap N | wait S | console | run N | gradle NAME MIN_SDK VERSION_CODE BUNDLE_ID CLASSES_JAR [LIB…]";
Console.WriteLine(help);
string line;
while ((line = Console.ReadLine()) != null) {
  var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
  try {
    // A blank line gives null, which falls to default and prints the help.
    switch (words.FirstOrDefault()) {
      case "show":
        Console.WriteLine(init.showInterstitial() ? "shown" : "not shown");
        break;
      case "tap":
        // Every click handler on the object gets the tap; a bad N throws, and the catch below
        // reports it.
        foreach (var handler in tappable[int.Parse(words[1]) - 1].GetComponents<IPointerClickHandler>())
          handler.OnPointerClick(new PointerEventData());
        break;
      case "wait":
        // Invariant culture, so "wait 0.5" parses the same whatever the machine's locale.
        Time.pass(float.Parse(words[1], CultureInfo.InvariantCulture));
        break;
      case "console":
        // show rebuilds the list through onShow, so the numbers printed here are the ones run N
        // uses.
        DConsole.instance.show();
        var commands = DConsole.instance.commands;
        for (var i = 0; i < commands.Count; i++) Console.WriteLine($"{i + 1}. {commands[i].name}");
        break;
      case "run":
        DConsole.instance.commands[int.Parse(words[1]) - 1].run();
        break;
      case "gradle":
        // Words after CLASSES_JAR are libraries: "gradle game 21 5 id classes.jar a b" gives libs
        // [a, b], each with its own build.gradle.
        var libs = words.Skip(6).ToImmutableList();
        printFile("settings.gradle", GradleTemplates.settingsGradleTemplate(words[1], libs));
        printFile("gradle.properties", GradleTemplates.projectGradleProperties);
        // MIN_SDK and VERSION_CODE are parsed here, so a non-number throws after settings.gradle
        // and gradle.properties were already printed.
        printFile($"{words[1]}/build.gradle", GradleTemplates.mainTemplate(new GradleTemplates.MainTemplateData(
          int.Parse(words[2]), int.Parse(words[3]), new GradleTemplates.BuildScriptData(ImmutableList<string>.Empty),
          words[4], libs.Select(lib => lib.asLibraryDependency()).ToImmutableList(), ""
        )));
        foreach (var lib in libs)
          printFile($"{lib}/build.gradle", GradleTemplates.libTemplate(
            new GradleTemplates.LibTemplateData(new PathStr(words[5]), ImmutableList<string>.Empty)
          ));
        break;
      default:
        Console.WriteLine(help);
        break;
    }
  }
  catch (Exception e) {
    Console.WriteLine($"Error: {e.Message}");
  }
  printScreen();
}

void printFile(string name, string text) => Console.WriteLine($"--- {name} ---\n{text.Trim()}\n");

void printScreen() {
  // Cleared so tap numbers restart at 1 on every printed screen.
  tappable.Clear();
  Console.WriteLine("Screen:");
  foreach (var go in GameObject.all.Where(go => go.transform.parent == null).ToList()) print(go.transform, "");
}

void print(Transform transform, string indent) {
  var go = transform.gameObject;
  // An inactive object hides its whole subtree, which then gets no tap numbers.
  if (!go.activeSelf) return;
  var takesTaps = go.GetComponents<IPointerClickHandler>().Length > 0;
  if (takesTaps) tappable.Add(go);
  var text = go.GetComponent<Text>();
  var toggle = go.GetComponent<Toggle>();
  Console.WriteLine(
    $"{(takesTaps ? $"[{tappable.Count}]" : ""),4} {indent}{go.name}" +
    (text != null ? $": {text.text}" : "") + (toggle != null ? (toggle.isOn ? " (on)" : " (off)") : "")
  );
  foreach (Transform child in transform) print(child, indent + "  ");
}
