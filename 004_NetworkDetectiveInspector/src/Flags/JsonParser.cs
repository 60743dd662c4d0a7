/*
 * Turns a space-separated flag string into a list of flag dictionaries. It pulls out the -json
 * value, passes it through EncryptionUtil.Decrypt, and reads the result as a JSON array of
 * objects, with one dictionary per object. DictsToString then renders each dictionary back into a
 * "key value key value" argument string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace NetworkDetectiveInspector.Flags {
  public class JsonParser : IFlagParser {
    private static string JSON_FLAG = "-json";
    public List<Dictionary<string, string>> ParseFlags(string flags) {
      var parsedFlags = flags.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

      var cmdFlags = Utility.MyUtility.ArgGetString(parsedFlags, JSON_FLAG, "").Trim();
      // With no -json value the result is a list holding one empty dictionary, so callers still
      // get one entry, which DictsToString renders as "".
      if (cmdFlags == "") {
        return new List<Dictionary<string, string>> () { new Dictionary<string, string> () };
      } else {
        cmdFlags = NetworkDetectiveHelper.EncryptionUtil.Decrypt(cmdFlags);
        JArray textArray = JArray.Parse(cmdFlags);

        return ConvertTextToDictionary(textArray);
      }
    }

    private List<Dictionary<string, string>> ConvertTextToDictionary(JArray array) {
      var result = new List<Dictionary<string, string>>();

      // The cast throws InvalidCastException if any array element is not a JSON object.
      foreach (JObject jObject in array) {
        result.Add(JObjectToDictionary(jObject));
      }

      return result;
    }

    private Dictionary<string, string> JObjectToDictionary(JObject jObject) {
      var dict = new Dictionary<string, string>();

      foreach (var prop in jObject.Properties()) {
        string key = prop.Name;
        JToken val = prop.Value;

        if (val.Type == JTokenType.Array) {
          // Handle JSON array → compact JSON text
          dict[key] = val.ToString(Formatting.None);   // ["one","two","three"]
        } else if (val.Type == JTokenType.Object) {
          // Handle nested objects recursively
          dict[key] = ADictToString(JObjectToDictionary((JObject)val));
        } else {
          // Scalars go through JToken.ToString, so a JSON string value comes out without its
          // quotes.
          dict[key] = val.ToString();
        }
      }

      return dict;
    }

    public List<string> DictsToString(List<Dictionary<string, string>> cmdFlags) {
      var result = new List<string>();

      foreach (var cmdFlag in cmdFlags) {
        result.Add(ADictToString(cmdFlag));
      }

      return result;
    }

    private string ADictToString(Dictionary<string, string> flags) {
      var args = new System.Text.StringBuilder();

      foreach (var cmdFlag in flags) {
        if (args.Length > 0) {
          args.Append(" ");
        }

        // For example, {"-a":"1","-b":"x"} becomes "-a 1 -b x", and a nested object
        // {"-n":{"c":"d"}} gives "-n c d".
        args.Append(cmdFlag.Key + " " + cmdFlag.Value);
      }

      return args.ToString().Trim();
    }
  }
}
