/*
 * A logging interface and a static Log that forwards to one default logger writing through
 * UnityEngine.Debug; that logger reports debug and warnings as always enabled.
 */
namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    bool isDebug { get; }
    bool isWarn { get; }
    void debug(object message);
    void warn(object message);
    void error(object message);
  }

  public static class Log {
    public static readonly ILog @default = new UnityLog();

    public static bool isDebug => @default.isDebug;
    /// <summary>
    /// Does not check isDebug itself; a caller can read Log.isDebug first.
    /// </summary>
    public static void rdebug(object message) => @default.debug(message);
    public static void error(object message) => @default.error(message);

    class UnityLog : ILog {
      public bool isDebug => true;
      public bool isWarn => true;
      public void debug(object message) => UnityEngine.Debug.Log(message);
      public void warn(object message) => UnityEngine.Debug.LogWarning(message);
      public void error(object message) => UnityEngine.Debug.LogError(message);
    }
  }
}
