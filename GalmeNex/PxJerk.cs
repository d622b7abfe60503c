/*
 * Holds a 300-entry buffer of doubles that all start at 0, and an index Pt that also starts at 0.
 */
namespace GalmeNex
{
    public class PxJerk
    {
        #region Public Property
        public int Pt;
        public double[] Buf; 
        #endregion

        #region Constructor
        public PxJerk()
        {
            Pt = 0;
            Buf = new double[300];
            for (int i = 0; i < Buf.Length; i++)
            {
                Buf[i] = 0;
            }
        } 
        #endregion
    }
}
