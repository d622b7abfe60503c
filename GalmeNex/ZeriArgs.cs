/*
 * Event data pairing a signed integer with an index, where Format renders the integer as a
 * fixed-point decimal string with optional leading zeros.
 */
using System;
using System.Windows.Forms;

namespace GalmeNex
{
	public class ZeriArgs : EventArgs
	{
        int value;
        int index;
        int ndecimal;
        int nunita;
        bool visuazeri;

        /// <summary>
        /// Scratch fields that every GetFormat call overwrites.
        /// </summary>
        string Temp;
        string Temp1;
        string Temp2;

        public ZeriArgs(int value, int index, int ndecimal, int nunita, bool visuazeri)
		{
            this.value = value;
            this.index = index;
            this.ndecimal = ndecimal;
            this.nunita = nunita;
            this.visuazeri = visuazeri;
        }

        public int Value
        {
            get { return value; }
        }

        public int Index
        {
            get { return index; }
        }

        private string GetFormat(int value)
        {
            // Formatting works on the magnitude, and the sign is restored at the end; widening to
            // long keeps Math.Abs from overflowing on int.MinValue.
            Temp = Math.Abs((long)value).ToString();

            if (Temp.Length >= ndecimal)
            {
                Temp1 = "";                          

                // -1234 with ndecimal 2 gives "12.34"; with visuazeri and nunita 3, one zero
                // leads, ending as "-012.34".
                Temp = Temp.Insert(Temp.Length - ndecimal, ".");

                if(visuazeri)
                    for (int x = 0; x < nunita - (Temp.Length - ndecimal) + 1; x++) Temp1 += "0";
                
                Temp = Temp1 + Temp;
            }
            else
            {
                Temp1 = ".";
                Temp2 = "";

                // Zeros fill the gap between the dot and the digits, so 7 with ndecimal 3 gives
                // ".007".
                for (int x = 0; x < ndecimal - Temp.Length; x++) Temp1 += "0";

                if (visuazeri)
                    for (int x = 0; x < nunita; x++) Temp2 += "0";                    
                
                Temp = Temp2 + Temp1 + Temp;
            }

            return value < 0 ? "-" + Temp : Temp;
        }

        public string Format
        {
            get { return GetFormat(value); }
        }
	}
}
