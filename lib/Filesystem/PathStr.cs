/*
 * A path string whose unixString turns backslashes into forward slashes.
 */
namespace com.beltelor.LORVARELLib.Filesystem {
  public struct PathStr {
    readonly string path;

    public PathStr(string path) { this.path = path; }

    public string unixString => path.Replace('\\', '/');
  }
}
