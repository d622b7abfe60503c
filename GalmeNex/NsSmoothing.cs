using System;

namespace GalmeNex
{
    /// <summary>
    /// Filtro di Smoothing
    /// </summary>    
    public class NsSmoothing
    {        
        /// <summary>
        /// When true, the next LenTratto call measures from OldAxesCount (the position before the
        /// buffer) instead of from the previous buffer entry.
        /// </summary>
        private bool PrimaLen;
        private Master MyMaster;

        //Variabili per STM
        private bool[] m_AxisSmoothEnable;
        private double[] m_AxisAlpha; 
        private double[] OldValOut;
        /// <summary>
        /// Fixed at three values: the two working-plane axes and the Z axis, in that order.
        /// </summary>
        private double[] OldAxesCount = new double[3];        
        private bool[] FirstTime;
        private double m_MinLenSeg;
        /// <summary>
        /// Inizializzazione Classe Smoothing
        /// </summary>
        /// <param name="My">Interfaccia verso Ns Master</param>
        internal NsSmoothing(Master My) {
            MyMaster = My;
            // All per-axis arrays are sized by Nassi, so axis indices run from 0 to Nassi-1.
            m_AxisSmoothEnable = new bool[MyMaster.GetLoadConfig.Nassi];
            m_AxisAlpha = new double[MyMaster.GetLoadConfig.Nassi];
            OldValOut       = new double[MyMaster.GetLoadConfig.Nassi];            
            FirstTime       = new bool[MyMaster.GetLoadConfig.Nassi];            
            InitSmoothVar();
        }

        //Questa variabile evita il continuo ricalcolo dei pezzi del file.
        /// <summary>
        /// Puntatore alla variabile del CPU che sto eseguendo
        /// </summary>
        private Vcpu.VarCp MyVar { get { return MyMaster.GetLink.MyCpu.VarCpu[0]; } }

        /// <summary>
        /// Funzione Ausiliaria che calcola la lunghezza , in unita',
        /// del pezzetto di curva asse tra due punti
        /// </summary>
        /// <param name="Idx">Indice Numero riga corrente</param>
        /// <returns>in unita' lunghezza pezzetto di curva asse</returns>
        private double LenTratto(int Idx)
        {
            // Length is measured in the working plane plus Z only, whatever axis is being
            // smoothed.
            int Axi = MyVar.PianoLav[0];
            int Axj = MyVar.PianoLav[1];            
            double Ecx, Ecy, Ecz;
            // Idx 0 has no previous entry, so it always measures from the position saved by
            // PerformingSmoothing.
            if (PrimaLen || Idx == 0)
            {
                PrimaLen = false;                         
                Ecx = Math.Abs(MyVar.LhK[0].AxisCounter[Axi] - OldAxesCount[0]);
                Ecy = Math.Abs(MyVar.LhK[0].AxisCounter[Axj] - OldAxesCount[1]);
                Ecz = 0;
                // Z is included only when the counters hold more than two axes; otherwise the
                // length is planar.
                if (MyVar.LhK[0].AxisCounter.Length > 2)
                {
                    int Axk = MyMaster.GetLink.MyCpu.GetAsseZ;
                    Ecz = Math.Abs(MyVar.LhK[0].AxisCounter[Axk] - OldAxesCount[2]);
                }                
            }
            else
            {                                
                Ecx = Math.Abs(MyVar.LhK[Idx].AxisCounter[Axi] - MyVar.LhK[Idx - 1].AxisCounter[Axi]);
                Ecy = Math.Abs(MyVar.LhK[Idx].AxisCounter[Axj] - MyVar.LhK[Idx - 1].AxisCounter[Axj]);
                Ecz = 0;
                if (MyVar.LhK[0].AxisCounter.Length > 2)
                {                    
                    int Axk = MyMaster.GetLink.MyCpu.GetAsseZ;
                    Ecz = Math.Abs(MyVar.LhK[Idx].AxisCounter[Axk] - MyVar.LhK[Idx - 1].AxisCounter[Axk]);
                }                
            }
            // Euclidean length, e.g. deltas 3, 4 and 0 give 5.
            double Len = Math.Sqrt(Ecx * Ecx + Ecy * Ecy + Ecz * Ecz);
            return Len;
        }
        
        /// <summary>
        /// Disabilita per tutti gli assi lo Smoothing
        /// </summary>
        private void DisableAllAxes() {
            for (int x = 0; x < m_AxisSmoothEnable.Length; x++)            
                m_AxisSmoothEnable[x] = false;            
        }

        /// <summary>
        /// Inizializza tutte le funzioni e variabile di Smoothing
        /// </summary>
        private void InitSmoothVar()
        {            
            PrimaLen = true;
            DisableAllFirstTime();
            DisableAllAxes();
            for (int i = 0; i < FirstTime.Length; i++)
                m_AxisAlpha[i] = 0.7;
            // With MaxValue no segment is ever long enough to reset the filter, so every G1 entry
            // is smoothed.
            m_MinLenSeg = Double.MaxValue;
        }
        
        /// <summary>
        /// Disabilita tutti gli assi per la prima rampa
        /// </summary>
        private void DisableAllFirstTime() {
            for (int x = 0; x < FirstTime.Length; x++) FirstTime[x] = true;
        }
        
        /// <summary>
        /// Funzione di filtraggio Smoothing
        /// </summary>
        internal void PerformingSmoothing()
        {            
            PrimaLen = true;
            int Axi = MyVar.PianoLav[0];
            int Axj = MyVar.PianoLav[1];
            OldAxesCount[0] = MyVar.LastCounter.AxisCounter[Axi];
            OldAxesCount[1] = MyVar.LastCounter.AxisCounter[Axj];
            if (MyVar.LhK[0].AxisCounter.Length > 2)
            {                
                int Axk = MyMaster.GetLink.MyCpu.GetAsseZ;
                OldAxesCount[2] = MyVar.LastCounter.AxisCounter[Axk];
            }
            else OldAxesCount[2] = 0;            
            // Fewer than two entries are left unsmoothed, but the start position above is still
            // captured.
            if (MyVar.LhK.Count < 2) return;
            for (int i = 0; i < MyVar.LhK.Count; i++)
            {
                // The flag is read once per entry and restored before each axis. Otherwise the
                // first smoothed axis marks the entry as analysed, and the later axes would skip
                // it.
                bool Analizzata = MyVar.LhK[i].SmoothAnalize;
                for (int Naxis = 0; Naxis < MyMaster.GetLoadConfig.Nassi; Naxis++)
                    if (m_AxisSmoothEnable[Naxis]) { MyVar.LhK[i].SmoothAnalize = Analizzata; SmoothAxis(Naxis,i); }
            }
        }

        private void SmoothAxis(int Naxis,int Idx)
        {
            if (!m_AxisSmoothEnable[Naxis]) return;
            double NewValOut;
            // Any block that is not G1 breaks the chain, so the next G1 entry seeds the filter
            // from its own value.
            if (MyVar.LhK[Idx].m_CodeG != 1)
            {                
                FirstTime[Naxis] = true;
                return;
            }
            // Entries that were already smoothed are not filtered again. Their stored value only
            // reseeds the filter, so running the pass again does not smooth twice.
            if (MyVar.LhK[Idx].SmoothAnalize) {
                if (MyVar.LhK[Idx].m_CodeG == 1)
                    OldValOut[Naxis] = MyVar.LhK[Idx].AxisCounter[Naxis];
                return;
            }
            // The first sample seeds the filter with itself, so its output equals its input.
            if (FirstTime[Naxis])
            {                
                FirstTime[Naxis] = false;
                OldValOut[Naxis] = MyVar.LhK[Idx].AxisCounter[Naxis];                
            }
            // A segment longer than the minimum length restarts the filter and is left unchanged.
            if (LenTratto(Idx) > m_MinLenSeg)
            {
                FirstTime[Naxis] = true;
                return;
            }                        
            // Exponential filter, e.g. previous output 10, input 20 and alpha 0.7 give 10*0.3 +
            // 20*0.7 = 17. Alpha 1 leaves the input unchanged.
            NewValOut = OldValOut[Naxis] * (1.0 - m_AxisAlpha[Naxis]) + MyVar.LhK[Idx].AxisCounter[Naxis] * m_AxisAlpha[Naxis];            
            OldValOut[Naxis] = NewValOut;            
            MyVar.LhK[Idx].AxisCounter[Naxis] = NewValOut;            
            MyVar.LhK[Idx].SmoothAnalize = true;            
        }

        /// <summary>
        /// Inizializzazione  Filtro di Smoothing
        /// </summary>
        internal void InitSmoothing() {            
            // Alpha values and the minimum length are kept; only the enables and the first-sample
            // state are reset.
            DisableAllFirstTime();            
            DisableAllAxes();
        }

        /// <summary>
        /// Disabilita la lunghezza minima del segmento.
        /// Quelli piu' corti di quella indicata vanno smoothati.
        /// </summary>
        private void DisableMinLenSeg(){m_MinLenSeg = Double.MaxValue;}

        /// <summary>
        /// Limita Asse al numero assi totale
        /// </summary>
        /// <param name="Naxis">numero asse da limitare</param>
        /// <returns>Asse Limitato</returns>
        private int LimitNaxis(int Naxis)
        {
            // Out-of-range indices are clamped to the first or last axis instead of throwing.
            if (Naxis < 0) Naxis = 0;
            if (Naxis > MyMaster.GetLoadConfig.Nassi - 1) Naxis = MyMaster.GetLoadConfig.Nassi - 1;
            return Naxis;
        }

        /// <summary>
        /// Abilita/Disabilita lo smoothing per un determinato asse
        /// </summary>
        /// <param name="Naxis">Asse - inizia da 0</param>
        /// <param name="Stato">Vero Falso</param>
        internal void SetAxisSmoothEnable(int Naxis,bool Stato) 
        {
            m_AxisSmoothEnable[LimitNaxis(Naxis)] = Stato;
            // Disabling resets seeding, so a later enable starts from the current value instead of
            // a stale output.
            if (!Stato) FirstTime[LimitNaxis(Naxis)] = true;
        }
        
        /// <summary>
        /// Ritorna se l'asse e' abilitato oppure no
        /// </summary>
        /// <param name="Naxis">Numero Asse - Inizia da 0</param>
        /// <returns>Vero Falso</returns>
        internal bool GetAxisSmoothEnable(int Naxis) {
            return m_AxisSmoothEnable[LimitNaxis(Naxis)];
        }
        
        /// <summary>
        /// Setto il valore della variabile alpha
        /// </summary>
        /// <param name="Naxis">Numero Asse - Inizia da 0</param>
        /// <param name="Alpha">Valore Alpha</param>
        internal void SetAxisAlpha(int Naxis, double Alpha)
        {
            // Clamped to 0..1. At 0 the output stays at the seed value; at 1 it follows the input.
            if (Alpha < 0.0) Alpha = 0.0;
            if (Alpha > 1.0) Alpha = 1.0;
            m_AxisAlpha[LimitNaxis(Naxis)] = Alpha;
        }

        /// <summary>
        /// Ritorna il valore alpha
        /// </summary>
        /// <param name="Naxis">Numero Asse - Inizia da 0</param>
        /// <returns>Valore Alpha</returns>
        internal double GetAxisAlpha(int Naxis)
        {
            return m_AxisAlpha[LimitNaxis(Naxis)];
        }

        /// <summary>
        /// Setto la lunghezza minima dei segmenti.
        /// Quelli piu' corti di quella indicata vanno smoothati.
        /// </summary>
        internal void SetMinLenSeg(double MinLen) {
            // A negative length becomes 0.0001. Zero is stored as given, so any segment with a
            // positive length then resets the filter.
            if (MinLen < 0) MinLen = 0.0001;
            m_MinLenSeg = MinLen;
        }
        
        /// <summary>
        /// Ritorna la lunghezza minima del segmento.
        /// Quelli piu' corti di quella indicata vanno smoothati.
        /// </summary>
        /// <returns>Valore Minimo Lunghezza Segmento da Smoothare</returns>
        internal double GetMinLenSeg() { return m_MinLenSeg; }

    }

    
    
}
