// Stand-in for I2 Localization (I2.Loc): the terms, the current language and the parameters.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly Regex s_Param = new Regex(@"\{\[([^\]\}]+)\]\}");

        // Language names from the header row (after "Key"), and per term its texts in that order.
        static List<string> s_Languages;
        static Dictionary<string, string[]> s_Terms;

        static string s_CurrentLanguage = "English";
        static string s_CurrentLanguageCode = "en_EN";

        /// <summary>The global parameter managers, asked in order for {[NAME]} values.</summary>
        public static readonly List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        public static string CurrentLanguage
        {
            get { return s_CurrentLanguage; }
        }

        public static string CurrentLanguageCode
        {
            get { return s_CurrentLanguageCode; }
        }

        /// <summary>
        /// Makes the language current and re-localizes every Localize. Nothing is remembered here:
        /// the game saves its own choice of language in its settings.
        /// </summary>
        public static void SetLanguageAndCode(string languageName, string languageCode, bool rememberLanguage = true, bool force = false)
        {
            bool changed = languageName != s_CurrentLanguage || languageCode != s_CurrentLanguageCode;
            if (!changed && !force)
            {
                return;
            }
            s_CurrentLanguage = languageName;
            s_CurrentLanguageCode = languageCode;
            if (changed)
            {
                Debug.Log("[I2Loc] Language: " + languageName);
            }
            LocalizeAll(true);
        }

        /// <summary>The term's translation in the current language, without parameters; null when unknown.</summary>
        public static string GetTermTranslation(string term)
        {
            Load();
            string[] texts;
            if (string.IsNullOrEmpty(term) || !s_Terms.TryGetValue(term, out texts))
            {
                return null;
            }
            // The shipped file holds English and Spanish only: a language without a column (or an
            // empty cell) falls back to English, the first column.
            int column = s_Languages.FindIndex(l => string.Equals(l, s_CurrentLanguage, StringComparison.OrdinalIgnoreCase));
            string text = column >= 0 && column < texts.Length ? texts[column] : null;
            if (string.IsNullOrEmpty(text))
            {
                text = texts.Length > 0 ? texts[0] : null;
            }
            return text;
        }

        /// <summary>Re-localizes every active and enabled Localize component.</summary>
        public static void LocalizeAll(bool force = false)
        {
            foreach (Localize localize in Localize.Active())
            {
                localize.OnLocalize(force);
            }
        }

        /// <summary>
        /// Replaces each {[NAME]} with the value from the local manager if it has one, else with the first
        /// non-null value of the global managers; unknown parameters stay as they are.
        /// </summary>
        internal static string ApplyParameters(string text, ILocalizationParamsManager local)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf("{[", StringComparison.Ordinal) < 0)
            {
                return text;
            }
            return s_Param.Replace(text, match =>
            {
                string name = match.Groups[1].Value;
                string value = local != null ? local.GetParameterValue(name) : null;
                for (int i = 0; value == null && i < ParamManagers.Count; i++)
                {
                    value = ParamManagers[i] != null ? ParamManagers[i].GetParameterValue(name) : null;
                }
                return value ?? match.Value;
            });
        }

        // Reads the terms file once, on first use.
        static void Load()
        {
            if (s_Terms != null)
            {
                return;
            }
            s_Languages = new List<string>();
            s_Terms = new Dictionary<string, string[]>();
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null)
            {
                Debug.LogWarning("[I2Loc] Terms file Resources/I2Languages not found");
                return;
            }
            List<List<string>> rows = ParseCsv(asset.text);
            if (rows.Count == 0)
            {
                return;
            }
            for (int i = 1; i < rows[0].Count; i++)
            {
                s_Languages.Add(rows[0][i].Trim());
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                string key = row[0].Trim();
                if (key.Length == 0)
                {
                    continue;
                }
                string[] texts = new string[s_Languages.Count];
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i] = i + 1 < row.Count ? row[i + 1] : string.Empty;
                }
                s_Terms[key] = texts;
            }
        }

        // CSV: fields split by commas, rows by line ends; a quoted field may hold commas, line ends
        // and doubled quotes.
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            bool rowHasData = false;
            int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                    rowHasData = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    rowHasData = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    if (rowHasData || field.Length > 0)
                    {
                        row.Add(field.ToString());
                        rows.Add(row);
                    }
                    row = new List<string>();
                    field.Clear();
                    rowHasData = false;
                }
                else
                {
                    field.Append(c);
                    rowHasData = true;
                }
            }
            if (rowHasData || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
