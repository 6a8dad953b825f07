// Stand-in for I2 Localization's I2.Loc.LocalizationManager (terms read from the table Resources/I2Terms.txt).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string TermsResource = "I2Terms";

        private static List<string> languageCodes;
        private static Dictionary<string, string[]> terms;
        private static int currentLanguage;

        public static string CurrentLanguageCode
        {
            get
            {
                LoadTerms();
                return languageCodes.Count > 0 ? languageCodes[currentLanguage] : "en";
            }
            set
            {
                LoadTerms();
                int index = languageCodes.FindIndex(code => string.Equals(code, value, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    currentLanguage = index;
                }
            }
        }

        public static string GetTranslation(string Term)
        {
            LoadTerms();
            string[] translations;
            if (Term == null || !terms.TryGetValue(Term, out translations))
            {
                return null;
            }
            if (!string.IsNullOrEmpty(translations[currentLanguage]))
            {
                return translations[currentLanguage];
            }
            foreach (string translation in translations)
            {
                if (!string.IsNullOrEmpty(translation))
                {
                    return translation;
                }
            }
            return null;
        }

        private static void LoadTerms()
        {
            if (terms != null)
            {
                return;
            }
            languageCodes = new List<string>();
            terms = new Dictionary<string, string[]>();
            TextAsset asset = (TextAsset)Resources.Load(TermsResource);
            if (asset == null)
            {
                Debug.LogWarning("I2 Localization: no terms table Resources/" + TermsResource);
                return;
            }
            bool header = true;
            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] cells = line.Split('\t');
                if (header)
                {
                    for (int i = 1; i < cells.Length; i++)
                    {
                        languageCodes.Add(cells[i].Trim());
                    }
                    header = false;
                    continue;
                }
                string[] translations = new string[languageCodes.Count];
                for (int i = 0; i < translations.Length; i++)
                {
                    translations[i] = i + 1 < cells.Length ? Unescape(cells[i + 1]) : string.Empty;
                }
                terms[cells[0]] = translations;
            }
        }

        private static string Unescape(string cell)
        {
            if (cell.IndexOf('\\') < 0)
            {
                return cell;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cell.Length; i++)
            {
                if (cell[i] == '\\' && i + 1 < cell.Length)
                {
                    char next = cell[++i];
                    sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    sb.Append(cell[i]);
                }
            }
            return sb.ToString();
        }
    }
}
