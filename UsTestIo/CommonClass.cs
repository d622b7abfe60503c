using System;
using System.Windows;
using System.Windows.Controls;

namespace UsTestIo
{
    /// <summary>
    /// Keeps a 16-entry view over 256 digital inputs. _FirstInput is the absolute index of the
    /// first entry shown, and _ActuaInputs holds the last state read for every input.
    /// </summary>
    public class DigitalInputs
    {
        //Istanza della Finestra Prinicpale
        private UsTestIoWindow MyTestWindows;
        //Indice del primo Input visualizzato
        private int _FirstInput;
        //Arry con il nome degli input
        private string[] _MyNamesInputs;
        //Variabile d'appoggio
        private Label _TempInput;
        //Array dello stato inputs
        private bool[] _ActuaInputs = new bool[256]; 
        /// <summary>
        /// Costruttore principale. Prende in imput l'istanza della finestra principale.
        /// </summary>
        /// <param name="_MyTestWindows"></param>
        public DigitalInputs(UsTestIoWindow _MyTestWindows)
        {
            MyTestWindows = _MyTestWindows;
            _FirstInput = 0;
            // The names are copied into a separate array, so filling in defaults later leaves the
            // configuration array untouched.
            _MyNamesInputs = new string[MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalInputs.Length];
            MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalInputs.CopyTo(_MyNamesInputs, 0);
            // Defaults must be in place before ShowInputsNumber copies 16 names starting at
            // _FirstInput, so the names array needs at least _FirstInput + 16 entries.
            AdaptNamesInputs();
            //Punta il nome degli ingressi
            ShowInputsNumber();
        }
        /// <summary>
        /// Prende in input il testo della descrizione inserito e la salva
        /// </summary>
        internal void GetNewDescription()
        {
            // Tag is expected to be "I" followed by the absolute input index, as ChangeNameInput
            // sets it, and Remove(0, 1) drops the letter. Parse or index failures are swallowed
            // and only hide the panel.
            try
            {
                //Prende il numero dell'input da modificare
                int _NrInput = int.Parse(MyTestWindows.TextDescr.Tag.ToString().Remove(0, 1));
                //Prende la nuova descrizione
                string _TempDescr = MyTestWindows.TextDescr.Text.Trim();
                // Because of Trim, whitespace-only text also counts as empty, and the save flag
                // stays unset.
                if (_TempDescr == "") 
                {
                    //Se è vuoto non fa modifiche
                    MyTestWindows.InputFieldVisibility(Visibility.Hidden);
                    return;
                }
                else
                {
                    //Scrive nella variabile locale
                    _MyNamesInputs[_NrInput] = _TempDescr;
                    //Scrive nella variabile globale
                    MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalInputs[_NrInput] = _TempDescr;
                    //Aggiorna le informazioni sullo schermo
                    ShowInputsNumber();
                    //Attiva il salvataggio su file
                    MyTestWindows._SaveCfg = true;
                }
            }
            catch { }
            //Nasconde il pannello di input
            MyTestWindows.InputFieldVisibility(Visibility.Hidden);
        }
        /// <summary>
        /// Selezione del nome x cambiarlo
        /// </summary>
        /// <param name="_Lbl"></param>
        internal void ChangeNameInput(Label _Lbl)
        {
            // Below password level 1 only the password request appears and the edit panel is not
            // opened.
            if (MyTestWindows.PassWord.PassWordLevelOk < 1) { MyTestWindows.PassWordRequired(); return;}
            //Mostra la finestrella di input
            MyTestWindows.InputFieldVisibility(Visibility.Visible);
            //Prende il numero di label
            string _TempString = _Lbl.Name.Replace("LblInput", "");
            // The label name without "LblInput" is the position inside the visible window, and
            // adding _FirstInput makes it absolute. For example, LblInput3 with _FirstInput 32
            // edits index 35, shown as number 36. The panel is already visible, so the catch has
            // to hide it again.
            try
            {
                //Converte e aggiiunge il primo digit
                int _NrInput = int.Parse(_TempString) + _FirstInput;
                //Trasferisce le informazioni x modifica
                MyTestWindows.TextDescr.Tag = "I" + _NrInput.ToString();
                MyTestWindows.TextDescr.Text = _Lbl.Content.ToString();
                //Salva la label di appoggio
                _TempInput = _Lbl;
            }
            catch 
            {
                //Nasconde il pannello di input
                MyTestWindows.InputFieldVisibility(Visibility.Hidden);
            }
        }
        /// <summary>
        /// Modifica se mancanti il nome degli input
        /// </summary>
        private void AdaptNamesInputs()
        {
            for (int i = 0; i < _MyNamesInputs.Length; i++)
            {
                // Only null entries get a default, numbered from 1, so index 0 becomes "Input 1".
                if (_MyNamesInputs[i] == null) _MyNamesInputs[i] = "Input "+ (i + 1).ToString();
            }
        }
        /// <summary>
        /// Incrementa index x aumentare ingressi disponibili
        /// </summary>
        /// <param name="_IncIndex"></param>
        internal void SetNrInputs(int _IncIndex)
        {
            // Clamped to 0..240 so the 16-entry window never passes index 255. For example, 232 +
            // 16 = 248 becomes 240.
            _FirstInput = _FirstInput + _IncIndex;
            if (_FirstInput < 0) _FirstInput = 0;
            if (_FirstInput > 240) _FirstInput = 240;
            ShowInputsNumber();
        }
        /// <summary>
        /// Show inputs numbers
        /// </summary>
        private void ShowInputsNumber()
        {
            string[] _TmpString = new string[16];
            string[] _TmpInDig = new string[16];
            for (int i = 0; i < 16; i++)
            {
                // Displayed numbers are 1-based, so with _FirstInput 16 the labels read 17 to 32.
                _TmpString[i] = (_FirstInput + 1 + i).ToString();
                _TmpInDig[i] = _MyNamesInputs[_FirstInput + i];
            }
            MyTestWindows.MyCmdObj.DigitalNrInput = _TmpString;
            MyTestWindows.MyCmdObj.DigitalInputName = _TmpInDig;
        }
        /// <summary>
        /// Legge e aggiorna gli inputs sulla schermata
        /// </summary>
        internal void ReadInputs()
        {
            int _NrGroup1;
            int _NrGroup2 = 0;
            // Group g covers indexes 32*g to 32*g+31, so a 16-wide window touches at most two
            // groups. _FirstInput 20 needs groups 0 and 1 (36 / 32 = 1), while _FirstInput 0 needs
            // only group 0.
            int _GroupNrLower = _FirstInput / 32;
            int _GroupNrHiger = (_FirstInput + 16) / 32;
            //Read Lower Index
            _NrGroup1 = MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(_GroupNrLower);
            // -1 marks that the second group is not needed.
            if (_GroupNrHiger == _GroupNrLower) _GroupNrHiger = -1; 
            else
            {
                // Group 8 would start at index 256. It arises only for _FirstInput 240, and then
                // the first loop returns at index 256 before any second group is used.
                if (_GroupNrHiger < 8) _NrGroup2 = MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(_GroupNrHiger); 
            }
            int group1Start = 32 * _GroupNrLower;
            int _Bit = 1;
            //Aggiorna lo stato degli input
            //Prima serie di input
            
            for (int i = 0; i <= 32; i++)
            {
                // Bit i of the group value maps to state index 32*g + i, lowest bit first.
                if ((_NrGroup1 & _Bit) == _Bit) _ActuaInputs[group1Start] = true; else _ActuaInputs[group1Start] = false;
                _Bit = _Bit << 1;
                group1Start++;
                // Stops at the end of the 256-entry array, and the LEDs are still refreshed before
                // returning.
                if (group1Start == 256) { UpdateInputLeds(); return; }
                
            }
            //Sec serie di input
            if(_GroupNrHiger != -1)
            {
                group1Start = 32 * _GroupNrHiger;
                 _Bit = 1;
                for (int i = 0; i <= 32; i++)
                {
                    if ((_NrGroup2 & _Bit) == _Bit) _ActuaInputs[group1Start] = true; else _ActuaInputs[group1Start] = false; 
                    _Bit = _Bit << 1;
                    group1Start++;
                    if (group1Start == 256) { break; }
                }
            }
            UpdateInputLeds();
        }
        /// <summary>
        /// Update Inputs Leds
        /// </summary>
        private void UpdateInputLeds()
        {
            bool[] _TempLeds = new bool[16];
            // Because _FirstInput is at most 240, indexInput stays within 0..255.
            int indexInput = _FirstInput;
            for (int i = 0; i < 16; i++) _TempLeds[i] = _ActuaInputs[indexInput++];
            MyTestWindows.MyCmdObj.DigitalInputStatus = _TempLeds;
        }
    }

    /// <summary>
    /// Same windowed view as DigitalInputs, applied to 256 digital outputs, with _FirstOutputs as
    /// the absolute index of the first entry shown.
    /// </summary>
    public class DigitalOutputs
    {
        //Istanza della Finestra Prinicpale
        private UsTestIoWindow MyTestWindows;
        //Indice del primo Output visualizzato
        private int _FirstOutputs;
        //Arry con il nome degli output
        private string[] _MyNamesOutputs;
        //Variabile d'appoggio
        private Label _TempOutputs;
        //Array dello stato outputs
        private bool[] _ActuaOutputs = new bool[256];
        /// <summary>
        /// Costruttore principale. Prende in imput l'istanza della finestra principale.
        /// </summary>
        /// <param name="_MyTestWindows"></param>
        public DigitalOutputs(UsTestIoWindow _MyTestWindows)
        {
            MyTestWindows = _MyTestWindows;
            _FirstOutputs = 0;
            _MyNamesOutputs = new string[MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs.Length];
            MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs.CopyTo(_MyNamesOutputs, 0);
            AdaptNamesOutputs();
            //Punta il nome delle uscite
            ShowOutputsNumber();
        }
        /// <summary>
        /// Input una nuova descrizione
        /// </summary>
        internal void GetNewDescription()
        {
            try
            {
                //Prende il numero dell'output da modificare
                int _NrOutput = int.Parse(MyTestWindows.TextDescr.Tag.ToString().Remove(0,1));
                //Prende la nuova descrizione
                string _TempDescr = MyTestWindows.TextDescr.Text.Trim();
                if (_TempDescr == "") 
                {
                    //Se è vuoto non fa modifiche
                    MyTestWindows.InputFieldVisibility(Visibility.Hidden);
                    return;
                }
                else
                {
                    //Scrive nella variabile locale
                    _MyNamesOutputs[_NrOutput] = _TempDescr;
                    //Scrive nella variabile globale
                    MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs[_NrOutput] = _TempDescr;
                    //Aggiorna le informazioni sullo schermo
                    ShowOutputsNumber();
                    //Attiva il salvataggio su file
                    MyTestWindows._SaveCfg = true;
                }
            }
            catch { }
            //Nasconde il pannello di input
            MyTestWindows.InputFieldVisibility(Visibility.Hidden);
        }
        /// <summary>
        /// Inverte lo stato dell'output selezionato
        /// </summary>
        /// <param name="_Lbl"></param>
        internal void SetResOutput(Label _Lbl)
        {
            // Below password level 1 nothing is written.
            if (MyTestWindows.PassWord.PassWordLevelOk < 1) { MyTestWindows.PassWordRequired(); return;}
            //E' presente una password di sicurezza allora esegue
            //Prende il numero di label
            string _TempString = _Lbl.Name.Replace("LblOutput", "");
            try
            {
                //Converte e aggiiunge il primo digit
                int _NrOut = int.Parse(_TempString) + _FirstOutputs;
                //Scrive l'esatto valore opposto di quello attuale
                MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsInputOutput.WriteDigitalOutput(_NrOut, !_ActuaOutputs[_NrOut]);
            }
            catch { }
        }
        /// <summary>
        /// Selezione del nome x cambiarlo
        /// </summary>
        /// <param name="_Lbl"></param>
        internal void ChangeNameOutput(Label _Lbl)
        {
            if (MyTestWindows.PassWord.PassWordLevelOk < 1) { MyTestWindows.PassWordRequired(); return;}
            //Mostra la finestrella di input
            MyTestWindows.InputFieldVisibility(Visibility.Visible);
            //Prende il numero di label
            string _TempString = _Lbl.Name.Replace("LblOutput", "");
            try
            {
                //Converte e aggiiunge il primo digit
                int _NrOutput = int.Parse(_TempString) + _FirstOutputs;
                //Trasferisce le informazioni x modifica
                MyTestWindows.TextDescr.Tag = "O" + _NrOutput.ToString();
                MyTestWindows.TextDescr.Text = _Lbl.Content.ToString();
                //Salva la label di appoggio
                _TempOutputs = _Lbl;
            }
            catch
            {
                //Nasconde il pannello di input
                MyTestWindows.InputFieldVisibility(Visibility.Hidden);
            }
        }
        /// <summary>
        /// Modifica se mancanti il nome degli output
        /// </summary>
        private void AdaptNamesOutputs()
        {
            for (int i = 0; i < _MyNamesOutputs.Length; i++)
            {
                // Only null entries get a default, numbered from 1.
                if (_MyNamesOutputs[i] == null) _MyNamesOutputs[i] = "Output " + (i + 1).ToString();
            }
        }
        /// <summary>
        /// Incrementa index x aumentare uscite disponibili
        /// </summary>
        /// <param name="_IncIndex"></param>
        internal void SetNrOutputs(int _IncIndex)
        {
            // Clamped to 0..240 so the 16-entry window stays within 256 outputs.
            _FirstOutputs = _FirstOutputs + _IncIndex;
            if (_FirstOutputs < 0) _FirstOutputs = 0;
            if (_FirstOutputs > 240) _FirstOutputs = 240;
            ShowOutputsNumber();
        }
        /// <summary>
        /// Visualizza numeri e nomi degli output
        /// </summary>
        private void ShowOutputsNumber()
        {
            string[] _TmpString = new string[16];
            string[] _TmpOutput = new string[16];
            for (int i = 0; i < 16; i++)
            {
                _TmpString[i] = (_FirstOutputs + 1 + i).ToString();
                _TmpOutput[i] = _MyNamesOutputs[_FirstOutputs + i];
            }
            MyTestWindows.MyCmdObj.DigitalNrOutput = _TmpString;
            MyTestWindows.MyCmdObj.DigitalOutputName = _TmpOutput;
        }
        /// <summary>
        /// Legge gli outputs e li trasferisce in memoria
        /// </summary>
        internal void ReadOutputs()
        {
            int _NrGroup1;
            int _NrGroup2 = 0;
            // Outputs are read in 32-bit groups, and the window spans at most two of them. For
            // example, _FirstOutputs 20 needs groups 0 and 1.
            int _GroupNrLower = _FirstOutputs / 32;
            int _GroupNrHiger = (_FirstOutputs + 16) / 32;
            //Read Lower Index
            _NrGroup1 = MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalOutputs(_GroupNrLower);
            if (_GroupNrHiger == _GroupNrLower) _GroupNrHiger = -1;
            else
            {
                // Group 8 only arises for _FirstOutputs 240, where the first loop already ends at
                // index 256.
                if (_GroupNrHiger < 8) _NrGroup2 = MyTestWindows.MyTestIo.MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalOutputs(_GroupNrHiger);
            }
            int group1Start = 32 * _GroupNrLower;
            int _Bit = 1;
            //Aggiorna lo stato degli output
            //Prima serie di output

            for (int i = 0; i <= 32; i++)
            {
                if ((_NrGroup1 & _Bit) == _Bit) _ActuaOutputs[group1Start] = true; else _ActuaOutputs[group1Start] = false;
                _Bit = _Bit << 1;
                group1Start++;
                // Stops at the end of the 256-entry array, refreshing the LEDs first.
                if (group1Start == 256) { UpdateOutputLeds(); return; }

            }
            //Sec serie di output
            if (_GroupNrHiger != -1)
            {
                group1Start = 32 * _GroupNrHiger;
                _Bit = 1;
                for (int i = 0; i <= 32; i++)
                {
                    if ((_NrGroup2 & _Bit) == _Bit) _ActuaOutputs[group1Start] = true; else _ActuaOutputs[group1Start] = false;
                    _Bit = _Bit << 1;
                    group1Start++;
                    if (group1Start == 256) { break; }
                }
            }
            UpdateOutputLeds();
        }
        /// <summary>
        /// Update Outputs Leds
        /// </summary>
        private void UpdateOutputLeds()
        {
            bool[] _TempLeds = new bool[16];
            // Because _FirstOutputs is at most 240, the 16 reads stay within 0..255.
            int indexInput = _FirstOutputs;
            for (int i = 0; i < 16; i++) _TempLeds[i] = _ActuaOutputs[indexInput++];
            MyTestWindows.MyCmdObj.DigitalOutputStatus = _TempLeds;
        }
    }
}
