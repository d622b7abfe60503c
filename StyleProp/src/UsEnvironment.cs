/*
 * Holds per-CNC key/value settings in memory, read once from UsEnvironment.xml in the install
 * folder when the object is built. Reads and writes share one lock, and SetValue changes only
 * memory. The file is rewritten as a whole only when SaveUsEnvironment is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace StyleProp
{
    /// <summary>
    /// Ambiente utente per CNC: chiave/valore salvati in &lt;IsoUs&gt;\UsEnvironment.xml
    /// &lt;UsEnvironment&gt;&lt;UserCnc_N&gt;&lt;Set Key="..." Value="..."/&gt;
    /// </summary>
    public class UsEnvironment
    {
        private readonly string _PathFile;
        private readonly Dictionary<int, Dictionary<string, string>> _MyValues = new Dictionary<int, Dictionary<string, string>>();
        private readonly object _Lock = new object();

        public UsEnvironment()
        {
            _PathFile = Path.Combine(UsStyles.GetPathIsoUs, "UsEnvironment.xml");
            LoadUsEnvironment();
        }

        private void LoadUsEnvironment()
        {
            if (!File.Exists(_PathFile)) return;
            XmlDocument _Doc = new XmlDocument();
            // No external resource is fetched while the XML loads.
            _Doc.XmlResolver = null;
            _Doc.Load(_PathFile);
            XmlNode _Root = _Doc.SelectSingleNode("UsEnvironment");
            if (_Root == null) return;
            foreach (XmlNode _Cnc in _Root.ChildNodes)
            {
                int _Index;
                // The CNC index is the text after the 8-character "UserCnc_" prefix, so
                // "UserCnc_3" gives 3; an element like "UserCnc_x" or any other name is skipped.
                if (!_Cnc.Name.StartsWith("UserCnc_") || !int.TryParse(_Cnc.Name.Substring(8), out _Index)) continue;
                // A key repeated under the same CNC keeps the value of its last Set element.
                foreach (XmlNode _Set in _Cnc.SelectNodes("Set"))
                    GetCnc(_Index)[_Set.Attributes["Key"].Value] = _Set.Attributes["Value"].Value;
            }
        }

        /// <summary>
        /// Creates and stores an empty map the first time a CNC is asked for. Even a plain GetValue
        /// on a new index therefore adds an entry that SaveUsEnvironment writes out as an empty
        /// UserCnc element.
        /// </summary>
        private Dictionary<string, string> GetCnc(int Cnc)
        {
            Dictionary<string, string> _Values;
            if (!_MyValues.TryGetValue(Cnc, out _Values))
            {
                _Values = new Dictionary<string, string>();
                _MyValues[Cnc] = _Values;
            }
            return _Values;
        }

        /// <summary>
        /// Valore della chiave per il CNC; il default se la chiave non c'e'
        /// </summary>
        public string GetValue(string Key, string DefaultValue, int Cnc = 0)
        {
            lock (_Lock)
            {
                string _Value;
                // The default is returned but not stored, so a later save does not write it.
                if (GetCnc(Cnc).TryGetValue(Key, out _Value)) return _Value;
                return DefaultValue;
            }
        }

        public void SetValue(string Key, string Value, int Cnc = 0)
        {
            lock (_Lock) GetCnc(Cnc)[Key] = Value;
        }

        /// <summary>
        /// Scrive tutto l'ambiente nel file
        /// </summary>
        public void SaveUsEnvironment()
        {
            lock (_Lock)
            {
                XmlDocument _Doc = new XmlDocument();
                XmlElement _Root = _Doc.CreateElement("UsEnvironment");
                _Doc.AppendChild(_Root);
                // CNC indexes are written in ascending order, for example 0, 2, 5; keys within a
                // CNC follow the map's enumeration order.
                List<int> _Cncs = new List<int>(_MyValues.Keys);
                _Cncs.Sort();
                foreach (int _Index in _Cncs)
                {
                    XmlElement _Cnc = _Doc.CreateElement("UserCnc_" + _Index.ToString());
                    _Root.AppendChild(_Cnc);
                    foreach (KeyValuePair<string, string> _Pair in _MyValues[_Index])
                    {
                        XmlElement _Set = _Doc.CreateElement("Set");
                        _Set.SetAttribute("Key", _Pair.Key);
                        // A null value is saved as an empty string and reloads as "" rather than
                        // null.
                        _Set.SetAttribute("Value", _Pair.Value ?? "");
                        _Cnc.AppendChild(_Set);
                    }
                }
                // Overwrites the whole file with the current in-memory contents.
                _Doc.Save(_PathFile);
            }
        }
    }
}
