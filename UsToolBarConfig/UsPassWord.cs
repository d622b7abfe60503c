/*
 * Checks a password against three access levels and reports the highest level granted. A click on
 * the window's set button tests the typed text at levels 0, 1 and 2 in turn, while
 * TestInitPassWord re-tests the text last stored for each level. Both set PassWordLevelOk, which
 * recolours the password box, then raise UsPassWordChanged with that level. Each level's expected
 * value is read from the registry.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace UsToolBarConfig {
    public class UsPassWord {
        MainWindow MyWindow;
        int _PassWordLevelOk;
        /// <summary>
        /// Holds the last password tested at each level, indexed 0 to 2; TestUsPassWord fills it
        /// and TestUsLevelPassWordBlock reads it back.
        /// </summary>
        string[] _PassWordInsert = new string[3];

        internal const string KeyNamePsw_Level1 = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel1";
        internal const string KeyNamePsw_Level2 = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel2";
        internal const string KeyNamePsw_Level3 = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel3";
        public event EventHandler<UsPassWordArgs> UsPassWordChanged;

        /// <summary>
        /// Masks the password box and wires the set button, so the window must already have TxtPsw
        /// and BtnSetPsw.
        /// </summary>
        public UsPassWord(MainWindow _MyWindow) {
            MyWindow = _MyWindow;
            MyWindow.TxtPsw.PasswordChar = '*';
            MyWindow.BtnSetPsw.Click += new RoutedEventHandler(BtnSetPsw_Click);
            }//UsPassWord()

        private void BtnSetPsw_Click(object sender, RoutedEventArgs e) {
            // Levels are tested in ascending order and each success overwrites the previous one,
            // so the highest match wins: matching levels 0 and 2 but not 1 gives 2, and no match
            // leaves -1.
            PassWordLevelOk = -1;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 0)) PassWordLevelOk = 0;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 1)) PassWordLevelOk = 1;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 2)) PassWordLevelOk = 2;
            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
            }//BtnSetPsw_Click()

        /// <summary>
        /// Before any click every slot is null, which TestUsPassWord treats as an empty password.
        /// </summary>
        internal void TestInitPassWord() {
            PassWordLevelOk = -1;
            if (TestUsLevelPassWordBlock(0)) PassWordLevelOk = 0;
            if (TestUsLevelPassWordBlock(1)) PassWordLevelOk = 1;
            if (TestUsLevelPassWordBlock(2)) PassWordLevelOk = 2;
            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
            }//TestInitPassWord()

        /// <summary>
        /// Setting the level colours the box: -1 is red, 0 yellow, 1 green and 2 violet; any other
        /// value is stored with no colour change.
        /// </summary>
        internal int PassWordLevelOk {
            get { return _PassWordLevelOk; }
            set {
                _PassWordLevelOk = value;
                if (value == -1) {
                    MyWindow.TxtPsw.Background = Brushes.Red;
                    MyWindow.TxtPsw.Foreground = Brushes.Black;
                    }
                if (value == 0) {
                    MyWindow.TxtPsw.Background = Brushes.Yellow;
                    MyWindow.TxtPsw.Foreground = Brushes.Black;
                    }
                if (value == 1) {
                    MyWindow.TxtPsw.Background = Brushes.Green;
                    MyWindow.TxtPsw.Foreground = Brushes.White;
                    }
                if (value == 2) {
                    MyWindow.TxtPsw.Background = Brushes.Violet;
                    MyWindow.TxtPsw.Foreground = Brushes.Black;
                    }
                }
            }//PassWordLevelOk{}

        internal bool TestUsLevelPassWordBlock(int PassWordLevel) {
            // A level outside 0 to 2 fails without touching the stored passwords.
            if ((PassWordLevel < 0) || (PassWordLevel > 2)) return false;
            else return TestUsPassWord(_PassWordInsert[PassWordLevel], PassWordLevel);
            }//TestUsLevelPassWordBlock()

        private bool TestUsPassWord(string PassWord, int PassWordLevel) {
            string Psw = null;
            if ((PassWordLevel < 0) || (PassWordLevel > 2)) return false;
            else {
                if (PassWord == null) PassWord = "";
                // The text is stored even when the test fails, so one click records the same text
                // in all three slots.
                _PassWordInsert[PassWordLevel] = PassWord;
                if (PassWordLevel == 0) {
                    // GetValue gives null when the key is missing and the empty default when the
                    // value is missing; both cases fall back to the built-in password below.
                    Psw = (string) Microsoft.Win32.Registry.GetValue(KeyNamePsw_Level1, "ISONS", "");
                    // A registry value equal to this fixed string grants the level whatever was
                    // typed.
                    if (Psw == "+390000555618") return true;
                    }
                if (PassWordLevel == 1) {
                    Psw = (string)Microsoft.Win32.Registry.GetValue(KeyNamePsw_Level2, "ISONS", "");
                    if (Psw == "+390000555619") return true;
                    }
                if (PassWordLevel == 2) {
                    Psw = (string)Microsoft.Win32.Registry.GetValue(KeyNamePsw_Level3, "ISONS", "");
                    if (Psw == "+390000555620") return true;
                    }
                if (Psw == null) Psw = "555620";
                if (Psw=="") Psw = "555620";
                if (Psw == PassWord)return true;
                else return false;
                }
            }//TestUsPassWord()
        }//class
    }//namespace
