// Plain stand-in of a remote CNC: a console program that answers GalmeNex.ClientCs's TCP frames on 127.0.0.1
// (state in Cnc.cs). Written from the frames ClientCs (GalmeNex/Client_Cs.cs) writes and the bytes it reads:
// command byte, then fixed fields or a NUL-ended string; replies of 1 status byte (0 = OK), then an int32 or
// double(s), little-endian as BitConverter. RemoteCnc [port] [axes]: defaults 6001, 3 axes.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RemoteCnc
{
    static class Program
    {
        // codici dei comandi di ClientCs
        const int LOAD = 1, RUN = 2, STOP = 3, PAUSE = 4, STATUS = 5, MOVE = 6, INFO = 7, AXIS = 8, GROUP = 9;
        const int READISOVAR = 10, WRITEISOVAR = 11, READCNVAR = 12, WRITECNVAR = 13;
        const int READINPUT = 14, READOUT = 15, WRITEOUT = 16, READVARNAME = 17, WRITEVARNAME = 18;
        const int CMD = 19, NRAXIS = 20, ALLARM = 21, OFFSET = 22;
        const byte OK = 0; // ClientCs.OK

        static int Main(string[] args)
        {
            int Port = args.Length > 0 ? int.Parse(args[0]) : 6001;
            Cnc MyCnc = new Cnc(args.Length > 1 ? int.Parse(args[1]) : 3);
            TcpListener Listener = new TcpListener(IPAddress.Loopback, Port);
            Listener.Start();
            Console.WriteLine("RemoteCnc listening on 127.0.0.1:" + Port);
            while (true)
            {
                using (TcpClient Client = Listener.AcceptTcpClient())
                {
                    Console.WriteLine("connected");
                    try { Serve(Client.GetStream(), MyCnc); }
                    catch (IOException) { }
                    Console.WriteLine("disconnected");
                }
            }
        }

        /// <summary>One connection: a frame, its reply, until the client closes (IOException from Read).</summary>
        static void Serve(NetworkStream Stream, Cnc MyCnc)
        {
            while (true)
            {
                MemoryStream Reply = new MemoryStream();
                Reply.WriteByte(OK);
                int Cmd = Read(Stream, 1)[0];
                switch (Cmd)
                {
                    case LOAD:
                        byte Run = Read(Stream, 1)[0];
                        MyCnc.Load(ReadString(Stream), Run != 0);
                        break;
                    case RUN: MyCnc.Run(); break;
                    case STOP: MyCnc.Stop(); break;
                    case PAUSE: MyCnc.Pause(); break;
                    case STATUS: Put(Reply, MyCnc.Status); break;
                    case MOVE: Put(Reply, 0); break;                    // nessun asse in moto
                    case INFO: Read(Stream, 1); Put(Reply, 0); break;   // tipo preso, info 0
                    case NRAXIS: Put(Reply, MyCnc.Nassi); break;
                    case AXIS:
                    {
                        byte[] P = Read(Stream, 2);                     // asse, tipo
                        Put(Reply, MyCnc.GetAxis(P[0], P[1]));
                        break;
                    }
                    case GROUP:
                    {
                        byte[] P = Read(Stream, 2);                     // numero di assi (dal primo), tipo
                        for (int i = 0; i < P[0]; i++) Put(Reply, MyCnc.GetAxis(i, P[1]));
                        break;
                    }
                    case OFFSET:
                    {
                        byte[] P = Read(Stream, 10);                    // asse, tipo, valore double
                        MyCnc.SetAxis(P[0], P[1], BitConverter.ToDouble(P, 2));
                        break;
                    }
                    case READISOVAR: Put(Reply, MyCnc.Get(MyCnc.VarIso, ReadInt32(Stream))); break;
                    case WRITEISOVAR:
                    {
                        byte[] P = Read(Stream, 12);                    // indirizzo, valore double
                        MyCnc.VarIso[BitConverter.ToInt32(P, 0)] = BitConverter.ToDouble(P, 4);
                        break;
                    }
                    case READCNVAR: Put(Reply, MyCnc.Get(MyCnc.VarCn, ReadInt32(Stream))); break;
                    case WRITECNVAR: MyCnc.VarCn[ReadInt32(Stream)] = ReadInt32(Stream); break;    // indirizzo, poi valore
                    case READINPUT: ReadInt32(Stream); Put(Reply, 0); break;   // ingressi a 0
                    case READOUT: Put(Reply, MyCnc.Get(MyCnc.Uscite, ReadInt32(Stream))); break;
                    case WRITEOUT: MyCnc.Uscite[ReadInt32(Stream)] = ReadInt32(Stream); break;      // uscita, poi valore
                    case READVARNAME: Put(Reply, MyCnc.Get(MyCnc.VarName, ReadString(Stream))); break;
                    case WRITEVARNAME:
                    {
                        double Val = BitConverter.ToDouble(Read(Stream, 8), 0);   // valore, poi il nome
                        MyCnc.VarName[ReadString(Stream)] = Val;
                        break;
                    }
                    case CMD: Read(Stream, 5); break;                   // comando, parametro int32
                    case ALLARM:
                        // primo passo: lunghezza degli allarmi (0, nessun allarme); secondo: le stringhe, ognuna con il suo NUL
                        if (Read(Stream, 1)[0] == 0) Put(Reply, MyCnc.Allarmi.Length);
                        else Reply.Write(MyCnc.Allarmi, 0, MyCnc.Allarmi.Length);
                        break;
                    default:
                        Console.WriteLine("unknown command " + Cmd);
                        return;
                }
                Stream.Write(Reply.ToArray(), 0, (int)Reply.Length);
            }
        }

        static void Put(MemoryStream Reply, int Val) => Reply.Write(BitConverter.GetBytes(Val), 0, 4);

        static void Put(MemoryStream Reply, double Val) => Reply.Write(BitConverter.GetBytes(Val), 0, 8);

        static int ReadInt32(Stream S) => BitConverter.ToInt32(Read(S, 4), 0);

        /// <summary>A NUL-ended string, one byte per char as ClientCs writes it.</summary>
        static string ReadString(Stream S)
        {
            StringBuilder Str = new StringBuilder();
            for (byte C; (C = Read(S, 1)[0]) != 0; ) Str.Append((char)C);
            return Str.ToString();
        }

        static byte[] Read(Stream S, int Len)
        {
            byte[] Buff = new byte[Len];
            for (int Got = 0, N; Got < Len; Got += N)
                if ((N = S.Read(Buff, Got, Len - Got)) == 0) throw new IOException("closed");
            return Buff;
        }
    }
}
