/*
 * Declares the calls an implementation must supply. Activate receives the Master object, and six
 * parameterless SetDelegate methods close the list.
 */
using System;

namespace GalmeNex
{
    public interface IExtensionVcpu
    {
        void Activate(Master Ms);
        void CodeG1000();
        void ConvAssi();
        void CopyZeriOffset();
        void SetInitCnt(double Val, int Axis, int Cpu);
        /// <summary>
        /// X1 and Y1 are passed by ref, so an implementation can overwrite the caller's variables.
        /// </summary>
        void TotalZeri(ref double X1, ref double Y1);
        Axisc NormalizeQuote(Axisc Count);

        double PushCountAxis(double Val, int Quale);
        double Normalize(double Val, int Asse);

        void IsoG89(int Axis);

        void PosizResetAllOffset(int Npos);
        int PosizReadOffset(int Npos);
        double GetTotalOffset(int Index);

        void SetDelegateReal();
        void SetDelegateDemo();
        void SetDelegateGoRetrace();
        void SetDelegateGoBlock();
        void SetDelegateRetrace();
        void SetDelegateToComp();
    }
}
