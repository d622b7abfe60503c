/*
 * Implements a blocking TCP client that exchanges small binary request and reply packets with a
 * remote controller. Each command builds a request whose first byte is a command code. The rest of
 * the request is little-endian 32-bit integers, doubles in BitConverter's host byte order, or
 * zero-terminated names. EthPut sends the request and EthRead then reads a fixed-size reply whose
 * first byte is the controller's status. The command methods hold one static lock across the whole
 * exchange and return that status or -1, with Resp telling whether the exchange finished. Connect
 * must run first, since with no socket every exchange ends in the catch with -1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace GalmeNex
{

    public class ClientCs
    {
        /// <summary>
        /// Owner whose GetLink.MyCpu.MyCpuCore.TypeRun the command paths check first; when it is
        /// positive the command returns 0 with Resp true and zeroed outputs, and sends nothing.
        /// </summary>
        Master MyMaster = null;
        public string IpAddr;
        public int Port;
        /// <summary>
        /// Set true both after a real connect and after the fallback to demo mode, so Connect
        /// returns early in either case; only Close's socket path clears it.
        /// </summary>
        public bool IsConnect = false;
        Socket MySock = null;
        /// <summary>
        /// When true, EthPut drops the request and EthRead returns zero-filled buffers of the
        /// requested length, so commands complete with status 0 and zero values without network
        /// traffic.
        /// </summary>
        internal bool DemoMode = false;
        /// <summary>
        /// Static, so one lock serializes exchanges across every ClientCs instance; on a shared
        /// socket this keeps each reply read by the caller that sent the matching request.
        /// </summary>
        private static readonly Object _locker = new Object();
        /// <summary>
        /// Only stores the owner and endpoint; no socket exists until Connect runs.
        /// </summary>
        public ClientCs(Master Ms, string ipaddr, int port)
        {
            MyMaster = Ms;
            IpAddr = ipaddr;
            Port = port;
        }

        /// <summary>
        /// Opens a blocking IPv4 TCP connection. If connecting throws, the error is swallowed, demo
        /// mode is switched on and false is returned. Once IsConnect is set by either path, later
        /// calls return true without building a new socket.
        /// </summary>
        public bool Connect()
        {
            if (IsConnect) return true;
            lock (_locker)
            {
                // Get socket
                MySock = new
                 System.Net.Sockets.Socket(
                  System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream,
                 System.Net.Sockets.ProtocolType.Tcp);
                // Parse runs outside the try, so a malformed address string reaches the caller as
                // an exception instead of switching to demo mode.
                IPAddress addr = System.Net.IPAddress.Parse(IpAddr);
                IPEndPoint endpointHost = new IPEndPoint(addr, Port);
                // Timeouts are in milliseconds: a send or receive stalled longer than 5 s throws
                // SocketException, which EthPut and EthRead rewrap and the command methods turn
                // into -1 with Resp false.
                MySock.ReceiveTimeout = 5000;
                MySock.SendTimeout = 5000;
                try
                {
                    MySock.Connect(endpointHost);
                    DemoMode = false;
                    IsConnect = true;
                    return true;
                }
                catch
                {
                    DemoMode = true;
                    IsConnect = true;
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns true without touching any state in demo mode or before Connect. On the socket
        /// path IsConnect is cleared before Disconnect, so the flag ends false even when Disconnect
        /// or Close throws and false is returned.
        /// </summary>
        public bool Close()
        {
            if (DemoMode || MySock == null) return true;
            lock (_locker)
            {
                try
                {
                    IsConnect = false;
                    MySock.Disconnect(false);
                    MySock.Close();
                    return true;

                }
                catch
                {

                    return false;
                }
            }
        }
        /// <summary>
        /// Sends the whole request in one blocking Send. A socket error is rethrown as a plain
        /// System.Exception carrying only the message, and each command method catches it
        /// generically.
        /// </summary>
        private void EthPut(byte[] BufferOut)
        {

            if (DemoMode) return;
            try
            {
                MySock.Send(BufferOut,BufferOut.Length, System.Net.Sockets.SocketFlags.None);
            }
            catch (System.Net.Sockets.SocketException se)
            {
                throw new System.Exception(se.Message);
            }
        }

        /// <summary>
        /// Returns exactly LenDati bytes, looping over Receive because TCP can deliver one reply in
        /// several pieces.
        /// </summary>
        private byte[] EthRead(int LenDati)
        {
            byte[] BufferIn;
            byte[] BufferInTotal;
            int In, NrTotChart;
            if (DemoMode)
            {
                // Demo reply: LenDati zero bytes, so the status byte and any value decoded from it
                // read as 0.
                byte[] zer = new byte[LenDati];
                return zer;
            }
            // Rejects a negative length before any buffer is sized from it.
            if (LenDati < 0) throw new System.Exception("Invalid data length");
            In = 0;
            NrTotChart = 0;
            // The chunk buffer is no larger than the reply or the socket's receive buffer. For
            // LenDati 0 it is empty, the loop is skipped and an empty array is returned.
            BufferIn = new byte[Math.Min(LenDati, Math.Max(1, MySock.ReceiveBufferSize))];
            try
            {
                using (System.IO.MemoryStream Received = new System.IO.MemoryStream(BufferIn.Length))
                {
                    // Aspetto tutti i pacchetti
                    while (NrTotChart < LenDati)
                    {
                        // Asks only for the bytes still missing, so bytes of a following reply are
                        // never consumed. Example: a 9-byte reply arriving as 4 then 5 bytes takes
                        // two passes, with NrTotChart going to 4 then 9.
                        In = MySock.Receive(BufferIn, Math.Min(BufferIn.Length, LenDati - NrTotChart), System.Net.Sockets.SocketFlags.None);
                        // Receive returns 0 once the peer has closed the connection; this is
                        // turned into a connection-reset error so the loop cannot spin forever.
                        if (In <= 0) throw new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.ConnectionReset);
                        Received.Write(BufferIn, 0, In);
                        NrTotChart += In;
                    }
                    BufferInTotal = Received.ToArray();
                }
               
                return BufferInTotal;
            }
            catch (System.Net.Sockets.SocketException se)
            {
                BufferIn = null;
                // Rewrapped as in EthPut; exceptions that are not socket errors pass through
                // unchanged to the caller's catch.
                throw new System.Exception(se.Message);
            }

            
        }
        /// <summary>
        /// Al controllo remoto viene inviato un comando per scrivere una variabile NomeVar
        /// Se presente ritorna 0 altrimenti ritorna -1
        /// </summary>
        /// <param name="NomeVar">Nome della variabile da far scrivere</param>
        /// <param name="Value">Valore scritto</param>
        /// <returns></returns>
        internal int RemoteWriteVarName(string NomeVar, double Value, out bool Resp)
        {
            // A positive TypeRun answers success at once without contacting the controller. The
            // same short-circuit opens most command methods below.
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                // Request layout: command 18, the value's 8 BitConverter bytes, the name one byte
                // per character, then a zero terminator. Example: name "X1" gives 2 + 10 = 12
                // bytes: 18, eight value bytes, 'X', '1', 0.
                byte[] SendBuffer = new byte[NomeVar.Length + 10];
                SendBuffer[0] = 18; // Comando per scrivere variabile
                byte[] value = BitConverter.GetBytes(Value);
                // Ricopia il valore del double
                for (int i = 0; i < 8; i++) SendBuffer[1 + i] = value[i];
                // The cast keeps only the low byte of each char, so characters above U+00FF are
                // not sent as written.
                for (int i = 0; i < NomeVar.Length; i++) SendBuffer[9 + i] = (byte)NomeVar[i];
                SendBuffer[SendBuffer.Length - 1] = 0;
                try
                {
                    // Invia pacchetto e aspetta risposta
                    EthPut(SendBuffer);
                    // The reply is a single status byte returned as is; -1 with Resp false means
                    // the exchange itself failed.
                    byte[] BufferIn = EthRead(1);
                    Resp = true;
                    return BufferIn[0];
                }
                catch
                {
                    Resp = false;
                    return -1;
                }
            }
        }
        /// <summary>
        /// Al controllo remoto viene richiesta la lettura di una variabile NomeVar
        /// ritorna 0 se OK altrimenti -1
        /// Var rappresenta il valore letto
        /// </summary>
        /// <param name="NomeVar">Nome della variabile da far leggere</param>
        /// <param name="Var">Valore letto</param>
        /// <returns></returns>
        internal int RemoteReadVarName(string NomeVar, out double Var, out bool Resp)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true;Var=0.0; return 0; }
            lock (_locker)
            {
                // Request: command 17, the name bytes and a zero terminator, so "AB" becomes 4
                // bytes.
                byte[] SendBuffer = new byte[NomeVar.Length + 2];
                SendBuffer[0] = 17; // Comando per leggere variabile
                                    // Ricopia il nome della variabile
                for (int i = 0; i < NomeVar.Length; i++) SendBuffer[1 + i] = (byte)NomeVar[i];
                SendBuffer[SendBuffer.Length - 1] = 0;
                // Set before the try so Var is 0.0 when the exchange fails.
                Var = 0.0;
                try
                {
                    // Invia pacchetto e aspetta risposta
                    EthPut(SendBuffer);
                    // Reply: status byte, then the 8 bytes of the double at indexes 1 to 8,
                    // decoded with BitConverter in host byte order.
                    byte[] BufferIn = EthRead(9);
                    Resp = true;
                    byte[] val = new byte[8];
                    for (int i = 0; i < 8; i++) val[i] = BufferIn[1 + i];

                    Var = BitConverter.ToDouble(val, 0);
                    return BufferIn[0];
                }
                catch
                {
                    Resp = false;
                    return -1;
                }

            }
        }
        internal int RemoteLoad(string Path, byte Run, out bool Resp)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                // Request: command 1, the Run byte, the path one byte per character and a zero
                // terminator, Path.Length + 3 bytes in all; the reply is one status byte.
                byte[] SendBuffer = new byte[Path.Length + 3];
                SendBuffer[0] = 1;
                SendBuffer[1] = Run;
                // Ricopia il percorso
                for (int i = 0; i < Path.Length; i++) SendBuffer[2 + i] = (byte)Path[i];
                SendBuffer[SendBuffer.Length - 1] = 0;
                try
                {
                    // Invia pacchetto e aspetta risposta
                    EthPut(SendBuffer);
                    byte[] BufferIn = EthRead(1);
                    Resp = true;
                    return BufferIn[0];
                }
                catch
                {
                    Resp = false;
                    return -1;
                }
            }
        }

        /// <summary>
        /// Run (2), stop (3) and pause (4) are one-byte requests with a one-byte status reply
        /// through Remote1Par, each made under the shared lock.
        /// </summary>
        internal int RemoteRun(out bool Resp)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return Remote1Par(out Resp, 2);
            }
        }
        internal int RemoteStop(out bool Resp)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return Remote1Par(out Resp, 3);
            }
        }
        internal int RemotePause(out bool Resp)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return Remote1Par(out Resp, 4);
            }
        }
        /// <summary>
        /// Has no TypeRun check of its own; RemoteRead applies it, and in that case NrAxis is 0.
        /// Command 20 replies with status plus a 4-byte little-endian count.
        /// </summary>
        internal int RemoteNrAXis(out bool Resp, out int NrAxis)
        {
            lock (_locker)
            {
                return RemoteRead(out Resp, out NrAxis, 20);
            }
        }
        internal int RemoteStatus(out bool Resp, out int Var)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true;Var=0; return 0; }
            lock (_locker)
            {
                return RemoteRead(out Resp, out Var, 5);
            }
        }
        /// <summary>
        /// Command 19 carries a sub-command byte and a 32-bit parameter; SendRemoteCmd builds the
        /// layout.
        /// </summary>
        internal int RemoteCmd(out bool Resp, byte Cmd, int ValPar)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return SendRemoteCmd(out Resp, 19, Cmd, ValPar);

            }
        }

        /// <summary>
        /// Al controllo remoto viene richiesta la lettura degli allarmi
        /// ritorna 0 se OK altrimenti -1
        /// Allarm rappresenta gli allarmi letti
        /// </summary>
        /// <param name="Resp"></param>
        /// <param name="Allarm">Allarmi letti</param>
        /// <returns></returns>
        internal int RemoteGetAllarm(out bool Resp, out string[] Allarm )
        {
            // Set before the short-circuit so the out value is null whenever nothing is read.
            Allarm = null;
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                // RemoteString takes no lock itself and relies on this one, because its two
                // request/reply rounds must not be split by another command.
                return RemoteString(out Resp, 21, out Allarm);
            }
        }
        /// <summary>
        /// Invio Command , Il controller risponde con la lunghezza dell'allarme
        /// Poi invia l'allarme che può contenere più stringhe separate dal carattere nullo
        /// </summary>
        /// <param name="Resp"></param>
        /// <param name="Command"></param>
        /// <param name="Allarm"></param>
        /// <returns></returns>
        private int RemoteString(out bool Resp, byte Command, out string[] Allarm)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true;Allarm = null; return 0; }
            byte[] SendBuffer = new byte[2];
            SendBuffer[0] = Command;
            // Round one, step byte 0, asks only for the length of the alarm text.
            SendBuffer[1] = 0; // First step per ricevere la lunghezza della stringa in bytes

            try
            {
                // Invia pacchetto e aspetta risposta 
                EthPut(SendBuffer);
                // Round one reply: a status byte, which this round does not inspect, then the text
                // length as 4 little-endian bytes at indexes 1 to 4.
                byte[] BufferIn = EthRead(5); // 1 di stato e 4 lunghezza dell'allarme
                Resp = true;
                // Example: bytes 0x06, 0x00, 0x00, 0x00 give Len 6. A top byte of 0x80 or more
                // makes Len negative, which the next check rejects.
                int Len = BufferIn[4]; Len <<= 8;
                Len += BufferIn[3]; Len <<= 8;
                Len += BufferIn[2]; Len <<= 8;
                Len += BufferIn[1];
                // int.MaxValue is refused because Len + 1 below would overflow.
                if (Len < 0 || Len == int.MaxValue) throw new System.Exception("Invalid alarm length");
                // With no alarms the result is 0 and a null array, not an empty one.
                if (Len == 0) { Allarm = null; return 0; }
                // Ora invia secondo passaggio di richiesta e ricevi l'allarme
                SendBuffer[0] = Command;
                SendBuffer[1] = 1; // Secondo step per ricevere la stringa
                // Invia pacchetto e aspetta risposta 
                EthPut(SendBuffer);
                // Round two reply: status byte plus Len text bytes. A nonzero status ends with a
                // null array and returns that status.
                BufferIn = EthRead(Len + 1);
                if (BufferIn[0] != 0) { Allarm = null; return BufferIn[0]; }
                // Ora spezzetto la stringa di allarmi in sottostringhe 
                List<string> MyLstr = new List<string>();
                string str = "";
                // Each zero byte closes one string. Example: Len 6 holding "AB\0CD\0" yields
                // {"AB","CD"}; for "AB\0CD" the trailing text has no terminator and is not added,
                // giving {"AB"}; two zeros in a row add an empty string.
                for (int i = 0; i < Len; i++)
                {
                    if (BufferIn[i + 1] == 0) { MyLstr.Add(str); str = ""; continue; }
                    // Each byte becomes one char of value 0 to 255, with no multi-byte decoding.
                    str += ((char)BufferIn[i + 1]).ToString();
                }
                Allarm = new string[MyLstr.Count];
                for (int i = 0; i < MyLstr.Count; i++) Allarm[i] = MyLstr[i];
                return BufferIn[0]; // OK
            }
            catch
            {
                Resp = false;
                Allarm = null;
                return -1;
            }
        }
        /// <summary>
        /// Command 6: one request byte, reply of status plus a little-endian int.
        /// </summary>
        internal int RemoteMove(out bool Resp, out int Var)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            lock (_locker)
            {
                return RemoteRead(out Resp, out Var, 6);
            }
        }
        /// <summary>
        /// Command 7 with one Tipo byte; RemoteRead1Par applies the TypeRun check.
        /// </summary>
        internal int RemoteInfo(byte Tipo, out bool Resp, out int Var)
        {
            lock (_locker)
            {
                return RemoteRead1Par(out Resp, out Var, Tipo, 7);
            }
        }
        /// <summary>
        /// Command 8 with axis and type bytes; the reply holds one double, and RemoteReadDouble2Par
        /// applies the TypeRun check.
        /// </summary>
        internal int RemoteAxis(out bool Resp, byte Axis, byte Tipo, out double Var)
        {
            lock (_locker)
            {
                return RemoteReadDouble2Par(out Resp, out Var, Axis, Tipo, 8);
            }
        }
        /// <summary>
        /// Command 9; the reply carries NAxis doubles, with RemoteReadGroup checking TypeRun and
        /// adjusting NAxis.
        /// </summary>
        internal int RemoteGroup(out bool Resp, byte NAxis, byte Tipo, out double[] Var)
        {
            lock (_locker)
            {
                return RemoteReadGroup(out Resp, out Var, NAxis, Tipo, 9);
            }
        }

        /// <summary>
        /// Command 10 with a 32-bit little-endian address; the reply is status plus a double.
        /// </summary>
        internal int ReadVarIso(out bool Resp, int Addr, out double Var)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true;Var=0; return 0; }
            lock (_locker)
            {
                return RemoteReadDouble(out Resp, out Var, Addr, 10);
            }
        }
        /// <summary>
        /// Command 11: address, then the double; the reply is one status byte.
        /// </summary>
        internal int WriteVarIso(out bool Resp, double Val, int Addr)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return RemoteWriteDouble(out Resp, Val, Addr, 11);
            }
        }
        /// <summary>
        /// RemoteWriteOffset has no TypeRun check, so this check is the only one on the offset
        /// path.
        /// </summary>
        internal int Offset(out bool Resp, double Val, byte Axis, byte Tipo)
        {

            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true;  return 0; }
            lock (_locker)
            {
                int Result = RemoteWriteOffset(out Resp, Val, Axis, Tipo);
                return Result;
            }
        }
        /// <summary>
        /// Command 12 reads a 32-bit value at a 32-bit address; command 13 in WriteVarCn writes
        /// one.
        /// </summary>
        internal int ReadVarCn(out bool Resp, int Addr, out int Var)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            lock (_locker)
            {
                return RemoteReadInt32(out Resp, out Var, Addr, 12);
            }
        }
        internal int WriteVarCn(out bool Resp, int Val, int Addr)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return RemoteWriteInt32(out Resp, Val, Addr, 13);
            }
        }
        
        /// <summary>
        /// Inputs and outputs reuse the int32 address helpers, with the input or output number as
        /// the address: 14 reads an input, 15 reads an output, 16 writes an output.
        /// </summary>
        internal int ReadInput(out bool Resp, int Npinp, out int Var)
        {

            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            lock (_locker)
            {
                return RemoteReadInt32(out Resp, out Var, Npinp, 14);

            }
        }
        internal int ReadOut(out bool Resp, int Nout, out int Var)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            lock (_locker)
            {
                return RemoteReadInt32(out Resp, out Var, Nout, 15);

            }
        }
        internal int WriteOut(out bool Resp, int Val, int Nout)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            lock (_locker)
            {
                return RemoteWriteInt32(out Resp, Val, Nout, 16);

            }
        }
        /// <summary>
        /// Shared body for commands with no argument: one request byte, one status byte back. It
        /// takes no lock; callers hold _locker.
        /// </summary>
        private int Remote1Par(out bool Resp, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            byte[] SendBuffer = new byte[1];
            SendBuffer[0] = Command;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(1);
                Resp = true;
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                return -1;
            }
        }

        internal const int OK = 0;
        internal const int ERROR_COMPILER = 1;
        
        /// <summary>
        /// Request: command, sub-command, then Par little-endian in bytes 2 to 5, taking the low
        /// byte and shifting right by 8 each time. Example: 300 (0x12C) gives 0x2C, 0x01, 0x00,
        /// 0x00, and -1 gives four 0xFF bytes because &gt;&gt; on int keeps the sign.
        /// </summary>
        private int SendRemoteCmd(out bool Resp, byte Command, byte Cmd, int Par)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            byte[] SendBuffer = new byte[6];
            SendBuffer[0] = Command;
            SendBuffer[1] = Cmd;
            SendBuffer[2] = (byte)Par;
            Par >>= 8; SendBuffer[3] = (byte)Par;
            Par >>= 8; SendBuffer[4] = (byte)Par;
            Par >>= 8; SendBuffer[5] = (byte)Par;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(1);
                Resp = true;
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                return -1;
            }
        }
        /// <summary>
        /// Command byte plus one parameter byte, one status byte back; it takes no lock of its own.
        /// </summary>
        private int Remote2Par(out bool Resp, byte Command, byte Par)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            byte[] SendBuffer = new byte[2];
            SendBuffer[0] = Command;
            SendBuffer[1] = Par;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(1);
                Resp = true;
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                return -1;
            }
        }
        /// <summary>
        /// Al controllo remoto viene inviato il comando Command e letto un valore intero
        /// ritorna lo stato se OK altrimenti -1
        /// Var rappresenta il valore letto
        /// </summary>
        /// <param name="Var">Valore letto</param>
        /// <param name="Command">Comando da inviare</param>
        /// <returns></returns>
        private int RemoteRead(out bool Resp, out int Var, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            byte[] SendBuffer = new byte[1];
            SendBuffer[0] = Command;
            Var = 0;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(5);
                Resp = true;
                // Rebuilds the int from bytes 1 to 4 starting at the highest, so each shift moves
                // earlier bytes up. Example: 0x10, 0x27, 0x00, 0x00 gives 10000, and a byte 4 of
                // 0x80 or more gives a negative int.
                Var = BufferIn[4]; Var <<= 8;
                Var = Var + BufferIn[3]; Var <<= 8;
                Var = Var + BufferIn[2]; Var <<= 8;
                Var = Var + BufferIn[1];
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = 0;
                return -1;
            }
        }

        /// <summary>
        /// Request: command, the address as 4 little-endian bytes, then the double's 8 BitConverter
        /// bytes, 13 bytes in all; the reply is one status byte.
        /// </summary>
        private int RemoteWriteDouble(out bool Resp, double Val, int Addr, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            byte[] SendBuffer = new byte[13];
            SendBuffer[0] = Command;
            SendBuffer[1] = (byte)Addr;
            SendBuffer[2] = (byte)(Addr >> 8);
            SendBuffer[3] = (byte)(Addr >> 16);
            SendBuffer[4] = (byte)(Addr >> 24);
            byte[] value = BitConverter.GetBytes(Val);
            // Ricopia il valore del double
            for (int i = 0; i < 8; i++) SendBuffer[5 + i] = value[i];

            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(1);
                Resp = true;
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                return -1;
            }
        }
        /// <summary>
        /// The command code 22 is fixed here. Request: axis, type, then the double, 11 bytes in
        /// all; the reply is one status byte.
        /// </summary>
        private int RemoteWriteOffset(out bool Resp, double Val, byte Axis, byte Tipo)
        {

            byte[] SendBuffer = new byte[11];
            SendBuffer[0] = 22;
            SendBuffer[1] = Axis;
            SendBuffer[2] = Tipo;
            byte[] value = BitConverter.GetBytes(Val);
            // Ricopia il valore del double
            for (int i = 0; i < 8; i++) SendBuffer[3 + i] = value[i];

            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(1);
                Resp = true;
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                return -1;
            }
        }
        /// <summary>
        /// Request: address then value, both 4 bytes little-endian, 9 bytes in all; the reply is
        /// one status byte.
        /// </summary>
        private int RemoteWriteInt32(out bool Resp, int Val, int Addr, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; return 0; }
            byte[] SendBuffer = new byte[9];
            SendBuffer[0] = Command;
            SendBuffer[1] = (byte)Addr;
            SendBuffer[2] = (byte)(Addr >> 8);
            SendBuffer[3] = (byte)(Addr >> 16);
            SendBuffer[4] = (byte)(Addr >> 24);
            SendBuffer[5] = (byte)Val;
            SendBuffer[6] = (byte)(Val >> 8);
            SendBuffer[7] = (byte)(Val >> 16);
            SendBuffer[8] = (byte)(Val >> 24);
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(1);
                Resp = true;
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                return -1;
            }
        }
        /// <summary>
        /// Same 5-byte reply and decoding as RemoteRead, but the request carries a 4-byte
        /// little-endian address after the command.
        /// </summary>
        private int RemoteReadInt32(out bool Resp, out int Var, int Addr, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true;Var=0; return 0; }
            byte[] SendBuffer = new byte[5];
            SendBuffer[0] = Command;
            SendBuffer[1] = (byte)Addr;
            SendBuffer[2] = (byte)(Addr >> 8);
            SendBuffer[3] = (byte)(Addr >> 16);
            SendBuffer[4] = (byte)(Addr >> 24);
            Var = 0;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(5);
                Resp = true;
                Var = BufferIn[4]; Var <<= 8;
                Var = Var + BufferIn[3]; Var <<= 8;
                Var = Var + BufferIn[2]; Var <<= 8;
                Var = Var + BufferIn[1];
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = 0;
                return -1;
            }
        }

        /// <summary>
        /// Request of command, axis and type; the 9-byte reply is status then a double at indexes 1
        /// to 8.
        /// </summary>
        private int RemoteReadDouble2Par(out bool Resp, out double Var, byte Axis, byte Tipo, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            byte[] SendBuffer = new byte[3];
            SendBuffer[0] = Command;
            SendBuffer[1] = Axis;
            SendBuffer[2] = Tipo;
            Var = 0;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(9);
                Resp = true;
                byte[] val = new byte[8];
                for (int i = 0; i < 8; i++) val[i] = BufferIn[1 + i];
                Var = BitConverter.ToDouble(val, 0);
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = 0.0;
                return -1;
            }

        }
        /// <summary>
        /// Like RemoteReadDouble2Par, but the request carries a 4-byte little-endian address
        /// instead of two byte parameters.
        /// </summary>
        private int RemoteReadDouble(out bool Resp, out double Var, int Addr, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            byte[] SendBuffer = new byte[5];
            SendBuffer[0] = Command;
            SendBuffer[1] = (byte)Addr;
            SendBuffer[2] = (byte)(Addr >> 8);
            SendBuffer[3] = (byte)(Addr >> 16);
            SendBuffer[4] = (byte)(Addr >> 24);
            Var = 0;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(9);
                Resp = true;
                byte[] val = new byte[8];
                for (int i = 0; i < 8; i++) val[i] = BufferIn[1 + i];
                Var = BitConverter.ToDouble(val, 0);
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = 0.0;
                return -1;
            }

        }
        /// <summary>
        /// Command plus one Tipo byte; the reply is status plus a little-endian int, decoded as in
        /// RemoteRead.
        /// </summary>
        private int RemoteRead1Par(out bool Resp, out int Var, byte Tipo, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            byte[] SendBuffer = new byte[2];
            SendBuffer[0] = Command;
            SendBuffer[1] = Tipo;
            Var = 0;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(5);
                Resp = true;
                Var = BufferIn[4]; Var <<= 8;
                Var = Var + BufferIn[3]; Var <<= 8;
                Var = Var + BufferIn[2]; Var <<= 8;
                Var = Var + BufferIn[1];
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = 0;
                return -1;
            }

        }
        /// <summary>
        /// Command plus axis and type bytes; the reply is a 5-byte status and int, decoded as in
        /// RemoteRead.
        /// </summary>
        private int RemoteRead2Par(out bool Resp, out int Var, byte Axis, byte Tipo, byte Command)
        {
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=0; return 0; }
            byte[] SendBuffer = new byte[3];
            SendBuffer[0] = Command;
            SendBuffer[1] = Axis;
            SendBuffer[2] = Tipo;
            Var = 0;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                byte[] BufferIn = EthRead(5);
                Resp = true;
                Var = BufferIn[4]; Var <<= 8;
                Var = Var + BufferIn[3]; Var <<= 8;
                Var = Var + BufferIn[2]; Var <<= 8;
                Var = Var + BufferIn[1];
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = 0;
                return -1;
            }
        }
        /// <summary>
        /// Reading group pos
        /// </summary>
        /// <param name="Resp"></param>
        /// <param name="Var"></param>
        /// <param name="NAxis"> Numero di assi da leggere</param>
        /// <param name="Command"></param>
        /// <returns></returns>
        private int RemoteReadGroup(out bool Resp, out double[] Var, byte NAxis, byte Tipo, byte Command)
        {
            byte[] SendBuffer = new byte[3];
            // NAxis is a byte, so this only catches 0 and turns it into a one-axis read.
            if (NAxis <= 0) NAxis = 1;  // Leggo master
            // This short-circuit returns an array of NAxis zeros, while a failed exchange returns
            // null.
            if (MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) { Resp = true; Var=new double[NAxis]; for (int i=0;i<NAxis;i++) Var[i]=0; return 0; }
            SendBuffer[0] = Command;
            SendBuffer[1] = NAxis;
            SendBuffer[2] = Tipo;
            Var =null;
            try
            {
                // Invia pacchetto e aspetta risposta
                EthPut(SendBuffer);
                // The reply size is 1 + 8 * NAxis, with axis i at bytes 1 + 8i to 8 + 8i. Example:
                // 3 axes read 25 bytes; the largest request, 255 axes, reads 2041.
                byte[] BufferIn = EthRead(1 + 8 * NAxis);
                Resp = true;
                int k = 1;
                byte[] val = new byte[8];
                int l = 0;
                Var = new double[NAxis];
                for (int i = 0; i < NAxis; i++)
                {
                    val[l] = BufferIn[k];
                    val[l + 1] = BufferIn[k + 1];
                    val[l + 2] = BufferIn[k + 2];
                    val[l + 3] = BufferIn[k + 3];
                    val[l + 4] = BufferIn[k + 4];
                    val[l + 5] = BufferIn[k + 5];
                    val[l + 6] = BufferIn[k + 6];
                    val[l + 7] = BufferIn[k + 7];
                    // The scratch array val is refilled for each axis before decoding, so no copy
                    // of it is kept between axes.
                    Var[i] = BitConverter.ToDouble(val, 0);
                    k += 8;
                    l = 0;
                }


                // Returns the status byte even when it is nonzero; the doubles are decoded either
                // way.
                return BufferIn[0];
            }
            catch
            {
                Resp = false;
                Var = null;
                return -1;
            }
        }

    }
}
