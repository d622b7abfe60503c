using System;
using System.Collections.Generic;

namespace UsSimulation
{
  public  class UsHead
    {
        public UsHead(int _Head,double[] _Offset,int _DepthAxis= 2)
        {
            // The offsets are copied, so later changes to the caller's array do not reach this
            // head. A null array throws here.
            _HeadOffset = new double[_Offset.Length];
            _Offset.CopyTo(_HeadOffset, 0);
            Head = _Head;
            // A negative head ignores the requested depth axis and always uses 2.
            if (_Head >= 0) DepthAxis = _DepthAxis;
            else DepthAxis = 2;
            
        }

        /// <summary>
        /// Indica l'asse di profondità dove deve entrare il volume di taglio e
        /// anche l'asse di riferimento per saper quando fermare il taglio
        /// utile per tutte quelle correzioni apportate ad esempio dai comandi G43 o G44.
        /// </summary>
        public int DepthAxis
        {
            get;
            internal set;
        }

        public int Head
        {
            get;
            private set;
        }

        public double[] _HeadOffset;

        public double[] HeadOffset
        {
            // Returns the internal array itself, so callers can change its elements.
            get { return _HeadOffset; }
        }
    }
}
