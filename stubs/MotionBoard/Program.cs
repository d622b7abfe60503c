// Plain stand-in of the motion board: a console program that answers GalmeNex.Gest.Link's Ethernet frames on
// 127.0.0.1 (see Board.cs). MotionBoard [port] [axes]: defaults are those of the shipped IsoUs.cfg (6000, 3 axes).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace MotionBoard
{
    static class Program
    {
        // codici dei frame di Link
        const int IDREADCHARMEMORY = 17, IDREADINTMEMORY = 19, IDREADINT32MEMORY = 3;
        const int IDWRITECHARMEMORY = 16, IDWRITEINTMEMORY = 18, IDWRITEMEMORY = 2;
        const int IDCALLIFS = 4, IDCALLIFSFAST = 9;

        static int Main(string[] args)
        {
            int Port = args.Length > 0 ? int.Parse(args[0]) : 6000;
            Board MyBoard = new Board(args.Length > 1 ? int.Parse(args[1]) : 3);
            TcpListener Listener = new TcpListener(IPAddress.Loopback, Port);
            Listener.Start();
            Console.WriteLine("MotionBoard listening on 127.0.0.1:" + Port);
            while (true)
            {
                using (TcpClient Client = Listener.AcceptTcpClient())
                {
                    Console.WriteLine("connected");
                    try { Serve(Client.GetStream(), MyBoard); }
                    catch (IOException) { }
                    Console.WriteLine("disconnected");
                }
            }
        }

        /// <summary>One connection: header [id, 0, len/Nret, len>>8/Nbytes, addr 4 bytes], then data or parameters.</summary>
        static void Serve(NetworkStream Stream, Board MyBoard)
        {
            byte[] Head = new byte[8];
            while (ReadAll(Stream, Head))
            {
                int Len = Head[2] | (Head[3] << 8);
                int Addr = BitConverter.ToInt32(Head, 4);
                switch (Head[0])
                {
                    case IDREADCHARMEMORY: case IDREADINTMEMORY: case IDREADINT32MEMORY:
                        Stream.Write(MyBoard.Read(Addr, Len), 0, Len);
                        break;
                    case IDWRITECHARMEMORY: case IDWRITEINTMEMORY: case IDWRITEMEMORY:
                        byte[] Data = new byte[Len];
                        if (!ReadAll(Stream, Data)) return;
                        MyBoard.Write(Addr, Data, 0, Len);
                        break;
                    case IDCALLIFS: case IDCALLIFSFAST:
                        byte[] Param = new byte[Head[0] == IDCALLIFS ? MyBoard.NumParam(Addr) * 4 : Head[3]];
                        if (!ReadAll(Stream, Param)) return;
                        byte Ret = MyBoard.CallIfs(Addr, Param);
                        if (Head[2] > 0)
                        {
                            byte[] Reply = new byte[Head[2]];
                            Reply[0] = Ret;
                            Stream.Write(Reply, 0, Reply.Length);
                        }
                        break;
                    default:
                        Console.WriteLine("unknown frame " + Head[0]);
                        return;
                }
            }
        }

        static bool ReadAll(Stream S, byte[] Buff)
        {
            for (int Got = 0, N; Got < Buff.Length; Got += N)
                if ((N = S.Read(Buff, Got, Buff.Length - Got)) == 0) return false;
            return true;
        }
    }
}
