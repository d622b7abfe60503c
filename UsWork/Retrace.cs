using System.Windows;

namespace UsWork
{
    /// <summary>
    /// Classe per la gestione del Retrace mode
    /// </summary>
	public class UsRetraceCs
    {
        /// <summary>
        /// This class holds no retrace state. Every member forwards to MyIsoNs.Retrace, so line
        /// numbers and jog state live there.
        /// </summary>
        private IsoUs MyIsoUs;
        public UsRetraceCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Metodo che inizializza i dati di  Retrace
        /// </summary>
        public void InitRetrace()
        {
            MyIsoUs.MyIsoNs.Retrace.InitRetrace();

        }


        /// <summary>
        /// Metodo per posizionare in corrispondenza della linea di cad selezionata
        /// </summary>
        /// <param name="Nline">numero di linea  [1-?]</param>
        public void GoLine(int Nline)
        {
            // Nline is passed on without a range check. The documented range starts at 1, not 0.
            MyIsoUs.MyIsoNs.Retrace.GoLine(Nline);
        }


        /// <summary>
        /// The out parameters come before Nline, unlike GoLine, so keep this order when calling or
        /// forwarding.
        /// </summary>
        public bool GetPosAxisAtLine(out int PosX, out int Posy, int Nline)
        {
            return MyIsoUs.MyIsoNs.Retrace.GetPosAxisAtLine(out PosX, out Posy, Nline);
        }

        /// <summary>
        /// Metodo per andare su di una linea di cad
        /// </summary>
        public void JogUp()
        {
            MyIsoUs.MyIsoNs.Retrace.JogUp();
        }

        /// <summary>
        /// Metodo per andare giù di una linea di cad
        /// </summary>
        public void JogDown()
        {
            MyIsoUs.MyIsoNs.Retrace.JogDown();
        }


        public void StopJog()
        {
            MyIsoUs.MyIsoNs.Retrace.StopJog();
        }


        /// <summary>
        /// Ritorna il numero di linea Attuale in memoria di Retrace
        /// </summary>
        public int GetLineRetrace
        {
            get
            {
                return MyIsoUs.MyIsoNs.Retrace.LineRetrace;
            }
        }


        /// <summary>
        /// Metodo per Eseguire il programma di Retrace
        /// </summary>
        public void ExecuteProg()
        {
            MyIsoUs.MyIsoNs.Retrace.ExecuteProg();
        }

    }



}
