/*
 * Event arguments holding four integer counts, stored in order as NumG0 to NumG3.
 * TotalGcodeElements recomputes their sum on each read, so later changes to any count show up in
 * it.
 */
using System;

namespace UsSimulation
{
    public class SimulArgs : EventArgs
    {
        public SimulArgs(int m_ng0, int m_ng1, int m_ng2, int m_ng3)
        {
            NumG0 = m_ng0;
            NumG1 = m_ng1;
            NumG2 = m_ng2;
            NumG3 = m_ng3;
        }

        public int NumG0 { get; set; }
        public int NumG1 { get; set; }
        public int NumG2 { get; set; }
        public int NumG3 { get; set; }

        public int TotalGcodeElements => NumG0 + NumG1 + NumG2 + NumG3;
    }
}
