// Plain stand-in of the remote CNC that GalmeNex.ClientCs talks to over TCP; not a CNC. Written from ClientCs's
// methods and from how RemoteCs uses their results: variables by name, ISO and CN variables and outputs kept as
// written and read back, inputs at 0, axis values kept per axis and type (written by OFFSET), no axis moving, no
// alarm. It runs no G-code: LOAD keeps the path, LOAD with run, RUN, PAUSE and STOP only set the run state that
// STATUS reports with Master's status bits.
using System;
using System.Collections.Generic;

namespace RemoteCnc
{
    public class Cnc
    {
        // bit della status word (Master.BIT_RUNSTOP, Master.BIT_PAUSE)
        const int BIT_RUNSTOP = 1, BIT_PAUSE = 8;

        public readonly int Nassi;
        public readonly Dictionary<string, double> VarName = new Dictionary<string, double>();
        public readonly Dictionary<int, double> VarIso = new Dictionary<int, double>();
        public readonly Dictionary<int, int> VarCn = new Dictionary<int, int>();
        public readonly Dictionary<int, int> Uscite = new Dictionary<int, int>();
        public readonly byte[] Allarmi = new byte[0]; // nessun allarme
        private readonly Dictionary<int, double> MyAxis = new Dictionary<int, double>();
        private string MyPath = "";
        private bool MyRun, MyPause;

        public Cnc(int Axes) { Nassi = Axes; }

        /// <summary>Value written at Key, or 0 if never written.</summary>
        public T Get<TKey, T>(Dictionary<TKey, T> Dict, TKey Key)
        {
            T Val;
            Dict.TryGetValue(Key, out Val);
            return Val;
        }

        public double GetAxis(int Asse, int Tipo) => Get(MyAxis, Asse * 256 + Tipo);

        public void SetAxis(int Asse, int Tipo, double Val) => MyAxis[Asse * 256 + Tipo] = Val;

        public void Load(string Path, bool Run)
        {
            MyPath = Path;
            Console.WriteLine("load " + Path + (Run ? " and run" : ""));
            if (Run) this.Run();
        }

        public void Run() { MyRun = true; MyPause = false; }

        public void Stop() { MyRun = false; MyPause = false; }

        public void Pause() { MyPause = MyRun; } // in pausa solo se in run

        public int Status => (MyRun ? BIT_RUNSTOP : 0) | (MyPause ? BIT_PAUSE : 0);
    }
}
