/*
 * Records the real work line of a running CNC program, a running count and the values of
 * compiler-provided marker variables, so the point reached can be shown after an abnormal end.
 * Load subscribes to the run/stop, work-line and notification events of MyIsoUs and builds two
 * file paths for this CNC. Each work-line change overwrites the two files in turn. A stop or one
 * of three notifications deletes both files and keeps the last line in _LastRealLine instead, so
 * files still present mean the run ended some other way. GetDoubleBuffer reads the files back for
 * the single UsRecoveryWindow that the tile opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.IO;
using UsPlugIn;
using UsWork;
using static UsWork.IsoUs;
using StyleProp;
using Compiler;

namespace UsRecovery
{
    public class GestUsRecovery : IUsPlugIn
    {    
        internal UsPlugInManager MyManager;  
        internal Button TileButton;
        /// <summary>
        /// The one open recovery window, or null; ShowWindow tests it and the window's Closing
        /// handler resets it.
        /// </summary>
        internal UsRecoveryWindow RecoveryWin=null;
        internal string _NameFileR1;
        internal string _NameFileR2;
        /// <summary>
        /// Line stored at a stop or reset-type notification; -1 means none, which the window shows
        /// as asterisks.
        /// </summary>
        internal int _LastRealLine=-1;
        /// <summary>
        /// Chooses the file for the next record: false writes _NameFileR1, true writes _NameFileR2.
        /// </summary>
        bool _Frline=false;
        /// <summary>
        /// Written after the line number so the newer of the two files can be found; reset at each
        /// start and stop.
        /// </summary>
        private int _Progressive;
        /// <summary>
        /// True only between a start and a stop, so work-line changes outside a run are not
        /// recorded.
        /// </summary>
        private bool _StartCount=false;
        private List<Compiler.MarkerCs> _MyMarker;

        /// <summary>
        /// Each CNC index gets its own pair of files in the IsoUs folder, e.g. index 2 gives
        /// _Rline1_2.lnt and _Rline2_2.lnt.
        /// </summary>
        public void Load(UsPlugInManager _MyManager, Button  Tile, Label MyLabel)
        {
            MyManager = _MyManager;
            TileButton = Tile;
            Tile.Click += new RoutedEventHandler(Tile_Click);
            
            Tile.Background = Brushes.LightYellow;
            MyLabel.Foreground = Brushes.Red;

            SetUsEvents();
            string NameFile = "\\_Rline1_"+ MyManager.MyIsoUs.GetIndexCnC.ToString() +".lnt";
            string NameFileP = "\\_Rline2_"+ MyManager.MyIsoUs.GetIndexCnC.ToString() +".lnt";
            _NameFileR1 = MyManager.MyIsoUs.GetPathIsoUs + NameFile;
            _NameFileR2 = MyManager.MyIsoUs.GetPathIsoUs + NameFileP;
        }

        /// <summary>
        /// Scans the whole log and keeps the trimmed text after the last "[P@]" tag, so the most
        /// recent program wins; no tag or a read error gives "".
        /// </summary>
        internal string GetNameFile
        {
            get 
            {
                try
                {
                    string[] s = File.ReadAllLines(MyManager.MyIsoUs.UsLogFile.PathUsLog);
                    if (s == null) return "";
                    if (s.Length == 0) return "";

                    string NamePgm = "";
                    for (int i = 0; i < s.Length; i++)
                    {
                        if (s[i].Contains("[P@]"))
                        {
                            int n = s[i].IndexOf("[P@]");
                            NamePgm = s[i].Substring(n + 4).Trim();
                        }
                    }
                    return NamePgm;
                }
                catch { return ""; }
            }
        }

        /// <summary>
        /// Returns the line number from the valid file with the higher progressive, or -1 when
        /// neither file exists or parses; _Marker gets that file's marker text.
        /// </summary>
        internal int GetDoubleBuffer(out string _Marker)
        {
            _Marker = "";
            if (!File.Exists(_NameFileR1) && !File.Exists(_NameFileR2)) return -1;

            string strNumLn1;
            string strNumLn2;
            string valMarker = "";
            string valMarker2 = "";
            string valProgr1;
            string valProgr2;
            int nNumLn1;
            int nNumLn2;
            int valNumProgr1;
            int valNumProgr2;
            #region 1° file
            try 
            {
                // A file holds "line progressive", optionally followed by " [" and name=value
                // pairs; everything from "[" on is cut off as marker text before the rest is split
                // on spaces.
                strNumLn1 = File.ReadAllText(_NameFileR1);
                int i = strNumLn1.IndexOf("[");
                if (i >= 0)
                {
                    valMarker = strNumLn1.Substring(i + 1);
                    strNumLn1 = strNumLn1.Remove(i).TrimEnd();
                }

                string[] str = strNumLn1.Split(' ');
                if (str.Length != 2) //numero riga + progressivo
                {
                    strNumLn1 = "";
                    valProgr1 = "";
                }
                else
                {
                    strNumLn1 = str[0];
                    valProgr1 = str[1];
                }
            }
            catch 
            { 
                strNumLn1 = "";
                valProgr1 = "";
            }
            #endregion

            #region 2° file
            try 
            {
                strNumLn2 = File.ReadAllText(_NameFileR2);
                int i = strNumLn2.IndexOf("[");
                if (i >= 0)
                {
                    valMarker2 = strNumLn2.Substring(i + 1);
                    strNumLn2 = strNumLn2.Remove(i).TrimEnd();
                }

                string[] str = strNumLn2.Split(' ');
                if (str.Length != 2) //numero riga + progressivo
                {
                    strNumLn2 = "";
                    valProgr2 = "";
                }
                else
                {
                    strNumLn2 = str[0];
                    valProgr2 = str[1];
                }
            }
            catch 
            { 
                strNumLn2 = "";
                valProgr2 = "";
            }
            #endregion

            if (strNumLn1 == "" && strNumLn2 == "") return -1;

            // valNumProgr takes the first token (the line number) and nNumLn the second (the
            // progressive), so the choice below is made by progressive.
            valNumProgr1 = valNumProgr2 = -1;
            nNumLn1 = nNumLn2 = 0;
            if(strNumLn1 !="")
            {
               try
               {
                   valNumProgr1 = int.Parse(strNumLn1);
                   nNumLn1 = int.Parse(valProgr1);
               }
               catch { valNumProgr1 = -1; }
            }
            if(strNumLn2 !="")
            {
                try
                {
                    valNumProgr2 = int.Parse(strNumLn2);
                    nNumLn2 = int.Parse(valProgr2);
                }
                catch { valNumProgr2 = -1; }
            }

            if(valNumProgr1 ==-1 && valNumProgr2 ==-1) return -1;

            // Example: file 1 "120 4" and file 2 "119 3" give 120 with file 1's marker; on equal
            // progressives file 2 wins.
            _Marker = (valNumProgr1 != -1 && (valNumProgr2 == -1 || nNumLn1 > nNumLn2)) ? valMarker : valMarker2;
            if(valNumProgr1 !=-1 && valNumProgr2 !=-1)
            {
                if (nNumLn1 > nNumLn2) return valNumProgr1;
                else return valNumProgr2;
            }
            else
            {
                if (valNumProgr1 != -1) return valNumProgr1;
                else return valNumProgr2;
            }
        }

        /// <summary>
        /// Ignored while SimulaIso is set. A start arms recording, clears _LastRealLine and reloads
        /// the marker list, while a stop keeps the current real line instead.
        /// </summary>
        void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            if (MyManager.MyIsoUs.MyMaster.GetLink.MyCpu.SimulaIso) return;
            DeleteDoubleBuffer();
            _Progressive = 0;
            if (e.Value)
            {
                _StartCount = true;
                _LastRealLine = -1;
                _MyMarker = MyManager.MyIsoUs.UsCompiler.GetMarker;
            }
            else
            {
                _StartCount = false;
                _LastRealLine = MyManager.MyIsoUs.UsGcodeRun.WorklineReal();
            }
        }

        /// <summary>
        /// One record per work-line change, e.g. "57 12 [A=1 B=0.5", with each marker read by its
        /// address at that moment.
        /// </summary>
        void MyIsoUs_WorklineRealChanged(object sender, GenArgs e)
        {
            if (MyManager.MyIsoUs.MyMaster.GetLink.MyCpu.SimulaIso) return;       
            if (!_StartCount) return;
            string strOut = e.Value.ToString() + " " + _Progressive.ToString();
            if(_MyMarker !=null)
            {
                if (_MyMarker.Count > 0)
                {
                    strOut += " [";
                    for (int i = 0; i < _MyMarker.Count; i++)	
	                {
                        double val = MyManager.MyIsoUs.UsGcodeVariables.ReadVariableByAddress(_MyMarker[i].AddrVar);
                        strOut += _MyMarker[i].NomeVar + "=" + val.ToString() + " ";
	                }
                    strOut = strOut.TrimEnd();
                }
            }

            FileStream fs;
            // File.Create truncates, so the files alternate and an interrupted write still leaves
            // the previous record in the other file.
            if (!_Frline) fs = File.Create(_NameFileR1);
            else fs = File.Create(_NameFileR2);
            TextWriter sw = new StreamWriter(fs);
            sw.WriteLine(strOut);
            sw.Flush();
            sw.Close();
            _Frline = !_Frline;
            _Progressive ++;
        }
        void MyIsoUs_UsNotifyChanged(object sender, UsNotify e)
        {
            // These notifications end the run like a stop, so the window will not report an
            // anomaly exit afterwards.
            if (e.NotifyType == IsoUs.UsNotifyType.EmergencyUnlocking ||
                e.NotifyType == IsoUs.UsNotifyType.ReadyReset ||
                e.NotifyType == IsoUs.UsNotifyType.ReadyProductionSafe)
            {
                _LastRealLine = MyManager.MyIsoUs.UsGcodeRun.WorklineReal();
                DeleteDoubleBuffer();
            }
        } 

        private void DeleteDoubleBuffer()
        {
            if (File.Exists(_NameFileR1)) File.Delete(_NameFileR1);
            if (File.Exists(_NameFileR2)) File.Delete(_NameFileR2);
        }

        private void SetUsEvents()
        {
            MyManager.MyIsoUs.UsNotifyChanged += MyIsoUs_UsNotifyChanged;
            MyManager.MyIsoUs.WorklineRealChanged += MyIsoUs_WorklineRealChanged;
            MyManager.MyIsoUs.RunStopChanged += MyIsoUs_RunStopChanged;
        }

        void ShowWindow()
        {
            // Only one window is open at a time; its owner is the Window held in MyIsoUs.Tag.
            if (RecoveryWin != null) return;
            RecoveryWin = new UsRecoveryWindow(this);
            RecoveryWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            RecoveryWin.Show();
        }

        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        #region IUsPlugIn
        public void Close()
        {
            if (RecoveryWin != null) RecoveryWin.Close();
        }

        public void Executes()
        {
            ShowWindow();
        }
        #endregion
    }


}
