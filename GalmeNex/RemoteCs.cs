/*
 * Bridges a virtual CPU's instruction stream to a list of remote clients held by the master.
 * Remote() reads a function code and a client index from the CPU, checks the index, connects the
 * client if it is not connected, and dispatches to a private handler. Each handler fetches its
 * remaining operands in a fixed order, moves values between the ISO variable store and the client
 * call, and then passes the client's result to SetRuntTime. SetRuntTime turns that result into the
 * CPU's RunTimeError. Public overloads with the same names give direct callers the client calls
 * and their raw result codes, without touching the CPU stream or its error.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using Simulation;

namespace GalmeNex
{
    /// <summary>
    /// Plain data holder with public fields only; no code in this class reads or writes them.
    /// </summary>
    public class PxTratto
    {
        public int Nline;
        public int SubNline;
        public int muro;
        public int trae;
        public int vel;
        public int velf;
        public double lr;
        public double alfa;
        public int modo;
        public ushort stop;
        public int asse1;
        public int asse2;
        public int asse3;
        public int asse4;
        public int asse5;
        public int asse6;
        /// <summary>
        /// pf and d are each created with six elements, so a new instance has zero-filled arrays
        /// rather than null ones.
        /// </summary>
        public int[] pf = new int[6];
        public double[] d = new double[6];
    }

    /// <summary>
    /// Implementa le funzioni remote per i client di rete
    /// </summary>
    public class RemoteCs
    {
        /// <summary>
        /// Supplies the client list (MyClient) and the load configuration used for the $APPPATH
        /// substitution.
        /// </summary>
        private Master MyMaster;
        /// <summary>
        /// Supplies the operand stream (FetchByte/FetchInt32), the RunTimeError register and,
        /// through MyGestIstr, the ISO variable store that the handlers read from and write to.
        /// </summary>
        private Vcpu MyCpu;
        public RemoteCs(Master My, Vcpu cpu)
        {
            MyMaster = My;
            MyCpu = cpu;
        }

        /// <summary>
        /// Reads a zero-terminated string from the operand stream, one byte per character, and
        /// leaves the stream just past the terminator. A leading zero byte yields an empty string.
        /// </summary>
        string GetPath()
        {
            string sNomePath = "";
            while (true)
            {
                char c = Convert.ToChar(MyCpu.FetchByte);
                if (c == 0)
                    break;
                sNomePath = sNomePath + c;
            }
            // Every occurrence of the $APPPATH token is expanded to the configured path before the
            // string is returned, so CPU programs can give paths relative to that location.
            sNomePath = sNomePath.Replace("$APPPATH", MyMaster.GetLoadConfig.GetPathIsoNs);
            return sNomePath;
        }
        /// <summary>
        /// The function code and the client index are both fetched before any validation, so these
        /// two bytes are consumed even when the call stops with an error.
        /// </summary>
        internal void Remote()
        {
            int CodFun = MyCpu.FetchByte;
            int nrClient = MyCpu.FetchByte;
            // Rejects indexes outside the client list with ERROR_REMOTE_NO_CNC before MyClient is
            // indexed.
            if (nrClient < 0 || nrClient >= MyMaster.MyClient.Count)
            {
                MyCpu.RunTimeError = Vcpu.ERROR_REMOTE_NO_CNC; //indice cliente non valido
                return;
            }
            // Connects on demand: a client that is not yet connected gets one Connect attempt per
            // instruction, and a failed attempt sets ERROR_REMOTE_FAILED and skips the dispatch.
            if (!MyMaster.MyClient[nrClient].IsConnect)
            {
                if (!MyMaster.MyClient[nrClient].Connect())
                {
                    MyCpu.RunTimeError = Vcpu.ERROR_REMOTE_FAILED; //impossibile connettersi al server
                    return;
                }
            }

            // Codes 1–19 and 22 each map to one handler. Any other code, including 20 and 21,
            // leaves the CPU error untouched and does nothing.
            switch (CodFun)
            {
                case 1:
                    RemoteLoad(nrClient);
                    break;
                case 2:
                    RemoteRun(nrClient);
                    break;
                case 3:
                    RemoteStop(nrClient);
                    break;
                case 4:
                    RemotePause(nrClient);
                    break;
                case 5:
                    RemoteStatus(nrClient);
                    break;
                case 6:
                    RemoteMove(nrClient);
                    break;
                case 7:
                    RemoteInfo(nrClient);
                    break;
                case 8:
                    RemoteAxis(nrClient);
                    break;
                case 9:
                    RemoteGroup(nrClient);
                    break;
                case 10:
                    RemoteReadIsoVar(nrClient);
                    break;
                case 11:
                    RemoteWriteIsoVar(nrClient);
                    break;
                case 12:
                    RemoteReadCnVar(nrClient);
                    break;
                case 13:
                    RemoteWriteCnVar(nrClient);
                    break;
                case 14:
                    RemoteReadIo(nrClient, true);
                    break;
                case 15:
                    RemoteReadIo(nrClient, false);
                    break;
                case 16:
                    RemoteWriteOut(nrClient);
                    break;
                case 17:
                    RemoteReadVarName(nrClient);
                    break;
                case 18:
                    RemoteWriteVarName(nrClient);
                    break;
                case 19:
                    RemoteCmd(nrClient);
                    break;
                case 22:
                    RemoteOffset(nrClient);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Maps a client result onto the CPU error. A failed exchange (Resp false) always gives
        /// ERROR_REMOTE_FAILED. A result of 0 leaves RunTimeError as it was, and does not clear it.
        /// Any other value is offset by 1083, so for example Val 2 gives error 1085.
        /// </summary>
        void SetRuntTime(int Val, bool Resp)
        {
            if (!Resp)
            {
                MyCpu.RunTimeError = Vcpu.ERROR_REMOTE_FAILED;
                return;
            }
            if (Val == 0)
                return;
            MyCpu.RunTimeError = 1083 + Val;
        }
        /// <summary>
        /// If DemoMode is set, it and IsConnect are cleared first, which forces a fresh Connect
        /// attempt. If the client is in demo mode again after that attempt, the method reports
        /// false even when Connect succeeded.
        /// </summary>
        public bool Connect(int Cn)
        {
            if (MyMaster.MyClient[Cn].DemoMode)
            {//nel caso in cui AxM sia spento resetta la modalitù demo per prove o programmazione a distanza
                MyMaster.MyClient[Cn].DemoMode = false;
                MyMaster.MyClient[Cn].IsConnect = false;
            }
            if (MyMaster.MyClient[Cn].IsConnect)
                return true;
            bool b = MyMaster.MyClient[Cn].Connect();
            if (MyMaster.MyClient[Cn].DemoMode)
                b = false;
            return b;
        }
        /// <summary>
        /// A client that is already disconnected counts as success, so Close is only called on a
        /// connected client.
        /// </summary>
        public bool Disconnect(int Cn)
        {
            if (!MyMaster.MyClient[Cn].IsConnect)
                return true;
            bool b = MyMaster.MyClient[Cn].Close();
            return b;
        }

        /// <summary>
        /// Operand order is the int32 address of the ISO variable holding the value, then the
        /// zero-terminated variable name. The value sent is that variable's current double.
        /// </summary>
        void RemoteWriteVarName(int Cn)
        {
            int RetVal = MyCpu.FetchInt32;
            string Variab = GetPath();
            double ValW = MyCpu.MyGestIstr.GetVarIsoNs(RetVal);
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteWriteVarName(Variab, ValW, out Resp);
            SetRuntTime(Res, Resp);
        }
        public int RemoteWriteVarName(int Cn, string NomeVar, double ValVar, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteWriteVarName(NomeVar, ValVar, out Resp);
            return Res;
        }

        /// <summary>
        /// Operand order is the destination address, then the name. The value the client returns is
        /// stored even when the exchange fails, and the error is set only afterwards.
        /// </summary>
        void RemoteReadVarName(int Cn)
        {
            int SaveDest = MyCpu.FetchInt32;
            string Variab = GetPath();
            double ValRead;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteReadVarName(Variab, out ValRead, out Resp);
            MyCpu.MyGestIstr.SetVarIsoNs(SaveDest, ValRead);
            SetRuntTime(Res, Resp);
        }
        public int RemoteReadVarName(int Cn, string NomeVar, out double Val, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteReadVarName(NomeVar, out Val, out Resp);
            return Res;
        }

        /// <summary>
        /// Operand order is the output number, then the address of the ISO variable holding the
        /// value. The double is rounded by Convert.ToInt32, nearest with ties to even (2.5 gives 2,
        /// 3.5 gives 4), and a value outside the Int32 range throws OverflowException.
        /// </summary>
        void RemoteWriteOut(int Cn)
        {
            int NumOfOut = MyCpu.FetchInt32;
            int ValOut = MyCpu.FetchInt32;
            bool Resp;
            double freg = MyCpu.MyGestIstr.GetVarIsoNs(ValOut);
            int iReg = Convert.ToInt32(freg);
            int Res = MyMaster.MyClient[Cn].WriteOut(out Resp, iReg, NumOfOut);
            SetRuntTime(Res, Resp);
        }
        public int RemoteWriteOut(int Cn, int Nout, int Val, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].WriteOut(out Resp, Val, Nout);
            return Res;
        }

        /// <summary>
        /// Serves codes 14 (Inp true, inputs) and 15 (Inp false, outputs) with the same operands:
        /// the I/O number, then the destination address.
        /// </summary>
        void RemoteReadIo(int Cn, bool Inp)
        {
            int IoNumber = MyCpu.FetchInt32;
            int SaveDest = MyCpu.FetchInt32;
            int Val;
            bool Resp;
            int Res;
            if (Inp)
                Res = MyMaster.MyClient[Cn].ReadInput(out Resp, IoNumber, out Val);
            else
                Res = MyMaster.MyClient[Cn].ReadOut(out Resp, IoNumber, out Val);
            MyCpu.MyGestIstr.SetVarIsoNs(SaveDest, Val);
            SetRuntTime(Res, Resp);
        }
        /// <summary>
        /// Same choice between ReadInput and ReadOut as the CPU handler, but the value is returned
        /// to the caller instead of being stored in an ISO variable.
        /// </summary>
        public int RemoteReadIo(int Cn, int IoNumber, bool IsInput, out int Val, out bool Resp)
        {
            int Res;
            if (IsInput)
                Res = MyMaster.MyClient[Cn].ReadInput(out Resp, IoNumber, out Val);
            else
                Res = MyMaster.MyClient[Cn].ReadOut(out Resp, IoNumber, out Val);
            return Res;
        }
        /// <summary>
        /// The value is read from the ISO variable at ValWriteVar and rounded to an integer the
        /// same way as in RemoteWriteOut before it is written to the user address.
        /// </summary>
        void RemoteWriteCnVar(int Cn)
        {
            int AddrVarUser = MyCpu.FetchInt32;
            int ValWriteVar = MyCpu.FetchInt32;
            bool Resp;
            double freg = MyCpu.MyGestIstr.GetVarIsoNs(ValWriteVar);
            int iReg = Convert.ToInt32(freg);
            int Res = MyMaster.MyClient[Cn].WriteVarCn(out Resp, iReg, AddrVarUser);
            SetRuntTime(Res, Resp);
        }
        public int RemoteWriteCnVar(int Cn, int AddrVarUser, int ValWriteVar, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].WriteVarCn(out Resp, ValWriteVar, AddrVarUser);
            return Res;
        }

        void RemoteReadCnVar(int Cn)
        {
            int AddrVarUser = MyCpu.FetchInt32;
            int SaveDest = MyCpu.FetchInt32;
            int ValRead;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].ReadVarCn(out Resp, AddrVarUser, out ValRead);
            MyCpu.MyGestIstr.SetVarIsoNs(SaveDest, ValRead);
            SetRuntTime(Res, Resp);
        }
        public int RemoteReadCnVar(int Cn, int AddrVarUser, out int ValRead, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].ReadVarCn(out Resp, AddrVarUser, out ValRead);
            return Res;
        }

        /// <summary>
        /// Unlike the CN variable write, the ISO write keeps the full double value read from the
        /// local variable.
        /// </summary>
        void RemoteWriteIsoVar(int Cn)
        {
            int AddrVarIso = MyCpu.FetchInt32;
            int ValWrite = MyCpu.FetchInt32;
            bool Resp;
            double ValWriteVar = MyCpu.MyGestIstr.GetVarIsoNs(ValWrite);
            int Res = MyMaster.MyClient[Cn].WriteVarIso(out Resp, ValWriteVar, AddrVarIso);
            SetRuntTime(Res, Resp);
        }
        public int RemoteWriteIsoVar(int Cn, int AddrVarIso, double ValWrite, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].WriteVarIso(out Resp, ValWrite, AddrVarIso);
            return Res;
        }

        /// <summary>
        /// Operands are two bytes (axis, type) followed by the int32 address of the local variable
        /// whose double value is sent.
        /// </summary>
        void RemoteOffset(int Cn)
        {
            byte Axis = MyCpu.FetchByte;
            byte Type = MyCpu.FetchByte;
            int ValVar = MyCpu.FetchInt32;
            bool Resp;
            double fvalore = MyCpu.MyGestIstr.GetVarIsoNs(ValVar);
            int Res = MyMaster.MyClient[Cn].Offset(out Resp, fvalore, Axis, Type);
            SetRuntTime(Res, Resp);
        }
        public int RemoteOffset(int Cn, byte Axis, byte Tipo, double Val, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].Offset(out Resp, Val, Axis, Tipo);
            return Res;
        }

        void RemoteReadIsoVar(int Cn)
        {
            int AddrVarIso = MyCpu.FetchInt32;
            int SaveDest = MyCpu.FetchInt32;
            double ValRead;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].ReadVarIso(out Resp, AddrVarIso, out ValRead);
            MyCpu.MyGestIstr.SetVarIsoNs(SaveDest, ValRead);
            SetRuntTime(Res, Resp);
        }
        public int RemoteReadIsoVar(int Cn, int AddrVarIso, out double ValRead, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].ReadVarIso(out Resp, AddrVarIso, out ValRead);
            return Res;
        }

        /// <summary>
        /// Each element of the returned array goes into consecutive ISO variables from SaveDest
        /// onward. For example, three values with SaveDest 100 fill variables 100, 101 and 102. The
        /// array length comes from the client, not from NrAxis.
        /// </summary>
        void RemoteGroup(int Cn)
        {
            byte NrAxis = MyCpu.FetchByte;
            byte Type = MyCpu.FetchByte;
            int SaveDest = MyCpu.FetchInt32;
            double[] ValRead;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteGroup(out Resp, NrAxis, Type, out ValRead);
            for (int i = 0; i < ValRead.Length; i++)
                MyCpu.MyGestIstr.SetVarIsoNs(SaveDest + i, ValRead[i]);
            SetRuntTime(Res, Resp);
        }
        public int RemoteGroup(int Cn, byte NrAxis, byte Type, out double[] ValRead, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteGroup(out Resp, NrAxis, Type, out ValRead);
            return Res;
        }

        /// <summary>
        /// Same operand layout as RemoteGroup, but a single value is stored at SaveDest.
        /// </summary>
        void RemoteAxis(int Cn)
        {
            byte Axis = MyCpu.FetchByte;
            byte Type = MyCpu.FetchByte;
            int SaveDest = MyCpu.FetchInt32;
            double ValRead;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteAxis(out Resp, Axis, Type, out ValRead);
            MyCpu.MyGestIstr.SetVarIsoNs(SaveDest, ValRead);
            SetRuntTime(Res, Resp);
        }
        public int RemoteAxis(int Cn, byte Axis, byte Type, out double ValRead, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteAxis(out Resp, Axis, Type, out ValRead);
            return Res;
        }

        /// <summary>
        /// Here the type byte is the only operand before the destination address, and the integer
        /// result is stored as an ISO variable.
        /// </summary>
        void RemoteInfo(int Cn)
        {
            byte Type = MyCpu.FetchByte;
            int SaveDest = MyCpu.FetchInt32;
            int tInfoRead;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteInfo(Type, out Resp, out tInfoRead);
            MyCpu.MyGestIstr.SetVarIsoNs(SaveDest, tInfoRead);
            SetRuntTime(Res, Resp);
        }
        public int RemoteInfo(int Cn, byte Type, out int Info, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteInfo(Type, out Resp, out Info);
            return Res;
        }

        /// <summary>
        /// The single int32 operand is the destination address for the value the client reports.
        /// </summary>
        void RemoteMove(int Cn)
        {
            int AddrVarIso = MyCpu.FetchInt32;
            int Valore;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteMove(out Resp, out Valore);
            MyCpu.MyGestIstr.SetVarIsoNs(AddrVarIso, Valore);
            SetRuntTime(Res, Resp);
        }
        public int RemoteMove(int Cn, out int Move, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteMove(out Resp, out Move);
            return Res;
        }

        /// <summary>
        /// When the exchange succeeds the client's result is forced to 0, so a status value never
        /// becomes a runtime error. Only a failed exchange sets ERROR_REMOTE_FAILED.
        /// </summary>
        void RemoteStatus(int Cn)
        {
            int AddrVarIso = MyCpu.FetchInt32;
            int valore;
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteStatus(out Resp, out valore);
            if (Resp)
                Res = 0;
            MyCpu.MyGestIstr.SetVarIsoNs(AddrVarIso, valore);
            SetRuntTime(Res, Resp);
        }
        public int RemoteStatus(int Cn, out int Status, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteStatus(out Resp, out Status);
            return Res;
        }

        /// <summary>
        /// The command byte is followed by the address of the variable holding its parameter. The
        /// parameter is rounded to an integer like the other integer writes.
        /// </summary>
        void RemoteCmd(int Cn)
        {
            byte Cmd = MyCpu.FetchByte;
            int ValPar = MyCpu.FetchInt32;
            double fvalore = MyCpu.MyGestIstr.GetVarIsoNs(ValPar);
            int ivalore = Convert.ToInt32(fvalore);
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteCmd(out Resp, Cmd, ivalore);
            SetRuntTime(Res, Resp);
        }
        public int RemoteCmd(int Cn, byte Cmd, int ValPar, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteCmd(out Resp, Cmd, ValPar);
            return Res;
        }
        /// <summary>
        /// Has no CPU handler in Remote(); it is reachable only through this public method.
        /// </summary>
        public int RemoteGetAllarm(int Cn, out string[] Allarm, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteGetAllarm(out Resp, out Allarm);
            return Res;
        }

        /// <summary>
        /// Pause, stop and run take no operands beyond the function code and the client index.
        /// </summary>
        void RemotePause(int Cn)
        {
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemotePause(out Resp);
            SetRuntTime(Res, Resp);
        }
        public int RemotePause(int Cn, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemotePause(out Resp);
            return Res;
        }
        /// <summary>
        /// Public only, like RemoteGetAllarm; no function code in Remote() reaches it.
        /// </summary>
        public int RemoteGetNrAxis(int Cn, out int NrAxis, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteNrAXis(out Resp, out NrAxis);
            return Res;
        }

        void RemoteStop(int Cn)
        {
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteStop(out Resp);
            SetRuntTime(Res, Resp);
        }
        public int RemoteStop(int Cn, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteStop(out Resp);
            return Res;
        }

        void RemoteRun(int Cn)
        {
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteRun(out Resp);
            SetRuntTime(Res, Resp);
        }
        public int RemoteRun(int Cn, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteRun(out Resp);
            return Res;
        }

        /// <summary>
        /// The run byte precedes the zero-terminated path, and the path gets the same $APPPATH
        /// expansion as in GetPath.
        /// </summary>
        void RemoteLoad(int Cn)
        {
            byte Run = MyCpu.FetchByte;
            string PathFile = GetPath();
            bool Resp;
            int Res = MyMaster.MyClient[Cn].RemoteLoad(PathFile, Run, out Resp);
            SetRuntTime(Res, Resp);
        }
        /// <summary>
        /// Public callers pass the path as is, so no $APPPATH expansion happens here.
        /// </summary>
        public int RemoteLoad(int Cn, string PathFile, byte Run, out bool Resp)
        {
            int Res = MyMaster.MyClient[Cn].RemoteLoad(PathFile, Run, out Resp);
            return Res;
        }
    }

}
