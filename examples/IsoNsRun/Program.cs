using System;
using System.Threading;
using System.Windows.Forms;
using MelleTia;
using Simulation;

namespace IsoNsRun
{
    /// <summary>
    /// IsoNsRun file.iso [run|simula|time]: compiles the file with the IsoNs compiler, loads the code into the
    /// virtual CPU and runs it, simulates it, or calculates its cycle time. The link reaches the board of IsoUs.cfg (the
    /// stand-in stubs/MotionBoard when it runs), or none: then the Link is in demo mode.
    /// </summary>
    static class Program
    {
        const string KeyName = @"HKEY_CURRENT_USER\Software\Velrazo\ISONS\";

        static int Main(string[] args)
        {
            if (args.Length < 1) { Console.WriteLine("IsoNsRun file.iso [run|simula|time]"); return 2; }
            string mode = args.Length > 1 ? args[1] : "run";

            // Valori di installazione scritti da IsoUs.SetIsoUsCnC per il CNC 0
            Microsoft.Win32.Registry.SetValue(KeyName + "InstallPathUs", "ISONS", Application.StartupPath);
            Microsoft.Win32.Registry.SetValue(KeyName + "InstallPath", "ISONS", Application.StartupPath);
            Microsoft.Win32.Registry.SetValue(KeyName + "NomeConfig", "ISONS", "IsoUs.cfg");

            // IsoNs e la Vcpu notificano attraverso il contesto del thread che le crea (in IsoUs quello della UI)
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            IsoNs Cn = new IsoNs();
            Cn.SetCn(0);
            Console.WriteLine(Cn.MyMaster.GetLink.IsDemoVersion ? "No board: demo mode" : "Board connected");
            try
            {
                Cn.SetOptCompiler();
                int lines;
                IsoNs.ErrorCompiler[] err = Cn.CompileFromFile(args[0], out lines);
                if (err != null)
                {
                    foreach (IsoNs.ErrorCompiler e in err)
                        Console.WriteLine("Error line " + e.Nlinea + ": " + e.TipoErr + " [" + e.Token + "]");
                    return 1;
                }
                Console.WriteLine("Compiled " + lines + " lines, " + Cn.NewComp.CodeOut.Count + " bytes of code");
                Cn.LoadCode();

                Cn.MyGoEventNlinea = n => Console.WriteLine("  line " + (n + 1));
                // il disegno della simulazione, impostato per ogni modo come fa la vista 3D di IsoUs (Simulation3d.SetDelegate)
                SimulIso Sim = new SimulIso();
                Piano P = Sim.MyPiano;
                P.MyClearListAll = () => { }; P.MyBeginScene = () => { }; P.MyEndScene = () => { };
                P.MySetWorkPlane = p => { }; P.MyAddToolOffsetError = l => { }; P.MyDrawCompensa = () => { };
                P.MyShowList = () => { }; P.MySelectH = (p, l) => { }; P.MySetAxisZ = a => { }; P.MyToolDiameter = d => { };
                P.MyMoveTo = (p, l, v) => Move("G0", p, l);
                P.MyLineTo = (p, l, v, t) => Move("G1", p, l);
                P.MyLineTo_1 = (p, l, v) => Move("G1", p, l);
                P.MyArcTo = (p, s, i, j, r, l, v) => Move("G" + s, p, l);
                Cn.MyMaster.SetClassSimula(Sim);
                if (mode == "simula") Cn.Simula.StartSimul();
                else if (mode == "time")
                {
                    // come UsWork.UsCalcTimeCs: la Vcpu esegue il programma in modo calcolo tempo
                    Cn.MyMaster.GetLink.MyCpu.MyCpuCore.ModeCalcTime = true;
                    Cn.GoProgram();
                }
                else Cn.ProgramRun.ExucuteProg(0);
                Thread.Sleep(100);
                while (Cn.StatusCn.IsStatusRun || Cn.MyMaster.GetLink.MyCpu.ProgInRun || Cn.MyMaster.PreviusRun) Thread.Sleep(20);

                for (int i = 0; i < Cn.MyMaster.GetLoadConfig.Nassi; i++)
                    Console.WriteLine(Cn.MyMaster.GetLoadConfig.NomiAssi[i] + " = " + Cn.CnIO.ReadQuotaTeor(i));
                string[] alarms = Cn.CnError.GetError();
                if (alarms != null) foreach (string a in alarms) Console.WriteLine("Alarm: " + a);
                foreach (string v in Cn.VarIsoNs.AllVarIso)
                {
                    double val;
                    Cn.VarIsoNs.ReadVarIsoNs(v, out val);
                    Console.WriteLine("$" + v + " = " + val);
                }
                if (mode == "time")
                    Console.WriteLine("Cycle time: " + TimeSpan.FromSeconds(Cn.MyMaster.GetLink.MyCpu.MyUsTimeCalc.TotalTime));
                return 0;
            }
            finally
            {
                Cn.EndSession();
            }
        }

        static void Move(string g, int[] p, int line)
        {
            Console.WriteLine("  " + g + " line " + (line + 1) + ": X" + p[0] / 1000.0 + " Y" + p[1] / 1000.0 + " Z" + p[2] / 1000.0);
        }
    }
}
