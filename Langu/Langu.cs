using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;

namespace Langu
{
    /// <summary>
    /// Each term resolves in order: the chosen language, then English, then the key itself, so a
    /// lookup always returns a string.
    /// </summary>
    public class Langu
    {
        public string CurLang { get; set; }
        public JObject? Terms { get; set; }
        public JObject? EngTerms { get; set; }

        public Langu(string langCode)
        {
            CurLang = langCode;
            Terms = LoadLanguage(langCode);
            // For English, both fields point at the same object, so the fallback does not load the
            // file twice.
            if (langCode != "en")
                EngTerms = LoadLanguage("en");
            else
                EngTerms = Terms;
        }

        public string Term(string term)
        {
            try
            {
                // The key is treated as a JSON path, so a dotted key reaches nested objects. A
                // malformed path throws and is caught below, which gives the key back.
                var t = Terms?.SelectToken(term);
                if (t != null) return t.ToString();
                return EngTerm(term);
            }
            catch
            {
                // The same path would fail on the English terms too, so the key is returned.
                return term;
            }
        }

        public string EngTerm(string term)
        {
            var t = EngTerms?.SelectToken(term);
            if (t != null)
                return t.ToString();
            return term;
        }

        private JObject LoadLanguage(string langCode)
        {
            string JSONdata = GetLangFileData(langCode + ".json");
            // A missing resource gives an empty object, so lookups fall through to English or the
            // key instead of failing.
            if (JSONdata != "")
                return JObject.Parse(JSONdata);
            return new JObject();
        }

        private string GetLangFileData(string resName)
        {
            // The manifest name is the namespace and folder prefix plus the file name, e.g. "de"
            // becomes "Langu.Data.de.json".
            string resourceName = "Langu.Data." + resName;
            var assembly = Assembly.GetExecutingAssembly();
            Console.Write(assembly.GetManifestResourceNames());
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                string retVal = "";
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        retVal = reader.ReadToEnd();
                    }
                }
                return retVal;
            }
        }
    }
}
