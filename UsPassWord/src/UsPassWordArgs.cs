/*
 * Event data carrying the password level, -1 to 2, that UsPassWordManager reports.
 */
using System;

namespace UsPassWord
{
    public class UsPassWordArgs : EventArgs
    {
        public UsPassWordArgs(int _PassWordLevelSet)
        {
            PassWordLevelSet = _PassWordLevelSet;
        }

        public int PassWordLevelSet { get; set; }
    }
}
