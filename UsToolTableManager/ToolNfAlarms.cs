/*
 * Keeps three scalar tool settings and a list of per-tool alarm enable flags, and stores them in
 * an XML file. SaveData writes a ToolSettings root with one Setting element per scalar, each
 * carrying Name and Value attributes, then a ToolsAlarms element with one Tool element per entry
 * carrying Id and Enable. LoadData first writes the current values if the file is missing, then
 * reads them back. Both methods report failure by returning false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace UsToolTableManager
{
    /// <summary>
    /// A new alarm entry has ToolId 0 and is enabled.
    /// </summary>
    public class ToolAlarm
    {
        public ToolAlarm()
        {
            ToolId = 0;
            Enable = true;
        }

        public int ToolId { get; set; }
        public bool Enable { get; set; }

        /// <summary>
        /// Both fields are value types, so the copy shares nothing with the original.
        /// </summary>
        public ToolAlarm Clone()
        {
            ToolAlarm temp = new ToolAlarm();
            temp.ToolId = this.ToolId;
            temp.Enable = this.Enable;
            return temp;
        }
    }

    public class ListToolAlarmCollection : List<ToolAlarm>
    {
        public ListToolAlarmCollection() : base()
        {
        }
    }

    public class ToolSettings
    {
        System.Globalization.NumberFormatInfo NI = null;

        /// <summary>
        /// Starts at 9000 (90 * 100) and is stored and read back as a plain integer.
        /// </summary>
        public int IdxTime = 90 * 100;
        public bool ActiveTime = false;
        public int IdxSaveStateTime = 10;


        public ListToolAlarmCollection _ListAlarmTool = new ListToolAlarmCollection();

        public ToolSettings()
        {
            NI = new System.Globalization.NumberFormatInfo();
            NI.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Writes the fields of the instance it is called on; any exception, such as a failed Save
        /// to _Path, yields false.
        /// </summary>
        public bool SaveData(ToolSettings _setting, string _Path)
        {
            XmlDocument document = new XmlDocument();

            try
            {
                // XmlDocument.Save takes its encoding from this declaration, so the file is
                // written as UTF-16.
                XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "UTF-16", "");

                document.AppendChild(declaration);

                XmlNode root = document.CreateElement("ToolSettings");

                document.AppendChild(root);

                System.Xml.XmlNode node = document.CreateElement("Setting");
                root.AppendChild(node);

                XmlAttribute attribute = document.CreateAttribute("Name");
                attribute.Value = "IdxTime";

                node.Attributes.Append(attribute);

                attribute = document.CreateAttribute("Value");
                string str = IdxTime.ToString();
                attribute.Value = str;
                node.Attributes.Append(attribute);

                node = document.CreateElement("Setting");
                root.AppendChild(node);

                attribute = document.CreateAttribute("Name");
                attribute.Value = "ActiveTime";

                node.Attributes.Append(attribute);

                attribute = document.CreateAttribute("Value");
                // bool.ToString gives "True" or "False", which Convert.ToBoolean in LoadData reads
                // back.
                str = ActiveTime.ToString();
                attribute.Value = str;
                node.Attributes.Append(attribute);

                node = document.CreateElement("Setting");
                root.AppendChild(node);

                attribute = document.CreateAttribute("Name");
                attribute.Value = "IdxSaveStateTime";

                node.Attributes.Append(attribute);

                attribute = document.CreateAttribute("Value");
                str = IdxSaveStateTime.ToString();
                attribute.Value = str;
                node.Attributes.Append(attribute);

                node = document.CreateElement("ToolsAlarms");
                root.AppendChild(node);

                // An empty list still writes an empty ToolsAlarms element.
                foreach (var item in _ListAlarmTool)
                {
                    XmlElement toolElement = document.CreateElement("Tool");
                    node.AppendChild(toolElement);

                    attribute = document.CreateAttribute("Id");
                    attribute.Value = item.ToolId.ToString();
                    toolElement.Attributes.Append(attribute);

                    attribute = document.CreateAttribute("Enable");
                    str = item.Enable.ToString();
                    attribute.Value = str;
                    toolElement.Attributes.Append(attribute);
                }

                document.Save(_Path);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool LoadData(string _Path)
        {
            //파일이 없을 때
            if (!System.IO.File.Exists(_Path))
            {
                // Writes the current values so the load below has a file; the result is ignored,
                // and if writing failed, Load throws and the method returns false.
                this.SaveData(this, _Path);
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs or entities named in the file are not fetched.
            document.XmlResolver = null;

            try
            {
                document.Load(_Path);

                XmlNodeList list = document.GetElementsByTagName("Setting");

                if (list == null) return false;
                // With no Setting elements the method returns false and leaves every field
                // unchanged.
                if (list.Count == 0) return false;

                foreach (XmlNode node in list)
                {
                    // A Setting lacking Name or Value gives a null attribute, so reading it throws
                    // and the method returns false, while values parsed from earlier elements stay
                    // applied. Unknown names are skipped.
                    XmlAttribute nameAttribute = node.Attributes["Name"];
                    XmlAttribute valueAttribute = node.Attributes["Value"];

                    if (nameAttribute.Value == "IdxTime")
                    {
                        IdxTime = Convert.ToInt32(valueAttribute.Value);
                    }

                    else if (nameAttribute.Value == "ActiveTime")
                    {
                        ActiveTime = Convert.ToBoolean(valueAttribute.Value);
                    }

                    else if (nameAttribute.Value == "IdxSaveStateTime")
                    {
                        IdxSaveStateTime = Convert.ToInt32(valueAttribute.Value);
                    }

                    else
                    {

                    }
                }

                list = document.GetElementsByTagName("Tool");

                if (list == null) return false;
                // No Tool elements gives false even though the scalar settings are already updated
                // and the old alarm list is kept, so a file saved from an empty list loads with
                // false.
                if (list.Count == 0) return false;

                // A new list object replaces the old one, so references to the previous list do
                // not see the loaded items.
                _ListAlarmTool = new ListToolAlarmCollection();
                _ListAlarmTool.Clear();

                foreach (XmlNode node in list)
                {
                    ToolAlarm item = new ToolAlarm();
                    XmlAttribute IdAttribute = node.Attributes["Id"];
                    XmlAttribute EnableAttribute = node.Attributes["Enable"];


                    // A non-numeric Id or bad Enable throws and ends loading with the partly
                    // filled new list in place.
                    item.ToolId = Convert.ToInt32(IdAttribute.Value);
                    item.Enable = Convert.ToBoolean(EnableAttribute.Value);
                    _ListAlarmTool.Add(item);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

    }
}
