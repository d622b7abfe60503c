/*
 * Event data with an integer reading and its maximum, exposing the reading as a percentage rounded
 * to two decimals.
 */
using System;

namespace GalmeNex
{
	public class VperArgs : EventArgs
    {
        int value;
        int max;
        double V1, V2;

        public VperArgs(int value, int max)
		{
            this.value = value;
            this.max = max;
        }

        public int Value
        {
            get { return value; }
        }

        public double PercValue
        {
            get 
            { 
                V1 = this.value;
                V2 = max;
                V1 = (V1 / V2) * 100;                
                // 50 of 200 gives 25; a zero max makes the decimal cast throw.
                return (double)Math.Round((decimal)V1, 2); 
            }
        }
	}
}
