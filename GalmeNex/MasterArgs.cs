using System;

// NsFatalErr and ReqLoad (events of Master), moved as they are from NsSourceIso/QuoteArgs.cs:
// that file stays out of the build because its classes repeat the MelleTia event args (021 Events.cs).
namespace GalmeNex
{
    /// <summary>
    /// Event data holding the fatal error text given at construction; nothing changes it
    /// afterwards.
    /// </summary>
    public class NsFatalErr : EventArgs
    {
        string m_Err;
        public NsFatalErr(string FatErr)
        {
            m_Err = FatErr;
        }
        public string FatalError
        {
            get { return m_Err; }
        }
    }
    /// <summary>
    /// Event data holding a path and a Cn value, both fixed at construction.
    /// </summary>
    public class ReqLoad : EventArgs
    {
        string m_Path = "";
        int m_Cn = 0;
        public ReqLoad(string path, int cn)
        {
            m_Path = path;
            m_Cn = cn;
        }
        public string Path
        {
            get { return m_Path; }
        }

        public int Cn
        {
            get { return m_Cn; }
        }
    }
}
