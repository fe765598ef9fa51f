// Stand-in for Unity's events, event system and UI: a tap reaches IPointerClickHandler, as Unity's
// event system delivers it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
  public abstract class UnityEventBase { }

  public class UnityEvent : UnityEventBase {
    event Action calls;

    public void AddListener(Action call) => calls += call;
    public void Invoke() => calls?.Invoke();
  }

  public class UnityEvent<T> : UnityEventBase {
    event Action<T> calls;

    public void AddListener(Action<T> call) => calls += call;
    public void Invoke(T value) => calls?.Invoke(value);
  }
}

namespace UnityEngine.EventSystems {
  public interface IPointerClickHandler {
    void OnPointerClick(PointerEventData eventData);
  }

  public class PointerEventData { }
}

namespace UnityEngine.UI {
  public class Text : MonoBehaviour {
    public string text;
  }

  public class Button : MonoBehaviour, IPointerClickHandler {
    public UnityEvent onClick = new UnityEvent();

    /// <summary>
    /// Invokes onClick on any tap, unlike Unity's Button, which ignores taps while it is not
    /// interactable or not active.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
  }

  public class Toggle : MonoBehaviour, IPointerClickHandler {
    public bool isOn;
    public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

    public void OnPointerClick(PointerEventData eventData) {
      isOn = !isOn;
      onValueChanged.Invoke(isOn);
    }
  }
}
