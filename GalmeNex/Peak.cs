/*
 * Records one peak as start and end indices plus current and previous values, where -1 means not
 * yet set. TimeSpan and AmplitudeSpan derive its width and its absolute height from them.
 */
using System;
namespace GalmeNex
{
    internal class Peak
    {

        #region Internal Property 
        internal int IdxStart;
        internal int IdxEnd;
        internal double CurrentVal;
        internal double PrevVal;
        #endregion

        #region Constructor
        internal Peak()
        {
            PrevVal = CurrentVal = IdxEnd = IdxStart = -1;
        } 
        #endregion

        #region Internal Property
        /// <summary>
        /// Gives -1 while IdxEnd is unset; otherwise it returns the difference even if IdxStart is
        /// still -1, so IdxEnd 5 gives 6.
        /// </summary>
        internal int TimeSpan
        {
            get
            {
                if (IdxEnd == -1)
                {
                    return -1;
                }
                else
                {
                    return IdxEnd - IdxStart;
                }
            }
        }

        internal double AmplitudeSpan
        {
            get
            {
                if (PrevVal == -1)
                {
                    return -1;
                }
                else
                {
                    return Math.Abs(CurrentVal - PrevVal);
                }
            }
        } 
        #endregion
    }
}
