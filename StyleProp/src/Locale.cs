/*
 * A singleton loads the translation file once, on first access, into a map from key text to
 * language code and string. Each lookup reads the language again from the CNC 0 environment, so a
 * changed "Language" takes effect without reloading. Missing translations fall back to English,
 * then to the key itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace StyleProp
{
    /// <summary>
    /// Traduzioni da &lt;IsoUs&gt;\Languages\UsLanguages.lang (formato di UsUpdate):
    /// &lt;Definitions&gt;&lt;Languages&gt;&lt;Language Id="eng"/&gt;...&lt;/Languages&gt;
    /// &lt;Strings&gt;&lt;String Text="@_EXIT"&gt;&lt;eng&gt;Exit&lt;/eng&gt;&lt;ita&gt;Esci&lt;/ita&gt;&lt;/String&gt;...
    /// Lingua dalla chiave d'ambiente "Language" (CNC 0), default "eng".
    /// </summary>
    public sealed class Locale
    {
        private static Locale _Instance;
        private static readonly object _Lock = new object();

        private readonly Dictionary<string, Dictionary<string, string>> _MyStrings = new Dictionary<string, Dictionary<string, string>>();

        private Locale()
        {
            // The file path is the install folder, then Languages\UsLanguages.lang.
            LoadLanguages(Path.Combine(Path.Combine(UsStyles.GetPathIsoUs, "Languages"), "UsLanguages.lang"));
        }

        public static Locale Instance
        {
            get
            {
                lock (_Lock)
                {
                    if (_Instance == null) _Instance = new Locale();
                    return _Instance;
                }
            }
        }

        private void LoadLanguages(string PathFile)
        {
            // With no file the map stays empty, so every lookup returns the key with its "@_"
            // prefix removed.
            if (!File.Exists(PathFile)) return;
            XmlDocument _Doc = new XmlDocument();
            // No external resource is fetched while the XML loads.
            _Doc.XmlResolver = null;
            _Doc.Load(PathFile);
            XmlNode _Strings = _Doc.SelectSingleNode("Definitions/Strings");
            if (_Strings == null) return;
            foreach (XmlNode _String in _Strings.SelectNodes("String"))
            {
                XmlNode _Text = _String.Attributes.GetNamedItem("Text");
                if (_Text == null) continue;
                Dictionary<string, string> _Langs = new Dictionary<string, string>();
                foreach (XmlNode _Lang in _String.ChildNodes)
                    if (_Lang.NodeType == XmlNodeType.Element) _Langs[_Lang.Name.ToLower()] = _Lang.InnerText;
                // A repeated Text value replaces the earlier entry with the same text.
                _MyStrings[_Text.Value] = _Langs;
            }
        }

        /// <summary>
        /// Testo della chiave nella lingua scelta; altrimenti inglese; altrimenti la chiave senza "@_"
        /// </summary>
        public string this[string Key]
        {
            get
            {
                if (Key == null) return "";
                string _Lang = UsStyles.Instance.MyUsEnvironment.GetValue("Language", "eng", 0).ToLower();
                Dictionary<string, string> _Langs;
                string _Str;
                if (_MyStrings.TryGetValue(Key, out _Langs))
                {
                    if (_Langs.TryGetValue(_Lang, out _Str)) return _Str;
                    if (_Langs.TryGetValue("eng", out _Str)) return _Str;
                }
                // A key with no usable translation shows stripped, so "@_EXIT" gives "EXIT" while
                // "Save" stays "Save"; a null key gives "".
                return Key.StartsWith("@_") ? Key.Substring(2) : Key;
            }
        }
    }
}
