// Stand-in for DOTween's DOTweenAnimation: it keeps its duration and tweens nothing.
namespace DG.Tweening {
  public class DOTweenAnimation : UnityEngine.MonoBehaviour {
    public float duration = 1;

    public void DORestart(bool fromHere) { }
    public void DOPlayBackwards() { }
  }
}
