/*
 * Loads the settings of one CNC from a configuration file whose folder and file name are read from
 * the current user's registry. Two formats are handled: an XML file named IsoUs.cfg, read section
 * by section, and a line-based text file, read by a state machine that expects its keywords in a
 * fixed order. The constructor loads the file, derives feed, speed and gantry values, then runs a
 * series of Check methods that read optional parameters and fall back to defaults. In the XML
 * format, a missing parameter can also be written back into the file. A one-second timer then
 * refreshes the tool table when the file changes, and callers read the loaded values through
 * getters or edit and save the tool and head tables.
 */
using System;
using System.Xml;
using System;
using System.IO;
using Microsoft.Win32;

namespace GalmeNex.Gest
{    
	/// <summary>
	/// Holds one CNC's configuration in memory. ParametriM, the tables and the alarm lists filled
	/// during construction are the state that every getter and Check method reads.
	/// </summary>
	public class LoadConfig
	{
        /// <summary>
        /// One tool-table row. TabUt always has MAX_VAR_TAB_UT (20) entries once loaded. Name is
        /// set only by the XML loader, from the Table element's Name attribute, and the text format
        /// leaves it null.
        /// </summary>
        public struct TbUt
        {
            public double[] TabUt;
            public string Name;
        }

        /// <summary>
        /// One head-table row of MAX_VAR_TAB_UT (20) values, filled by the head sections of either
        /// format.
        /// </summary>
        public struct TbHd
        {
            public double[] TabHd;
        }

        /// <summary>
        /// Consecutive public index constants, numbered 0 to 8.
        /// </summary>
        public const int VMAX=0;
        public const int VMIN=1;
        public const int DEFFEED=2;
        public const int RESFEED=3;
        public const int TAUFEED=4;
        public const int ACCLAV=5;
        public const int MAXSPEED=6;
        public const int MINSPEED=7;
        public const int DEFSPEED=8;

        /// <summary>
        /// One entry per axis, in NomiAssi order, filled by CheckAccG0_1 from "ACC_G0.1_" plus the
        /// axis name, or from ACC_G0 when that parameter is missing.
        /// </summary>
        internal double[] AccG0_1 { get; set; }

        /// <summary>
        /// Registry.GetValue takes the full key path including the hive, and the value name is
        /// "ISONS". The constructor passes "Not Install" as the default, which comes back when the
        /// value name is absent.
        /// </summary>
        private const string KeyName="HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\InstallPath";
        /// <summary>
        /// Folder used instead of KeyName when the registry file name is exactly "IsoUs.cfg".
        /// </summary>
        private const string KeyNameUs = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\InstallPathUs";
        /// <summary>
        /// Holds the configuration file name. LoadConfigura switches to the XML loader when it
        /// equals "ISOUS.CFG" ignoring case.
        /// </summary>
        private const string NomeConf="HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\NomeConfig";
        /// <summary>
        /// Lower bound for code memory in both formats. The XML loader also uses it as the
        /// MaxOverride value when the file gives zero or less.
        /// </summary>
        private const int MIN_MEMORY_USAGE=1024;        
        private const int MAX_CODE_PAUSE=20;

        /// <summary>
        /// Folder of the configuration file. It is joined with NomeConfig and a backslash wherever
        /// the file is opened.
        /// </summary>
        private string PathIsoNs;
        private string NomeConfig;
        /// <summary>
        /// Owner object that supplies the CNC index used to pick the file section, the CPU link for
        /// run state and runtime errors, and MessageError for XML load errors.
        /// </summary>
        private Master MyMaster;

        private int m_NvarM;
        private string m_ComType;
        private int m_ComRs232;
        private int m_BaudRs232;
        private int m_TimeOutRs232;

        private string m_IpAddr;
        private int m_Port;
        private int m_TimeOut;
        private int m_TimerScanner;

        private int m_Nassi;
        /// <summary>
        /// The arrays from here to m_NomeAssi are sized to m_Nassi by whichever loader runs.
        /// </summary>
        private int[] m_Ndecimal;
        private int[] m_Nunita;
        private string[] m_NomeAssi;

        private int m_NdecimalFeed;
        private int m_NunitaFeed;
        private int m_NdecimalSpeed;
        private int m_NunitaSpeed;

        private int m_BlockCode;
        private bool m_ModeThread;
        private int m_MaxVper;
        private int m_MaxFeed;
        private int m_MaxSpeed;
        private int m_CodeMemory;
        /// <summary>
        /// In the XML format this segment count is multiplied by OFFSET_SEGMENT_FIXED and added to
        /// m_AddressFixed. The text format stores both values as read.
        /// </summary>
        private int m_SegmentFixed;
        private int m_AddressFixed;
        private bool m_VisuaZeri;
        private int m_MacroStop;
        private int m_MacroError;
        private int m_MacroGoBlock;
        /// <summary>
        /// These two start at -1 and keep it in the text format only if parsing never reaches the
        /// GOSTART and GOEND lines. The XML loader sets -1 when the macro is absent.
        /// </summary>
        private int m_MacroGoStart = -1;
        private int m_MacroGoEnd = -1;
        private int m_MacroPause;
        private int m_MacroGoPause;
        private int m_MacroGoRetrace;
        private bool m_InsertNlinea;
        private bool m_Gottimizzate;
        private double m_SogliaInsArchi;
        private bool m_RunErrComp;
        private int m_DimPianoX;
        private int m_DimPianoY;
        private int m_DimPianoZ;
        private int m_OffPianoX;
        private int m_OffPianoY;
        private int m_OffPianoZ;
        /// <summary>
        /// Per-axis homing slot: 0 means the axis takes no part, otherwise a 1-based position that
        /// GetSeqHoming turns into an ordered axis list.
        /// </summary>
        private int[] m_HomingAssi;
        private int m_TimeOutEnable;
        private int m_TimeOutHome;
        /// <summary>
        /// Input numbers listed in the file. SetGruppiInput derives m_GruppiInput from them. The
        /// array stays null when the list is empty.
        /// </summary>
        private int[] m_ReadInput;
        /// <summary>
        /// Per-axis flag that is set to 1 for each axis index named in the rotary-axes list and
        /// left at 0 otherwise.
        /// </summary>
        private int[] m_AssiRotativi;
        private int m_VisuaReal;
        private int m_GruppiInput;
        private bool m_debug;
        private bool m_FullDebug;
        private bool m_EnableCkDimFile;
        private int m_MaxDimFile;

        /// <summary>
        /// Machine parameters in file order. Every lookup by name scans this list from the start
        /// and takes the first match. Both loaders clear it before filling it.
        /// </summary>
        internal System.Collections.Generic.List<ParametriMacchina> ParametriM;
        /// <summary>
        /// The lists from here to CnError are appended to by the loaders. Only the XML tool-table
        /// loader clears its list first.
        /// </summary>
        public System.Collections.Generic.IList<TbHd> TabellaTeste = new System.Collections.Generic.List<TbHd>();
        public System.Collections.Generic.IList<TbUt> TabellaUtensile = new System.Collections.Generic.List<TbUt>();
        /// <summary>
        /// Index 0 is a placeholder text added by the loader before the file's own pause lines, so
        /// the file's first pause code ends up at index 1.
        /// </summary>
        public System.Collections.Generic.IList<string> CodePause = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Indexed by internal error number. CheckNewErrors can append entries 102 to 110 after
        /// loading.
        /// </summary>
        public System.Collections.Generic.IList<string> InternalError = new System.Collections.Generic.List<string>();
        public System.Collections.Generic.IList<string> DefineError = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Indexed by alarm bit number, word * 32 + bit, as used by GetCnError and GruppiAllarm.
        /// </summary>
        public System.Collections.Generic.IList<string> CnError = new System.Collections.Generic.List<string>();
        /// <summary>
        /// A Windows Forms timer, so MyTimer_Tick runs on the UI thread that created this object.
        /// </summary>
        System.Windows.Forms.Timer MyTimer=new System.Windows.Forms.Timer();
        public int m_ReadUserGenric;
        /// <summary>
        /// Fixes '.' as the decimal separator for parsing and writing table values, whatever the
        /// machine's culture is. Without it a comma decimal would clash with the comma that
        /// separates values in the file.
        /// </summary>
        System.Globalization.NumberFormatInfo NewProvider=new System.Globalization.NumberFormatInfo();
        /// <summary>
        /// Each entry is {name, value, description}. The text format rejoins a description that
        /// contains commas.
        /// </summary>
        System.Collections.Generic.List<string[]> ListDefine;
        /// <summary>
        /// Last write time seen for the text-format file. The timer compares the current write time
        /// against it.
        /// </summary>
        DateTime TmOld;
        /// <summary>
        /// Per-axis partner index for gantry coupling. An axis whose GANTRY parameter is missing
        /// maps to its own index.
        /// </summary>
        int[] m_Gantry;
        /// <summary>
        /// 256 slots indexed by I/O number 0 to 255, with null where the XML file defines nothing.
        /// The text format never allocates these arrays.
        /// </summary>
        string[] _UsDefinedDigitalInputs;
        string[] _UsDefinedDigitalOutputs;

        /// <summary>
        /// True while the XML format is loaded. It picks the XML branch in saving, reloading, the
        /// timer and the Check methods' write-back.
        /// </summary>
        internal bool _IsUsCfg;
        int _UsLogDimension;

        /// <summary>
        /// Multiplier applied to the fixed segment in the XML format, and also the size of the
        /// user-defined I/O arrays.
        /// </summary>
        const int OFFSET_SEGMENT_FIXED=256;				//DO NOT CHANGE THIS
        /// <summary>
        /// Exact number of comma-separated values every tool or head row must have in both formats.
        /// Rows of any other length are rejected.
        /// </summary>
        const int MAX_VAR_TAB_UT=20;					//DO NOT CHANGE THIS

        /// <summary>
        /// Makes CheckAccG0_1 write its missing per-axis parameters to the file at most once per
        /// instance.
        /// </summary>
        bool _AlreadyUsed = false;
        /// <summary>
        /// Set at the end of the constructor. After that, the Check methods that test it leave
        /// their property unchanged and write nothing when a parameter is missing.
        /// </summary>
        bool _AlreadyInsert = false;

        /// <summary>
        /// The order matters. The registry supplies the path, LoadConfigura fills ParametriM, the
        /// axis count and the axis names, and SetParam, SetGantry and CheckAccG0_1 depend on those.
        /// CheckNewErrors must follow loading so that it only extends the file's internal alarms.
        /// </summary>
        public LoadConfig(Master My)
        {
            // Default log size. The XML GeneralData section overrides it, and the setter raises
            // any value below 1000 to 1000.
            UsLogDimension = 10000;
            m_BlockCode = 1000;
            m_ModeThread = true;
            m_EnableCkDimFile = true;
            m_MaxDimFile = 10000;
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";
            MyMaster = My;
            // Both lookups fall back to "Not Install". LoadConfigura throws when the folder keeps
            // that value, and replaces a file name of "Not Install" with "isons.cfg".
            PathIsoNs = (string)Registry.GetValue(KeyName, "ISONS", "Not Install");
            NomeConfig = (string)Registry.GetValue(NomeConf, "ISONS", "Not Install");
            // This comparison is case-sensitive, unlike the one in LoadConfigura. Only the exact
            // name "IsoUs.cfg" switches to the separate folder key.
            if (NomeConfig == "IsoUs.cfg")
                PathIsoNs = (string)Registry.GetValue(KeyNameUs, "ISONS", "Not Install");
            ParametriM = new System.Collections.Generic.List<ParametriMacchina>();
            // Text-format errors throw out of the constructor. XML section errors are only
            // reported through MessageError, and then SetParam throws if FEEDMAX or SPEEDMAX did
            // not load.
            LoadConfigura();
            SetParam();
            SetGantry();
            // Records the starting write time, so the first tick reloads nothing unless the file
            // changed after loading.
            System.IO.FileInfo f;
            string miofile = PathIsoNs + "\\" + NomeConfig;
            f = new System.IO.FileInfo(miofile);
            TmOld = f.LastWriteTime;
            MyTimer.Interval = 1000;
            MyTimer.Tick += new EventHandler(MyTimer_Tick);
            MyTimer.Enabled = true;
            // CheckAccG0_1 reads ACC_G0 outside any try block, so construction fails when that
            // parameter is missing. Most of the other Check methods fall back to defaults.
            CheckNewErrors();
            CheckAccG0_1();
            CheckSpindlePar();
            CheckG62ToG40();
            CheckUseLimitToG41G42();
            CheckInvertG2G3();
            CheckStandardIJ();
            CheckEnNewG41G42();
            CheckThInsArc();
            CheckOffsetJoint();
            CheckEnableRealFeed();
            CheckUseNewFileOrigins();
            // From here on, Check methods that test this flag stop adding parameters to the XML
            // file.
            _AlreadyInsert = true;
        }

        #region Function Parameter
        /// <summary>
        /// Filled by CheckSpindlePar. The defaults when the parameter is missing are 10 for this
        /// property and 100 for SpindleOwMax.
        /// </summary>
        public int SpindleOwMin { get; set; }
        public int SpindleOwMax { get; set; }
        public int SpindleEnableOw { get; set; }    //0 Disable, 1 Enable, Ma non lo uso
        public int SpindleAnalogCh { get; set; }    //-1 Spindle Not Use or Not Configured, 0 ModBus(RS232 or Sk), 1..8 Flexi Port, 10 Ether + xxx,9 or greather SYNK_COM only
        public int SpindleAnalogBitRes { get; set; }    //-1 Spindle Not Use or Not Configured, Value bit Resolution
        public int G62ToG40 { get; set; }   //0 Not Emit G62 after G40, 1 Yes Emit G62
        /// <summary>
        /// The boolean properties from here to StandardIJ become true when their parameter is
        /// nonzero, negative values included.
        /// </summary>
        public bool UseLimitToG41G42 { get; set; }
        public bool InvertG2G3 { get; set; }
        public bool StandardIJ { get; set; }
        /// <summary>
        /// ThInsArc, EnNewG41G42 and OffsetJoint hold the raw parameter value, or 0 when it is
        /// missing at construction.
        /// </summary>
        public int ThInsArc { get; set; }
        public int EnNewG41G42 { get; set; }
        public int OffsetJoint { get; set; }
        /// <summary>
        /// EnableRealFeed and UseNewFileOrigins become true only for a value greater than zero, so
        /// -1 leaves them false.
        /// </summary>
        public bool EnableRealFeed { get; set; }
        public bool UseNewFileOrigins { get; set; }

        #endregion

        /// <summary>
        /// All the Check methods below follow one pattern. A lookup that throws means the parameter
        /// is missing. During construction the property then takes a default, and for the XML
        /// format a parameter definition is appended to the file. ParametriM is not updated, so the
        /// lookup keeps failing until the file is loaded again. An exception thrown inside the
        /// catch block propagates to the caller.
        /// </summary>
        internal void CheckUseNewFileOrigins()
        {
            try
            {
                int ind;
                // Worked values: 1 gives true, while 0 and -1 give false, because the test is n >
                // 0.
                int n = GetValueParByName("NEW_ORIGINS", out ind);
                if (n > 0)
                    UseNewFileOrigins = true;
                else
                    UseNewFileOrigins = false;
            }
            catch
            {
                // After construction a missing parameter leaves UseNewFileOrigins as it was and
                // the file untouched.
                if (_AlreadyInsert)
                    return;
                UseNewFileOrigins = false;
                if (_IsUsCfg)
                {
                    // The menu group is copied from the existing ACC_G0 entry of section
                    // UserCnc_0, because index 0 is passed. The group is an empty string when that
                    // entry is absent. The new parameter itself goes into MyMaster.IndexCn's
                    // section.
                    string origGroup = "ACC_G0";
                    string gruppo = this.GetOriginalGroupName(origGroup, 0);
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "NEW_ORIGINS";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Enable Management New File Origins";			//Description
                    GenPar.Group = gruppo;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    // This reads and saves the XML file again. Passing null means no Enums element
                    // is written.
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for ENABLE_RFEED: a value above 0 enables it, and the definition takes the
        /// ACC_G0 group with a range of 0 to 1.
        /// </summary>
        internal void CheckEnableRealFeed()
        {
            try
            {
                int ind;
                int n = GetValueParByName("ENABLE_RFEED", out ind);
                if (n > 0)
                    EnableRealFeed = true;
                else
                    EnableRealFeed = false;
            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                EnableRealFeed = false;
                if (_IsUsCfg)
                {
                    string origGroup = "ACC_G0";
                    string gruppo = this.GetOriginalGroupName(origGroup, 0);
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "ENABLE_RFEED";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Enable Real Feed";			//Description
                    GenPar.Group = gruppo;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for OFFSET_JOINT. The raw value is kept, and the definition uses the
        /// literal group "NEW G41G42" with a range of 0 to 999999999.
        /// </summary>
        internal void CheckOffsetJoint()
        {
            try
            {
                int ind;
                int n = GetValueParByName("OFFSET_JOINT", out ind);
                OffsetJoint = n;
            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                OffsetJoint = 0;
                if (_IsUsCfg)
                {
                    string origGroup = "NEW G41G42";
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "OFFSET_JOINT";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Offset Center Joint";			//Description
                    GenPar.Group = origGroup;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 999999999;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for TH_INSARC. The raw value goes to ThInsArc, with the literal "NEW
        /// G41G42" group and a range of 0 to 999999999.
        /// </summary>
        internal void CheckThInsArc()
        {
            try
            {
                int ind;
                int n = GetValueParByName("TH_INSARC", out ind);
                ThInsArc = n;
            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                ThInsArc = 0;
                if (_IsUsCfg)
                {
                    string origGroup = "NEW G41G42";
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "TH_INSARC";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Threshold Insertion ARC";			//Description
                    GenPar.Group = origGroup;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 999999999;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for EN_NEWG41G42. The raw value is stored, so values other than 0 and 1
        /// pass through unchanged.
        /// </summary>
        internal void CheckEnNewG41G42()
        {
            try
            {
                int ind;
                int n = GetValueParByName("EN_NEWG41G42", out ind);
                EnNewG41G42 = n;
            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                EnNewG41G42 = 0;
                if (_IsUsCfg)
                {
                    string origGroup = "NEW G41G42";
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "EN_NEWG41G42";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Enable New G41 G42";			//Description
                    GenPar.Group = origGroup;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 999999999;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for STANDARD_IJ. Any nonzero value, including negatives, sets true, unlike
        /// the n &gt; 0 test in CheckEnableRealFeed.
        /// </summary>
        internal void CheckStandardIJ()
        {
            try
            {
                int ind;
                int n = GetValueParByName("STANDARD_IJ", out ind);
                if (n != 0)
                    StandardIJ = true;
                else
                    StandardIJ = false;
            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                StandardIJ = false;
                if (_IsUsCfg)
                {
                    string origGroup = "ACC_G0";
                    string gruppo = this.GetOriginalGroupName(origGroup, 0);
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "STANDARD_IJ";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Use Standard convention for I,J";			//Description
                    GenPar.Group = gruppo;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for INVERT_G2G3: nonzero gives true, and the definition takes the ACC_G0
        /// group with a range of 0 to 1.
        /// </summary>
        internal void CheckInvertG2G3()
        {
            try
            {
                int ind;
                int n = GetValueParByName("INVERT_G2G3", out ind);
                if (n != 0)
                    InvertG2G3 = true;
                else
                    InvertG2G3 = false;

            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                InvertG2G3 = false;
                if (_IsUsCfg)
                {
                    string origGroup = "ACC_G0";
                    string gruppo = this.GetOriginalGroupName(origGroup, 0);
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "INVERT_G2G3";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Invert G2 G3";			//Description
                    GenPar.Group = gruppo;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for LIMIT_G41G42: nonzero gives true, and a missing parameter at
        /// construction gives false.
        /// </summary>
        internal void CheckUseLimitToG41G42()
        {
            try
            {
                int ind;
                int n = GetValueParByName("LIMIT_G41G42", out ind);
                if (n != 0)
                    UseLimitToG41G42 = true;
                else
                    UseLimitToG41G42 = false;

            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                UseLimitToG41G42 = false;
                if (_IsUsCfg)
                {
                    string origGroup = "ACC_G0";
                    string gruppo = this.GetOriginalGroupName(origGroup, 0);
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "LIMIT_G41G42";										//Name of parameter
                    GenPar.AxisIndex = -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue = 0;									//Default value
                    GenPar.Description = "Use Axes Limit in G41 G42";			//Description
                    GenPar.Group = gruppo;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Same pattern for G62_TO_G40, stored as the raw integer. The existing property comment
        /// documents 0 and 1.
        /// </summary>
        internal void CheckG62ToG40()
        {
            try
            {
                int ind;
                G62ToG40 = GetValueParByName("G62_TO_G40", out ind);

            }
            catch
            {
                if (_AlreadyInsert)
                    return;
                G62ToG40 = 0;
                if (_IsUsCfg)
                {
                    string origGroup = "ACC_G0";
                    string gruppo=this.GetOriginalGroupName(origGroup,0);
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = "G62_TO_G40";										//Name of parameter
                    GenPar.AxisIndex =  -1;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    GenPar.DefaultValue =0;									//Default value
                    GenPar.Description = "Add G62 After G40";			//Description
                    GenPar.Group = gruppo;								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1;										//Max Value
                    GenPar.MinValue = 0;										//Min Value
                    GenPar.ParFamily = 0;												//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
                    GenPar.PassWordLevel = 1;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Each of the five spindle parameters is read on its own, so one missing entry does not
        /// affect the others. The defaults are 10, 100, 0, -1 and -1. This method never writes to
        /// the file and does not test _AlreadyInsert.
        /// </summary>
        internal void CheckSpindlePar()
        {
            int Ind;
            try
            {
                SpindleOwMin = GetValueParByName("SPEED_OW_MIN", out Ind);
            }
            catch
            {
                SpindleOwMin = 10;
            }
            try
            {
                SpindleOwMax = GetValueParByName("SPEED_OW_MAX", out Ind);
            }
            catch
            {
                SpindleOwMax = 100;
            }
            try
            {
                SpindleEnableOw = GetValueParByName("ENABLE_OW_SPEED", out Ind);
            }
            catch
            {
                SpindleEnableOw = 0;
            }
            try
            {
                SpindleAnalogCh = GetValueParByName("SPEED_ANALOG_CH", out Ind);
            }
            catch
            {
                SpindleAnalogCh = -1;
            }
            try
            {
                SpindleAnalogBitRes = GetValueParByName("ANALOG_BIT_RES", out Ind);
            }
            catch
            {
                SpindleAnalogBitRes = -1;
            }
        }
        /// <summary>
        /// Builds AccG0_1 per axis. Missing entries fall back to ACC_G0 and are queued in _Par
        /// under a placeholder name. The name uses "_&amp;_" plus the axis index, which AdaptsNames
        /// turns into the axis name on a later load.
        /// </summary>
        internal void CheckAccG0_1()
        {
            System.Collections.Generic.List<UsAfc._Pars> _Par = new System.Collections.Generic.List<UsAfc._Pars>();
            string namepar = "ACC_G0.1_";
            string name = "";
            int ind;
            int[] pos=new int[Nassi];
            AccG0_1 = new double[Nassi];
            // Outside any try block, so a missing ACC_G0 throws out of this method, and out of the
            // constructor on first use.
            int acg0 = GetValueParByName("ACC_G0");
            for (int k = 0; k < Nassi; k++)
            {
                try
                {
                    // Example: with NomiAssi[2] = "Z" the lookup name is "ACC_G0.1_Z".
                    name = namepar + NomiAssi[k];
                    int val=GetValueParByName(name, out ind);
                    pos[k] = ind;
                    AccG0_1[k] = val;
                }
                catch
                {
                    pos[k]=-1;
                    AccG0_1[k] = acg0;
                    UsAfc._Pars p;
                    p = new UsAfc._Pars();
                    // Example: k = 2 gives "ACC_G0.1__&_2". With AxisIndex 2, AdaptsNames replaces
                    // "_&_2" with "Z" on load, which yields "ACC_G0.1_Z", the name looked up
                    // above.
                    p._Name = "ACC_G0.1__&_" + k.ToString();
                    p._AxisIndex = k;
                    _Par.Add(p);
                }

            }
            // Nothing is written when every axis was found, or when this instance has already
            // written once.
            if (_Par.Count == 0 || this._AlreadyUsed)
                return;
            _AlreadyUsed = true;
            if (_IsUsCfg)
            {
                System.Collections.Generic.List<string> gruppo = new System.Collections.Generic.List<string>();
                // Group names are looked up by the raw file name "VMAX__&_" plus the index in
                // section UserCnc_0. The file keeps the placeholder form, while ParametriM holds
                // the adapted names. Each call reloads the XML file.
                for (int i = 0; i < Nassi; i++)
                {
                    name = "VMAX__&_" + i.ToString();
                    gruppo.Add(this.GetOriginalGroupName(name, 0));
                }
                for (int i = 0; i < _Par.Count; i++)
                {
                    NewPar GenPar;
                    GenPar = new NewPar();
                    GenPar.Name = _Par[i]._Name;										//Name of parameter
                    GenPar.AxisIndex = _Par[i]._AxisIndex;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
                    GenPar.CnCaddress = -1;											//-1 if Not A Cnc Par. Address if else
                    // The default is the current ACC_G0 value, which is the same value used as the
                    // fallback above.
                    GenPar.DefaultValue = this.GetValueParByName("ACC_G0");									//Default value
                    // The "_&_" plus index part of the description is replaced with the axis name
                    // by AdaptsNames when the file is loaded.
                    GenPar.Description = "Acc G0.1 _&_" + GenPar.AxisIndex.ToString();			//Description
                    GenPar.Group = gruppo[GenPar.AxisIndex];								//Menu Group, Not Define if -1
                    GenPar.IsEnum = "FALSE";											//Use Enum, True or False One or Another
                    GenPar.MaxValue = 1000000;										//Max Value
                    GenPar.MinValue = 1;										//Min Value
                    GenPar.ParFamily = 0;
                    // These per-axis entries use password level 0, while the other Check methods
                    // use level 1.
                    GenPar.PassWordLevel = 0;											//Password Level	
                    GenPar.Transform = 0;                                               //Transformation If Needed, default 0
                    AddParamInUsCfg(MyMaster.IndexCn, GenPar, null);
                }
            }
        }
        /// <summary>
        /// Set from the Revision element's Value attribute by LoadUsCfg, ReloadUsCfg and
        /// GetOriginalGroupName.
        /// </summary>
        public string UsCfgRevision { get; set; }
        /// <summary>
        /// Null in the text format. In the XML format it holds 256 slots, with null where the file
        /// defines no input at that index.
        /// </summary>
        public string[] UsDefinedDigitalInputs
        {
            get
            {
                if (!_IsUsCfg)
                    return null;
                return _UsDefinedDigitalInputs;
            }
        }
        public string[] UsDefinedDigitalOutputs
        {
            get
            {
                if (!_IsUsCfg)
                    return null;
                return _UsDefinedDigitalOutputs;
            }
        }

        /// <summary>
        /// Appends internal error texts 102 to 110 in order. Each AddErrors call adds its message
        /// only when InternalError has exactly Start entries, so a file with 105 entries keeps its
        /// own texts 102 to 104 and gains 105 to 110.
        /// </summary>
        private void CheckNewErrors()
        {
            string[] m = new string[1];
            m[0] = "(" + 1102.ToString() + ") M GOBLOCK Not Found";
            AddErrors(102, m);
            m[0] = "(" + 1103.ToString() + ") Func. not Available";
            AddErrors(103, m);
            m[0] = "(" + 1104.ToString() + ") Stack Overflow/UnderFlow Error";
            AddErrors(104, m);
            m[0] = "(" + 1105.ToString() + ") G41-G42 not correct END";
            AddErrors(105, m);
            m[0] = "(" + 1106.ToString() + ") New Comp Arc Removed";
            AddErrors(106, m);
            m[0] = "(" + 1107.ToString() + ") New Comp Line Removed";
            AddErrors(107, m);
            m[0] = "(" + 1108.ToString() + ") New Comp Few Removed";
            AddErrors(108, m);
            m[0] = "(" + 1109.ToString() + ") New Comp First Segment Line Removed";
            AddErrors(109, m);
            m[0] = "(" + 1110.ToString() + ") File Zeri Is Corrupt";
            AddErrors(110, m);
        }

        /// <summary>
        /// Returns the live array built by SetGantry, one partner index per axis.
        /// </summary>
        public int[] AxisGantry
        {
            get
            {
                return m_Gantry;
            }
        }
        /// <summary>
        /// XML variant: names are "GANTRY_" plus the configured axis name, for example "GANTRY_X".
        /// A missing entry maps the axis to itself.
        /// </summary>
        private void _SetUsGantry()
        {
            m_Gantry = new int[Nassi];
            int ind;
            string[] gnames=new string[Nassi];
            for (int k = 0; k < Nassi; k++)
            {
                gnames[k] = "GANTRY_" + NomiAssi[k];
                try
                {
                    ind = GetValueParByName(gnames[k]);
                }
                catch
                {
                    ind = k;
                }
                m_Gantry[k] = ind;
            }
        }
        /// <summary>
        /// Text variant: names come from a fixed list of nine letters by position, so axis k uses
        /// the k-th letter whatever its configured name is. For k of 9 or more, the array index
        /// throws inside the try, and the axis maps to itself.
        /// </summary>
        internal void SetGantry()
        {
            if (this._IsUsCfg)
            {
                _SetUsGantry();
                return;
            }
            m_Gantry = new int[Nassi];
            int ind;

            string[] gnames = { "GANTRY_X", "GANTRY_Y", "GANTRY_Z", "GANTRY_A", "GANTRY_B", "GANTRY_C", "GANTRY_U", "GANTRY_V", "GANTRY_W" };
            for (int k = 0; k < Nassi; k++)
            {
                try
                {
                    ind = GetValueParByName(gnames[k]);
                }
                catch
                {
                    ind = k;
                }
                m_Gantry[k] = ind;
            }
        }
		//metodo per il controllo dinamico del file di configurazione
		void MyTimer_Tick(object sender, EventArgs e)
		{
            // The outer catch restarts the timer after any error. Because TmOld is updated only
            // after a successful reload, a failed reload is retried on the next tick.
            try
            {
                // Reloads happen only when no program is running or the running program is paused.
                if (MyMaster.MyInterface.MyMaster.GetLink.MyCpu.ProgInRun && !MyMaster.MyInterface.MyMaster.GetLink.MyCpu.ProgInPause)
                    return;
                // XML format: the timer is stopped while a pending temporary file is applied.
                // TestTempCfg swallows its own errors, so the restart below always runs.
                if (_IsUsCfg)
                {
                    this.MyTimer.Enabled = false;
                    TestTempCfg();
                    this.MyTimer.Enabled = true;
                    return;
                }
                string miofile = PathIsoNs + "\\" + NomeConfig;
                if (!System.IO.File.Exists(miofile))
                    return;
                System.IO.FileInfo f = new System.IO.FileInfo(miofile);
                DateTime Tm = f.LastWriteTime;
                MyTimer.Enabled=false;
                // Only the hour, minute and second are compared, so write times that differ only
                // in date or in a fraction of a second count as unchanged.
                if (TmOld.Hour != Tm.Hour || TmOld.Minute != Tm.Minute || TmOld.Second!=Tm.Second)
                    ReloadLoadConfigura();
                TmOld = f.LastWriteTime;
                MyTimer.Enabled = true;
            }
            catch
            {
                MyTimer.Enabled = true;
            }
		}

        void TestTempCfg()
        {
            try
            {
                string miofile = PathIsoNs + "\\" + NomeConfig;
                if (!System.IO.File.Exists(miofile + "_tmp"))
                    return;
                System.IO.File.Copy(miofile + "_tmp", miofile, true);
                System.IO.File.Delete(miofile + "_tmp");
                ReloadLoadConfigura();
            }
            catch
            {
            }
        }

        #region metodi per le proprietĂ 
        /// <summary>
        /// Turns per-axis homing slots into the axis order. Example: slots {2,0,1} give num = 2,
        /// then app[1] = 0 and app[0] = 2, so the result is {2,0}. Nonzero slots must be unique and
        /// run from 1 to num, otherwise an entry stays 0 or the index throws.
        /// </summary>
        public int[] GetSeqHoming
        {
            get
            {
                int[] app;
                int num=0;
                for (int k = 0; k < m_HomingAssi.Length; k++)
                {
                    if (m_HomingAssi[k] != 0)
                        num++;
                }
                app = new int[num];
                for (int k = 0; k < m_HomingAssi.Length; k++)
                {
                    if (m_HomingAssi[k] !=0)
                        app[m_HomingAssi[k] - 1] = k;
                }
                return app;
            }
        }

		public bool EnableCheckDimFile
		{
			get{ return m_EnableCkDimFile;}
		}

		public int MaxDimeFile
		{
			get{ return m_MaxDimFile;}
		}

		public int TimeOutEnable
        {
            get
            {
              return m_TimeOutEnable;
            }
        }

        /// <summary>
        /// Set by the text format's DEBUG line, true only for "SI". Callers may also change it.
        /// </summary>
        public bool FullDebug
        {
            get
            {
                return m_FullDebug;
            }
            set
            {
                m_FullDebug = value;
            }
        }

        /// <summary>
        /// True only when the text format's INSERTNLINEA value is exactly 2.
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return m_debug;
            }
        }

        public int TimeOutHome
        {
            get
            {
                return m_TimeOutHome;
            }
        }

		/// <summary>
		/// FEEDMAX and SPEEDMAX are required, and their lookups throw when missing. VISUAREAL is
		/// optional and falls back to -1.
		/// </summary>
		public void SetParam()
		{
			m_MaxFeed=GetValueParByName("FEEDMAX");
			m_MaxSpeed=GetValueParByName("SPEEDMAX");
			try
			{
				VisuaReal=GetValueParByName("VISUAREAL");
			}
			catch
			{
				VisuaReal=-1;
			}
		}

		/// <summary>
		/// Case-sensitive linear search that returns the first matching value. The text loader
		/// upper-cases names and the XML loader does not. Callers treat the thrown exception as
		/// meaning "missing".
		/// </summary>
		public int GetValueParByName(string Name)
		{
			for(int i=0;i<ParametriM.Count;i++)
			{
				if(ParametriM[i].Nome == Name)
					return ParametriM[i].Valore;
			}
			throw new Exception("Parameter :" + Name + " not found");
		}

        /// <summary>
        /// Same search, but it also reports the matching list position. Index is not set when the
        /// name is missing, because the method throws instead.
        /// </summary>
        internal int GetValueParByName(string Name, out int Index)
        {
            for (int i = 0; i < ParametriM.Count; i++)
            {
                if (ParametriM[i].Nome == Name)
                {
                    Index = i;
                    return ParametriM[i].Valore;
                }
            }
            throw new Exception("Parametro :" + Name + " non trovato..");
        }

        /// <summary>
        /// Returns the position in ParametriM, not the parameter's AddressCn.
        /// </summary>
        internal int GetAddressParByName(string Name)
        {
            for (int i = 0; i < ParametriM.Count; i++)
            {
                if (ParametriM[i].Nome == Name)
                    return i;
            }
            throw new Exception("Parametro :" + Name + " non trovato..");
        }

		public bool GetRunErrComp
		{
			get
			{
				return m_RunErrComp;
			}			
		}

		public int GetNtab
		{
			get
			{
				return TabellaUtensile.Count;
			}			
		}

		public int GetNhead
		{
			get
			{
				return TabellaTeste.Count;
			}			
		}

        public int GetOffPianoX
        {
            get
            {
                return m_OffPianoX;
            }
        }

        public int GetOffPianoY
        {
            get
            {
                return m_OffPianoY;
            }
        }

        public int GetOffPianoZ
        {
            get
            {
                return m_OffPianoZ;
            }
        }

        public int GetDimPianoX
        {
            get
            {
                return m_DimPianoX;
            }
        }

        public int GetDimPianoY
        {
            get
            {
                return m_DimPianoY;
            }
        }

        public int GetDimPianoZ
        {
            get
            {
                return m_DimPianoZ;
            }
        }

        public bool GetInsertNlinea
        {
            get
            {
                return m_InsertNlinea;
            }
        }

        public bool GetGottimizzate
        {
            get
            {
                return m_Gottimizzate;
            }
        }

        /// <summary>
        /// Numbers at or above the count get a fixed text. Index 0 is the loader's placeholder. A
        /// negative number throws from the list indexer.
        /// </summary>
        public string GetCodePause( int Ncode)
        {
            if(Ncode >= CodePause.Count )
                return "NO CODE PAUSE....";
            return CodePause[Ncode];
        }

        public string GetPathIsoNs
        {
            get
            {
                return PathIsoNs;
            }
        }

        public string GetNameConfig
        {
            get
            {
                return NomeConfig;
            }
        }

        /// <summary>
        /// TbUt is a struct, but TabUt is an array reference, so the caller gets the stored array
        /// and changes to it alter the table. A bad index sets the CPU's runtime error and returns
        /// null.
        /// </summary>
        public double[] GetParTab(int Index)
		{
			try 
			{
				return TabellaUtensile[Index].TabUt;
			}
			catch
			{
				MyMaster.GetLink.MyCpu.RunTimeError=Vcpu.ERROR_NTAB_UT;
				return null;
			}
		}

		/// <summary>
		/// The indexer returns a struct copy, but its TabUt array is shared, so this write reaches
		/// the stored row. A bad table or value index sets ERROR_NTAB_UT instead of throwing.
		/// </summary>
		public void WriteParTab( double Val ,int IndexTab,int IndexPar)
		{
			try
			{
				TabellaUtensile[IndexTab].TabUt[IndexPar]=Val;
			}
			catch
			{
				MyMaster.GetLink.MyCpu.RunTimeError=Vcpu.ERROR_NTAB_UT;
			}
		}

		/// <summary>
		/// Head rows use the same error code as tool rows when the index is out of range.
		/// </summary>
		public double[] GetParTHead(int Index)
		{
            try
            {
                return TabellaTeste[Index].TabHd;
            }
            catch
            {
                MyMaster.GetLink.MyCpu.RunTimeError = Vcpu.ERROR_NTAB_UT;
                return null;
            }
		}

		/// <summary>
		/// Writes into the stored head array through the struct copy's array reference. A bad index
		/// sets ERROR_NTAB_UT.
		/// </summary>
		public void WriteParTHead(int IndexHead , int IndexPar,double Val)
		{
			try
			{
				TabellaTeste[IndexHead].TabHd[IndexPar]=Val;
			}
			catch
			{
				MyMaster.GetLink.MyCpu.RunTimeError=Vcpu.ERROR_NTAB_UT;
			}
		}

		/// <summary>
		/// Returns the live parameter list, so changes made by the caller affect every later
		/// lookup.
		/// </summary>
		public System.Collections.Generic.List<ParametriMacchina> GetParMac
		{
			get
			{
				return ParametriM;
			}
		}
		
		public int[] ReadInput
		{
			get
			{
				return m_ReadInput;
			}			
		}

        public int GruppiInput
        {
            get
            {
                return m_GruppiInput;
            }
        }

		public int GetNvarM
		{
			get
			{
				return m_NvarM;
			}
		}

		public string GetComType
		{
			get
			{
				return m_ComType;
			}
		}

		public int GetNumComRs232
		{
			get
			{
				return m_ComRs232;
			}
		}

		public int GetBaudrateRs232
		{
			get
			{
				return m_BaudRs232;
			}
		}

		public int GetTimeOutRs232
		{
			get
			{
				return m_TimeOutRs232;
			}
		}

		public string IpAddr
		{
			get
			{
				return m_IpAddr;
			}
		}

		public int Port
		{
			get
			{
				return m_Port;
			}
		}

		public int TimeOut
		{
			get
			{
				return m_TimeOut;
			}
		}

		public double SogliaInsArchi
		{
			get
			{
				return m_SogliaInsArchi;
			}
		}

		public int Nassi
		{
			get
			{
				return m_Nassi;
			}
		}

		public string[] NomiAssi
		{
			get
			{
				return m_NomeAssi;
			}
		}

		public int[] NdecimalQuote
		{
			get
			{
				return m_Ndecimal;
			}
		}

		public int[] NunitaQuote
		{
			get
			{
				return m_Nunita;
			}
		}

		public int TimerScanner
		{
			get
			{
				return m_TimerScanner;
			}
		}

		public int NdecimalFeed
		{
			get
			{
				return m_NdecimalFeed;
			}
		}

		public int NunitaFeed
		{
			get
			{
				return m_NunitaFeed;
			}
		}

		public int NdecimalSpeed
		{
			get
			{
				return m_NdecimalSpeed;
			}
		}

		public int NunitaSpeed
		{
			get
			{
				return m_NunitaSpeed;
			}
		}
		
		public int BlockCode
		{
			get
			{
				return m_BlockCode; 
			}
		}

        /// <summary>
        /// Values below 1000 are raised to 1000. Example: 500 is stored as 1000.
        /// </summary>
        public int UsLogDimension
        {
            get
            {
                return _UsLogDimension;
            }
            set
            {
                if (value < 1000)
                    value = 1000;
                _UsLogDimension = value;
            }
        }

        /// <summary>
        /// Filled only by the XML CncData section, and left null by the text format.
        /// </summary>
        public string CncType
        {
            get;
            set;
        }

		public bool ModeThread
		{
			get
			{
				return m_ModeThread; 
			}
		}

		public int MaxVper
		{
			get
			{
				return m_MaxVper; 
			}
		}

		public int MaxFeed
		{
			get
			{
				return m_MaxFeed; 
			}
		}

		public int MaxSpeed
		{
			get
			{
				return m_MaxSpeed; 
			}
		}

		public int MaxCodeMemory
		{
			get
			{
				return m_CodeMemory; 
			}
		}

		/// <summary>
		/// Returns 0 whatever was loaded. VeryAddressFixed exposes the loaded value.
		/// </summary>
		public int AddressFixed
		{
			get
			{
				return 0; 
			}
		}

		public int VeryAddressFixed
		{
			get
			{
				return m_AddressFixed; 
			}
		}
		
		public bool VisuaZeri
		{
			get
			{
				return m_VisuaZeri; 
			}
		}

		public System.Collections.Generic.List<string[]> GetDefine
		{
			get
			{
				return ListDefine;
			}
		}

        public int UserGeneric
        {
            get
            {
                return m_ReadUserGenric;
            }
        }

		public int GetMacroStop
		{
			get
			{
				return m_MacroStop;
			}
		}
		public int GetMacroError
		{
			get
			{
				return m_MacroError;
			}
		}
		public int GetMacroGoBlock
		{
			get
			{
				return m_MacroGoBlock;
			}
		}
        public int GetMacroGoStart
        {
            get
            {
                return m_MacroGoStart;
            }
        }
        public int GetMacroGoEnd
        {
            get
            {
                return m_MacroGoEnd;
            }
        }
		public int GetMacroPause
		{
			get
			{
				return m_MacroPause;
			}
		}
		public int GetMacroGoPause
		{
			get
			{
				return m_MacroGoPause;
			}
		}
		public int[] GetAssiRotativi
		{
			get
			{
				return m_AssiRotativi;
			}
		}
      
        public int VisuaReal
        {
            get
            {
                return m_VisuaReal;
            }
            set
            {
                m_VisuaReal = value;
            }
        }

		public int GetMacroGoRetrace
		{
			get
			{
				return m_MacroGoRetrace;
			}
		}
        #endregion

        /// <summary>
        /// Appends only enough messages to bring the count to Start + Message.Length. Example:
        /// Start 102, one message, Count 102 gives pos 0 and adds Message[0] at index 102. With
        /// Count below Start, pos points past the message array, and the exception is swallowed, so
        /// nothing is added. With Count at or above Start + Length, nothing is added.
        /// </summary>
        internal void AddErrors( int Start,string[] Message)
		{
            try
            {
                int n = Start + Message.Length;
                if (InternalError.Count < n)
                {
                    int pos = n - InternalError.Count - 1;
                    for (int i = 0; i < (n - InternalError.Count); i++)
                        InternalError.Add(Message[pos + i]);
                }
            }
            catch
            {
            }
		}

		/// <summary>
		/// Out-of-range numbers get a fixed text. Error 14 also appends the CPU's MyMNotFound
		/// value, for example " [M6]".
		/// </summary>
		public string GetInternalError(int Nerror)
		{
			if(Nerror < 0 || Nerror >= InternalError.Count)
				return "Not Define Errore : " + Nerror.ToString();
			else
            {
                string app = InternalError[Nerror];
                if (Nerror == 14)
                    app += " [M" + MyMaster.GetLink.MyCpu.MyMNotFound.ToString() + "]";
                return app;
            }			
		}

		public string GetDefineError(int Nerror)
		{
			if(Nerror < 0 || Nerror >= DefineError.Count)
				return "Not Define Errore : " + Nerror.ToString();
			else
				return DefineError[Nerror];			
		}

		/// <summary>
		/// Number of 32-bit alarm words needed, rounded up. Example: 70 alarms give 70 / 32 = 2,
		/// and 64 is not 70, so 3. An empty list gives 0.
		/// </summary>
		public int GruppiAllarm
		{
			get
			{
				int gruppi=this.CnError.Count/32;
				if((gruppi*32)!=CnError.Count)
					gruppi++;
				return gruppi;
			}
		}

        /// <summary>
        /// Returns null with IsWarning false when no bit is set. Otherwise IsWarning stays true
        /// only if no message starts with "(E". The "E CN" texts for undefined alarms do not start
        /// that way, so on their own they count as warnings.
        /// </summary>
        public string[] GetCnError(int[] Allarm,out bool IsWarning)
        {
            string[] errors = GetCnError(Allarm);
            if (errors.Length == 0)
            {
                IsWarning = false;
                return null;
            }
            else
            {
                IsWarning = true;
                for (int i = 0; i < errors.Length; i++)
                {
                    if (errors[i].StartsWith("(E", StringComparison.Ordinal))
                        IsWarning = false;
                }
                return errors;
            }
            
        }

		/// <summary>
		/// Reads exactly eight 32-bit words, so Allarm needs at least eight elements. Bit j of word
		/// k is alarm k * 32 + j. Example: bit 3 of word 1 is alarm 35.
		/// </summary>
		public string[] GetCnError(int[] Allarm)
		{
            System.Collections.Generic.IList<string> Gestione;
            Gestione = new System.Collections.Generic.List<string>();
			uint ind;
			int erno;

			//leggo tutti i bit di tutte le performance di Allarme e determino il Msg
			for(int k=0;k<8;k++)
			{
				ind=1;
				for(int j=0;j<32;j++)
				{
					// int & uint is evaluated as long with sign extension, so bit 31 of a negative
					// word still matches ind.
					if((Allarm[k] & ind) == ind)
					{
						erno=k*32+j;
						if(erno < CnError.Count)
							Gestione.Add(CnError[erno]);
						else
							Gestione.Add("E CN: (" + erno.ToString() + ") Not define");
					}
					ind=ind << 1;
				}
			}
			string [] app=new string[Gestione.Count];
			for(int i=0;i<Gestione.Count;i++)
				app[i]=Gestione[i];
			return app;			
		}

		/// <summary>
		/// Splits a text-format line on commas. It throws through ErrorSection unless there are
		/// exactly Len tokens and the first one equals Section. Example: "PORT,5000" passes with
		/// Len 2, while "PORT,50,00" fails.
		/// </summary>
		string[] Splitta(string Temp,string Section,int Len)
		{
			string[] str=Temp.Split(new char[] {','});
			if(str.Length != Len)
				ErrorSection(Section,Temp);
			if(str[0] != Section)
				ErrorSection(Section,Temp);
			return str;
		}

        /// <summary>
        /// Writes rows into the existing Table elements by position, setting each element's Name
        /// attribute and values. There must be at least as many Table elements as rows, otherwise
        /// the missing node causes an exception.
        /// </summary>
        private void _SaveToolTable()
        {
            XmlDocument doc = new XmlDocument();
            string PathFile = PathIsoNs + "\\" + NomeConfig;
            doc.Load(PathFile);
            XmlNode root = doc.SelectSingleNode("UsConfiguration");
            XmlNode _Cnc = root.SelectSingleNode("UserCnc_" + MyMaster.IndexCn.ToString());

            XmlNode _ToolTab = _Cnc.SelectSingleNode("ToolTable");
            XmlNodeList _Tables = _ToolTab.SelectNodes("Table");
            for (int i = 0; i < TabellaUtensile.Count; i++)
            {
                XmlAttribute _Name = doc.CreateAttribute("Name");
                _Name.Value = TabellaUtensile[i].Name;
                _Tables[i].Attributes.SetNamedItem(_Name);
                string app = "";
                for (int j = 0; j < TabellaUtensile[i].TabUt.Length; j++)
                    app = app + "," + TabellaUtensile[i].TabUt[j].ToString(NewProvider);
                app = app.Remove(0, 1);
                _Tables[i].InnerText = app;
            }
            doc.Save(PathFile);            
        }

		public void SaveTabUt()
		{
			string tmp,tmp1;
			bool IsNew=false;
			int itool=0;
            if (_IsUsCfg)
            {
                _SaveToolTable();
                return;
            }
			System.IO.TextReader myReader=null;
			System.IO.TextWriter myWriter=null;
            
			string miofile=this.PathIsoNs+"\\"+this.NomeConfig;
			myReader = System.IO.File.OpenText(miofile);
			myWriter = System.IO.File.CreateText(miofile + "tp");
            int IndexCn = MyMaster.IndexCn;
			string mycase="[USER_CN " + IndexCn.ToString() + "]";
            bool IsUser = false;
			while (true)
			{
				try 
				{ 
					tmp=myReader.ReadLine();
					if (tmp == null)
					{
						myReader.Close();
						myWriter.Close();

                        // File.Replace puts the temporary copy in place of the original, and the
                        // Delete after it handles any leftover temporary file.
                        System.IO.File.Replace(miofile + "tp", miofile, null);
                        System.IO.File.Delete(miofile + "tp");
						return;
					}
                    // Lines before this CNC's header, and every line after "#ENDTABUT", are copied
                    // unchanged.
                    if (!IsUser)
                    {
                        if (tmp == mycase)
                            IsUser = true;
                        myWriter.WriteLine(tmp);
                        continue;
                    }
                    // This check comes before the write, so the "#ENDTABUT" line is copied instead
                    // of being replaced by a row.
                    if (tmp == "#ENDTABUT")
                    {
                        IsNew = false;
                        IsUser = false;
                    }
					if(!IsNew)
						myWriter.WriteLine(tmp);
					else
					{
						tmp1="";
						for(int i=0;i<TabellaUtensile[itool].TabUt.Length;i++)
							tmp1 = tmp1 + "," + TabellaUtensile[itool].TabUt[i].ToString(NewProvider);
						tmp1=tmp1.Remove(0,1);
						myWriter.WriteLine(tmp1);
						itool++;
					}
					// Set after the write, so the "#TABUT" line itself is copied and replacement
					// starts with the next line.
					if(tmp == "#TABUT")
						IsNew=true;
				}
				catch
				{
					// On any error both files are closed, the temporary file is removed, and the
					// exception is rethrown, leaving the original file as it was.
					myReader.Close();
					myWriter.Close();
					System.IO.File.Delete(miofile + "tp");
					throw;
				}
			}
		}

		/// <summary>
		/// Fills settings that the XML format has no attributes for. It needs m_Nassi already
		/// parsed, which is why LoadAxesData calls it after reading the axis count.
		/// </summary>
		private void SetUsDefault()
		{
			this.m_InsertNlinea=true;
			this.m_Gottimizzate=false;
			this.m_VisuaZeri=false; 
			this.m_SogliaInsArchi=1.57;
			this.m_RunErrComp=true;
			this.m_Nunita=new int[this.m_Nassi];
			this.m_NdecimalFeed=3;
			this.m_NunitaFeed=3;
			this.m_NdecimalSpeed=3;	
			this.m_NunitaSpeed=3;
			this.m_VisuaZeri=false;
			for(int i=0;i<this.m_Nassi;i++)
				this.m_Nunita[i]=3;
		}

        /// <summary>
        /// Allocates 256 empty slots before the XML digital I/O sections fill them by index.
        /// </summary>
        private void InitIo()
        {
            this._UsDefinedDigitalInputs = new string[OFFSET_SEGMENT_FIXED];
            this._UsDefinedDigitalOutputs = new string[OFFSET_SEGMENT_FIXED];
            for (int k = 0; k < OFFSET_SEGMENT_FIXED; k++)
            {
                _UsDefinedDigitalInputs[k] = null;
                _UsDefinedDigitalOutputs[k] = null;
            }
        }

        /// <summary>
        /// GetNamedItem returns null for a missing attribute, so any absent link attribute fails on
        /// .Value. Every such failure becomes the single LinkData section error.
        /// </summary>
        private void LoadLinkData(XmlNode _Node)
        { 
            try
            {
                m_ComType = _Node.Attributes.GetNamedItem("LinkType").Value.ToString();
                m_IpAddr = _Node.Attributes.GetNamedItem("IpAddr").Value.ToString();
                m_Port = int.Parse(_Node.Attributes.GetNamedItem("Port").Value.ToString());
                m_TimeOut = int.Parse(_Node.Attributes.GetNamedItem("TimeOutEth").Value.ToString());
                m_TimeOutRs232 = int.Parse(_Node.Attributes.GetNamedItem("TimeOutRs232").Value.ToString());
                m_ComRs232 = int.Parse(_Node.Attributes.GetNamedItem("ComRs232").Value.ToString());
                m_BaudRs232 = int.Parse(_Node.Attributes.GetNamedItem("Baud").Value.ToString());
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: LinkData");
            }

        }

        /// <summary>
        /// CodeMemory is given in millions: 2 becomes 2,000,000. AddressFixed gains 256 per
        /// segment: segment 2 and address 10 give 522. An ErrorSection exception thrown here is
        /// caught and replaced by the generic CncData message.
        /// </summary>
        private void LoadCncData(XmlNode _Node)
        { 
            try
            {
                m_TimerScanner = int.Parse(_Node.Attributes.GetNamedItem("TimerScanner").Value.ToString());
                m_CodeMemory = int.Parse(_Node.Attributes.GetNamedItem("CodeMemory").Value.ToString());
                m_CodeMemory *= 1000000;
                if (m_CodeMemory < MIN_MEMORY_USAGE)
                    ErrorSection("CODEMEMORY", "CODEMEMORY Not Available");
                m_SegmentFixed = int.Parse(_Node.Attributes.GetNamedItem("SegmentFixed").Value.ToString());
                if (m_SegmentFixed < 0)
                    m_SegmentFixed = 0;
                m_AddressFixed = int.Parse(_Node.Attributes.GetNamedItem("AddressFixed").Value.ToString());
                m_AddressFixed += OFFSET_SEGMENT_FIXED * m_SegmentFixed;
                if (m_AddressFixed < 0)
                    ErrorSection("ADDRESSFIXED", "ADDRESSFIXED Not Available");

                CncType = _Node.Attributes.GetNamedItem("CncType").Value.ToString();
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: CncData");
            }


        }

        /// <summary>
        /// An axis count below 2 is raised to 2. AxesName, AxesHoming and NdecimalAxesValue must
        /// each list at least that many entries. RotativeAxes lists 0-based axis indices: "3,4"
        /// flags axes 3 and 4, and an empty value flags none.
        /// </summary>
        private void LoadAxesData(XmlNode _Node)
        {
            try
            {
                m_Nassi = int.Parse(_Node.Attributes.GetNamedItem("AxesNumber").Value.ToString());
                if (m_Nassi < 2)
                    m_Nassi = 2;
                string[] Ass = _Node.Attributes.GetNamedItem("AxesName").Value.ToString().Split(new char[] { ',' });
                m_NomeAssi = new string[m_Nassi];
                m_HomingAssi = new int[m_Nassi];
                m_AssiRotativi = new int[m_Nassi];
                m_Ndecimal = new int[m_Nassi];
                string app;
                for (int i = 0; i < (m_Nassi); i++)
                    m_AssiRotativi[i] = 0;
                SetUsDefault();
                for (int i = 0; i < m_Nassi; i++)
                    m_NomeAssi[i] = Ass[i];
                Ass = _Node.Attributes.GetNamedItem("AxesHoming").Value.ToString().Split(new char[] { ',' });
                for (int i = 0; i < m_Nassi; i++)
                    m_HomingAssi[i] = int.Parse(Ass[i]);
                app = _Node.Attributes.GetNamedItem("RotativeAxes").Value.ToString();
                if (app != "")
                {
                    Ass = app.Split(new char[] { ',' });
                    for (int i = 0; i < Ass.Length; i++)
                        m_AssiRotativi[int.Parse(Ass[i])] = 1;
                }
                m_TimeOutEnable = int.Parse(_Node.Attributes.GetNamedItem("TimeOutEnable").Value.ToString());
                m_TimeOutHome = int.Parse(_Node.Attributes.GetNamedItem("TimeOutHome").Value.ToString());

                Ass = _Node.Attributes.GetNamedItem("NdecimalAxesValue").Value.ToString().Split(new char[] { ',' });
                for (int i = 0; i < m_Nassi; i++)
                    m_Ndecimal[i] = int.Parse(Ass[i]);
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: AxesData");
            }



        }

        /// <summary>
        /// MaxOverride of zero or less becomes MIN_MEMORY_USAGE. NvarM outside 0 to 50 becomes 10,
        /// so 60 is stored as 10. m_ModeThread is always true in this format.
        /// </summary>
        private void LoadGeneralData(XmlNode _Node)
        {
            try
            {
                UsLogDimension = int.Parse(_Node.Attributes.GetNamedItem("UsLogDimension").Value.ToString());
                m_BlockCode = int.Parse(_Node.Attributes.GetNamedItem("BlockCode").Value.ToString());
                m_ModeThread = true;
                m_MaxVper = int.Parse(_Node.Attributes.GetNamedItem("MaxOverride").Value.ToString());
                if (m_MaxVper <= 0)
                    m_MaxVper = MIN_MEMORY_USAGE;
                m_NvarM = int.Parse(_Node.Attributes.GetNamedItem("NvarM").Value.ToString());
                if (m_NvarM < 0 || m_NvarM > 50)
                    m_NvarM = 10;
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: GeneralData");
            }
        }

        /// <summary>
        /// An empty DigitalInputs value leaves m_ReadInput as it was and the group count at 0. An
        /// empty UserGeneric value gives 0, and negative values are raised to 0.
        /// </summary>
        private void LoadEventsData(XmlNode _Node)
        {
            try
            {
                m_GruppiInput = 0;
                string app = _Node.Attributes.GetNamedItem("DigitalInputs").Value.ToString();
                if (app != "")
                {
                    string[] Ass = app.Split(new char[] { ',' });
                    m_ReadInput = new int[Ass.Length];
                    for (int i = 0; i < m_ReadInput.Length; i++)
                        m_ReadInput[i] = int.Parse(Ass[i]);
                    SetGruppiInput();
                }
                app = _Node.Attributes.GetNamedItem("UserGeneric").Value.ToString();
                if (app != "")
                {
                    m_ReadUserGenric = int.Parse(_Node.Attributes.GetNamedItem("UserGeneric").Value.ToString());
                    if (m_ReadUserGenric < 0)
                        m_ReadUserGenric = 0;
                }
                else
                    m_ReadUserGenric = 0;
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: EventsData");
            }
        }

        /// <summary>
        /// One parameter definition, mirrored attribute by attribute into a ParMac element by
        /// AddParamInUsCfg.
        /// </summary>
        internal struct NewPar
        {
            internal string Name;										//Name of parameter
            internal int DefaultValue;									//Default value
            internal int CnCaddress;									//-1 if Not A Cnc Par. Address if else
            internal int Transform;                                     //Transformation If Needed, default 0															
            internal int MinValue;										//Min Value
            internal int MaxValue;										//Max Value
            internal int PassWordLevel;									//Password Level														
            internal string IsEnum;										//Use Enum, True or False One or Another
            internal int ParFamily;										//0 CncPar, 1 Machpar, 2 Decode, 3 PartProg
            internal int AxisIndex;												//Axis Index if Cnc Axis (-1 Not a Axis Parameter)
            internal string Description;								//Description
            internal string Group;                                      //Menu Group, Not Define if -1
        }
        /// <summary>
        /// One Enum child, whose description and value become the EnumPar and Value attributes.
        /// </summary>
        internal struct NewParEnum
        { 
            internal string EnumDescr;
            internal int EnumValue;
        }
        /// <summary>
        /// Does nothing in the text format. Otherwise it reloads the XML file, appends a ParMac
        /// element under AxesMachineParameters of section UserCnc_n and saves the file. It appends
        /// without looking for an element that already has the same name.
        /// </summary>
        internal void AddParamInUsCfg(int _CnNumber,NewPar _Par,System.Collections.Generic.List<NewParEnum> _EnumList)
        {
            if (!_IsUsCfg)
                return;
            string miofile = PathIsoNs + "\\" + NomeConfig;
            if (!System.IO.File.Exists(miofile))
                throw new Exception("Configuration File [" + miofile + "] Not Found...");
            XmlDocument doc = new XmlDocument();
            doc.Load(miofile);
            XmlNode root = doc.SelectSingleNode("UsConfiguration");
            XmlNode _Cnc = root.SelectSingleNode("UserCnc_" + _CnNumber.ToString());
            XmlNode _ParAxes = _Cnc.SelectSingleNode("AxesMachineParameters");
            
            XmlElement parnew = doc.CreateElement("ParMac");
            parnew.SetAttribute("Name", _Par.Name);
            XmlElement parel = doc.CreateElement("Description");
            parel.InnerText = _Par.Description;
            parnew.AppendChild(parel);
            parel = doc.CreateElement("Group");
            parel.InnerText = _Par.Group;
            parnew.AppendChild(parel);
            parnew.SetAttribute("DefaultValue", _Par.DefaultValue.ToString());
            parnew.SetAttribute("CnCaddress", _Par.CnCaddress.ToString());
            parnew.SetAttribute("Transform", _Par.Transform.ToString());
            parnew.SetAttribute("MinValue", _Par.MinValue.ToString());
            parnew.SetAttribute("MaxValue", _Par.MaxValue.ToString());
            parnew.SetAttribute("PassWordLevel", _Par.PassWordLevel.ToString());
            parnew.SetAttribute("IsEnum", _Par.IsEnum);
            parnew.SetAttribute("ParFamily", _Par.ParFamily.ToString());
            parnew.SetAttribute("AxisIndex", _Par.AxisIndex.ToString());
            // The Enums element is written only when IsEnum reads "TRUE" in any case and a list is
            // given.
            if (_Par.IsEnum.ToUpper() == "TRUE" && _EnumList != null)
            {
                parel = doc.CreateElement("Enums");
                for (int j = 0; j < _EnumList.Count; j++)
                {
                    XmlElement enm;
                    enm = doc.CreateElement("Enum");
                    enm.SetAttribute("EnumPar", _EnumList[j].EnumDescr);
                    enm.SetAttribute("Value", _EnumList[j].EnumValue.ToString());
                    parel.AppendChild(enm);
                }
                parnew.AppendChild(parel);

            }
            _ParAxes.AppendChild(parnew);
            doc.Save(miofile);
        }
        /// <summary>
        /// Reads the file again and returns the Group text of the first ParMac whose raw Name
        /// attribute matches, or "" when none does. Names are compared before AdaptsNames, so
        /// placeholder forms such as "VMAX__&amp;_0" must be used. As a side effect it refreshes
        /// UsCfgRevision.
        /// </summary>
        internal string GetOriginalGroupName(string _OriginalParName, int _IndexCn)
        {
            string miofile = PathIsoNs + "\\" + NomeConfig;
            if (!System.IO.File.Exists(miofile))
                throw new Exception("Configuration File [" + miofile + "] Not Found...");
            XmlDocument doc = new XmlDocument();
            doc.Load(miofile);
            XmlNode root = doc.SelectSingleNode("UsConfiguration");
            XmlNode vers = root.SelectSingleNode("Revision");
            this.UsCfgRevision = vers.Attributes.GetNamedItem("Value").Value.ToString();
            XmlNode _Cnc = root.SelectSingleNode("UserCnc_" + _IndexCn.ToString());
            XmlNode _ParAxes = _Cnc.SelectSingleNode("AxesMachineParameters");
            XmlNodeList _ParMac = _ParAxes.SelectNodes("ParMac");
            for (int i = 0; i < _ParMac.Count; i++)
            {
                XmlNode mac = _ParMac[i];
                string nome = mac.Attributes.GetNamedItem("Name").Value.ToString();
                if (_OriginalParName == nome)
                {
                    XmlNode parel = mac.SelectSingleNode("Group");
                    return parel.InnerText;
                }
            }
            return "";
        }
        /// <summary>
        /// The general sections must load before the machine parameters, because AdaptsNames uses
        /// the axis names set by LoadAxesData.
        /// </summary>
        private void LoadGeneralParameters(XmlNode _Cnc)
        {
            XmlNode _General = _Cnc.SelectSingleNode("GeneralParameters");
            XmlNode _Node = _General.SelectSingleNode("LinkData");
            LoadLinkData(_Node);
            _Node = _General.SelectSingleNode("CncData");
            LoadCncData(_Node);
            _Node = _General.SelectSingleNode("AxesData");
            LoadAxesData(_Node);
            _Node = _General.SelectSingleNode("GeneralData");
            LoadGeneralData(_Node);
            _Node = _General.SelectSingleNode("EventsData");
            LoadEventsData(_Node);
        }

        /// <summary>
        /// Each ParMac becomes one ParametriMacchina. Its current value comes from the DefaultValue
        /// attribute, and names are adapted before it is added. An enum described as "CUSTOM" gets
        /// -9999999 without reading Value. A four-character "_&amp;_N" description becomes axis N's
        /// name, and an N at or above the axis count stops reading that parameter's enums.
        /// </summary>
        private void LoadMachineParameters(XmlNode _Cnc)
        {
            try
            {
                ParametriMacchina Mpar;
                XmlNode _ParAxes = _Cnc.SelectSingleNode("AxesMachineParameters");
                XmlNodeList _ParMac = _ParAxes.SelectNodes("ParMac");
                for (int i = 0; i < _ParMac.Count; i++)
                {
                    Mpar = new ParametriMacchina();
                    XmlNode mac = _ParMac[i];
                    Mpar.Nome = mac.Attributes.GetNamedItem("Name").Value.ToString();
                    XmlNode parel = mac.SelectSingleNode("Description");
                    Mpar.Descrizione=parel.InnerText;
                    parel = mac.SelectSingleNode("Group");
                    Mpar.Gruppo = parel.InnerText;
                    
                    Mpar.Valore=int.Parse(mac.Attributes.GetNamedItem("DefaultValue").Value.ToString());
                    Mpar.AddressCn=int.Parse(mac.Attributes.GetNamedItem("CnCaddress").Value.ToString());
                    Mpar.Transform = int.Parse(mac.Attributes.GetNamedItem("Transform").Value.ToString());
                    Mpar.ValMin=int.Parse(mac.Attributes.GetNamedItem("MinValue").Value.ToString());
                    Mpar.ValMax=int.Parse(mac.Attributes.GetNamedItem("MaxValue").Value.ToString());
                    Mpar.PasswordLevel=int.Parse(mac.Attributes.GetNamedItem("PassWordLevel").Value.ToString());
                    Mpar.ParFamily=int.Parse(mac.Attributes.GetNamedItem("ParFamily").Value.ToString());
                    Mpar.IndexAxis=int.Parse(mac.Attributes.GetNamedItem("AxisIndex").Value.ToString());
                    Mpar=AdaptsNames(Mpar);
                    ParametriM.Add(Mpar);
                    if(mac.Attributes.GetNamedItem("IsEnum").Value.ToString().ToUpper()=="TRUE")
                    {
                        parel = mac.SelectSingleNode("Enums");
                        XmlNodeList enm = parel.SelectNodes("Enum");
                        for (int iem = 0; iem < enm.Count; iem++)
                        {
                            string enumDescr = enm[iem].Attributes.GetNamedItem("EnumPar").Value.ToString();
                            if (enumDescr == "CUSTOM")
                            {
                                Mpar.MyEnum.Add(new EnumCs(enumDescr, -9999999));
                                continue;
                            }
                            int val = int.Parse(enm[iem].Attributes.GetNamedItem("Value").Value.ToString());
                            // Example: "_&_2" with axes X, Y and Z becomes "Z".
                            if (enumDescr.Length == 4 && enumDescr.Substring(0, 3) == "_&_")
                            {
                                enumDescr = enumDescr.Remove(0, 3);
                                int indx = int.Parse(enumDescr);
                                if (indx >= m_Nassi)
                                    break;
                                enumDescr = m_NomeAssi[indx];
                                Mpar.MyEnum.Add(new EnumCs(enumDescr, val));
                            }
                            else
                                Mpar.MyEnum.Add(new EnumCs(enumDescr, val));

                        }
                    }
                }
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: AxesMachineParameters");
            }
        }

        /// <summary>
        /// Rebuilds ListDefine from Define elements with Name, Value and Description attributes. A
        /// missing attribute fails the whole section.
        /// </summary>
        private void LoadSystemDefine(XmlNode _Cnc)
        {
            try
            {
                XmlNode _SysDef = _Cnc.SelectSingleNode("SystemDefine");
                XmlNodeList _Define = _SysDef.SelectNodes("Define");
                ListDefine = new System.Collections.Generic.List<string[]>();
                for (int i = 0; i < _Define.Count; i++)
                {
                    string[] Defi=new string[3];
                    Defi[0] = _Define[i].Attributes.GetNamedItem("Name").Value.ToString();
                    Defi[1] = _Define[i].Attributes.GetNamedItem("Value").Value.ToString();
                    Defi[2] = _Define[i].Attributes.GetNamedItem("Description").Value.ToString();
                    ListDefine.Add(Defi);
                }
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: SystemDefine");
            }
        }

        /// <summary>
        /// Clears the tool table before reading, so the timer reload through ReloadUsCfg replaces
        /// rows instead of adding them. A failure partway leaves only the rows read so far.
        /// </summary>
        private void LoadToolTable(XmlNode _Cnc)
        {
            try
            {
                XmlNode _ToolTab = _Cnc.SelectSingleNode("ToolTable");
                XmlNodeList _Tables = _ToolTab.SelectNodes("Table");
                TabellaUtensile.Clear();
                for (int i = 0; i < _Tables.Count; i++)
                {
                    TbUt IndTabUt;
                    IndTabUt = new TbUt();
                    IndTabUt.TabUt = new double[MAX_VAR_TAB_UT];
                    IndTabUt.Name = _Tables[i].Attributes.GetNamedItem("Name").Value.ToString();
                    string[] str = _Tables[i].InnerText.Split(new char[] { ',' });
                    if (str.Length != MAX_VAR_TAB_UT)
                        ErrorSection("TOOL TABLE", "PAR_TAB_UT");
                    for (int j = 0; j < MAX_VAR_TAB_UT; j++)
                        IndTabUt.TabUt[j] = double.Parse(str[j], NewProvider);
                    TabellaUtensile.Add(IndTabUt);
                }
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: ToolTable");
            }
        }

        /// <summary>
        /// Appends rows without clearing. Each Table element must hold exactly 20 comma-separated
        /// values.
        /// </summary>
        private void LoadHeadTable(XmlNode _Cnc)
        {
            try
            {
                XmlNode _HeadTab = _Cnc.SelectSingleNode("HeadTable");
                XmlNodeList _Tables = _HeadTab.SelectNodes("Table");
                for (int i = 0; i < _Tables.Count; i++)
                {
                    TbHd IndTabHd;
                    IndTabHd = new TbHd();
                    IndTabHd.TabHd = new double[MAX_VAR_TAB_UT];
                    string[] str = _Tables[i].InnerText.Split(new char[] { ',' });
                    if (str.Length != MAX_VAR_TAB_UT)
                        ErrorSection("HEADS TABLE", "PAR_TAB_HD");
                    for (int j = 0; j < MAX_VAR_TAB_UT; j++)
                        IndTabHd.TabHd[j] = double.Parse(str[j], NewProvider);
                    TabellaTeste.Add(IndTabHd);
                }
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: HeadTable");
            }
        }

        /// <summary>
        /// Pause texts are added after the placeholder at index 0 that LoadUsCfg adds first.
        /// </summary>
        private void LoadPauseCode(XmlNode _Cnc)
        {
            try
            {
                XmlNode _PauseCode = _Cnc.SelectSingleNode("CodePause");
                XmlNodeList _Pause = _PauseCode.SelectNodes("Pause");
                for (int i = 0; i < _Pause.Count; i++)
                    CodePause.Add(_Pause[i].InnerText);
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: CodePause");
            }
        }

         private void LoadInternalAlarms(XmlNode _Cnc)
        {
            try
            {
                XmlNode _IntAlarm = _Cnc.SelectSingleNode("InternalAlarms");
                XmlNodeList _Int = _IntAlarm.SelectNodes("Alarm");
                for (int i = 0; i < _Int.Count; i++)
                    InternalError.Add(_Int[i].InnerText);
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: InternalAlarms");
            }
        }

        private void LoadDefineAlarms(XmlNode _Cnc)
        {
            try
            {
                XmlNode _DefAlarm = _Cnc.SelectSingleNode("DefineAlarms");
                XmlNodeList _Def = _DefAlarm.SelectNodes("Alarm");
                for (int i = 0; i < _Def.Count; i++)
                    DefineError.Add(_Def[i].InnerText);
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: DefineAlarms");
            }
        }

        private void LoadCnAlarms(XmlNode _Cnc)
        {
            try
            {
                XmlNode _CnAlarm = _Cnc.SelectSingleNode("CnAlarms");
                XmlNodeList _Cn = _CnAlarm.SelectNodes("Alarm");
                for (int i = 0; i < _Cn.Count; i++)
                    CnError.Add(_Cn[i].InnerText);
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: CnAlarms");
            }
        }

        /// <summary>
        /// Returns the Value of the first Macro element whose Name matches, or -1 when none does. A
        /// non-numeric Value throws, and LoadDefMacro reports it as a section error.
        /// </summary>
        private int _GetDefMacro(XmlNodeList _ListMacro, string _Name)
        {
            for (int i = 0; i < _ListMacro.Count; i++)
            {
                if (_ListMacro[i].Attributes.GetNamedItem("Name").Value.ToString() == _Name)
                    return int.Parse(_ListMacro[i].Attributes.GetNamedItem("Value").Value.ToString());
            }
            return -1;
        }
        /// <summary>
        /// Unlike the text format, any of these macros may be missing from the file, and each
        /// missing one is left at -1.
        /// </summary>
        private void LoadDefMacro(XmlNode _Cnc)
        {
            try
            {
                XmlNode _DefMacro = _Cnc.SelectSingleNode("DefMacro");
                XmlNodeList _Mac = _DefMacro.SelectNodes("Macro");
                m_MacroStop = _GetDefMacro(_Mac, "STOP");
                m_MacroError = _GetDefMacro(_Mac, "ERROR");
                m_MacroGoBlock = _GetDefMacro(_Mac, "GOBLOCK");
                m_MacroPause = _GetDefMacro(_Mac, "PAUSE");
                m_MacroGoPause = _GetDefMacro(_Mac, "GOPAUSE");
                m_MacroGoRetrace = _GetDefMacro(_Mac, "GORETRACE");
                m_MacroGoStart = _GetDefMacro(_Mac, "GOSTART");
                m_MacroGoEnd = _GetDefMacro(_Mac, "GOEND");
             }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: DefMacro");
            }
        }

        /// <summary>
        /// Indices outside 0 to 255 are skipped. A later element with the same index overwrites the
        /// earlier description.
        /// </summary>
        private void LoadDigitalInputs(XmlNode _Cnc)
        {
           try
            {
              XmlNode _Node = _Cnc.SelectSingleNode("DigitalInputs");
              XmlNodeList _DgtInput = _Node.SelectNodes("Input");
             	 for (int i = 0; i < _DgtInput.Count; i++)
             	 {
             	 	int app=int.Parse(_DgtInput[i].Attributes.GetNamedItem("Index").Value.ToString());
             	 	if(app < 0 || app > 255 )
             	 		continue;
             		_UsDefinedDigitalInputs[app]=_DgtInput[i].Attributes.GetNamedItem("Description").Value.ToString();
             	 }	
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: DigitalInputs");
            }
       }

        /// <summary>
        /// Same rules as the inputs: indices outside 0 to 255 are skipped, and the last description
        /// for an index wins.
        /// </summary>
        private void LoadDigitalOutputs(XmlNode _Cnc)
        {
           try
            {
              XmlNode _Node = _Cnc.SelectSingleNode("DigitalOutputs");
              XmlNodeList _DgtOutput = _Node.SelectNodes("Output");
             	 for (int i = 0; i < _DgtOutput.Count; i++)
             	 {
             	 	 int app=int.Parse(_DgtOutput[i].Attributes.GetNamedItem("Index").Value.ToString());
	             	 if(app < 0 || app > 255 )
	             	 	continue;
             		_UsDefinedDigitalOutputs[app]=_DgtOutput[i].Attributes.GetNamedItem("Description").Value.ToString();              	 	
             	 }
            }
            catch
            {
                throw new Exception("IsoUs Cfg Error Section: DigitalOutputs");
            }
       }

        /// <summary>
        /// A missing installation or file throws. Errors in any section, including a missing
        /// UserCnc_n element, are caught and shown through MessageError. Sections after the failing
        /// one are not loaded and keep their earlier or default values.
        /// </summary>
        public void LoadUsCfg()
        {
            _IsUsCfg = true;
            this.ParametriM.Clear();
            // Added before the file's pause codes so that they start at index 1.
            this.CodePause.Add("PAUSE NOT DEFINED");
            if (this.PathIsoNs == "Not Install")
                throw new Exception("ISO US Not Install....");
            string PathCfgFile = PathIsoNs + "\\" + NomeConfig;
            if (!System.IO.File.Exists(PathCfgFile))
                throw new Exception("Configuration File [" + PathCfgFile + "] Not Found...");
            InitIo();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(PathCfgFile);
                XmlNode root = doc.SelectSingleNode("UsConfiguration");
                XmlNode vers = root.SelectSingleNode("Revision");
                this.UsCfgRevision = vers.Attributes.GetNamedItem("Value").Value.ToString();
                XmlNode _Cnc = root.SelectSingleNode("UserCnc_" + this.MyMaster.IndexCn.ToString());
                LoadGeneralParameters(_Cnc);
                LoadMachineParameters(_Cnc);
                LoadSystemDefine(_Cnc);
                LoadToolTable(_Cnc);
                LoadHeadTable(_Cnc);
                LoadPauseCode(_Cnc);
                LoadInternalAlarms(_Cnc);
                LoadDefineAlarms(_Cnc);
                LoadCnAlarms(_Cnc);
                LoadDefMacro(_Cnc);
                LoadDigitalInputs(_Cnc);
                LoadDigitalOutputs(_Cnc);
            }
            catch (System.Exception Err)
            {
                this.MyMaster.MessageError(Err.Message);
            }
        }
        
        /// <summary>
        /// Parameters with axis index -1 or above 8 are returned unchanged. Otherwise "_&amp;_"
        /// plus the index is replaced with that axis name in the name, description and group.
        /// Example: index 1, axis "Y", name "VMAX__&amp;_1" becomes "VMAX_Y".
        /// </summary>
        private ParametriMacchina AdaptsNames(ParametriMacchina Mpar)
        {
            if (Mpar.IndexAxis == -1 || Mpar.IndexAxis > 8)
                return Mpar;
            string mType = "_&_" + Mpar.IndexAxis.ToString();
            Mpar.Nome = Mpar.Nome.Replace(mType, m_NomeAssi[Mpar.IndexAxis]);
            Mpar.Descrizione = Mpar.Descrizione.Replace(mType, m_NomeAssi[Mpar.IndexAxis]);
            Mpar.Gruppo = Mpar.Gruppo.Replace(mType, m_NomeAssi[Mpar.IndexAxis]);
            return Mpar;
        }

		/// <summary>
		/// Text format: lines are trimmed and fed to a state machine. Stato names the keyword
		/// expected next, and any mismatch throws through Splitta or ErrorSection. Parsing starts
		/// at this CNC's "[USER_CN n]" header and returns at "#ENDDEF_MACRO". The end of the file
		/// before that throws.
		/// </summary>
		public void LoadConfigura()
		{
            _IsUsCfg = false;
            // Compared in upper case, so any spelling of IsoUs.cfg goes to the XML loader.
            if (NomeConfig.ToUpper() == "ISOUS.CFG")
            {
                LoadUsCfg();
                return;
            }
			string tmp,tmp1,mycase;
			int Stato=0;
			System.IO.TextReader myReader;
			ParametriMacchina ParPom;
			string[] Temp1;
            string[] Define;
            this.ParametriM.Clear();
            // Placeholder at index 0, so the file's first pause code gets index 1.
            this.CodePause.Add("PAUSA NON DEFINITA");
            if (this.PathIsoNs == "Not Install")
                throw new Exception("ISO NS Not Install....");
			// Replaces the registry fallback with a fixed default name, which every later path
			// built from NomeConfig then uses.
			if(this.NomeConfig == "Not Install")
				this.NomeConfig="isons.cfg";
			string miofile=this.PathIsoNs+"\\"+NomeConfig;
			//controllo se il file esiste
			if(!System.IO.File.Exists(miofile))
				throw new Exception("File Configurazione [" + miofile + "] Non trovato...");
           
			myReader = System.IO.File.OpenText(miofile);
			mycase="[USER_CN "+ MyMaster.IndexCn.ToString() + "]";

            Temp1 = null;
            while (true)
            {
                /* elimina spazi */
                tmp = myReader.ReadLine();
                if (tmp == null)
                    break;
                tmp = tmp.Trim();
                switch (Stato)
                {
                    // The line right after the header is skipped whatever it contains, and COMTYPE
                    // is expected on the line after that.
                    case 2:{    Stato=5; break;}
                    case 5:
                        {
                            Temp1 = Splitta(tmp, "COMTYPE", 2);
                            m_ComType = Temp1[1];
                            Stato = 10;
                            break;
                        }
                    case 10:
                        {
                            Temp1 = Splitta(tmp, "IPADDR", 2);
                            m_IpAddr= Temp1[1];
                            Stato = 20;
                            break;
                        }
                    case 20:
                        {
                            Temp1 = Splitta(tmp, "PORT", 2);
                            m_Port = int.Parse(Temp1[1]);
                            Stato = 30;
                            break;
                        }
                    case 30:
                        {
                            Temp1 = Splitta(tmp, "TIMEOUTETH", 2);
                            m_TimeOut = int.Parse(Temp1[1]);
                            Stato=32;
                            break;
                        }
					case 32:
						{
							// Port and baud rate share one line, for example "COMRS232,1,9600"
							// with exactly three tokens.
							Temp1=Splitta(tmp,"COMRS232",3);
							m_ComRs232=int.Parse(Temp1[1]);
							m_BaudRs232=int.Parse(Temp1[2]);
							Stato=36;
							break;
						}
					case 36:
						{
							Temp1=Splitta(tmp,"TIMEOUTRS232",2);
							m_TimeOutRs232=int.Parse(Temp1[1]);
							Stato=40;
							break;
						}
					case 40:
						{
							Temp1=Splitta(tmp,"TIMERSCANNER",2);
							m_TimerScanner=int.Parse(Temp1[1]);
							Stato=45;
							break;
						}
					case 45:
						{
							Temp1=Splitta(tmp,"DEBUG",2);
							// Only the exact text "SI" enables full debug. Any other value
							// disables it.
							if(Temp1[1]=="SI")
								m_FullDebug=true;
							else
								m_FullDebug=false;
							Stato=50;
							break;
						}
                    case 50:
                        {
                            Temp1 = Splitta(tmp, "NASSI", 2);
                            m_Nassi = int.Parse(Temp1[1]);
                            // The axis count sizes every per-axis array and fixes the token count
                            // that the later per-axis lines must have.
                            if (m_Nassi <= 0)
                                ErrorSection(mycase, "NASSI");
                            m_NomeAssi = new string[m_Nassi];
                            m_HomingAssi = new int[m_Nassi];
                            m_AssiRotativi = new int[m_Nassi];
                            for (int i = 0; i < m_Nassi; i++)
                                m_AssiRotativi[i] = 0;
                            Stato = 60;
                            break;
                        }
                    case 60:
                        {
                            // Needs exactly one name per axis: with 3 axes, "NOMEASSI,X,Y,Z" has
                            // the required 4 tokens.
                            Temp1 = Splitta(tmp, "NOMEASSI", 1 + m_Nassi);
                            for (int i = 0; i < m_Nassi; i++)
                                m_NomeAssi[i] = Temp1[1 + i];
                            Stato = 62;
                            break;
                        }
					case 62:
						{
							Temp1 = Splitta(tmp, "HOMINGASSI", 1 + m_Nassi);
							for (int i = 0; i < m_Nassi; i++)
								m_HomingAssi[i] = int.Parse(Temp1[1 + i]);
							Stato = 64;
							break;
						}
					case 64:
						{
						// Optional line: any line containing ASSIROTATIVI lists 0-based rotary
						// axis indices, and "ASSIROTATIVI,3" flags axis 3. If the line is missing,
						// goto hands the same line to case 65 as TIMEOUTENABLE.
						if(tmp.Contains("ASSIROTATIVI"))
						{
							Temp1 = tmp.Split(new char[] {','});
							if(Temp1.Length > 1)
							{
								for (int i = 1; i < Temp1.Length; i++)
									m_AssiRotativi[int.Parse(Temp1[i])] = 1;
							}
							Stato = 65;
						}
						else
							goto case 65;
							break;
						}
					case 65:
						{
							Temp1 = Splitta(tmp, "TIMEOUTENABLE", 2);
							m_TimeOutEnable = int.Parse(Temp1[1]);
							Stato = 66;
							break;
						}
					case 66:
						{
							Temp1 = Splitta(tmp, "TIMEOUTHOME", 2);
							m_TimeOutHome = int.Parse(Temp1[1]);
							Stato = 70;
							break;
						}
					case 70:
                        {
                            Temp1 = Splitta(tmp, "NDECIMALQUOTE", 1 + m_Nassi);
							m_Ndecimal=new int[m_Nassi];
                            for (int i = 0; i < m_Nassi; i++)
                                m_Ndecimal[i] = int.Parse(Temp1[i+1]);
                            Stato = 80;
                            break;
                        }
                    case 80:
                        {
                            Temp1 = Splitta(tmp, "NUNITAQUOTE", 1 + m_Nassi);
							m_Nunita=new int[m_Nassi];
                            for (int i = 0; i < m_Nassi; i++)
                                m_Nunita[i] = int.Parse(Temp1[i+1]);
                            Stato = 90;
                            break;
                        }
                    case 90:
                        {
                            Temp1 = Splitta(tmp, "NDECIMALFEED", 2);
                            m_NdecimalFeed = int.Parse(Temp1[1]);
                            if (m_NdecimalFeed < 0)
                                ErrorSection(mycase, "NDECIMALFEED");
                            Stato = 100;
                            break;
                        }
                    case 100:
                        {
                            Temp1 = Splitta(tmp, "NUNITAFEED", 2);
                            m_NunitaFeed = int.Parse(Temp1[1]);
                            if (m_NunitaFeed < 0)
                                ErrorSection(mycase, "NUNITAFEED");
                            Stato = 110;
                            break;
                        }
                    case 110:
                        {
                            Temp1 = Splitta(tmp, "NDECIMALSPEED", 2);
                            m_NdecimalSpeed = int.Parse(Temp1[1]);
                            if (m_NdecimalSpeed < 0)
                                ErrorSection(mycase, "NDECIMALSPEED");
                            Stato = 120;
                            break;
                        }
                    case 120:
                        {
                            Temp1 = Splitta(tmp, "NUNITASPEED", 2);
                            m_NunitaSpeed = int.Parse(Temp1[1]);
                            if (m_NunitaSpeed < 0)
                                ErrorSection(mycase, "NUNITASPEED");
                            Stato = 130;
                            break;
                        }
                    case 130:
						{
                            Temp1 = Splitta(tmp, "VISUAZERI", 2);
							// Accepts only TRUE or FALSE in any case, which is what bool.Parse
							// accepts here.
							if(Temp1[1].ToUpper() != "TRUE" && Temp1[1].ToUpper() != "FALSE")
								ErrorSection(mycase, "VISUAZERI");
							m_VisuaZeri=bool.Parse(Temp1[1]);	
							Stato=140;
							break;							
						}
                    case 140:
						{
                            Temp1 = Splitta(tmp, "MAXVPER", 2);
							m_MaxVper=int.Parse(Temp1[1]);
							if(m_MaxVper <= 0)
								ErrorSection(mycase, "MAXVPER");				
							Stato=150;
							break;							
						}
                    case 150:
						{
							// The X, Y and Z sizes must each be greater than zero.
							Temp1 = Splitta(tmp, "DIMPIANO",4);
							m_DimPianoX=int.Parse(Temp1[1]);
							if(m_DimPianoX <= 0)
								ErrorSection(mycase, "DIMPIANO X");
							m_DimPianoY=int.Parse(Temp1[2]);
							if(m_DimPianoY <= 0)
								ErrorSection(mycase, "DIMPIANO Y");
							m_DimPianoZ=int.Parse(Temp1[3]);
							if(m_DimPianoZ <= 0)
								ErrorSection(mycase, "DIMPIANO Z");			
							Stato=152;
							break;							
						}
                    case 152:
						{
							// Optional line. When it is absent, the same line is handled as
							// READ_INPUT, and the offsets keep their earlier values.
							if(tmp.Contains("OFFSETPIANO"))
							{
								Temp1 = Splitta(tmp, "OFFSETPIANO",4);
								m_OffPianoX=int.Parse(Temp1[1]);
								m_OffPianoY=int.Parse(Temp1[2]);
								m_OffPianoZ=int.Parse(Temp1[3]);
								Stato=155;
							}
							else
								goto case 155;
							break;							
						}
					// READ_INPUT alone leaves m_ReadInput null and the group count 0. Otherwise
					// each listed input number is parsed and the groups are derived.
					case 155:
						{
							m_GruppiInput=0;
							Temp1 = tmp.Split(new char[] {','});
							if(Temp1[0] != "READ_INPUT")
								ErrorSection("READ_INPUT",tmp);
							m_ReadInput=null;
							if(Temp1.Length > 1)
							{
								m_ReadInput=new int[Temp1.Length-1];
								for(int i=0;i<m_ReadInput.Length;i++)
									m_ReadInput[i]=int.Parse(Temp1[i+1]);
								SetGruppiInput();
							}
							Stato=160;
							break;							
						}
					case 160:
						{
							// Parsed with '.' as the decimal separator whatever the system culture
							// is.
							Temp1 = Splitta(tmp, "SOGLIA_ARCHI_COMP",2);
							m_SogliaInsArchi=double.Parse(Temp1[1],NewProvider);
							Stato=170;
							break;							
						}
					case 170:
						{
							Temp1 = Splitta(tmp, "RUN_ERR_COMP",2);
							if(Temp1[1]=="SI")
								m_RunErrComp=true;
							else
								m_RunErrComp=false;
							Stato=180;
							break;							
						}
					case 180:
						{
                            // Two forms are accepted: "CODEMEMORY,4096", or
                            // "CODEMEMORY,4096,SI,20000" with the file-size check flag and its
                            // limit. Any other token count fails the four-token check. Unlike the
                            // XML format, the value is not scaled by a million.
                            Define = tmp.Split(new char[] { ',' });
                            if (Define.Length == 2)
                            {
                                Temp1 = Splitta(tmp, "CODEMEMORY", 2);
                                m_CodeMemory = int.Parse(Temp1[1]);
                                if (m_CodeMemory < MIN_MEMORY_USAGE)
                                    ErrorSection(mycase, "CODEMEMORY Valore non disponibile");
                            }
                            else
                            { 
                                Temp1 = Splitta(tmp, "CODEMEMORY", 4);
                                m_CodeMemory = int.Parse(Temp1[1]);
                                if (m_CodeMemory < MIN_MEMORY_USAGE)
                                    ErrorSection(mycase, "CODEMEMORY Valore non disponibile");
								if(Temp1[2]=="SI")
									m_EnableCkDimFile = true;
								else
									m_EnableCkDimFile=false;
								m_MaxDimFile=int.Parse(Temp1[3]);
                            }
							Stato=190;
							break;							
						}
					case 190:
						{
							Temp1 = Splitta(tmp, "SEGMENTFIXED",2);
							m_SegmentFixed=int.Parse(Temp1[1]);
							if(m_SegmentFixed < 0)
								ErrorSection(mycase, "SEGMENTFIXED Valore non disponibile");
							Stato=195;
							break;							
						}
                    case 195:
                        {
                            Temp1 = Splitta(tmp, "ADDRESSFIXED",2);
                            m_AddressFixed = int.Parse(Temp1[1]);
                            if (m_AddressFixed < 0)
                                ErrorSection(mycase, "ADDRESSFIXED Valore non disponibile");
                            Stato = 205;
                            break;
                        }
                    case 205:
						{
							Temp1 = Splitta(tmp, "NVAR_M",2);
							m_NvarM=int.Parse(Temp1[1]);
							if(m_NvarM < 0 && m_NvarM > 50)
								ErrorSection(mycase, "NVAR_M Valore non disponibile");
							Stato=207;
							break;							
						}
                    case 207:
                        {
                            // Negative values are raised to 0.
                            Temp1 = Splitta(tmp, "READ_USER", 2);
                            m_ReadUserGenric = int.Parse(Temp1[1]);
                            if (m_ReadUserGenric < 0)
                                m_ReadUserGenric = 0;
                            Stato = 208;
                            break;
                        }
                    case 208:
						{
							Temp1 = Splitta(tmp, "INSERTNLINEA",2);
							// Value 0 clears m_InsertNlinea and any other value sets it. Value 2
							// also turns on m_debug.
							if(int.Parse(Temp1[1]) == 2)
								m_debug=true;
							else
								m_debug=false;
							if(int.Parse(Temp1[1]) == 0)
								m_InsertNlinea=false;
							else
								m_InsertNlinea=true;
							Stato=209;
							break;							
						}
					case 209:
						{
							Temp1 = Splitta(tmp, "GOTTIMIZZATE",2);
							if(int.Parse(Temp1[1]) == 0)
								m_Gottimizzate=false;
							else
								m_Gottimizzate=true;
							Stato=215;
							break;							
						}
                    case 215:
                        {
                            // Optional BLOCKCODE line: "#PARMAC" here skips it. Otherwise three
                            // tokens are needed, and a third token other than MODETHREAD turns
                            // thread mode off.
                            if (tmp == "#PARMAC")
                                Stato=220;
                                else
                            {
                                Temp1 = Splitta(tmp, "BLOCKCODE",3);
                                m_BlockCode = int.Parse(Temp1[1]);
                                if(Temp1[2] == "MODETHREAD")
                                    m_ModeThread=true;
                                else
                                    m_ModeThread=false;
                                Stato=218;
                            }
                            break;
                        }
					case 218:
						{
							if(tmp == "#PARMAC")
								Stato=220;
							else
								ErrorSection(mycase, "#PARMAC");
							break;
						}
					case 220:
						{
							if(tmp == "#ENDPARMAC")
							{
								Stato=230;
							}
							else
							{
								// Each parameter line has six fields: name, description, group,
								// value, address and transform. The name is upper-cased and the
								// other fields are trimmed. Any parse error becomes a section
								// error that carries the parameter's position.
								Temp1 = tmp.Split(new char[] {','});
								if(Temp1.Length != 6)
									ErrorSection(mycase, "Parametro macchina N:" + ParametriM.Count);
								ParPom = new ParametriMacchina();
								try
								{
									ParPom.Nome=Temp1[0].ToUpper();
									ParPom.Descrizione=Temp1[1].Trim();
									ParPom.Gruppo=Temp1[2].Trim();
									ParPom.Valore=int.Parse(Temp1[3].Trim());
									ParPom.AddressCn=int.Parse(Temp1[4].Trim());
									ParPom.Transform=int.Parse(Temp1[5].Trim());
									this.ParametriM.Add(ParPom);
								}
								catch
								{
									ErrorSection(mycase, "Parametro macchina N:" + ParametriM.Count);
								}
							}
							break;
						}
					case 230:
						{
							if(tmp != "SYSTEMDEFINE")
								ErrorSection(mycase, "SYSTEMDEFINE");
							else
							{
								Stato = 240;
								ListDefine=new System.Collections.Generic.List<string[]>();
							}
							break;
						}
					case 240:
						{
							if(tmp == "END_SYSTEMDEFINE")
							{
								Stato = 250;
							}
							else
							{
								// Name and value are required. Tokens after the second are
								// rejoined with commas, so "A,1,x,y" gives the description "x,y".
								// Two tokens give an empty description.
								Temp1 = tmp.Split(new char[] {','});
								if(Temp1.Length<2)
									ErrorSection(mycase, tmp);
								Define=new string[3];
								Define[0]=Temp1[0];
								Define[1]=Temp1[1];
								Define[2]="";
								if(Temp1.Length > 3)
								{
									for(int i=0;i<Temp1.Length-2;i++)
									{
										if( i < Temp1.Length-3 )
											Define[2]=Define[2] + Temp1[2+i] + ",";
										else
											Define[2]=Define[2] + Temp1[2+i];
									}
								}
								else if(Temp1.Length > 2)
									Define[2]=Temp1[2];
								ListDefine.Add(Define);
							}
						break;
						}
					case 250:
						{
							if( tmp != "#TABUT")
								ErrorSection(mycase, "#TABUT");
							Stato = 260;
							break;
						}
					// Tool rows until "#ENDTABUT", each with exactly 20 values. Appended to the
					// existing list without clearing it.
					case 260:
						{
							TbUt IndTab;
							IndTab=new TbUt();
							IndTab.TabUt=new double[MAX_VAR_TAB_UT];
							if(tmp == "#ENDTABUT")
							{
								Stato = 270;
								break;
							}
							Temp1 = tmp.Split(new char[] {','});
							if(Temp1.Length != MAX_VAR_TAB_UT)
								ErrorSection(mycase, "PAR_TAB_UT");
							for(int i=0;i<MAX_VAR_TAB_UT;i++)
								IndTab.TabUt[i] = double.Parse(Temp1[i],NewProvider);
							TabellaUtensile.Add(IndTab);
							break;
						}
				// Head rows, reached only through "#HEAD" in state 270. "#ENDHEAD" returns to 270,
				// which accepts another "#HEAD" or "#CODEPAUSE".
				case 262:
						{
							TbHd IndTab=new TbHd();
							IndTab.TabHd=new double[MAX_VAR_TAB_UT];
							if(tmp == "#ENDHEAD")
							{
								Stato = 270;
								break;
							}
							Temp1 = tmp.Split(new char[] {','});
							if(Temp1.Length != MAX_VAR_TAB_UT)
								ErrorSection(mycase, "PAR_TAB_HD");
							for(int i=0;i<MAX_VAR_TAB_UT;i++)
								IndTab.TabHd[i] = double.Parse(Temp1[i],NewProvider);
							TabellaTeste.Add(IndTab);
							break;
						}
					case 270:
						{
						if(tmp == "#HEAD")
						{
							Stato = 262;
							break;
						}
						else
						{
							if( tmp != "#CODEPAUSE")
								ErrorSection(mycase, "#CODEPAUSE");
							Stato = 280;
							break;
						}
						}
					case 280:
						{
							if(tmp == "#ENDCODEPAUSE")
							{
								Stato = 290;
								break;
							}
							// Every line up to "#ENDCODEPAUSE" is taken as one pause text.
							CodePause.Add(tmp);
							break;
						}
					case 290:
						{
							if( tmp != "#INTERNAL_ALLARM")
								ErrorSection(mycase, "#INTERNAL_ALLARM");
							Stato = 300;
							break;
						}
					case 300:
						{
							if(tmp == "#ENDINTERNAL_ALLARM")
							{
								Stato = 310;
								break;
							}
							// The line position inside the section becomes the internal error
							// number used by GetInternalError.
							InternalError.Add(tmp);
							break;
						}
					case 310:
						{
							if( tmp != "#DEFINE_ALLARM")
								ErrorSection(mycase, "#DEFINE_ALLARM");
							Stato = 320;
							break;
						}
					case 320:
						{
							if(tmp == "#ENDDEFINE_ALLARM")
							{
								Stato = 330;
								break;
							}
							DefineError.Add(tmp);
							break;
						}
					case 330:
						{
							if( tmp != "#CN_ALLARM")
								ErrorSection(mycase, "#CN_ALLARM");
							Stato = 340;
							break;
						}
					case 340:
						{
							if(tmp == "#ENDCN_ALLARM")
							{
								Stato = 350;
								break;
							}
							// The line position becomes the alarm bit number used by GetCnError.
							CnError.Add(tmp);
							break;
						}
					case 350:
						{
							if(tmp != "#DEF_MACRO")
								ErrorSection(mycase, "#DEF_MACRO");
							Stato = 360;
							break;
						}
                    // All eight macro lines are required in this fixed order: STOP, ERROR,
                    // GOBLOCK, PAUSE, GOPAUSE, GORETRACE, GOSTART and GOEND.
                    case 360:
						{
							Temp1 = Splitta(tmp, "STOP",2);
							m_MacroStop=int.Parse(Temp1[1]);
                            Stato = 370;
							break;
						}
                    case 370:
						{
							Temp1 = Splitta(tmp, "ERROR",2);
							m_MacroError=int.Parse(Temp1[1]);
                            Stato = 380;
							break;
						}
                    case 380:
						{
							Temp1 = Splitta(tmp, "GOBLOCK",2);
							m_MacroGoBlock=int.Parse(Temp1[1]);
                            Stato = 390;
							break;
						}
                    case 390:
						{
							Temp1 = Splitta(tmp, "PAUSE",2);
							m_MacroPause=int.Parse(Temp1[1]);
                            Stato = 400;
							break;
						}
                    case 400:
						{
							Temp1 = Splitta(tmp, "GOPAUSE",2);
							m_MacroGoPause=int.Parse(Temp1[1]);
                            Stato = 410;
							break;
						}
					case 410:
						{
							Temp1 = Splitta(tmp, "GORETRACE",2);
							m_MacroGoRetrace=int.Parse(Temp1[1]);
                            Stato = 420;
							break;
						}
					case 420:
						{
							Temp1 = Splitta(tmp, "GOSTART", 2);
							m_MacroGoStart = int.Parse(Temp1[1]);
							Stato = 430;
							break;
						}
					case 430:
						{
							Temp1 = Splitta(tmp, "GOEND", 2);
							m_MacroGoEnd = int.Parse(Temp1[1]);
							Stato = 440;
							break;
						}
					case 440:
						{
							if (tmp == "#ENDDEF_MACRO")
							{
								myReader.Close();
								return;
							}
							ErrorSection(mycase, "#ENDDEF_MACRO");
							break;
						}
                }
                // Checked after the switch, so the header line moves the state to 2, and the next
                // line is consumed by case 2.
                if (tmp == mycase)
                    Stato = 2;
            }
            /* chiude canale sul file */
            myReader.Close();
            throw new Exception("Fine file configurazione imprevista..");
		}

        /// <summary>
        /// Refreshes only the revision text and the tool table, which LoadToolTable clears first.
        /// Parameters, alarms and other sections keep their loaded values.
        /// </summary>
        private void ReloadUsCfg(string _Path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(_Path);
            XmlNode root = doc.SelectSingleNode("UsConfiguration");
            XmlNode vers = root.SelectSingleNode("Revision");
            this.UsCfgRevision = vers.Attributes.GetNamedItem("Value").Value.ToString();
            XmlNode _Cnc = root.SelectSingleNode("UserCnc_" + this.MyMaster.IndexCn.ToString());
            LoadToolTable(_Cnc);

        }

		/// <summary>
		/// Text format: finds this CNC's header, skips lines until "#TABUT", clears the tool table
		/// and reads rows until "#ENDTABUT". Reaching the end of the file first throws. A bad row
		/// throws after the table was cleared, leaving it partly filled.
		/// </summary>
		public void ReloadLoadConfigura()
		{
            string miofile = PathIsoNs + "\\" + NomeConfig;
            if (this._IsUsCfg)
            {
                ReloadUsCfg(miofile);
                return;
            }
			string tmp,mycase;
			int Stato=0;

			string[] Temp1;
			System.IO.TextReader myReader = System.IO.File.OpenText(miofile);
			mycase="[USER_CN " + MyMaster.IndexCn.ToString() + "]";

			while (true)
			{
				/* elimina spazi */
				tmp=myReader.ReadLine();
				if (tmp == null)
					break;
				tmp = tmp.Trim();
				switch (Stato)
				{
                    case 2:
                        {
                            // continue skips the header check at the end of the loop for these
                            // lines.
                            if (tmp != "#TABUT")
                                continue;
                            Stato = 10;
                            TabellaUtensile.Clear();
                            break;
                        }
                    case 10:
                        {
                            TbUt IndTab;
                            IndTab = new TbUt();
                            IndTab.TabUt = new double[MAX_VAR_TAB_UT];
                            if (tmp == "#ENDTABUT")
                            {
                                myReader.Close();
                                return;
                            }
                            Temp1 = tmp.Split(new char[] { ',' });
                            if (Temp1.Length != MAX_VAR_TAB_UT)
                                ErrorSection(mycase, "PAR_TAB_UT");
                            for (int i = 0; i < MAX_VAR_TAB_UT; i++)
                                IndTab.TabUt[i] = double.Parse(Temp1[i], NewProvider);
                            TabellaUtensile.Add(IndTab);
                            break;
                        }
                }
                if (tmp == mycase)
                    Stato = 2;
			}
			/* chiude canale sul file */
			myReader.Close();
			throw new Exception("Fine file configurazione imprevista..");
		}

		public int[] GetPositiveAxesLimits
		{
			get
			{
				return MyMaster.GetLink.MyCpu.LimitP;
			}
		}

		public int[] GetNegativeAxesLimits
		{
			get
			{
				return MyMaster.GetLink.MyCpu.LimitN;
			}
		}

		/// <summary>
		/// The group count is the highest input number divided by 32, rounded down, plus 1.
		/// Example: inputs {5, 40, 70} give 0, 1 and 2, so 3 groups.
		/// </summary>
		private void SetGruppiInput()
		{
			int tmpgrv=0;
			int app;
			for (int i = 0; i < m_ReadInput.Length; i++)
			{
				//divisione intera
				app=m_ReadInput[i]/32;
				if(app > tmpgrv)
					tmpgrv = app;					  
			}
			m_GruppiInput= tmpgrv + 1;
		}

		/// <summary>
		/// Always throws. Callers use it as a throw statement, so code after a call only runs when
		/// its condition was false.
		/// </summary>
		private void ErrorSection(string Section,string Quale)
		{
			throw new Exception("Errore nella sezione Cfg :" + Section + " " + Quale);
		}
	}
}
