namespace GalmeNex
{
    /// <summary>
    /// Apart from Stop, a new instance holds only zeros, false and a null array.
    /// </summary>
    public class Axisc                  //Struttura dati del percorso
    {
        /// <summary>
        /// Not allocated by the constructor, so it stays null until assigned and indexing it before
        /// then throws.
        /// </summary>
        public double[] AxisCounter;     // Contatore percorso corrente

        public double m_Count_I;        // Rapporto (1/A) percorso corrente      
        public double m_Count_J;        //                 (1/V)
        public double m_Count_R;        //                 (A/V)
        public int m_CodeG;             // Codice G corrente per la gestione dello SCARTO
        public int Vel;                 // Velocita G01 corrente
        public int RealVel;            // Limitazione della velocita' rispetto a VEL per la simulazione
        public bool LongWay;            // Serve a riconoscimento valore G02/G03
        public int Nlinea;              // Numero di linea del percorso corrente
        public bool IsScarto;           //Serve per stampare nel file info_file: true-analisi per scarto  false-analisi per simulazione
        public double SpaceFrena;

        //Information
        public bool AfcFerma;
        public bool AfcAnalize;
        public bool DecAnalize;
        public bool SmoothAnalize;
        public bool ForceG65;
        public bool NurbsAnalize;

        //memorizzo anche velocità reali e velocità avanzamento
        public int RealActVel;
        public int Vef;

        public ushort Stop;

        public int SubNline;           

        //Costruttore Struttura dati percorso neutro
        public Axisc()
        {
            // Stop starts at 255, the top of the byte range, rather than the zero every other
            // numeric field keeps.
            Stop = 255;

            SubNline = 0;

        }

    };

}
