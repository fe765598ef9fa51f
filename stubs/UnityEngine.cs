// Stand-in for the Unity engine: only what the game calls, with game time and coroutines that the
// host lets run, and PlayerPrefs kept in a file outside the repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine {
  public enum RuntimePlatform { LinuxPlayer, Android }

  public static class Application {
    public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
  }

  public static class SystemInfo {
    /// <summary>
    /// Gives the machine name, unlike Unity, which gives an identifier of the device.
    /// </summary>
    public static string deviceUniqueIdentifier => Environment.MachineName;
  }

  public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
    public static void LogError(object message) => Console.WriteLine($"Error: {message}");
  }

  public static class PlayerPrefs {
    internal static string file = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.json"
    );
    static Dictionary<string, string> loaded;

    static Dictionary<string, string> values => loaded ??= File.Exists(file)
      ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
      : new Dictionary<string, string>();

    public static bool HasKey(string key) => values.ContainsKey(key);
    public static string GetString(string key) => values.GetValueOrDefault(key, "");
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => loaded = new Dictionary<string, string>();

    public static void Save() {
      Directory.CreateDirectory(Path.GetDirectoryName(file));
      File.WriteAllText(file, JsonSerializer.Serialize(values));
    }
  }

  public sealed class WaitForSeconds {
    internal readonly float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  /// <summary>Game time passes only when the host lets it, running the coroutines that fall due.</summary>
  public static class Time {
    static readonly List<(float at, IEnumerator routine)> waiting = new List<(float, IEnumerator)>();

    public static float time { get; private set; }

    internal static void step(IEnumerator routine) {
      if (routine.MoveNext()) waiting.Add((time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), routine));
    }

    internal static void pass(float seconds) {
      var end = time + seconds;
      while (waiting.Count > 0 && waiting.Min(w => w.at) <= end) {
        var next = waiting.MinBy(w => w.at);
        waiting.Remove(next);
        time = next.at;
        step(next.routine);
      }
      time = end;
    }
  }

  public class Object {
    public string name { get; set; }

    /// <summary>
    /// Does nothing here; in Unity it keeps the object alive when a new scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }

    /// <summary>
    /// Clones the whole hierarchy: public fields are copied, references inside it point at the
    /// clones, and UnityEvents come without the listeners added at run time.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object {
      var clones = new Dictionary<Object, Object>();
      cloneTree(original as GameObject ?? (original as Component).gameObject, null, clones).name += "(Clone)";
      foreach (var (from, to) in clones) {
        if (!(from is Component) || from is Transform) continue;
        for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
          foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
            var value = field.GetValue(from);
            if (value is Delegate) continue;
            field.SetValue(to,
              value is Object o && clones.ContainsKey(o) ? clones[o] :
              value is UnityEventBase ? Activator.CreateInstance(value.GetType()) :
              value
            );
          }
      }
      return (T) clones[original];
    }

    static GameObject cloneTree(GameObject from, Transform parent, Dictionary<Object, Object> clones) {
      var components = from.GetComponents<Component>();
      // Each clone's Awake runs here, before the fields are copied, unlike Unity, which copies
      // first and runs Awake only for active objects.
      var to = new GameObject(from.name, components.Select(c => c.GetType()).ToArray());
      to.SetActive(from.activeSelf);
      to.transform.SetParent(parent, false);
      clones[from] = to;
      foreach (var (c, clone) in components.Zip(to.GetComponents<Component>())) clones[c] = clone;
      foreach (Transform child in from.transform) cloneTree(child.gameObject, to.transform, clones);
      return to;
    }
  }

  public sealed class GameObject : Object {
    internal static readonly List<GameObject> all = new List<GameObject>();
    readonly List<Component> components = new List<Component>();

    public GameObject(string name, params Type[] componentTypes) {
      this.name = name;
      all.Add(this);
      if (!componentTypes.Any(typeof(Transform).IsAssignableFrom)) AddComponent<Transform>();
      foreach (var type in componentTypes) AddComponent(type);
    }

    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
    public Transform transform => GetComponent<Transform>();

    /// <summary>
    /// Only sets the flag; unlike Unity, no OnEnable, OnDisable or delayed Awake runs.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    /// <summary>Calls the component's Awake, as Unity does.</summary>
    public Component AddComponent(Type type) {
      var component = (Component) Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      // Awake runs even on an inactive GameObject, unlike Unity, which delays it until the object
      // is first active.
      type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
      return component;
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
  }

  public class MonoBehaviour : Component {
    public void StartCoroutine(IEnumerator routine) => Time.step(routine);
  }

  public class Transform : Component, IEnumerable {
    readonly List<Transform> children = new List<Transform>();

    public Transform parent { get; private set; }

    /// <summary>
    /// worldPositionStays is ignored, as this stub keeps no positions.
    /// </summary>
    public void SetParent(Transform parent, bool worldPositionStays) {
      this.parent?.children.Remove(this);
      this.parent = parent;
      parent?.children.Add(this);
    }

    public IEnumerator GetEnumerator() => children.GetEnumerator();
  }

  public class RectTransform : Transform { }
}
