/*
 * Choice types: Either holds a left or a right value, and OneOf holds one of a, b or c. A marker
 * field names the set side, while the other fields keep their defaults. fold calls the function
 * for the set side.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  public struct Either<A, B> {
    readonly A left;
    readonly B right;
    readonly bool isRight;

    public Either(A left) {
      this.left = left;
      right = default;
      isRight = false;
    }

    public Either(B right) {
      left = default;
      this.right = right;
      isRight = true;
    }

    /// <summary>
    /// Throws with the value in the message, e.g. "Right(5) is not Left".
    /// </summary>
    public A leftOrThrow => isRight ? throw new InvalidOperationException($"{this} is not Left") : left;
    public B rightOrThrow => isRight ? right : throw new InvalidOperationException($"{this} is not Right");
    public Option<B> rightValue => isRight ? F.some(right) : F.none<B>();
    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) => isRight ? onRight(right) : onLeft(left);
    public override string ToString() => isRight ? $"Right({right})" : $"Left({left})";
  }

  public struct OneOf<A, B, C> {
    readonly A a;
    readonly B b;
    readonly C c;
    /// <summary>
    /// 0 for a, 1 for b, 2 for c; a default(OneOf) has side 0 and so reads as an A holding default.
    /// </summary>
    readonly byte side;

    public OneOf(A a) : this() { this.a = a; }
    public OneOf(B b) : this() { this.b = b; side = 1; }
    public OneOf(C c) : this() { this.c = c; side = 2; }

    public Option<A> aValue => side == 0 ? F.some(a) : F.none<A>();
    public bool isC => side == 2;
    public R fold<R>(Fn<A, R> onA, Fn<B, R> onB, Fn<C, R> onC) => side == 0 ? onA(a) : side == 1 ? onB(b) : onC(c);

    public void voidFold(Act<A> onA, Act<B> onB, Act<C> onC) {
      if (side == 0) onA(a);
      else if (side == 1) onB(b);
      else onC(c);
    }

    public override string ToString() => fold(x => $"{x}", x => $"{x}", x => $"{x}");
  }
}
