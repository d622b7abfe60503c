/*
 * Event data holding an integer reading that its getters render, on each access, as a fixed-point
 * string or as a percentage of a maximum.
 */
using System;

namespace GalmeNex
{
	public class FeedArgs : EventArgs
	{
        int value;
        int max;
        int ndecimal;
        int nunita;

        /// <summary>
        /// Scratch fields that every call overwrites.
        /// </summary>
        string Temp;
        string Temp1;
        string Temp2;
        double V1, V2;
        bool visuazeri;

        public FeedArgs(int value, int ndecimal, int nunita, int max, bool visuazeri)
		{
            this.value = value;
            this.ndecimal = ndecimal;
            this.nunita = nunita;
            this.max = max;
            this.visuazeri = visuazeri;
        }

        public int Value
        {
            get { return value; }
        }

        private string GetFormat(int value)
        {
            Temp = value.ToString();

            // 12345 with ndecimal 2 becomes "123.45"; with visuazeri and nunita 5, the loop adds
            // 5-4+1=2 zeros, giving "00123.45".
            if (Temp.Length >= ndecimal)
            {
                Temp1 = "";

                Temp = Temp.Insert(Temp.Length - ndecimal, ".");

                if (visuazeri)
                    for (int x = 0; x < nunita - (Temp.Length - ndecimal) + 1; x++) Temp1 += "0";

                Temp = Temp1 + Temp;
            }
            else
            {
                // With too few digits, 5 with ndecimal 3 becomes ".005", and visuazeri then adds
                // nunita leading zeros.
                Temp1 = ".";
                Temp2 = "";

                for (int x = 0; x < ndecimal - Temp.Length; x++) Temp1 += "0";

                if (visuazeri)
                    for (int x = 0; x < nunita; x++) Temp2 += "0";

                Temp = Temp2 + Temp1 + Temp;
            }

            return Temp;
        }

        public string Format
        {
            get { return GetFormat(value); }
        }

        public double PercValue
        {
            get
            {
                V1 = this.value;
                V2 = max;
                V1 = (V1 / V2) * 100;
                // 37 of 80 gives 46.25; a zero max yields NaN or infinity, so the decimal cast
                // throws OverflowException.
                return (double)Math.Round((decimal)V1, 2);
            }
        }
	}
}
