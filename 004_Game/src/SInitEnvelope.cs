/*
 * Collects the entries of the five Configs groups in a fixed order, treating a null group as
 * empty. It replaces each entry with the SHA-1 hex of its UTF-8 bytes and builds a fresh list on
 * every read. Both login envelopes attach this list.
 */
using Elsarex.Net.Protocol;
using System.Collections.Generic;
using System.Text;

public static class SInitEnvelope {
  public static List<string> AllConfigs {
    get {
      var allConfigs = new List<string>();
      allConfigs.AddRange(Configs.BaseConfigs ?? new string[] {});
      allConfigs.AddRange(Configs.Area ?? new string[] {});
      allConfigs.AddRange(Configs.Instances ?? new string[] {});
      allConfigs.AddRange(Configs.Localizations ?? new string[] {});
      allConfigs.AddRange(Configs.Languages ?? new string[] {});
      for (int i = 0, n = allConfigs.Count; i < n; ++i) {
        allConfigs[i] = SHA.SHA1HexString(Encoding.UTF8.GetBytes(allConfigs[i]));
      }
      return allConfigs;
    }
  }
}
