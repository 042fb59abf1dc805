using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Looks texts up in the catalog that PortalLocale.Load fills: Korean text to its zh-CN, vi and en
/// translations. Index -1 is Korean and leaves every text as it is.
/// </summary>
internal class PortalTextTranslator
{
    private readonly Dictionary<string, string[]> catalog;
    public PortalTextTranslator(Dictionary<string, string[]> catalog) { this.catalog = catalog; }
    public string T(string text, int index) {
        if (index < 0 || String.IsNullOrEmpty(text)) return text;
        // A missing or empty translation keeps the Korean text.
        string[] values; if (catalog.TryGetValue(text, out values)) return values[index].Length > 0 ? values[index] : text;
        // A message built from several catalog texts, one a line, is translated line by line.
        return text.Contains('\n') ? String.Join("\n", text.Split('\n').Select(line => T(line, index))) : text;
    }
}
