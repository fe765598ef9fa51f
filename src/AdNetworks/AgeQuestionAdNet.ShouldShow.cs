/*
 * Adds two empty marker types, Shown and NextSession, nested in ShouldShow.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
  internal partial class AgeQuestionAdNet {
    partial struct ShouldShow {
      public struct Shown { }
      public struct NextSession { }
    }
  }
}
