using System;

namespace MelleTia
{
    /// <summary>
    /// Link Jogging
    /// </summary>
    public class JogCs
    {
        private IsoNs MyIsoNs;
        private int m_AxisSelect;
        private int m_feed;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="Is">Instanza di IsoNs</param>
        public JogCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        //----------------------------------------------------------------------------

        /// <summary>
        /// Set Shift Axis in Jogging
        /// </summary>
        /// <param name="Axis">Axis</param>
        /// <param name="ValShift"></param>
        public void SetShiftAxis(int Axis, double ValShift)
        {
            MyIsoNs.MyMaster.GetCommand.SetShiftAxis(Axis, ValShift);
        }

        /// <summary>
        /// Select axis for jogging
        /// </summary>
        public int SelectAxisForJog
        {
            get { 
                  // With external jog disabled, this reports the last axis set through this class,
                  // not the master's selection. With it enabled, the master's value is used
                  // instead.
                  if (!MyIsoNs.MyMaster.GetLink.MyCpu.EnableExtJog) return m_AxisSelect;
                  return MyIsoNs.MyMaster.AxisSelect;
            }
            set 
            {
                MyIsoNs.MyMaster.GetCommand.SelectAxisForJog(value);
                // The cache updates only after the command call returns, so if the call throws,
                // the previously selected axis is kept.
                m_AxisSelect = value;
            }
        }

        /// <summary>
        /// Select axis for jogging and molteplicator for jog 
        /// </summary>
        /// <param name="QualeAsse">Quale asse</param>
        /// <param name="MoltVol">Molteplicatore</param>
        public void SelectAxisAndMolt(int QualeAsse,int MoltVol)
        {
           MyIsoNs.MyMaster.GetCommand.SelectAxisForJog(QualeAsse, MoltVol);
           // This keeps the cached axis in step so SelectAxisForJog reports it while external jog
           // is off.
           m_AxisSelect = QualeAsse;
        }

        /// <summary>
        /// Read Molteplicatore volantino
        /// </summary>
        /// <returns></returns>
        public int ReadMoltVol()
        {
            return MyIsoNs.MyMaster.MoltVol;
        }

        /// <summary>
        /// Set Absolute or Relative Jogging
        /// </summary>
        public bool AbsRel
        {
            get
            {
                return MyIsoNs.StatusCn.IsAbsRel;
            }
            set
            {
                MyIsoNs.MyMaster.GetCommand.AbsRel = value;
            }
        }

        /// <summary>
        /// Enable/disable jogging feed by program
        /// </summary>
        public bool ExtOverride
        {
            get { return this.MyIsoNs.StatusCn.IsStatusPotVper; }
            set
            {
                // The command takes an integer flag: true is sent as 1, false as 0.
                if (value) MyIsoNs.MyMaster.GetCommand.EnableExtPot = 1;
                else
                     MyIsoNs.MyMaster.GetCommand.EnableExtPot = 0;

            }
        }
        
        /// <summary>
        /// Set Feed press Jogging
        /// </summary>
        public int FeedAxis
        {
            get{return m_feed;}
            set { 
                 // Feed is a percentage from 0 to 100 inclusive. Out-of-range values throw before
                 // anything is stored or written.
                 if (value < 0 || value > 100)
                    throw new Exception("Feed ["+value.ToString()+"] Not Correct");
                 m_feed = value;
                 // Multiplying before dividing limits truncation. With MaxVper 250 and feed 33,
                 // 33*250 = 8250, and 8250/100 = 82.
                 int Fin = value * MyIsoNs.MyMaster.GetLoadConfig.MaxVper / 100;
                 MyIsoNs.MyMaster.WriteVper = Fin;
            }
        }

        /// <summary>
        /// Move axis
        /// </summary>
        /// <param name="Target">Target value</param>
        /// <param name="Axis">Axis Selected</param>
        public void MoveAxis(double Target,int Axis)
        {
            // The axis index must lie between 0 and Nassi-1.
            if (Axis < 0 || Axis >= MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                throw new Exception("Axis [" + Axis.ToString() + "] Not configured");
            // The target is scaled into integer units. With ResQuote 1000, 12.3456 becomes
            // 12345.6, which Convert.ToInt32 rounds to 12346. Results outside the int range throw
            // OverflowException.
            Target = Target*MyIsoNs.MyMaster.GetLink.MyCpu.ResQuote;
            int Out = Convert.ToInt32(Target);
            MyIsoNs.MyMaster.GetCommand.MuoviAsse(Out,Axis);
        }

        /// <summary>
        /// Jogging
        /// </summary>
        /// <param name="Direction">Direzione</param>
        public void Jog(bool Direction){

            // Direction is sent as an integer: false is 0 and true is 1.
            if (!Direction)
                MyIsoNs.MyMaster.GetCommand.Jog(0);
            else
                MyIsoNs.MyMaster.GetCommand.Jog(1);

        }

        /// <summary>
        /// Stop jogging
        /// </summary>
        public void StopMove()
        {
            MyIsoNs.MyMaster.GetCommand.StopJog();
        }
        

    }
}
