/*
 * Loads G-code help entries from an XML file in the IsoUs environment folder into a list of
 * HelpLine records, taking the help text and parameter lines for the configured language, then
 * sorts the list by name. The load runs once, from the constructor. If the file is absent, the
 * list stays empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UsWork;
using StyleProp;

namespace UsKeyBoard
{
    public class GcodeHelp
    {
        UsWork.IsoUs MyIsoUs;

        internal List<HelpLine> MyGcodeList=new List<HelpLine>();

        public GcodeHelp(UsWork.IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
            _HelpLoad();
        }

        private void _HelpLoad()
        {
            String file = MyIsoUs.GetPathIsoUs + @"\Environment\GcodeHelp.xml";
            // The language defaults to "eng" and is lowercased because it is used as the child
            // element name under each Gcode node.
            String Lang = UsStyles.Instance.MyUsEnvironment.GetValue("Language", "eng", MyIsoUs.GetIndexCnC); //настройка языка
            Lang=Lang.ToLower();

            if (!File.Exists(file))
                return;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            XmlNode MyGcodeListXML = doc.SelectSingleNode("Gcodelist");
           
            XmlNodeList lnNode = MyGcodeListXML.SelectNodes("Gcode");
            for(Int32 i=0;i<lnNode.Count;i++)
            {
                HelpLine hp = new HelpLine();
                hp.Name = lnNode[i].Attributes.GetNamedItem("name").Value.ToString();
                hp.Example = lnNode[i].Attributes.GetNamedItem("example").Value.ToString();

                // If the language element or its help attribute is missing, the exception is
                // swallowed and the entry is still added, with Help or Par left unset.
                try
                {
                    XmlNode ln1=lnNode[i].SelectSingleNode(Lang.ToLower());
                    hp.Help = ln1.Attributes.GetNamedItem("help").Value.ToString();
                    XmlNodeList lnParNode = ln1.SelectNodes("par");
                    hp.Par = "";
                    for (Int32 j = 0; j < lnParNode.Count; j++)
                        hp.Par += lnParNode[j].InnerText + "\n";
                    // Drops the trailing newline: pars "X" and "Y" build "X\nY\n", which becomes
                    // "X\nY". With no par nodes, Remove throws and Par stays "".
                    hp.Par = hp.Par.Remove(hp.Par.Length - 1, 1);
                }
                catch { }
                MyGcodeList.Add(hp);
            }
            //Сортировка Функций
            MyGcodeList.Sort(delegate(HelpLine x, HelpLine y)
            {
                // Null names sort first. The other names use string CompareTo.
                if (x.Name == null && y.Name == null) return 0;
                else if (x.Name == null) return -1;
                else if (y.Name == null) return 1;
                else return x.Name.CompareTo(y.Name);
            }
                );
        }
    }

    /// <summary>
    /// One help entry holds the code name, a usage example, the parameters joined by newlines, and
    /// the help text.
    /// </summary>
    public class HelpLine
    {
        public String Name { get; set; }
        public String Example { get; set; }
        public String Par { get; set; }
        public String Help { get; set; }
    }
} 
