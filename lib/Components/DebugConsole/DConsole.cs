/*
 * A single shared debug console whose command list is rebuilt on each show. show empties the list,
 * then onShow subscribers add commands through registrars, which prefix each name; for example,
 * prefix "ads" and name "load" give "ads/load". Commands made from a value-returning function also
 * log that value when run.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  public class DConsole {
    public static readonly DConsole instance = new DConsole();

    /// <summary>Fired each time the console opens, after the previous opening's commands are dropped.</summary>
    public event Act<DConsole> onShow;
    public readonly List<Command> commands = new List<Command>();

    public void show() {
      // Without this, each opening would append another copy of every command.
      commands.Clear();
      onShow?.Invoke(this);
    }

    public DConsoleRegistrar registrarFor(string prefix) => new DConsoleRegistrar(this, prefix);

    public struct Command {
      public readonly string name;
      public readonly Fn<object> run;

      public Command(string name, Fn<object> run) {
        this.name = name;
        this.run = run;
      }
    }
  }

  public class DConsoleRegistrar {
    readonly DConsole console;
    readonly string prefix;

    public DConsoleRegistrar(DConsole console, string prefix) {
      this.console = console;
      this.prefix = prefix;
    }

    public void register(string name, Action action) =>
      console.commands.Add(new DConsole.Command($"{prefix}/{name}", () => { action(); return null; }));

    public void register<A>(string name, Fn<A> fn) =>
      console.commands.Add(new DConsole.Command($"{prefix}/{name}", () => {
        var result = fn();
        Log.rdebug($"{prefix}/{name} returned: {result}");
        return result;
      }));
  }
}
