/*
 * Holds private copies of a set of variable addresses and their values, each set replaced whole by
 * every AddMarker call.
 */
using System;
using System.Collections.Generic;


namespace GalmeNex
{
    public class Marker
    {
        private int[] m_AddrVar;
        private double[] m_Val;

        /// <summary>
        /// A null AddrVar clears both arrays. Otherwise both copies take AddrVar's length, so a
        /// longer Val makes CopyTo throw and a shorter one leaves trailing zeros.
        /// </summary>
        public void AddMarker(int[] AddrVar,double[] Val)
        {
            if (AddrVar==null)
            {
                m_AddrVar = null;
                m_Val = null;
            }
            else
            {
             m_AddrVar= new int[AddrVar.Length];
             m_Val = new double[AddrVar.Length];
                  AddrVar.CopyTo(m_AddrVar,0);
                  Val.CopyTo(m_Val, 0);
            }
        }

        internal int[] AddrVar
        {
            get { return m_AddrVar; }
        }
        internal double[] Val
        {
            get { return m_Val; }
        }
    }
}
