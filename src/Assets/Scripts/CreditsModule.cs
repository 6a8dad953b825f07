using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class CreditsModule
{
  public static List<string[]> credits = new List<string[]>();

  public static void PopulateCredits()
  {
    credits.Clear();

    TextAsset textAsset = (TextAsset)Resources.Load("Credits");
    if (textAsset == null)
    {
      Debug.LogWarning("Credits list not found in Resources");
      return;
    }

    using (StringReader reader = new StringReader(textAsset.text))
    {
      for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
      {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
          continue;
        }
        string[] parts = line.Split('|');
        string role = parts[0].Trim();
        string name = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        credits.Add(new string[] { role, name });
      }
    }
  }

  public static string GenerateCreditText()
  {
    if (credits.Count == 0)
    {
      PopulateCredits();
    }

    StringBuilder text = new StringBuilder();
    string previousRole = null;
    foreach (string[] credit in credits)
    {
      if (credit[0] != previousRole)
      {
        if (previousRole != null)
        {
          text.Append("\n");
        }
        text.Append(credit[0]).Append("\n");
        previousRole = credit[0];
      }
      text.Append(credit[1]).Append("\n");
    }
    return text.ToString();
  }
}
