/*
 * Stores one snapshot of axis values, accelerations, speeds, a G0 flag and a line number. The two
 * arrays are kept by reference, so later changes the caller makes to them show here.
 */
namespace GalmeNex
{
    internal class Tdebug
    {
        #region Internal Property 
        internal double[] AxesValue;
        internal double[] Acc;
        internal double VelReq;
        internal bool IsG0;
        internal double Vef;
        internal int Nline; 
        #endregion

        #region Constructor
        internal Tdebug(double[] _AxesValue, double[] _Acc, double _Vef, bool _IsG0, int _Nline, double _VelReq)
        {
            AxesValue = _AxesValue;
            Acc = _Acc;
            Vef = _Vef;
            IsG0 = _IsG0;
            Nline = _Nline;
            VelReq = _VelReq;
        } 
        #endregion
    }
}
