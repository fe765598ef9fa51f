/*
 * Optional values plus the function and action delegate types the library uses; F.some wraps a
 * value and F.none gives the empty option.
 */
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public delegate B Fn<out B>();
  public delegate B Fn<in A, out B>(A a);
  public delegate void Act<in A>(A a);

  public struct Unit { }

  public struct Option<A> {
    readonly A value;
    readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isEmpty => !isSome;
    public Option<B> map<B>(Fn<A, B> fn) => isSome ? F.some(fn(value)) : F.none<B>();
    public B fold<B>(B ifEmpty, Fn<A, B> fn) => isSome ? fn(value) : ifEmpty;
    /// <summary>
    /// Lets foreach run once for Some and never for None.
    /// </summary>
    public IEnumerator<A> GetEnumerator() { if (isSome) yield return value; }
    public override string ToString() => isSome ? $"Some({value})" : "None";
  }

  public static class F {
    public static Option<A> some<A>(A value) => new Option<A>(value);
    /// <summary>
    /// default leaves isSome false, so default(Option&lt;A&gt;) is None.
    /// </summary>
    public static Option<A> none<A>() => default;
  }
}
