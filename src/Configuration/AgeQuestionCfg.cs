/*
 * The game configuration for the age question: its two texts and an ordered list of options. Each
 * option is exactly one of three kinds: NotNow, Never, or an Answer carrying the value to record.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  public class GameConfig {
    public readonly AgeQuestionCfg ageQuestion;

    public GameConfig(AgeQuestionCfg ageQuestion) { this.ageQuestion = ageQuestion; }
  }

  public class AgeQuestionCfg {
    public readonly string questionText, disclaimerText;
    public readonly ImmutableList<Opt> options;

    public AgeQuestionCfg(string questionText, string disclaimerText, ImmutableList<Opt> options) {
      this.questionText = questionText;
      this.disclaimerText = disclaimerText;
      this.options = options;
    }

    public class Opt {
      public readonly string text;
      /// <summary>
      /// Side a is NotNow, b is Never and c is Answer, so OneOf.isC tells whether the option is an
      /// answer.
      /// </summary>
      public readonly OneOf<NotNow, Never, Answer> details;

      public Opt(string text, OneOf<NotNow, Never, Answer> details) {
        this.text = text;
        this.details = details;
      }
    }

    public class NotNow {
      public readonly bool allowSubmit;
      /// <summary>The next session, or a number of seconds.</summary>
      public readonly Either<Unit, int> nextShowAfter;

      /// <summary>
      /// The default allows submitting and asks again next session (Left).
      /// </summary>
      public NotNow() : this(true, new Either<Unit, int>(new Unit())) { }

      public NotNow(bool allowSubmit, Either<Unit, int> nextShowAfter) {
        this.allowSubmit = allowSubmit;
        this.nextShowAfter = nextShowAfter;
      }
    }

    public class Never { }

    public class Answer {
      public readonly string value;

      public Answer(string value) { this.value = value; }
    }
  }
}
