/*
 * Maps a colour index 0..15 of the LIB BACKCOLOR/FORECOLOR commands to a fixed RGB colour, in
 * QBColor order from black (0) to white (15).
 */
using System.Drawing;

namespace IsoNsLib
{
    // Colori dei comandi LIB (BACKCOLOR/FORECOLOR): indice 0..15 come QBColor
    public class NsColor
    {
        private Color[] MyColors = new Color[]
        {
            Color.FromArgb(0, 0, 0), Color.FromArgb(0, 0, 128), Color.FromArgb(0, 128, 0), Color.FromArgb(0, 128, 128),
            Color.FromArgb(128, 0, 0), Color.FromArgb(128, 0, 128), Color.FromArgb(128, 128, 0), Color.FromArgb(192, 192, 192),
            Color.FromArgb(128, 128, 128), Color.FromArgb(0, 0, 255), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 255, 255),
            Color.FromArgb(255, 0, 0), Color.FromArgb(255, 0, 255), Color.FromArgb(255, 255, 0), Color.FromArgb(255, 255, 255)
        };

        // Fuori tabella: IndexOutOfRangeException, gestita dai chiamanti
        internal Color GetColor(int Index)
        {
            // E.g. 9 gives pure blue (0,0,255) and 12 pure red.
            return MyColors[Index];
        }
    }
}
