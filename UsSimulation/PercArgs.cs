/*
 * Event arguments carrying one integer percentage, which stays settable after construction.
 */
using System;

namespace UsSimulation
{
    public class PercArgs : EventArgs
    {
        public PercArgs(int value)
        {
            Percentage = value;
        }

        public int Percentage { get; set; }
    }
}
