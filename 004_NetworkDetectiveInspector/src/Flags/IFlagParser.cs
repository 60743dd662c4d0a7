using System.Collections.Generic;

namespace NetworkDetectiveInspector.Flags {
  /// <summary>
  /// Turns a command's flag text into one flag dictionary per command.
  /// </summary>
  public interface IFlagParser {
    List<Dictionary<string, string>> ParseFlags(string flags);
  }
}
