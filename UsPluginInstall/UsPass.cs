/*
 * Checks a typed password against values read from the current user's registry for three access
 * levels. It colours the password box to show the result and raises UsPassWordChanged with the
 * level reached. The button click and TestInitPassWord both test levels 0, 1 and 2 in that order,
 * so the highest passing level is the one kept. Admin is shared state: every test clears it, only
 * the level 2 test can set it, and the PassWordLevelOk setter reads it to pick the level 2
 * colours.
 */
using System;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace UsPluginInstall
{
    public class UsPassWord 
    {
        MainWindow MyWindow;
        public event EventHandler<UsPassWordArgs> UsPassWordChanged;
        /// <summary>
        /// -1 means no level passed; 0 to 2 give the highest level passed.
        /// </summary>
        int  _PassWordLevelOk ;
        internal const string KeyNamePsw_Level1 = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\PasswordLevel1";
        internal const string KeyNamePsw_Level2 = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\PasswordLevel2";
        internal const string KeyNamePsw_Level3 = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\PasswordLevel3";
        internal const string KeyNamePsw_Level4 = "HKEY_CURRENT_USER\\Software\\Velrazo\\ISONS\\PasswordLevel4";
        /// <summary>
        /// Holds one text per level 0 to 2. Every TestUsPassWord call writes it and
        /// TestUsLevelPassWordBlock reads it back; entries start null.
        /// </summary>
        string[] _PassWordInsert = new string[3];
        
        public UsPassWord(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
            MyWindow.TxtPsw.PasswordChar = '*';
            MyWindow.BtnSetPsw.Click += new RoutedEventHandler(BtnSetPsw_Click);
            Admin = false;
        }
        void BtnSetPsw_Click(object sender, RoutedEventArgs e)
        {
            // Resetting first makes a failed attempt show -1 (red) instead of keeping the previous
            // level.
            PassWordLevelOk = - 1;
            Admin = false;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 0)) PassWordLevelOk = 0;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 1)) PassWordLevelOk = 1;
            // Later passes overwrite earlier ones, and Admin here comes from the level 2 test, so
            // the setter uses the right flag. For example, with no registry values set, typing the
            // fixed default text passes all three tests and ends at level 2, violet.
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 2)) PassWordLevelOk = 2;
            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
        }
        internal void TestInitPassWord()
        {
            // Re-tests the cached texts. On a first call they are null and become empty, so they
            // can pass only through the fixed registry literals, since empty text never equals the
            // non-empty default.
            PassWordLevelOk = -1; 
            if (TestUsLevelPassWordBlock(0)) PassWordLevelOk = 0;
            if (TestUsLevelPassWordBlock(1)) PassWordLevelOk = 1;
            if (TestUsLevelPassWordBlock(2)) PassWordLevelOk = 2;
            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));

        }
        internal bool Admin { get; set; }
        internal int  PassWordLevelOk 
        {
            get 
            {
                return _PassWordLevelOk;
            }
            set 
            {
                // Stored before colouring, so a value outside -1 to 2 is kept but leaves the
                // colours unchanged.
                _PassWordLevelOk = value;

                if (value == -1)
                {
                    MyWindow.TxtPsw.Background = Brushes.Red;
                    MyWindow.TxtPsw.Foreground = Brushes.Black;
                }
                if (value == 0)
                {
                    MyWindow.TxtPsw.Background = Brushes.Yellow;
                    MyWindow.TxtPsw.Foreground = Brushes.Black;
                }
                if (value == 1)
                {
                    MyWindow.TxtPsw.Background = Brushes.Green ;
                    MyWindow.TxtPsw.Foreground = Brushes.White;
                }
                if (value == 2)
                {
                    if (Admin)
                    {
                        MyWindow.TxtPsw.Background = Brushes.Black;
                        MyWindow.TxtPsw.Foreground = Brushes.White;
                    }
                    else 
                    {
                        MyWindow.TxtPsw.Background = Brushes.Violet;
                        MyWindow.TxtPsw.Foreground = Brushes.Black;
                    
                    }
                }

                

            }
        }
        internal bool TestUsLevelPassWordBlock(int PassWordLevel) 
        {
            if  (PassWordLevel < 0 || PassWordLevel > 2 ) return false;
           return TestUsPassWord(_PassWordInsert[PassWordLevel], PassWordLevel);
           
        }
        private bool TestUsPassWord(string PassWord, int PassWordLevel)
        {
            string  TxtKeyNamePsw = null;
            if (PassWordLevel < 0 || PassWordLevel > 2) return false;
            if (PassWord == null) PassWord = "";
            Admin = false;
            // Cached even when the test fails, so TestInitPassWord later re-checks exactly this
            // text.
            _PassWordInsert[PassWordLevel] = PassWord;
            if (PassWordLevel == 0)
            {
                // GetValue returns null for a missing key and the empty default for a missing
                // value name; a non-string value makes the cast throw.
                TxtKeyNamePsw = (string)Registry.GetValue(KeyNamePsw_Level1, "ISONS", "");
                // A registry value equal to this literal passes the level whatever was typed.
                if (TxtKeyNamePsw == "+39000555018")  return true ;
                
            }
            if (PassWordLevel == 1)
            {
                TxtKeyNamePsw = (string)Registry.GetValue(KeyNamePsw_Level2, "ISONS", "");
                if (TxtKeyNamePsw == "+39000555019") return true;
            }
            if (PassWordLevel == 2)
            {
                TxtKeyNamePsw = (string)Registry.GetValue(KeyNamePsw_Level3, "ISONS", "");
                String  KeyNamePsw_Level4_Admin = (string)Registry.GetValue(KeyNamePsw_Level4, "ISONS", "");
                // Checked before the level 3 value, so a match grants level 2 with Admin set,
                // shown black.
                if (KeyNamePsw_Level4_Admin == "+39000555020_Admin")
                {
                    Admin = true;
                    return true;
                }
                if (TxtKeyNamePsw == "+39000555020") return true;
            }
            // Missing or empty registry values fall back to the same default for every level.
            if (TxtKeyNamePsw == null) TxtKeyNamePsw = "555020";
            if (TxtKeyNamePsw == "") TxtKeyNamePsw = "555020";
            if (TxtKeyNamePsw == PassWord) return true;
            return false;
        }
       
    }

    public class UsPassWordArgs
    {
        public UsPassWordArgs(int _PassWordLevelSet) 
        {
            PassWordLevelSet = _PassWordLevelSet;
        }
        public int PassWordLevelSet { get; set; }

    }
        
}
