/*
 * Event data holding an integer that packs two indexes, one per 16-bit half; PianoSet turns them
 * into names from the supplied array.
 */
using System;

namespace GalmeNex
{
	public class PianoArgs : EventArgs
	{
        int value;
        int Hi;
        int Lo;

        string[] nomiassi;
        string[] pianoset = new string[2];

        public PianoArgs(int value, string[] nomiassi)
		{
            this.value = value;
            this.nomiassi = nomiassi;
        }

        public int Value
        {
            get { return value; }
        }

        public string[] PianoSet
        {
            get 
            {
                // 0x00030001 gives Lo 1 and Hi 3; an index above 8 maps to "ERROR", so the array
                // needs at least nine entries.
                Lo = this.value & 0xFFFF;
                Hi = this.value >> 16;

                if (Lo > 8) pianoset[0] = "ERROR";
                else pianoset[0] = nomiassi[Lo];

                if (Hi > 8) pianoset[1] = "ERROR";
                else pianoset[1] = nomiassi[Hi];

                return pianoset; 
            }
        }
	}
}
