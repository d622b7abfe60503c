using System;
using System.Globalization;
using GalmeNex;
namespace MelleTia
{
    /// <summary>
    /// Quote event
    /// </summary>
    public class QuoteArgs : System.EventArgs
    {
        private int[] value; //Indication
        private int[] realvalue; //Real value
        private int mask; //Mask for show
        private int[] ndecimal;  //Quote decimal 
        private int[] nunita; // Number Integer;
        private int[] quotaerr;
        private bool visuazeri;

        private string Temp1;
        private string Temp2;

        /// <summary>
        /// The first constructor sets Resolution and the second sets it to -1. GetFormat uses this
        /// value to choose the division path or the digit-shifting path.
        /// </summary>
        private int Resolution;
        private int Ndecimal;
        private NumberFormatInfo NewProvider = new NumberFormatInfo();

        /// <summary>
        /// New Format
        /// </summary>
        /// <param name="_Realvalue">Value quote</param>
        /// <param name="_Value">Value indicate</param>
        /// <param name="_Mask">Mask quote</param>
        /// <param name="_Resolution">Resolution in um or thousandths mm</param>
        /// <param name="_Qerr">Space error</param>
        /// <param name="_Ndecimal">Decimal</param>
        public QuoteArgs(System.Int32[] _Realvalue, System.Int32[] _Value, int _Mask, int _Resolution,System.Int32[]  _Qerr,int _Ndecimal)
        {
            // The arrays are stored as passed, not copied.
            this.value = _Value; //Indication
            this.realvalue = _Realvalue; //Real value
            this.mask = _Mask; //Mask for show
            this.Resolution = _Resolution;
            this.quotaerr = _Qerr;
            // This constructor leaves ndecimal and nunita null. A Resolution of -1 passed here
            // would send GetFormat down the digit-shifting path, which throws.
            this.Ndecimal = _Ndecimal;
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";
        }


        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="new">Value Real</param>
        /// <param name="new">Value indication</param>
        /// <param name="new">Mask</param>
        /// <param name="new">Decimals</param>
        /// <param name="new">Numbers integer for unit</param>
        /// <param name="new">Zero visualization </param>
        /// <param name="new">Space error</param>
        public QuoteArgs(System.Int32[] realvalue, System.Int32[] value, int mask, int[] ndecimal, System.Int32[] nunita, bool visuazeri, System.Int32[] qerr) 
        {
            this.value = value; //Indication
            this.realvalue = realvalue; //Real value
            this.mask = mask; //Mask for show
            this.ndecimal = ndecimal; //Numer decimal
            this.nunita = nunita; //Numer integer 
            this.visuazeri = visuazeri;
            this.quotaerr = qerr; //White space error quote
            Resolution = -1;
        }

        /// <summary>
        /// Get Error margin quote
        /// </summary>
        public System.Int32[] SpaceError
        {
            get { return this.quotaerr; }
        }

        /// <summary>
        /// Get Valore indicazione quote
        /// </summary>
        public System.Int32[] Value
        {
            get { return this.value;  }
        }

        /// <summary>
        /// Get valore immediato indicazione quote
        /// </summary>
        public System.Int32[] RealValue
        {
            get { return this.realvalue; }
        }

        /// <summary>
        /// Get mask visualizzazione
        /// </summary>
        public int Mask
        {
            get { return this.mask; }
        }


        /// <summary>
        /// Divides each raw value by Resolution and prints exactly Ndecimal decimals with "." as
        /// separator. For example, 12345 with Resolution 1000 and Ndecimal 3 gives "12.345", and
        /// -1500 with Ndecimal 2 gives "-1.50". Resolution must be nonzero.
        /// </summary>
        private string[] NewGetFormat(System.Int32[] _Value)
        {
            double[] temp = new double[_Value.Length];
            string[] res = new string[_Value.Length];
            
            for (int i = 0; i < _Value.Length; i++)
            {
                // The value is copied to a double first so the division keeps the fraction.
                temp[i] = _Value[i];
                temp[i] = temp[i] / Resolution;
                string Mask = "0.";
                for (int j = 0; j < Ndecimal; j++)
                {
                    Mask += "0";
                }
                 res[i] = temp[i].ToString(Mask,NewProvider);
            }

            return res;
        }

        /// <summary>
        /// Formatta in  stringa il valore eseguendo anche lo shift decimale
        /// </summary>
        /// <param name="value">Valore da formattare</param>
        /// <returns></returns>
        private string[] GetFormat(System.Int32[] value)
        {
            // Works on the digits of the absolute value, puts a "." ndecimal places from the
            // right, and re-adds the sign last. ndecimal and nunita are read per axis at index i.
            if (Resolution != -1) return NewGetFormat(value);
                
            string[] temp = new string[value.Length];

            for (int i=0;i<value.Length;i++)
            {
                temp[i] = value[i].ToString();
                // The sign is stripped so that the length counts digits only.
                if (value[i] < 0) temp[i] = temp[i].Replace("-", "");
                if (temp[i].Length >= ndecimal[i])
                {
                    Temp1 = "";
                    // For example, 12345 with ndecimal 3 becomes "12.345".
                    temp[i] = temp[i].Insert(temp[i].Length - ndecimal[i], ".");
                    if (!visuazeri)
                    {
                        if (value[i] < 0) temp[i] = "-" + temp[i];
                        continue;
                    }
                    // The length still counts the ".", and the +1 cancels it, so this pads the
                    // integer part to nunita digits. "12.345" with nunita 4 becomes "0012.345".
                    for (int j = 0; j < nunita[i] - (temp[i].Length - ndecimal[i]) + 1; j++)
                    {
                        Temp1 += "0";
                    }
                    if (value[i] < 0) temp[i] = "-" + Temp1 + temp[i];
                    else temp[i] = Temp1 + temp[i];
                }
                else
                {
                    // Fewer digits than decimals: 5 with ndecimal 3 becomes ".005". With zeros
                    // shown and nunita 2 it becomes "00.005".
                    Temp1 = ".";
                    Temp2 = "";
                    for (int j = 0; j < ndecimal[i] - temp[i].Length; j++)
                    {
                        Temp1 += "0";
                    }
                    if (!visuazeri)
                    {
                        if (value[i] < 0)
                            temp[i] = "-" + Temp1 + temp[i];
                        else
                            temp[i] = Temp1 + temp[i];
                        continue;
                    }
                    for (int j = 0; j < nunita[i]; j++)
                    {
                        Temp2 += "0";
                    }
                    if (value[i] < 0)
                        temp[i] = "-" + Temp2 + Temp1 + temp[i];
                    else
                        temp[i] = Temp2 + Temp1 + temp[i];
                }
            }
            return temp;
        }

        /// <summary>
        /// Valore visualizzazione
        /// </summary>
        public string[] Format
        {
            get { return this.GetFormat(this.value); }
        }

        /// <summary>
        /// Valore immediato visualizzazione
        /// </summary>
        public string[] FormatRealValue
        {
            get { return this.GetFormat(this.realvalue); }
        }

        /// <summary>
        /// Valore quota errore di spazio visualizzazione
        /// </summary>
        public string[] FormatSpaceErr
        {
            get { return this.GetFormat(this.quotaerr); }
        }
    }
    /// <summary>
    /// Evento Generico
    /// </summary>
    public class UserGeneric : EventArgs
    {
        private int[] value;
        private int mask;

        /// <summary>
        /// Evento generico
        /// </summary>
        /// <param name="new">Value array</param>
        /// <param name="new">Mask for show</param>
        public UserGeneric(int[] value, int mask)
        {
            this.value = value;
            this.mask = mask;
        }

        /// <summary>
        /// Get array value
        /// </summary>
        public int[] Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Mask for show
        /// </summary>
        public int Mask
        {
            get { return this.mask; }
        }
    }
    /// <summary>
    /// Evento Zeri
    /// </summary>
    public class ZeriArgs : EventArgs
    {
        private int value; 
        private int index; 
        private int ndecimal; 
        private int nunita; 
        private bool visuazeri;
        
        private string Temp;
        private string Temp1;
        private string Temp2;

        /// <summary>
        /// Formatta quote in visualizzazione
        /// </summary>
        /// <param name="new">Valore da formattare</param>
        /// <param name="new">Indice asse</param>
        /// <param name="new">Decimali</param>
        /// <param name="new">Numeri Interi</param>
        /// <param name="new">Visualizza Zeri</param>
        public ZeriArgs(int value, int index, int ndecimal, int nunita, bool visuazeri)
        {
            this.value = value; 
            this.index = index; 
            this.ndecimal = ndecimal; 
            this.nunita = nunita; 
            this.visuazeri = visuazeri;
        }

        /// <summary>
        /// Get Valore corrente
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Get Indice asse corrente
        /// </summary>
        public int Index
        {
            get { return this.index; }
        }


        /// <summary>
        /// Formatta in  stringa il valore eseguendo anche lo shift decimale
        /// </summary>
        /// <param name="value">Valore da formattare</param>
        /// <returns></returns>
        private string GetFormat(int value)
        {
            Temp = value.ToString();
            // Swapping "-" for a space and trimming removes the sign.
            if (value < 0) Temp = Temp.Replace("-", " ").Trim();
            if (Temp.Length >= ndecimal)
            {
                Temp1 = "";
                Temp = Temp.Insert(Temp.Length - ndecimal, ".");
                 if (!visuazeri)
                 {
                    if (value < 0) Temp = "-" + Temp; 
                    return Temp;
                 }
                 // The +1 cancels the "." counted in the length. 12345 with ndecimal 3 and nunita
                 // 4 gives "0012.345".
                 for (int i=0;i < this.nunita - (Temp.Length - ndecimal) + 1; i++)
                 Temp1 += "0";

                 if (value < 0)
                     Temp = "-" + Temp1 + Temp;
                 else 
                     Temp = Temp1 + Temp;

             }
             else
             {
                 Temp1 = ".";
                 Temp2 = "";

                 for (int i = 0; i < ndecimal - Temp.Length; i++)
                 {
                     Temp1 += "0";
                 }
                 if (!visuazeri)
                 {
                     if (value < 0)
                         Temp = "-" + Temp1 + Temp;
                     else
                         Temp = Temp1 + Temp;
                     return Temp;
                 }

                for (int i = 0; i < nunita; i++)
                {
                    Temp2 += "0";
                }
               
                if (value < 0)
                    Temp = "-" + Temp2 + Temp1 + Temp;
                else
                    Temp = Temp2 + Temp1 + Temp;
             }


            return Temp;
        }

        /// <summary>
        /// Get Valore formattato in stringa
        /// </summary>
        public string Format
        {
            get { return this.GetFormat(this.value); }
        }
    }
    /// <summary>
    /// Evento generico
    /// </summary>
    public class GenArgs : EventArgs
    {
        private int value;
        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="new">Valore associato all'argomento evento</param>
        public GenArgs(int value)
        {
            this.value = value;
        }

        /// <summary>
        /// Valore dell'argomento evento
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }
    }
    /// <summary>
    /// Evento Bool
    /// </summary>
    public class BoolArgs : EventArgs
    {
        private bool value;

        /// <summary>
        /// Evento usato per passare valori booleani dal CnNs (0 false)
        /// </summary>
        /// <param name="new">Valore int 0=false</param>
        public BoolArgs(int value)
        {
            // Any nonzero value, negative ones included, reads as true. ErrorArgs, PauseArgs and
            // HEArgs follow the same rule.
            if (value != 0) this.value = true;
            else this.value = false;
        }

        /// <summary>
        /// Valore booleano letto
        /// </summary>
        public bool Value
        {
            get { return this.value; }
        }
    }
    /// <summary>
    /// Evento Chiusura Com
    /// </summary>
    public class CloseComArgs : EventArgs
    {
        /// <summary>
        /// Evento usato durante la chiusura del link seriale segnala l'inter
        /// </summary>
        public CloseComArgs()
        {}
    }
    /// <summary>
    /// Stato errore evento
    /// </summary>
    public class ErrorArgs : EventArgs
    {
        private bool value;

        /// <summary>
        /// Evento usato per passare valori booleani dal CnNs (0 false)
        /// </summary>
        /// <param name="new">Valore int 0=false</param>
        public ErrorArgs(int value)
        {
            if (value != 0) this.value = true;
            else this.value = false;
        }

        /// <summary>
        /// Valore booleano letto
        /// </summary>
        public bool Value
        {
            get { return this.value; }
        }
    }
    /// <summary>
    /// Evento VPSET
    /// </summary>
    public class VperArgs : EventArgs
    {
        private int value;
        private int max;
        private double V1;
        private double V2;

        /// <summary>
        /// Evento Vper
        /// </summary>
        /// <param name="new">Valore corrente</param>
        /// <param name="new">Valore 100%</param>
        public VperArgs(int value, int max)
        {
            this.value = value;
            this.max = max;
        }

        /// <summary>
        /// value Vper
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Get percento valore
        /// </summary>
        public double PercValue
        {
            get 
            {
                // For example, value 750 with max 1000 gives 75. Math.Round on the decimal rounds
                // half to even at 2 places. If max is 0 the double result is infinite or NaN, and
                // the cast to decimal throws OverflowException.
                V1 = this.value; V2 = this.max;
                V1 = (V1 / V2) * 100;
                return (double)Math.Round((decimal)V1, 2);
            }
        }
    }
    /// <summary>
    /// Evento sospensione esecuzione Pause
    /// </summary>
    public class PauseArgs : EventArgs
    {
        private bool value;
        private int codepause;
        private int linea;

        /// <summary>
        /// Incapsulamento Arg Pause
        /// </summary>
        /// <param name="value">Stato pause</param>
        /// <param name="code">Codice di motivo Pause</param>
        /// <param name="linea">Linea Pause</param>
        public PauseArgs(int value, int code,int linea)
        {
            if (value != 0) this.value = true;
            else this.value = false;
            this.codepause = code;
            this.linea = linea;
        }

        /// <summary>
        /// Get State Run
        /// </summary>
        public bool Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Get Code Pause state
        /// </summary>
        public int CodePause
        {
            get {
                // When not paused, both CodePause and Nlinea report 0 whatever was passed in.
                if (!this.Value) return 0;
                return this.codepause; }
        }

        /// <summary>
        /// Get line for Optional Stop
        /// </summary>
        public int Nlinea
        {
            get {
                if (!this.Value) return 0;
                return this.linea; }
        }
    }
    /// <summary>
    /// Evento Errore in Timer Scanner
    /// </summary>
    public class TimerScannerArgs : EventArgs
    {
        private Exception se;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="new">Eccezione</param>
        public TimerScannerArgs(Exception se)
        {
            this.se = se;
        }

        /// <summary>
        /// Eccezione in Timer Scanner
        /// </summary>
        public Exception ErrorException
        {
            get { return this.se; }
        }
    }
    /// <summary>
    /// Error home axis
    /// </summary>
    public class HEArgs : EventArgs
    {
        private bool value;
        private int index;
        private string nomeaxis;

        /// <summary>
        /// Error home axis
        /// </summary>
        /// <param name="new">Error state</param>
        /// <param name="new">Error index</param>
        /// <param name="new">Error axis name</param>
        public HEArgs(int value, int index, string nomeaxis)
        {
            if (value != 0) this.value = true;
            else this.value = false;
            this.index = index;
            this.nomeaxis = nomeaxis;
        }

        /// <summary>
        /// Error state
        /// </summary>
        public bool Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Get axis index error
        /// </summary>
        public int IndexAxis
        {
            get { return this.index; }
        }

        /// <summary>
        /// Get axis name error
        /// </summary>
        public string NomeAxis
        {
            get { return this.nomeaxis; }
        }
    }
    /// <summary>
    /// Eent Feed
    /// </summary>
    public class FeedArgs : EventArgs
    {
        private int value;
        private int max;
        private int ndecimal;
        private int nunita;
        private string Temp;
        private string Temp1;
        private string Temp2;
        private double V1, V2;
        private bool visuazeri;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="new">value</param>
        /// <param name="new">Decimal number</param>
        /// <param name="new">Number unit</param>
        /// <param name="new">Max feed</param>
        /// <param name="new">Visuazaron</param>
        public FeedArgs(int value, int ndecimal,int nunita,int max,bool visuazeri)
        {
            this.value = value;
            this.ndecimal = ndecimal;
            this.nunita = nunita;
            this.max = max;
            this.visuazeri = visuazeri;
        }

        /// <summary>
        /// Get current value in unit
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Format unit current value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetFormat(int value)
        {
            // The sign is not handled separately here. 1500 with ndecimal 1 gives "150.0", and
            // with zeros shown and nunita 4 it gives "0150.0".
            Temp = value.ToString();
            if (Temp.Length >= ndecimal)
            {
                Temp1 = "";
                Temp = Temp.Insert(Temp.Length - ndecimal, ".");
                if (!visuazeri) return Temp;
                // The +1 cancels the "." counted in the length, as in ZeriArgs.
                for (int i = 0; i < this.nunita - (Temp.Length - ndecimal) + 1; i++)
                    Temp1 += "0";
                Temp = Temp1 + Temp;
            }
            else
            {
                Temp1 = ".";
                Temp2 = "";

                for (int i = 0; i < ndecimal - Temp.Length; i++)
                {
                    Temp1 += "0";
                }
                if (!visuazeri) return Temp1 + Temp;
                for (int i = 0; i < nunita; i++)
                {
                    Temp2 += "0";
                }
                Temp = Temp2 + Temp1 + Temp;
            }
            return Temp;
        }

        /// <summary>
        /// Get format current value
        /// </summary>
        public string Format
        {
            get { return this.GetFormat(this.value); }
        }

        /// <summary>
        /// Get percento current value
        /// </summary>
        public double PercValue
        {
            get
            {
                // Uses the same calculation as VperArgs.PercValue, so max must be nonzero.
                V1 = this.value; V2 = this.max;
                V1 = (V1 / V2) * 100;
                return (double)Math.Round((decimal)V1, 2);
            }
        }
    }
    /// <summary>
    /// Evento Digitali input
    /// </summary>
    public class DigitalInputArgs : EventArgs
    {
        private int[] m_DigInput;
        private bool[] m_DigitalStato;

        /// <summary>
        /// Incapsulamento ingressi digitali
        /// </summary>
        /// <param name="DigInput">Array Ingressi digitali</param>
        /// <param name="DigitalStato">Array status digitali</param>
        public DigitalInputArgs(int[] DigInput, bool[] DigitalStato) 
        { m_DigInput = DigInput; m_DigitalStato = DigitalStato; }
        /// <summary>
        /// Get array ingressi digitali
        /// </summary>
        public int[]  DigitalInput
        {
            get { return m_DigInput; }
        }
        /// <summary>
        /// Get array stato digitali
        /// </summary>
        public bool[] DigitalStato
        {
            get { return m_DigitalStato; }
        }
    }
    /// <summary>
    /// Evento PianoSet
    /// </summary>
    public class PianoArgs : EventArgs
    {
        private int value; //Valore letto differito
        private int Hi;
        private int Lo;
        private string[] nomiassi;
        /// <summary>
        /// The same array instance is refilled and returned on every PianoSet get.
        /// </summary>
        private string[] pianoset = new string[2];
        
        /// <summary>
        /// Evento piano set
        /// </summary>
        /// <param name="new">Valore incapsulato</param>
        /// <param name="new">Nomi Assi definiti</param>
        public PianoArgs(int value, string[] nomiassi)
        {
            this.value = value; this.nomiassi = nomiassi;
        }

        /// <summary>
        /// Valore letto da CN 
        /// </summary>
        public int Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Stringhe risultanti da piano set 0 per xy - 1 per zy
        /// </summary>
        public string[] PianoSet
        {
            get {
                // The low 16 bits give the first axis index and the high 16 bits the second.
                // 0x00020001 gives nomiassi[1] and nomiassi[2]. An index above 8 shows "ERROR", so
                // nomiassi must cover every index up to 8 that can occur.
                Lo = (value & 0xffff); Hi = (value >> 16);
                if (Lo > 8) pianoset[0] = "ERROR"; 
                else pianoset[0] = nomiassi[Lo];
                if (Hi > 8) pianoset[1] = "ERROR";
                else pianoset[1] = nomiassi[Hi];
                return pianoset;
            }
        }
    }
    /// <summary>
    /// Evento TxBlock
    /// </summary>
    public class TxBlock : EventArgs
    {
        private int partial;
        private int total;
        private double a;
        private double b;
        private double time;

        /// <summary>
        /// Evento su percentuale trasmissione in corso
        /// </summary>
        /// <param name="new">Totali da trasmettere</param>
        /// <param name="new">Parziali trasmessi</param>
        /// <param name="new">Tempo uso rete in mSec</param>
        public TxBlock(int total,int partial,double time)
        {
            this.partial = partial;
            this.total = total;
            this.time = time;
        }

        /// <summary>
        /// Ritorna percentuale trasmissione
        /// </summary>
        public int PercentTx
        {
            get { 
                   a = partial;  b = total;
                   // The cast truncates: 1 of 3 gives 33, not 33.33. total must be nonzero.
                   a = a / b * 100;
                   return (int)a;
            }
        }

        /// <summary>
        /// Tempo use rete in micro secondi
        /// </summary>
        public double TotalTimeMs
        {
            get { return time; }
        }

        /// <summary>
        /// Parziali trasmessi
        /// </summary>
        public int PartialTx
        {
            get { return partial; }
        }

        /// <summary>
        /// Totali trasmessi
        /// </summary>
        public int TotalBytes
        {
            get { return total; }
        }
    }
    /// <summary>
    /// Tempi di scansione
    /// </summary>
    public class TimeScan
    {
        private double m_MaxTime;
        private double m_MinTime;
        private double m_ActTime;
        private double m_MediaTime;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="maxtime">Max value</param>
        /// <param name="actime">Value act</param>
        /// <param name="mediatime">Media value</param>
        public TimeScan(double maxtime,double actime,double mediatime,double mintime)
        {
            m_MaxTime = maxtime; m_ActTime = actime; m_MediaTime = mediatime;
            m_MinTime = mintime;
        }

        /// <summary>
        /// Valore scansione Massimo
        /// </summary>
        public double MaxTime
        {
            get { return m_MaxTime; }
        }
        /// <summary>
        /// Valore scansione Minimo
        /// </summary>
        public double MinTime
        {
            get { return m_MinTime; }
        }

        /// <summary>
        /// Valore scansione corrente
        /// </summary>
        public double AcTime
        {
            get { return m_ActTime; }
        }
        /// <summary>
        /// Media scansione
        /// </summary>
        public double MediaTime
        {
            get { return m_MediaTime; }
        }
    }
}
