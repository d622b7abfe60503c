/*
 * Keeps a local list of breakpoint line numbers that mirrors the breakpoints sent to the Cpu link
 * object. Insertion and single removal go through only when the FullDebug setting is on, and
 * insertion also needs the line to be absent, so the list and the Cpu stay in step. Queries read
 * only the local list.
 */
using System;
using System.Collections.Generic;

namespace MelleTia
{
    public  class BreakPointCs
    {
        private IsoNs MyIsoNs;
        private IList<int> MyBreak;

        public BreakPointCs(IsoNs Is)
        {
            MyIsoNs = Is;
            MyBreak = new List<int>();
        }


        public void InsertBreakPoint(int LineNumber)
        {
            // CheckInsertBreakPoint returns 2 when FullDebug is off, 1 when the line is already
            // listed, and 0 otherwise; only 0 proceeds, so a duplicate is never sent to the Cpu.
            if (CheckInsertBreakPoint(LineNumber)!=0)
                return;
            MyIsoNs.MyMaster.GetLink.MyCpu.InsertBreakPoint(LineNumber);
            MyBreak.Add(LineNumber);
        }

        public int CheckInsertBreakPoint(int LineNumber)
        {
            if (!MyIsoNs.MyMaster.GetLoadConfig.FullDebug)
                return 2;
            if (GetBreakAt(LineNumber) != -1) 
                return 1;
            return 0;
        }

        int GetBreakAt(int LineNumber)
        {
            for (int i = 0; i < MyBreak.Count; i++)
            {
                if (MyBreak[i] == LineNumber)
                    return i;
            }
            return -1;
        }
        public void RemoveBreakPoint(int LineNumber)
        {
            if (!MyIsoNs.MyMaster.GetLoadConfig.FullDebug)
                return ;
            int i = GetBreakAt(LineNumber);
            if (i == -1)
                return;
            // The local entry is dropped before the Cpu is told; the FullDebug check above means
            // nothing is removed while debugging is off.
            MyBreak.RemoveAt(i);

            MyIsoNs.MyMaster.GetLink.MyCpu.RemoveBreakPoint(LineNumber);
        }
        public void RemoveAllBreakPoint()
        {
            for (int i = 0; i < MyBreak.Count; i++)
            {
                // Each stored line is found by GetBreakAt, so each one is passed to the Cpu for
                // removal.
                if (GetBreakAt(MyBreak[i]) != -1)
                    MyIsoNs.MyMaster.GetLink.MyCpu.RemoveBreakPoint(MyBreak[i]);
            }
            // The list is cleared whatever the FullDebug setting is.
            MyBreak.Clear();
        }
        /// <summary>
        /// Controlla nella lista dei breakpoint, per verificare se UnaClasse e' statq messa come breakpoint,
        ///  Verifica attiva del Breakpoint. Per avere breakpoint verificare che il oggetto sia stato messo il UnSoloThread=true
        /// </summary>
        /// <param name="LineNumber"></param>
        public Boolean IsBreakPoint(int LineNumber)
        {
            if (GetBreakAt(LineNumber) == -1) 
                return false;
            else
                return true;
        }

        public int[] GetAllBreakPoint()
        {
            // An empty list yields null, not an empty array, so callers must test for null.
            if (MyBreak.Count == 0) return null;
            int[] res = new int[MyBreak.Count];
            MyBreak.CopyTo(res,0);
            return res;
        }

    }
}
