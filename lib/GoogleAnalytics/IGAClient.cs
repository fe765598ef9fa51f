/*
 * Describes an analytics client with four kinds of hits and the read-only data each takes: events
 * with category, action, label and an optional value, screen views by name, timings in
 * milliseconds, and items, which carry no fields.
 */
namespace com.beltelor.GoogleAnalytics {
  public interface IGAClient {
    void Event(GAEvent data);
    void AppView(GAAppView data);
    void Item(GAItem data);
    void Timing(GATiming data);
  }

  public class GAEvent {
    public readonly string category, action, label;
    public readonly int? value;

    public GAEvent(string category, string action, string label, int? value = null) {
      this.category = category;
      this.action = action;
      this.label = label;
      this.value = value;
    }
  }

  public class GAAppView {
    public readonly string screenName;

    public GAAppView(string screenName) { this.screenName = screenName; }
  }

  public class GATiming {
    public readonly string category, name, label;
    public readonly int timeMs;

    /// <summary>
    /// timeMs comes before label here, unlike the field order.
    /// </summary>
    public GATiming(string category, string name, int timeMs, string label) {
      this.category = category;
      this.name = name;
      this.timeMs = timeMs;
      this.label = label;
    }
  }

  public class GAItem { }
}
