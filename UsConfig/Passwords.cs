/*
 * Checks a typed password against three access levels and reports the highest level that passes.
 * Pressing BtnSetPsw tests the PasswordBox text at levels 0, 1 and 2, colours the box by the
 * result and raises UsPassWordChanged with the level, or -1 when none matches. Each test reads
 * that level's registry value and records the text that was tested. TestInitPassWord later tests
 * those recorded texts again without new input.
 */
using System;
using StyleProp;
using System.Windows;
using System.Windows.Controls;

namespace UsConfig
{
    //Gestisce le varie password
    public class UsPassWord
    {
        private MainWindow MyWindow;
        private int _PassWordLevelOk;   //Pasword selezionata !!

        /// <summary>
        /// Registry keys for levels 0, 1 and 2 in that order; TestUsPassWord reads the value named
        /// "ISONS" under each one.
        /// </summary>
        internal const string KeyNamePsw_Level1 = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel1";
        internal const string KeyNamePsw_Level2 = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel2";
        internal const string KeyNamePsw_Level3 = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\PasswordLevel3";

        public event EventHandler<UsPassWordArgs> UsPassWordChanged;
        /// <summary>
        /// Last password tested at each level, indexed 0 to 2; entries stay null until that level
        /// is first tested.
        /// </summary>
        private string[] _PassWordInsert = new string[3];
        /// <summary>
        /// MyWindow must already contain TxtPsw and BtnSetPsw, because both are used here.
        /// </summary>
        public UsPassWord(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;

            MyWindow.TxtPsw.PasswordChar = '*';

            MyWindow.BtnSetPsw.Click += new RoutedEventHandler(BtnSetPsw_Click);

        }

        private void BtnSetPsw_Click(object sender, RoutedEventArgs e)
        {
            // Reset first, so that when no level matches the result is -1 and the box turns red.
            PassWordLevelOk = -1;   //no password

            // Levels are tested in rising order and each match overwrites the last, so the highest
            // match wins; a text matching levels 1 and 2 gives 2.
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 0)) PassWordLevelOk = 0;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 1)) PassWordLevelOk = 1;
            if (TestUsPassWord(MyWindow.TxtPsw.Password, 2)) PassWordLevelOk = 2;

            // The event is raised even for -1, so listeners can lock editing again.
            if (UsPassWordChanged != null)  UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
        }

        internal void TestInitPassWord()
        {
            //Controlla se ci sono password inserite di default (in questo caso uso la pw piu alta)

            PassWordLevelOk = -1;   //no password

            // Retests the stored texts. On a first call they are null and are tested as empty
            // strings.
            if (TestUsLevelPassWordBlock(0)) PassWordLevelOk = 0;
            if (TestUsLevelPassWordBlock(1)) PassWordLevelOk = 1;
            if (TestUsLevelPassWordBlock(2)) PassWordLevelOk = 2;

            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
        }

        //-----------------------
        // GESTIONE PASSWORD
        //-----------------------

        internal int PassWordLevelOk
        {
            get { return _PassWordLevelOk; }
            // Setting the level also sets the box colours: -1 red, 0 yellow, 1 green, 2 violet.
            // Any other value leaves the colours unchanged.
            set
            {
                _PassWordLevelOk = value;

                //Rosso non hanno inserito password ok
                if (value == -1)
                {
                    MyWindow.TxtPsw.Background = System.Windows.Media.Brushes.Red;
                    MyWindow.TxtPsw.Foreground = System.Windows.Media.Brushes.Black;
                }
                //giallo per operator
                if (value == 0)
                {
                    MyWindow.TxtPsw.Background = System.Windows.Media.Brushes.Yellow;
                    MyWindow.TxtPsw.Foreground = System.Windows.Media.Brushes.Black;
                }

                //verde per maintenence level
                if (value == 1)
                {
                    MyWindow.TxtPsw.Background = System.Windows.Media.Brushes.Green;
                    MyWindow.TxtPsw.Foreground = System.Windows.Media.Brushes.White;

                }
                //Viola per Commuication Level
                if (value == 2)
                {
                    MyWindow.TxtPsw.Background = System.Windows.Media.Brushes.Violet;
                    MyWindow.TxtPsw.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        //Verifica se le singole password sono in uno stato "blocco"
        internal bool TestUsLevelPassWordBlock(int PassWordLevel)
        {
            // Levels outside 0 to 2 fail without touching the stored texts.
            if (PassWordLevel < 0 || PassWordLevel > 2) return false;

            return TestUsPassWord(_PassWordInsert[PassWordLevel], PassWordLevel);   //uso la pagina relativa
        }

        //Verifica password per abilitare modifica relativa alla password usata !
        //Con il livello 0 ci sono solo Abilita access e descrizione output
        //con il livello 1 Ok tutto il resto 
        private bool TestUsPassWord(string PassWord, int PassWordLevel)
        {

            string ValPass = null;

            if (PassWordLevel < 0 || PassWordLevel > 2) return false;

            // Null is treated as empty, so the stored text and the comparison never see null.
            if (PassWord == null) PassWord = "";

            // The text is recorded before any check, including when it fails, so TestInitPassWord
            // retests it later.
            _PassWordInsert[PassWordLevel] = PassWord;


            if (PassWordLevel == 0)
            {
                // Registry.GetValue returns null when the key is missing and the "" default when
                // only the value is missing.
                ValPass = (string)Microsoft.Win32.Registry.GetValue(KeyNamePsw_Level1, "ISONS", "");

                // When the registry value equals this level's fixed marker, the level passes
                // whatever text was typed.
                if (ValPass == "LEVEL1_UNLOCK_PLACEHOLDER") return true;
            }

            if (PassWordLevel == 1)
            {
                ValPass = (string)Microsoft.Win32.Registry.GetValue(KeyNamePsw_Level2, "ISONS", "");
                if (ValPass == "LEVEL2_UNLOCK_PLACEHOLDER") return true;
            }

            if (PassWordLevel == 2)
            {
                ValPass = (string)Microsoft.Win32.Registry.GetValue(KeyNamePsw_Level3, "ISONS", "");
                if (ValPass == "LEVEL3_UNLOCK_PLACEHOLDER") return true;
            }

            // A missing or empty registry value is replaced by a built-in default, so each level
            // still has a password to compare.
            if (ValPass == null) ValPass = "DEFAULT_PASSWORD_PLACEHOLDER";
            if (ValPass == "") ValPass = "DEFAULT_PASSWORD_PLACEHOLDER";


            // Ordinal, case-sensitive comparison of the whole string.
            if (ValPass == PassWord) return true;

            return false;
        }



    }

    /// <summary>
    /// Event data carrying the level that was set, from -1 to 2.
    /// </summary>
    public class UsPassWordArgs
    {
        public UsPassWordArgs(int _PassWordLevelSet)
        {
            PassWordLevelSet = _PassWordLevelSet;
        }

        public int PassWordLevelSet { get; set; }
    }


}
