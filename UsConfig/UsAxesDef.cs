/*
 * Keeps each CNC's axis settings (axis count, axis letters, homing order, rotative axes and two
 * timeouts) as strings in a list of AxesDef, and moves them between that list and the window's
 * combo boxes and check boxes. ShowData first writes the controls back into the entry at
 * _LastCncSelect, then loads the entry at MyWindow.CncSelect, so edits land on the CNC they were
 * made for. LoadData, _ImportData and NewConfig rebuild the list and reset _LastCncSelect to -1,
 * so the next ShowData does not write old control values into the new list. GetCfg saves the
 * controls, rejects duplicate axis letters or homing positions, and writes one entry as XML
 * attributes. Changing the axis count enables the matching rows, stores the new count and passes
 * the old count to MyParMac.CalculateAddress.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace UsConfig
{
    public class UsAxesDef
    {
        /// <summary>
        /// Window whose controls are read and written; every method reaches the UI through it.
        /// </summary>
        MainWindow MyWindow;
        /// <summary>
        /// One entry per CNC, indexed by the window's CncSelect; it stays null until LoadData,
        /// _ImportData or NewConfig runs.
        /// </summary>
        internal List<AxesDef> MyData;


        /// <summary>
        /// Index of the CNC whose values the controls currently show; -1 means there is nothing to
        /// save, and SaveData writes to this index rather than to its argument.
        /// </summary>
        int _LastCncSelect;
        /// <summary>
        /// Axis letters for rows 0 to 8; row k defaults to letter k.
        /// </summary>
        string[] _AxesName;
        /// <summary>
        /// When true, the next ShowAxes call only clears it and returns without touching the
        /// controls or MyData.
        /// </summary>
        bool _FirstTime;

        /// <summary>
        /// Fills the combo lists before hooking the count combo's SelectionChanged, whose handler
        /// indexes MyData and so needs a loaded list to run.
        /// </summary>
        public UsAxesDef(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;

            InitComboAxes();
            _LastCncSelect = -1;
            MyWindow.ComboAxesNumber.SelectionChanged += new SelectionChangedEventHandler(ComboAxesNumber_SelectionChanged);
        }


        void ComboAxesNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowAxes();
        }

        /// <summary>
        /// Disables rows 2 to 8, then enables each row whose index is below the chosen count;
        /// choosing "5" passes the tests number&gt;2, &gt;3 and &gt;4, so rows 2, 3 and 4 are
        /// enabled. Rows 0 and 1 are never disabled here.
        /// </summary>
        void ShowAxes()
        {
            if (this._FirstTime)
            {
                this._FirstTime = false;
                return;
            }

            this.DisableAllCombo();
            // The items are the strings "2" to "9" added by InitComboAxes, so int.Parse succeeds
            // on any selected item.
            string b = MyWindow.ComboAxesNumber.Items[MyWindow.ComboAxesNumber.SelectedIndex].ToString();
            int number = int.Parse(b);
            
            if (number > 2)
            {
                MyWindow.ComboAxesIdx2.IsEnabled = true;
                MyWindow.ComboHomeIdx2.IsEnabled = true;
                MyWindow.CheckRotativeIdx2.IsEnabled = true;
            }
            if (number > 3)
            {
                MyWindow.ComboAxesIdx3.IsEnabled = true;
                MyWindow.ComboHomeIdx3.IsEnabled = true;
                MyWindow.CheckRotativeIdx3.IsEnabled = true;
            }
            if (number > 4)
            {
                MyWindow.ComboAxesIdx4.IsEnabled = true;
                MyWindow.ComboHomeIdx4.IsEnabled = true;
                MyWindow.CheckRotativeIdx4.IsEnabled = true;
            }
            if (number > 5)
            {
                MyWindow.ComboAxesIdx5.IsEnabled = true;
                MyWindow.ComboHomeIdx5.IsEnabled = true;
                MyWindow.CheckRotativeIdx5.IsEnabled = true;
            }
            if (number > 6)
            {
                MyWindow.ComboAxesIdx6.IsEnabled = true;
                MyWindow.ComboHomeIdx6.IsEnabled = true;
                MyWindow.CheckRotativeIdx6.IsEnabled = true;
            }
            if (number > 7)
            {
                MyWindow.ComboAxesIdx7.IsEnabled = true;
                MyWindow.ComboHomeIdx7.IsEnabled = true;
                MyWindow.CheckRotativeIdx7.IsEnabled = true;
            }
            if (number > 8)
            {
                MyWindow.ComboAxesIdx8.IsEnabled = true;
                MyWindow.ComboHomeIdx8.IsEnabled = true;
                MyWindow.CheckRotativeIdx8.IsEnabled = true;
            }
            // The old count is read before it is overwritten, so CalculateAddress receives the
            // previous value while MyData already holds the new one.
            int oldnumber=int.Parse(MyData[MyWindow.CncSelect].AxesNumber);
            MyData[MyWindow.CncSelect].AxesNumber = number.ToString();
            MyWindow.MyParMac.CalculateAddress(oldnumber);

        }

    

        /// <summary>
        /// Gives the count combo the eight items "2" to "9" (item index = count - 2), every axis
        /// combo all nine letters and every homing combo "1" to "9", then sets row k to show letter
        /// k and homing position k+1.
        /// </summary>
        void InitComboAxes()
        {
            _AxesName = new string[9];
            _AxesName[0] = "X";
            _AxesName[1] = "Y";
            _AxesName[2] = "Z";
            _AxesName[3] = "A";
            _AxesName[4] = "B";
            _AxesName[5] = "C";
            _AxesName[6] = "U";
            _AxesName[7] = "V";
            _AxesName[8] = "W";


            // Counts 2 to 9; the minimum of two matches rows 0 and 1, which other methods treat as
            // always present.
            for (int i = 2; i < 10; i++)
                MyWindow.ComboAxesNumber.Items.Add(i.ToString());

            // i runs 1 to 9, so letters use i-1 (0 to 8) while homing items use i itself (1 to 9).
            for (int i = 1; i < 10; i++)
            {
                MyWindow.ComboAxesIdx0.Items.Add(_AxesName[i-1]);
                MyWindow.ComboAxesIdx1.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx2.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx3.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx4.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx5.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx6.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx7.Items.Add(_AxesName[i - 1]);
                MyWindow.ComboAxesIdx8.Items.Add(_AxesName[i - 1]);

                MyWindow.ComboHomeIdx0.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx1.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx2.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx3.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx4.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx5.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx6.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx7.Items.Add(i.ToString());
                MyWindow.ComboHomeIdx8.Items.Add(i.ToString());
            }
            MyWindow.ComboAxesIdx0.Text=_AxesName[0];
            MyWindow.ComboAxesIdx1.Text=_AxesName[1] ;
            MyWindow.ComboAxesIdx2.Text=_AxesName[2] ;
            MyWindow.ComboAxesIdx3.Text=_AxesName[3] ;
            MyWindow.ComboAxesIdx4.Text=_AxesName[4] ;
            MyWindow.ComboAxesIdx5.Text=_AxesName[5] ;
            MyWindow.ComboAxesIdx6.Text=_AxesName[6] ;
            MyWindow.ComboAxesIdx7.Text=_AxesName[7] ;
            MyWindow.ComboAxesIdx8.Text=_AxesName[8] ;

            MyWindow.ComboHomeIdx0.Text = "1";
            MyWindow.ComboHomeIdx1.Text = "2";
            MyWindow.ComboHomeIdx2.Text = "3";
            MyWindow.ComboHomeIdx3.Text = "4";
            MyWindow.ComboHomeIdx4.Text = "5";
            MyWindow.ComboHomeIdx5.Text = "6";
            MyWindow.ComboHomeIdx6.Text = "7";
            MyWindow.ComboHomeIdx7.Text = "8";
            MyWindow.ComboHomeIdx8.Text = "9";
            


        }


        /// <summary>
        /// The argument is only tested for -1; values are written to the entry at _LastCncSelect.
        /// Rotative flags are read from all nine check boxes, enabled or not, while letters and
        /// homing are read only for rows below the count.
        /// </summary>
        void SaveData(int _CncNumber)
        {
            if (_CncNumber == -1 || _LastCncSelect == -1) return;
            MyData[this._LastCncSelect].TimeOutHoming=MyWindow.TextTimeOutHoming.Text;
            MyData[this._LastCncSelect].TimeOutEnable = MyWindow.TextTimeOutEnable.Text;

            string Rotative = "";
            // Checked rows are joined with commas, so rows 0 and 3 checked give "0,3";
            // CheckRotative reads this same format back.
            if (MyWindow.CheckRotativeIdx0.IsChecked == true) Rotative = Rotative + "0,";
            if (MyWindow.CheckRotativeIdx1.IsChecked == true) Rotative = Rotative + "1,";
            if (MyWindow.CheckRotativeIdx2.IsChecked == true) Rotative = Rotative + "2,";
            if (MyWindow.CheckRotativeIdx3.IsChecked == true) Rotative = Rotative + "3,";
            if (MyWindow.CheckRotativeIdx4.IsChecked == true) Rotative = Rotative + "4,";
            if (MyWindow.CheckRotativeIdx5.IsChecked == true) Rotative = Rotative + "5,";
            if (MyWindow.CheckRotativeIdx6.IsChecked == true) Rotative = Rotative + "6,";
            if (MyWindow.CheckRotativeIdx7.IsChecked == true) Rotative = Rotative + "7,";
            if (MyWindow.CheckRotativeIdx8.IsChecked == true) Rotative = Rotative + "8,";
            
            // Only a non-empty string has a trailing comma; with no rows checked the empty string
            // is stored as is.
            if (Rotative != "") Rotative = Rotative.Remove(Rotative.Length - 1);
            MyData[this._LastCncSelect].RotativeAxes=Rotative;

            // The count comes from the combo's text, and int.Parse throws if that text is not an
            // integer.
            MyData[this._LastCncSelect].AxesNumber = MyWindow.ComboAxesNumber.Text;
            int number = int.Parse(MyData[this._LastCncSelect].AxesNumber);

            // Rows 0 and 1 always contribute, so with count 3 and default text the results are
            // "X,Y,Z" and "1,2,3" after the trailing comma is removed below.
            string _Axes = "";
            _Axes = _Axes + MyWindow.ComboAxesIdx0.Text + ",";
            _Axes = _Axes + MyWindow.ComboAxesIdx1.Text + ",";

            string _Home = "";
            _Home = _Home + MyWindow.ComboHomeIdx0.Text + ",";
            _Home = _Home + MyWindow.ComboHomeIdx1.Text + ",";
            if (number > 2) { _Axes = _Axes + MyWindow.ComboAxesIdx2.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx2.Text + ","; }
            if (number > 3) { _Axes = _Axes + MyWindow.ComboAxesIdx3.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx3.Text + ","; }
            if (number > 4) { _Axes = _Axes + MyWindow.ComboAxesIdx4.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx4.Text + ","; }
            if (number > 5) { _Axes = _Axes + MyWindow.ComboAxesIdx5.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx5.Text + ","; }
            if (number > 6) { _Axes = _Axes + MyWindow.ComboAxesIdx6.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx6.Text + ","; }
            if (number > 7) { _Axes = _Axes + MyWindow.ComboAxesIdx7.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx7.Text + ","; }
            if (number > 8) { _Axes = _Axes + MyWindow.ComboAxesIdx8.Text + ","; _Home = _Home + MyWindow.ComboHomeIdx8.Text + ","; }
                                
            MyData[this._LastCncSelect].AxesName = _Axes.Remove(_Axes.Length - 1);
            MyData[this._LastCncSelect].AxesHoming = _Home.Remove(_Home.Length - 1);


            

        }

        /// <summary>
        /// SaveData must run before _LastCncSelect is updated, otherwise the controls' current
        /// values would be stored under the newly selected CNC.
        /// </summary>
        internal void ShowData()
        {
            SaveData(_LastCncSelect);
            this._LastCncSelect = MyWindow.CncSelect;
            // If setting Text changes the selection, the SelectionChanged handler runs ShowAxes,
            // which writes the count into MyData and calls CalculateAddress.
            MyWindow.ComboAxesNumber.Text = MyData[this.MyWindow.CncSelect].AxesNumber;
            // Fills and enables rows from the stored strings; it relies on the count already being
            // in MyData, not on the combo.
            ShowDataCombo();
            CheckRotative();
            MyWindow.TextTimeOutEnable.Text=MyData[MyWindow.CncSelect].TimeOutEnable;
            MyWindow.TextTimeOutHoming.Text=MyData[MyWindow.CncSelect].TimeOutHoming;
        }

        /// <summary>
        /// Clears all nine check boxes first, so flags from the previously shown CNC do not remain,
        /// then checks each index listed in RotativeAxes.
        /// </summary>
        void CheckRotative()
        {
            MyWindow.CheckRotativeIdx0.IsChecked =false;
            MyWindow.CheckRotativeIdx1.IsChecked =false ;
            MyWindow.CheckRotativeIdx2.IsChecked =false ;
            MyWindow.CheckRotativeIdx3.IsChecked =false ;
            MyWindow.CheckRotativeIdx4.IsChecked =false ;
            MyWindow.CheckRotativeIdx5.IsChecked =false ;
            MyWindow.CheckRotativeIdx6.IsChecked =false ;
            MyWindow.CheckRotativeIdx7.IsChecked =false ;
            MyWindow.CheckRotativeIdx8.IsChecked=false;

            // An empty string would split into one empty item, which CheckR ignores; the return
            // just skips that work.
            if (this.MyData[this.MyWindow.CncSelect].RotativeAxes == "") return;

            string[] sp = MyData[MyWindow.CncSelect].RotativeAxes.Split(new char[] { ',' });
            for (int i = 0; i < sp.Length; i++) CheckR(sp[i]);

        }

        /// <summary>
        /// Only the exact strings "0" to "8" match; anything else, including values with spaces, is
        /// ignored.
        /// </summary>
        void CheckR(string _Rot)
        {
            switch (_Rot)
            {
                case "0":
                    MyWindow.CheckRotativeIdx0.IsChecked = true;
                    break;
                case "1":
                    MyWindow.CheckRotativeIdx1.IsChecked = true;
                    break;
                case "2":
                    MyWindow.CheckRotativeIdx2.IsChecked = true;
                    break;
                case "3":
                    MyWindow.CheckRotativeIdx3.IsChecked = true;
                    break;
                case "4":
                    MyWindow.CheckRotativeIdx4.IsChecked = true;
                    break;
                case "5":
                    MyWindow.CheckRotativeIdx5.IsChecked = true;
                    break;
                case "6":
                    MyWindow.CheckRotativeIdx6.IsChecked = true;
                    break;
                case "7":
                    MyWindow.CheckRotativeIdx7.IsChecked = true;
                    break;
                case "8":
                    MyWindow.CheckRotativeIdx8.IsChecked = true;
                    break;
            }
        }

        


        /// <summary>
        /// Sets rows 0 and 1 unconditionally and, for each row below the stored count, enables it
        /// and copies its letter and homing position. Rows at or above the count are disabled but
        /// keep whatever text they had.
        /// </summary>
        void ShowDataCombo()
        {
            DisableAllCombo();

            // AxesName and AxesHoming need at least as many comma-separated entries as the count,
            // or the indexing below throws.
            string[] _Axes = MyData[this.MyWindow.CncSelect].AxesName.Split(new char[] { ',' });
            string[] _Home = MyData[this.MyWindow.CncSelect].AxesHoming.Split(new char[] { ',' });
            
            int number = int.Parse(MyData[this.MyWindow.CncSelect].AxesNumber);

            // At least two entries are required, matching the minimum count of two.
            MyWindow.ComboAxesIdx0.Text =_Axes[0];
            MyWindow.ComboAxesIdx1.Text =_Axes[1];
            MyWindow.ComboHomeIdx0.Text =_Home[0];
            MyWindow.ComboHomeIdx1.Text =_Home[1];

            if (number > 2)
            {
                MyWindow.ComboAxesIdx2.IsEnabled = true;
                MyWindow.ComboHomeIdx2.IsEnabled = true;
                MyWindow.ComboAxesIdx2.Text = _Axes[2];
                MyWindow.ComboHomeIdx2.Text = _Home[2]; ;
                MyWindow.CheckRotativeIdx2.IsEnabled = true;
                
            }
            
            if (number > 3)
            {
                MyWindow.ComboAxesIdx3.IsEnabled = true;
                MyWindow.ComboHomeIdx3.IsEnabled = true;
                MyWindow.ComboAxesIdx3.Text = _Axes[3];
                MyWindow.ComboHomeIdx3.Text = _Home[3]; ;
                MyWindow.CheckRotativeIdx3.IsEnabled = true;
               
            }
            
            if (number > 4)
            {
                MyWindow.ComboAxesIdx4.IsEnabled = true;
                MyWindow.ComboHomeIdx4.IsEnabled = true;
                MyWindow.ComboAxesIdx4.Text = _Axes[4];
                MyWindow.ComboHomeIdx4.Text = _Home[4]; ;
                MyWindow.CheckRotativeIdx4.IsEnabled = true;
             
            }
            if (number > 5)
            {
                MyWindow.ComboAxesIdx5.IsEnabled = true;
                MyWindow.ComboHomeIdx5.IsEnabled = true;
                MyWindow.ComboAxesIdx5.Text = _Axes[5];
                MyWindow.ComboHomeIdx5.Text = _Home[5]; ;
                MyWindow.CheckRotativeIdx5.IsEnabled = true;
             
            }
            if (number > 6)
            {
                MyWindow.ComboAxesIdx6.IsEnabled = true;
                MyWindow.ComboHomeIdx6.IsEnabled = true;
                MyWindow.ComboAxesIdx6.Text = _Axes[6];
                MyWindow.ComboHomeIdx6.Text = _Home[6]; ;
                MyWindow.CheckRotativeIdx6.IsEnabled = true;
               
            }
            if (number > 7)
            {
                MyWindow.ComboAxesIdx7.IsEnabled = true;
                MyWindow.ComboHomeIdx7.IsEnabled = true;
                MyWindow.ComboAxesIdx7.Text = _Axes[7];
                MyWindow.ComboHomeIdx7.Text = _Home[7]; ;
                MyWindow.CheckRotativeIdx7.IsEnabled = true;
              
            }
            if (number > 8)
            {
                MyWindow.ComboAxesIdx8.IsEnabled = true;
                MyWindow.ComboHomeIdx8.IsEnabled = true;
                MyWindow.ComboAxesIdx8.Text = _Axes[8];
                MyWindow.ComboHomeIdx8.Text = _Home[8]; ;
                MyWindow.CheckRotativeIdx8.IsEnabled = true;
               
            }


        }

        /// <summary>
        /// Rows 0 and 1 are left alone because the count is never below two.
        /// </summary>
        void DisableAllCombo()
        {
   
            
                MyWindow.ComboAxesIdx2.IsEnabled = false;
                MyWindow.ComboAxesIdx3.IsEnabled =false ;
                MyWindow.ComboAxesIdx4.IsEnabled =false ;
                MyWindow.ComboAxesIdx5.IsEnabled =false ;
                MyWindow.ComboAxesIdx6.IsEnabled =false ;
                MyWindow.ComboAxesIdx7.IsEnabled =false ;
                MyWindow.ComboAxesIdx8.IsEnabled =false ;



                MyWindow.ComboHomeIdx2.IsEnabled = false; 
                MyWindow.ComboHomeIdx3.IsEnabled = false;
                MyWindow.ComboHomeIdx4.IsEnabled = false; 
                MyWindow.ComboHomeIdx5.IsEnabled = false; 
                MyWindow.ComboHomeIdx6.IsEnabled = false;
                MyWindow.ComboHomeIdx7.IsEnabled = false;
                MyWindow.ComboHomeIdx8.IsEnabled = false;

                MyWindow.CheckRotativeIdx2.IsEnabled = false;
                MyWindow.CheckRotativeIdx3.IsEnabled = false;
                MyWindow.CheckRotativeIdx4.IsEnabled = false;
                MyWindow.CheckRotativeIdx5.IsEnabled = false;
                MyWindow.CheckRotativeIdx6.IsEnabled = false;
                MyWindow.CheckRotativeIdx7.IsEnabled = false;
                MyWindow.CheckRotativeIdx8.IsEnabled = false;
        }

        /// <summary>
        /// _LastCncSelect is reset because removing an entry shifts the later indexes, and a save
        /// to the old index would hit the wrong CNC or go out of range.
        /// </summary>
        internal void RemoveCnc(int _CncNumber)
        {
            _LastCncSelect = -1;
            this.MyData.RemoveAt(_CncNumber);
        }

        /// <summary>
        /// Starts a list with a single default CNC.
        /// </summary>
        internal void NewConfig()
        {
            _LastCncSelect = -1;
            MyData = new List<AxesDef>();
            this.AddCnc();
        }

        /// <summary>
        /// Defaults to three axes X, Y, Z homed in order 1, 2, 3, none rotative, and the same
        /// timeout values AxesDef substitutes for empty strings.
        /// </summary>
        internal void AddCnc()
        {
            AxesDef _New = new AxesDef();
            _New.AxesHoming = "1,2,3";
            _New.AxesName = "X,Y,Z";
            _New.AxesNumber = "3";
            _New.RotativeAxes = "";
            _New.TimeOutEnable = "10000";
            _New.TimeOutHoming = "50000";
            MyData.Add(_New);
            
        }

        /// <summary>
        /// Reads each CNC's six values from the "AxesData" group of general parameters; the list
        /// length follows MyWindow.NumberOfCnc.
        /// </summary>
        internal void LoadData()
        {
            this._LastCncSelect = -1;
            MyData = new List<AxesDef>();
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                AxesDef _New = new AxesDef();
                _New.AxesNumber = MyWindow.GetUsParGeneral("AxesData", "AxesNumber", i); 
                _New.AxesName = MyWindow.GetUsParGeneral("AxesData", "AxesName", i);
                _New.AxesHoming = MyWindow.GetUsParGeneral("AxesData", "AxesHoming", i);
                _New.RotativeAxes = MyWindow.GetUsParGeneral("AxesData", "RotativeAxes", i);
                _New.TimeOutEnable = MyWindow.GetUsParGeneral("AxesData", "TimeOutEnable", i);
                // The stored key is "TimeOutHome", the same attribute name GetCfg writes, though
                // the property is TimeOutHoming.
                _New.TimeOutHoming = MyWindow.GetUsParGeneral("AxesData", "TimeOutHome", i);
                MyData.Add(_New);
            }
        }

        /// <summary>
        /// Builds each CNC entry by looking up keyed values in that CNC's imported
        /// _GeneralParameters; for each split result, element 0 is skipped and elements from index
        /// 1 on are the values.
        /// </summary>
        internal void _ImportData()
        {
            this._LastCncSelect = -1;
            MyData = new List<AxesDef>();
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                AxesDef _New = new AxesDef();

                // The count is taken from element 1 only, so the split must yield at least two
                // elements.
                string[] sp =MyWindow._GetSplit( MyWindow._MyIsoNsCfg[i]._GeneralParameters,"NASSI");
                _New.AxesNumber = sp[1];

                sp = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "NOMEASSI");
                // AxesName starts null, and concatenating null with a string gives the string, so
                // values X, Y, Z build "X,Y,X,"-style text that loses its last comma below. With
                // no values after element 0 it stays null and Remove throws.
                for (int j = 1; j < sp.Length; j++) _New.AxesName = _New.AxesName + sp[j] + ",";
                _New.AxesName = _New.AxesName.Remove(_New.AxesName.Length - 1);

                sp = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "HOMINGASSI");
                for (int j = 1; j < sp.Length; j++) _New.AxesHoming = _New.AxesHoming + sp[j] + ",";
                _New.AxesHoming = _New.AxesHoming.Remove(_New.AxesHoming.Length - 1);



                sp = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "ASSIROTATIVI");
                // Set to empty first so that when no values follow element 0 the entry holds an
                // empty string, the format SaveData and CheckRotative use for no rotative axes.
                _New.RotativeAxes="";
                if (sp.Length > 1)
                {
                    for (int j = 1; j < sp.Length; j++) _New.RotativeAxes = _New.RotativeAxes + sp[j] + ",";
                    _New.RotativeAxes = _New.RotativeAxes.Remove(_New.RotativeAxes.Length - 1);
                }

                // Empty timeout values are replaced with defaults by the AxesDef setters.
                sp = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "TIMEOUTENABLE");
                _New.TimeOutEnable = sp[1];
                sp = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "TIMEOUTHOME");
                _New.TimeOutHoming= sp[1];

                MyData.Add(_New);
            }
        }

        /// <summary>
        /// Saves the controls, validates entry _CnNumber and, only if it passes, adds six
        /// attributes to the AxesData child of its GeneralParameters node; it returns false without
        /// writing anything when validation fails.
        /// </summary>
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            // SaveData writes to _LastCncSelect, so the check below also sees unsaved edits when
            // _CnNumber is the CNC being shown.
            this.SaveData(this.MyWindow.CncSelect);
            if (!_CheckData(_CnNumber)) return false;
            
            
            
            
            // Both child nodes must already exist under _UserCnc; SelectSingleNode returns null
            // otherwise.
            XmlNode UserGeneralPar = _UserCnc.SelectSingleNode("GeneralParameters");
            XmlNode Axesdata = UserGeneralPar.SelectSingleNode("AxesData");
            MyWindow.CreateAttribute("AxesNumber", this.MyData[_CnNumber].AxesNumber, Axesdata);
            MyWindow.CreateAttribute("AxesName", this.MyData[_CnNumber].AxesName, Axesdata);
            MyWindow.CreateAttribute("AxesHoming", this.MyData[_CnNumber].AxesHoming, Axesdata);
            MyWindow.CreateAttribute("RotativeAxes", this.MyData[_CnNumber].RotativeAxes, Axesdata);
            MyWindow.CreateAttribute("TimeOutEnable", this.MyData[_CnNumber].TimeOutEnable, Axesdata);
            MyWindow.CreateAttribute("TimeOutHome", this.MyData[_CnNumber].TimeOutHoming, Axesdata);
            return true;
        }



        /// <summary>
        /// Compares every pair of axis letters, then every pair of homing positions, and stops at
        /// the first repeat with an error box; "X,Y,X" fails at i=0, j=2. With at most nine entries
        /// the nested loops stay small.
        /// </summary>
        bool _CheckData(int _CnNumber)
        {
            string _Text;
            string _Title;
            string[] sp = this.MyData[_CnNumber].AxesName.Split(new char[] { ',' });
            for(int i=0;i<sp.Length;i++)
            for(int j=0;j<sp.Length;j++)
            {
                if (i == j) continue;
                if (sp[i] == sp[j])
                {
                    _Text = StyleProp.Locale.Instance["@_CFG ERROR AXES NAME"];
                    // CNC indexes are zero-based internally, so 1 is added for the number shown to
                    // the user.
                    _Text += "\nCN=" + (_CnNumber + 1).ToString();
                    _Title = StyleProp.Locale.Instance["@_ERROR"];
                    MessageBox.Show(_Text, _Title, MessageBoxButton.OK, MessageBoxImage.Error);return false;
                }

                
            }
            // Homing runs only after the letters pass, so at most one error box appears per call.
            sp=this.MyData[_CnNumber].AxesHoming.Split(new char[] {','});
            for (int i = 0; i < sp.Length; i++)
                for (int j = 0; j < sp.Length; j++)
            {
                if (i == j) continue;
                if (sp[i] == sp[j])
                {
                    _Text = StyleProp.Locale.Instance["@_CFG ERROR AXES HOMING"];
                    _Text += "\nCN=" + (_CnNumber + 1).ToString();
                    _Title = StyleProp.Locale.Instance["@_ERROR"];
                    MessageBox.Show(_Text, _Title, MessageBoxButton.OK, MessageBoxImage.Error); 
                return false;
                }


            }

            return true;
        }

    }

    /// <summary>
    /// Holds one CNC's axis settings as strings in the comma-separated forms that the controls,
    /// parameter storage and XML attributes use.
    /// </summary>
    public class AxesDef
    {
        private string _TimeOutEnable;
        private string _TimeOutHoming;
        public string AxesNumber { get; set; }
        public string AxesName { get; set; }
        public string AxesHoming { get; set; }
        public string RotativeAxes { get; set; }
        public string TimeOutEnable {
            get { return this._TimeOutEnable; }
            // An empty string becomes "10000", the same default AddCnc uses; null is stored
            // unchanged.
            set { if (value == "") value = "10000"; this._TimeOutEnable = value; }
        }

        public string TimeOutHoming
        {
            get { return this._TimeOutHoming; }
            // An empty string becomes "50000", matching the AddCnc default; null is stored
            // unchanged.
            set { if (value == "") value = "50000"; this._TimeOutHoming = value; }
        }
    }
  }
