/*
 * A time span kept as whole milliseconds, printed like "1800000ms".
 */
namespace com.beltelor.LORVARELLib.Data {
  public struct Duration {
    public readonly int millis;

    public Duration(int millis) { this.millis = millis; }

    public override string ToString() => $"{millis}ms";
  }
}
