/*
 * Writes an IsoUs.cfg holding two CNC sections, laid out as the configuration editor saves them,
 * into a temp folder. It then points the install registry values at that folder and builds a
 * LoadConfig for each CNC index, checking that every section reads back as written. Attr and Add
 * build nodes on the shared Doc field, so Doc must be assigned before UserCnc runs. Par reaches
 * LoadConfig's private parameter list by reflection. The file text is compared after each load to
 * show LoadConfig found every parameter it looks for and appended none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using GalmeNex;
using GalmeNex.Gest;
using Microsoft.Win32;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// UsConfig writes IsoUs.cfg; the core reads it back with GalmeNex.Gest.LoadConfig. The test writes a file
    /// the way UsConfig's MainWindow._SaveCfg does (the UserCnc_N skeleton, then each editor's GetCfg) and reads
    /// every section back through LoadConfig, found like the program finds it: registry InstallPathUs + NomeConfig.
    /// </summary>
    public class ConfigRoundTripTests
    {
        /// <summary>
        /// GeneralSections become children of GeneralParameters, while CncSections sit directly
        /// under UserCnc_N; UserCnc later picks each one through the element indexer by these
        /// names.
        /// </summary>
        static readonly string[] GeneralSections = { "LinkData", "CncData", "AxesData", "GeneralData", "EventsData" };
        static readonly string[] CncSections = { "AxesMachineParameters", "AxesTabParameters", "SystemDefine", "ToolTable", "HeadTable", "CodePause", "InternalAlarms", "DefineAlarms", "CnAlarms", "DefMacro", "DigitalInputs", "DigitalOutputs" };

        /// <summary>
        /// Shared by Attr, Add, ParMac and UserCnc; the test assigns a new document before
        /// building, so these helpers cannot run before that.
        /// </summary>
        XmlDocument Doc;

        void Attr(string name, string value, XmlNode parent)
        {
            XmlAttribute a = Doc.CreateAttribute(name);
            a.Value = value;
            parent.Attributes.Append(a);
        }

        /// <summary>
        /// A null text leaves the element empty, which is how the section containers are written
        /// before their attributes or children are added.
        /// </summary>
        XmlElement Add(XmlNode parent, string name, string text = null)
        {
            XmlElement e = Doc.CreateElement(name);
            if (text != null) e.InnerText = text;
            parent.AppendChild(e);
            return e;
        }

        // UsParMac.GetCfg (and UsTabPar.GetCfg, same shape, under AxesTabParameters/Tab)
        void ParMac(XmlNode parent, string name, int value, string descr, string group, int axis = -1, int address = -1,
                    int transform = 0, int family = 0, string[] enums = null)
        {
            XmlElement p = Add(parent, "ParMac");
            p.SetAttribute("Name", name);
            Add(p, "Description", descr);
            Add(p, "Group", group);
            p.SetAttribute("DefaultValue", value.ToString());
            p.SetAttribute("CnCaddress", address.ToString());
            p.SetAttribute("Transform", transform.ToString());
            // Every parameter gets the same wide range and password level; the test checks none of
            // these back.
            p.SetAttribute("MinValue", "-999999999");
            p.SetAttribute("MaxValue", "999999999");
            p.SetAttribute("PassWordLevel", "1");
            // The enum flag is the literal string TRUE or FALSE, decided only by whether a pair
            // list was passed.
            p.SetAttribute("IsEnum", enums == null ? "FALSE" : "TRUE");
            p.SetAttribute("ParFamily", family.ToString());
            p.SetAttribute("AxisIndex", axis.ToString());
            if (enums == null) return;
            XmlElement list = Add(p, "Enums");
            // enums holds description/value pairs. For example { "NO", "0", "YES", "1" } gives two
            // Enum elements, NO=0 and YES=1, read back as MyEnum[1] with EnumDescr YES and
            // EnumValue 1.
            for (int i = 0; i < enums.Length; i += 2)
            {
                XmlElement en = Add(list, "Enum");
                en.SetAttribute("EnumPar", enums[i]);
                en.SetAttribute("Value", enums[i + 1]);
            }
        }

        XmlElement UserCnc(XmlNode root, int cnc, string link, string ip, int segment, string axesName, string homing, string rotative)
        {
            XmlElement user = Add(root, "UserCnc_" + cnc);
            XmlElement gen = Add(user, "GeneralParameters");
            foreach (string s in GeneralSections) Add(gen, s);
            foreach (string s in CncSections) Add(user, s);
            // The axis count comes from the comma list: "X,Y,Z,A" gives 4 and "X,Y" gives 2; it
            // drives the decimals list, AxesNumber and the per-axis parameters.
            int nAxes = axesName.Split(',').Length;
            string decimals = "3";
            // One "3" per axis, so four axes give "3,3,3,3", read back as NdecimalQuote { 3, 3, 3,
            // 3 }.
            for (int k = 1; k < nAxes; k++) decimals += ",3";
            // UsGeneral.GetCfg
            Attr("UserGeneric", "", gen["EventsData"]);
            Attr("DigitalInputs", "1,2", gen["EventsData"]);
            Attr("MaxOverride", "1024", gen["GeneralData"]);
            Attr("UsLogDimension", "100000", gen["GeneralData"]);
            Attr("NdecimalAxesValue", decimals, gen["AxesData"]);
            // UsCpuComm.GetCfg
            Attr("LinkType", link, gen["LinkData"]);
            Attr("IpAddr", ip, gen["LinkData"]);
            Attr("Port", "6999", gen["LinkData"]);
            Attr("TimeOutEth", "1000", gen["LinkData"]);
            Attr("ComRs232", "3", gen["LinkData"]);
            Attr("Baud", "57600", gen["LinkData"]);
            Attr("TimeOutRs232", "900", gen["LinkData"]);
            Attr("TimerScanner", "100", gen["CncData"]);
            // SegmentFixed is the only per-CNC difference in CncData; with AddressFixed 0 in both,
            // segment 1 reads back as VeryAddressFixed 256 and segment 0 as 0.
            Attr("SegmentFixed", segment.ToString(), gen["CncData"]);
            Attr("AddressFixed", "0", gen["CncData"]);
            Attr("CncType", "NG35", gen["CncData"]);
            // UsCompilerOpt.GetCfg
            Attr("CodeMemory", "50", gen["CncData"]);
            Attr("NvarM", "10", gen["GeneralData"]);
            Attr("BlockCode", "1000", gen["GeneralData"]);
            // UsAxesDef.GetCfg
            Attr("AxesNumber", nAxes.ToString(), gen["AxesData"]);
            Attr("AxesName", axesName, gen["AxesData"]);
            // Homing is written one-based: "2,1,3,4" reads back as GetSeqHoming { 1, 0, 2, 3 }.
            Attr("AxesHoming", homing, gen["AxesData"]);
            // Rotative axes are listed by zero-based index: "3" flags the fourth axis, giving { 0,
            // 0, 0, 1 }; an empty string flags none.
            Attr("RotativeAxes", rotative, gen["AxesData"]);
            Attr("TimeOutEnable", "10000", gen["AxesData"]);
            Attr("TimeOutHome", "50000", gen["AxesData"]);
            // UsParMac.GetCfg: what LoadConfig needs (else it adds parameters to the file itself), one per axis, one enum
            XmlNode par = user["AxesMachineParameters"];
            string[] general = { "FEEDMAX", "SPEEDMAX", "ACC_G0", "NEW_ORIGINS", "ENABLE_RFEED", "OFFSET_JOINT", "TH_INSARC", "EN_NEWG41G42", "STANDARD_IJ", "INVERT_G2G3", "LIMIT_G41G42" };
            // Only FEEDMAX carries a value, 10000000 plus the CNC index, so MaxFeed shows which
            // UserCnc section was read (10000000 for CNC 0, 10000001 for CNC 1).
            for (int i = 0; i < general.Length; i++) ParMac(par, general[i], i == 0 ? 10000000 + cnc : 0, general[i], "ACC_G0");
            ParMac(par, "G62_TO_G40", 1, "Add G62 After G40", "ACC_G0", enums: new[] { "NO", "0", "YES", "1" });
            for (int k = 0; k < nAxes; k++)
            {
                // The "_&_" placeholder in name, description and group is replaced by the axis
                // name on load. For example "VMAX__&_1" with "Vmax _&_1" becomes VMAX_Y with "Vmax
                // Y".
                ParMac(par, "ACC_G0.1__&_" + k, 1000, "Acc G0.1 _&_" + k, "ACC_G0", k);
                // Value 5000+k and address 50+50k identify each axis: the fourth axis reads 5003,
                // and Y (k=1) gets address 100, with Transform 1 and AxisIndex 1.
                ParMac(par, "VMAX__&_" + k, 5000 + k, "Vmax _&_" + k, "AXIS _&_" + k, k, 50 + 50 * k, 1);
            }
            // The custom parameter takes the next address after the axes: 50+50*4 = 250 for the
            // four-axis CNC, with family 3.
            ParMac(par, "PAR_0", 7, "Custom", "General", -1, 50 + 50 * nAxes, 0, 3);
            // UsTabPar.GetCfg
            ParMac(Add(user["AxesTabParameters"], "Tab"), "FEEDMAX", 10000000 + cnc, "FEEDMAX", "ACC_G0");
            // UsCfgDefine, UsPauseCode, UsUserAlarms, UsCnAlarms, UsDigitalIO GetCfg
            XmlElement def = Add(user["SystemDefine"], "Define");
            def.SetAttribute("Name", "DEF_0");
            def.SetAttribute("Value", "$MYVAR");
            def.SetAttribute("Description", "My define " + cnc);
            // Pauses are read back after a "PAUSE NOT DEFINED" entry at index 0, so the first
            // pause written is code 1.
            Add(user["CodePause"], "Pause", "Tool change");
            Add(user["CodePause"], "Pause", "Check piece");
            Add(user["DefineAlarms"], "Alarm", "(E0) Door open");
            // CnAlarms are matched by bit: bit 0 (value 1) reports E500 as an error and bit 1
            // (value 2) reports W501 with the warning flag set.
            Add(user["CnAlarms"], "Alarm", "(E500) Emergency");
            Add(user["CnAlarms"], "Alarm", "(W501) Lubrication");
            XmlElement io = Add(user["DigitalInputs"], "Input");
            io.SetAttribute("Index", "4");
            io.SetAttribute("Description", "Door");
            io = Add(user["DigitalOutputs"], "Output");
            io.SetAttribute("Index", "7");
            io.SetAttribute("Description", "Lamp");
            return user;
        }

        /// <summary>
        /// Points the registry at folder only while LoadConfig is built, and constructs it for the
        /// given CNC index.
        /// </summary>
        static LoadConfig Read(string folder, int cnc)
        {
            string[] keys = { "InstallPathUs", "InstallPath", "NomeConfig" };
            object[] old = new object[keys.Length];
            // Registry.GetValue returns null for a value that is not there; such entries are not
            // restored in the finally block and keep the test folder.
            for (int i = 0; i < keys.Length; i++) old[i] = Registry.GetValue(CncFixture.KeyName + keys[i], "ISONS", null);
            try
            {
                CncFixture.SetInstall(folder);
                // LoadConfig only asks its Master for the CNC index (and reports errors through it)
                Master master = (Master)FormatterServices.GetUninitializedObject(typeof(Master));
                // GetField returns null if the private field is renamed, and SetValue then throws;
                // the same holds for ParametriM in Par.
                typeof(Master).GetField("IndexSystem", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(master, cnc);
                return new LoadConfig(master);
            }
            finally
            {
                for (int i = 0; i < keys.Length; i++)
                    if (old[i] != null) Registry.SetValue(CncFixture.KeyName + keys[i], "ISONS", old[i]);
            }
        }

        static ParametriMacchina Par(LoadConfig cfg, string name)
        {
            // Find returns null when no parameter has that name, so a missing parameter fails at
            // the assertion that reads its members.
            var list = (List<ParametriMacchina>)typeof(LoadConfig).GetField("ParametriM", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cfg);
            return list.Find(p => p.Nome == name);
        }

        [Fact]
        public void LoadConfigReadsWhatUsConfigWrites()
        {
            // The same folder is reused on every run; Doc.Save overwrites any earlier IsoUs.cfg
            // there.
            string folder = Path.Combine(Path.GetTempPath(), "UsConfigRoundTrip");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "IsoUs.cfg");

            Doc = new XmlDocument();
            Doc.AppendChild(Doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = Add(Doc, "UsConfiguration");
            Attr("Value", "1.0.0", Add(root, "Revision"));
            // CNC 0 uses Ethernet, segment 0 and four axes with one rotative; CNC 1 uses RS232,
            // segment 1 and two linear axes.
            UserCnc(root, 0, "ETH", "127.0.0.1", 0, "X,Y,Z,A", "2,1,3,4", "3");
            UserCnc(root, 1, "RS232", "127.0.0.1", 1, "X,Y", "1,2", "");
            Doc.Save(file);
            // The saved text is the reference for the later comparisons, which fail if LoadConfig
            // appends parameters it did not find.
            string written = File.ReadAllText(file);

            LoadConfig cfg = Read(folder, 0);
            Assert.Equal("1.0.0", cfg.UsCfgRevision);
            // LinkData, CncData
            Assert.Equal("ETH", cfg.GetComType);
            Assert.Equal("127.0.0.1", cfg.IpAddr);
            Assert.Equal(6999, cfg.Port);
            Assert.Equal(1000, cfg.TimeOut);
            Assert.Equal(3, cfg.GetNumComRs232);
            Assert.Equal(57600, cfg.GetBaudrateRs232);
            Assert.Equal(900, cfg.GetTimeOutRs232);
            Assert.Equal(100, cfg.TimerScanner);
            Assert.Equal(50000000, cfg.MaxCodeMemory);
            Assert.Equal(0, cfg.VeryAddressFixed);
            Assert.Equal("NG35", cfg.CncType);
            // AxesData, GeneralData, EventsData
            Assert.Equal(4, cfg.Nassi);
            Assert.Equal(new[] { "X", "Y", "Z", "A" }, cfg.NomiAssi);
            Assert.Equal(new[] { 1, 0, 2, 3 }, cfg.GetSeqHoming);
            Assert.Equal(new[] { 0, 0, 0, 1 }, cfg.GetAssiRotativi);
            Assert.Equal(new[] { 3, 3, 3, 3 }, cfg.NdecimalQuote);
            Assert.Equal(10000, cfg.TimeOutEnable);
            Assert.Equal(50000, cfg.TimeOutHome);
            Assert.Equal(100000, cfg.UsLogDimension);
            Assert.Equal(1000, cfg.BlockCode);
            Assert.Equal(1024, cfg.MaxVper);
            Assert.Equal(10, cfg.GetNvarM);
            Assert.Equal(new[] { 1, 2 }, cfg.ReadInput);
            // The empty UserGeneric attribute reads back as 0.
            Assert.Equal(0, cfg.UserGeneric);
            // AxesMachineParameters: axis names put in, transform, address, family, enum
            Assert.Equal(10000000, cfg.MaxFeed);
            // GetValueParByName finds the parameter under its expanded name, VMAX_A for axis index
            // 3.
            Assert.Equal(5003, cfg.GetValueParByName("VMAX_A"));
            ParametriMacchina vmax = Par(cfg, "VMAX_Y");
            Assert.Equal("Vmax Y", vmax.Descrizione);
            Assert.Equal("AXIS Y", vmax.Gruppo);
            Assert.Equal(100, vmax.AddressCn);
            Assert.Equal(1, vmax.Transform);
            Assert.Equal(1, vmax.IndexAxis);
            Assert.Equal(3, Par(cfg, "PAR_0").ParFamily);
            Assert.Equal(250, Par(cfg, "PAR_0").AddressCn);
            ParametriMacchina g62 = Par(cfg, "G62_TO_G40");
            Assert.Equal(1, cfg.G62ToG40);
            Assert.Equal(2, g62.MyEnum.Count);
            Assert.Equal("YES", g62.MyEnum[1].EnumDescr);
            Assert.Equal(1, g62.MyEnum[1].EnumValue);
            // SystemDefine, CodePause, DefineAlarms, CnAlarms, DigitalInputs/Outputs
            Assert.Single(cfg.GetDefine);
            Assert.Equal(new[] { "DEF_0", "$MYVAR", "My define 0" }, cfg.GetDefine[0]);
            Assert.Equal(new[] { "PAUSE NOT DEFINED", "Tool change", "Check piece" }, cfg.CodePause);
            Assert.Equal("(E0) Door open", cfg.GetDefineError(0));
            bool warning;
            // The eight-int array is the alarm bit state; setting only bit 1 yields just the
            // warning text.
            Assert.Equal(new[] { "(W501) Lubrication" }, cfg.GetCnError(new[] { 2, 0, 0, 0, 0, 0, 0, 0 }, out warning));
            Assert.True(warning);
            Assert.Equal(new[] { "(E500) Emergency" }, cfg.GetCnError(new[] { 1, 0, 0, 0, 0, 0, 0, 0 }, out warning));
            Assert.False(warning);
            Assert.Equal("Door", cfg.UsDefinedDigitalInputs[4]);
            Assert.Equal("Lamp", cfg.UsDefinedDigitalOutputs[7]);
            // every parameter LoadConfig looks for was there: it did not add any to the file
            Assert.Equal(written, File.ReadAllText(file));

            // the second CNC of the same file
            cfg = Read(folder, 1);
            Assert.Equal("RS232", cfg.GetComType);
            // The second CNC's fixed address comes from segment 1, since AddressFixed is 0 in both
            // sections.
            Assert.Equal(256, cfg.VeryAddressFixed);
            Assert.Equal(new[] { "X", "Y" }, cfg.NomiAssi);
            Assert.Equal(new[] { 0, 0 }, cfg.GetAssiRotativi);
            Assert.Equal(10000001, cfg.MaxFeed);
            Assert.Equal("My define 1", cfg.GetDefine[0][2]);
            Assert.Equal(written, File.ReadAllText(file));
        }
    }
}
