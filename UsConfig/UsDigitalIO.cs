/*
 * Holds the digital input and output definitions of each CNC as two parallel lists indexed by CNC
 * number, each element a list of index and description pairs. NewConfig empties both lists;
 * LoadData reads Input and Output elements under each UserCnc_i node of the window's XML;
 * _ImportData builds them from imported comma-separated definitions. GetCfg appends them back as
 * elements under DigitalInputs and DigitalOutputs with the same attribute names LoadData reads.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace UsConfig
{
    public class UsDigitalIO
    {
        private MainWindow MyWindow;
        /// <summary>
        /// Element i holds the inputs of CNC i; MyDataOutputs is laid out the same way for outputs.
        /// </summary>
        internal List<IOMaster> MyDataInputs;
        internal List<IOMaster> MyDataOutputs;
        public UsDigitalIO(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
        }
        internal void NewConfig()
        {
            MyDataInputs = new List<IOMaster>();
            MyDataOutputs = new List<IOMaster>();
        }
        //
        internal void LoadData()
        {
            MyDataInputs = new List<IOMaster>();
            MyDataOutputs = new List<IOMaster>();
            XmlNode _UsConfiguration = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");
            //
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                // Each CNC from 0 to NumberOfCnc-1 needs a UserCnc_i node with a DigitalInputs
                // child, and each Input element needs Index and Description attributes.
                XmlNode _UserCnc = _UsConfiguration.SelectSingleNode("UserCnc_" + i.ToString());
                XmlNode _ParamLinkData = _UserCnc.SelectSingleNode("DigitalInputs");
                XmlNodeList _lin = _ParamLinkData.SelectNodes("Input");
                MyDataInputs.Add(new IOMaster());
                MyDataInputs[i].ParIO = new List<ParIO>();
                for (int i2 = 0; i2 < _lin.Count; i2++)
                {
                    ParIO _MyParIO = new ParIO();
                    _MyParIO.DIONr = _lin[i2].Attributes.GetNamedItem("Index").Value.ToString();
                    _MyParIO.DIODescription = _lin[i2].Attributes.GetNamedItem("Description").Value.ToString();
                    MyDataInputs[i].ParIO.Add(_MyParIO);
                }
            }
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                XmlNode _UserCnc = _UsConfiguration.SelectSingleNode("UserCnc_" + i.ToString());
                XmlNode _ParamLinkData = _UserCnc.SelectSingleNode("DigitalOutputs");
                // Outputs are read the same way from Output elements under DigitalOutputs.
                XmlNodeList _lin = _ParamLinkData.SelectNodes("Output");
                MyDataOutputs.Add(new IOMaster());
                MyDataOutputs[i].ParIO = new List<ParIO>();
                for (int i2 = 0; i2 < _lin.Count; i2++)
                {
                    ParIO _MyParIO = new ParIO();
                    _MyParIO.DIONr = _lin[i2].Attributes.GetNamedItem("Index").Value.ToString();
                    _MyParIO.DIODescription = _lin[i2].Attributes.GetNamedItem("Description").Value.ToString();
                    MyDataOutputs[i].ParIO.Add(_MyParIO);
                }
            }
        }
        internal void _ImportData()
        {
            MyDataInputs = new List<IOMaster>();
            MyDataOutputs = new List<IOMaster>();
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                MyDataInputs.Add(new IOMaster());
                MyDataInputs[i].ParIO = new List<ParIO>();
                for (int i2 = 0; i2 < MyWindow._MyIsoNsCfg[i]._DefInputs.Count; i2++)
                {

                    ParIO _MyParIO = new ParIO();
                    string[] _Data = MyWindow._MyIsoNsCfg[i]._DefInputs[i2].Split(',');
                    //
                    int _iNr = int.Parse(_Data[0]) - 1;
                    _MyParIO.DIONr = _iNr.ToString();
                    _MyParIO.DIODescription = _Data[1];
                    MyDataInputs[i].ParIO.Add(_MyParIO);
                }
            }
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                MyDataOutputs.Add(new IOMaster());
                MyDataOutputs[i].ParIO = new List<ParIO>();
                for (int i2 = 0; i2 < MyWindow._MyIsoNsCfg[i]._DefOutputs.Count; i2++)
                {

                    ParIO _MyParIO = new ParIO();
                    string[] _Data = MyWindow._MyIsoNsCfg[i]._DefOutputs[i2].Split(',');
                    //
                    int _iNr = int.Parse(_Data[0]) - 1;
                    _MyParIO.DIONr = _iNr.ToString();
                    _MyParIO.DIODescription = _Data[1];
                    MyDataOutputs[i].ParIO.Add(_MyParIO);
                }
            }
        }
        //
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            //
            try
            {
                XmlNode _ParamLinkData = _UserCnc.SelectSingleNode("DigitalInputs");
               
                // Empty lists, as after NewConfig, write no elements; otherwise _CnNumber must be
                // a valid index into both lists.
                if(MyDataInputs.Count > 0)
                {
                    for (int i = 0; i < MyDataInputs[_CnNumber].ParIO.Count; i++)
                    {
                        // Each definition becomes an Input element with Index and Description
                        // attributes, matching what LoadData reads.
                        XmlElement _MyElement = MyWindow._XmlUsCfg.CreateElement("Input");
                        _MyElement.SetAttribute("Index", MyDataInputs[_CnNumber].ParIO[i].DIONr);
                        _MyElement.SetAttribute("Description", MyDataInputs[_CnNumber].ParIO[i].DIODescription);
                        _ParamLinkData.AppendChild(_MyElement);
                    }
                }
                _ParamLinkData = _UserCnc.SelectSingleNode("DigitalOutputs");
                if (MyDataOutputs.Count > 0)
                {
                    for (int i = 0; i < MyDataOutputs[_CnNumber].ParIO.Count; i++)
                    {
                        XmlElement _MyElement = MyWindow._XmlUsCfg.CreateElement("Output");
                        _MyElement.SetAttribute("Index", MyDataOutputs[_CnNumber].ParIO[i].DIONr);
                        _MyElement.SetAttribute("Description", MyDataOutputs[_CnNumber].ParIO[i].DIODescription);
                        _ParamLinkData.AppendChild(_MyElement);
                    }
                }
            }
            catch { }
            // Any exception in the block is swallowed and true is returned anyway, so elements
            // appended before the failure stay in the document.
            return true;
        }

    }
    public class IOMaster
    {
        /// <summary>
        /// Definitions of one CNC in list order.
        /// </summary>
        public List<ParIO> ParIO { get; set; }
    }
    //
    public class ParIO
    {
        /// <summary>
        /// Index as text; _ImportData stores it zero-based.
        /// </summary>
        public string DIONr  { get; set; }
        public string DIODescription { get; set; }
    }
}
