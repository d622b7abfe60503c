using System;
using System.Windows;
using System.Windows.Controls;
using StyleProp;
using UsWork;

namespace UsPassWord
{
    /// <summary>
    /// Inserimento password (come UsConfig.UsPassWord): livello -1 nessuna, 0 operatore, 1 manutenzione, 2 comunicazione.
    /// La verifica di ogni livello e' quella del CNC: MyIso.UsPassWordManagement.TestUsPassWord.
    /// </summary>
    public partial class UsPassWordManager : UserControl
    {
        private IsoUs _MyIso;
        private int _PassWordLevelOk = -1;   //Pasword selezionata !!
        private string[] _PassWordInsert = new string[3];

        public event EventHandler<UsPassWordArgs> UsPassWordChanged;

        public UsPassWordManager()
        {
            InitializeComponent();
            BtnSetPsw.Content = Locale.Instance["@_PASSWORD"];
        }

        /// <summary>
        /// CNC di riferimento: impostandolo si riverificano le password (livelli sbloccati)
        /// </summary>
        public IsoUs MyIso
        {
            get { return _MyIso; }
            set
            {
                _MyIso = value;
                TestInitPassWord();
            }
        }

        private void BtnSetPsw_Click(object sender, RoutedEventArgs e)
        {
            PassWordLevelOk = -1;   //no password

            if (TestUsPassWord(TxtPsw.Password, 0)) PassWordLevelOk = 0;
            if (TestUsPassWord(TxtPsw.Password, 1)) PassWordLevelOk = 1;
            if (TestUsPassWord(TxtPsw.Password, 2)) PassWordLevelOk = 2;

            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
        }

        internal void TestInitPassWord()
        {
            //Controlla se ci sono password inserite di default (in questo caso uso la pw piu alta)

            PassWordLevelOk = -1;   //no password

            if (TestUsLevelPassWordBlock(0)) PassWordLevelOk = 0;
            if (TestUsLevelPassWordBlock(1)) PassWordLevelOk = 1;
            if (TestUsLevelPassWordBlock(2)) PassWordLevelOk = 2;

            if (UsPassWordChanged != null) UsPassWordChanged(this, new UsPassWordArgs(PassWordLevelOk));
        }

        public int PassWordLevelOk
        {
            get { return _PassWordLevelOk; }
            private set
            {
                _PassWordLevelOk = value;

                //Rosso non hanno inserito password ok
                if (value == -1)
                {
                    TxtPsw.Background = System.Windows.Media.Brushes.Red;
                    TxtPsw.Foreground = System.Windows.Media.Brushes.Black;
                }
                //giallo per operator
                if (value == 0)
                {
                    TxtPsw.Background = System.Windows.Media.Brushes.Yellow;
                    TxtPsw.Foreground = System.Windows.Media.Brushes.Black;
                }
                //verde per maintenence level
                if (value == 1)
                {
                    TxtPsw.Background = System.Windows.Media.Brushes.Green;
                    TxtPsw.Foreground = System.Windows.Media.Brushes.White;
                }
                //Viola per Commuication Level
                if (value == 2)
                {
                    TxtPsw.Background = System.Windows.Media.Brushes.Violet;
                    TxtPsw.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        //Verifica se le singole password sono in uno stato "blocco"
        private bool TestUsLevelPassWordBlock(int PassWordLevel)
        {
            if (PassWordLevel < 0 || PassWordLevel > 2) return false;

            return TestUsPassWord(_PassWordInsert[PassWordLevel], PassWordLevel);   //uso la pagina relativa
        }

        private bool TestUsPassWord(string PassWord, int PassWordLevel)
        {
            if (PassWordLevel < 0 || PassWordLevel > 2) return false;

            if (PassWord == null) PassWord = "";

            _PassWordInsert[PassWordLevel] = PassWord;

            return _MyIso.UsPassWordManagement.TestUsPassWord(PassWord, PassWordLevel);
        }
    }
}
