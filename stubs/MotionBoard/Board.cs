// Plain stand-in of the motion board (NG35/PC296) that GalmeNex.Gest.Link talks to over Ethernet; not the board's
// firmware. Written from the frames Link sends and from what FixedCpuVirtual, ComandVcpu and the Interpola* classes
// read and write: a memory image with the fixed-address table at 0 (IsoUs.cfg AddressFixed="0"), the command word
// taken and cleared, and the PX motion calls that put the axes at each segment's end at once. No interpolation,
// timing or physics.
using System;
using System.Collections.Generic;

namespace MotionBoard
{
    public class Board
    {
        #region Layout of the memory image
        // tabella fissa (FixedCpuVirtual.SetAddr), puntatori o valori; da 0 a 36 nel costruttore
        const int FIX_FUNZM = 48, FIX_ASSIPRES = 92, FIX_ERRSPACE = 96, FIX_TACCHE = 100, FIX_NLINEA = 104, FIX_CMD = 108;
        const int FIX_CMDPAR1 = 112, FIX_PX = 132, FIX_VERSISO = 172, FIX_CNCVERSION = 180;
        // aree della scheda
        const int STATUS = 0x1000, INGRESSI = 0x1100, USCITE = 0x1200, QUOTE_T = 0x1400, QUOTE_R = 0x1500;
        const int ERR_SPACE = 0x1600, GENERIC = 0x1700, ALLARMI = 0x1800, TACCHE = 0x1900, ACC = 0x1A00, VERSIONE = 0x1B00;
        const int PARMAC = 0x2000;
        // funzioni IFS (indirizzi passati a Link.CallIfs), nell'ordine della tabella: Moveto, Lineto, Arcto, Move,
        // SetPiano, Stop, Stop1, Preset, Cmd, Acq
        const int PX_MOVETO = 1, PX_LINETO = 2, PX_ARCTO = 3, PX_MOVE = 4, PX_SETPIANO = 5, PX_STOP = 6, PX_STOP1 = 7;
        const int PX_PRESET = 8, PX_CMD = 9, PX_ACQ = 10;
        // bit della status word (Master.BIT_*, Vcpu.BIT_STATUS_*_SH)
        const int BIT_ABSREL = 1 << 7, BIT_ACQOK = 1 << 13, BIT_HOMEX = 1 << 14, BIT_ENABLEX = 1 << 23;
        #endregion

        private readonly Dictionary<int, byte> MyMemory = new Dictionary<int, byte>();
        private readonly Dictionary<int, int> MyAnalogOut = new Dictionary<int, int>();
        private readonly int Nassi;

        public Board(int Axes)
        {
            Nassi = Axes;
            // status, ingressi, uscite, quote teoriche e reali, generic, allarmi, tau (us), accelerazione, par. macchina
            int[] Table = { STATUS, INGRESSI, USCITE, QUOTE_T, QUOTE_R, GENERIC, ALLARMI, 1000 /* tau us */, ACC, PARMAC };
            for (int i = 0; i < Table.Length; i++) WriteInt32(i * 4, Table[i]);
            WriteInt32(FIX_ASSIPRES, Nassi);
            WriteInt32(FIX_ERRSPACE, ERR_SPACE);
            WriteInt32(FIX_TACCHE, TACCHE);
            for (int i = 0; i < 10; i++) WriteInt32(FIX_PX + i * 4, PX_MOVETO + i);
            WriteInt32(FIX_VERSISO, 240);
            WriteInt32(FIX_CNCVERSION, VERSIONE);
            byte[] Versione = System.Text.Encoding.ASCII.GetBytes("MotionBoard stand-in");
            Write(VERSIONE, Versione, 0, Versione.Length);
        }

        #region Memory
        public byte[] Read(int Addr, int Len)
        {
            byte[] Buff = new byte[Len];
            for (int i = 0; i < Len; i++) MyMemory.TryGetValue(Addr + i, out Buff[i]);
            return Buff;
        }

        /// <summary>Writes what Link sends, then acts as the board on its command word and M handshake.</summary>
        public void Write(int Addr, byte[] Data, int Start, int Len)
        {
            for (int i = 0; i < Len; i++) MyMemory[Addr + i] = Data[Start + i];
            if (Addr <= FIX_CMD && FIX_CMD < Addr + Len && ReadInt32(FIX_CMD) != 0) ExecuteCmd(ReadInt32(FIX_CMD));
            if (Addr <= FIX_FUNZM && FIX_FUNZM < Addr + Len) WriteInt32(FIX_FUNZM, 0); // funzione M eseguita
        }

        public int ReadInt32(int Addr) => BitConverter.ToInt32(Read(Addr, 4), 0);

        public void WriteInt32(int Addr, int Val)
        {
            for (int i = 0; i < 4; i++) MyMemory[Addr + i] = (byte)(Val >> (8 * i));
        }

        private void SetBit(int Addr, int Mask, bool Stato) =>
            WriteInt32(Addr, Stato ? ReadInt32(Addr) | Mask : ReadInt32(Addr) & ~Mask);

        private int Par(int N) => ReadInt32(FIX_CMDPAR1 + (N - 1) * 4);

        private void SetPar(int N, int Val) => WriteInt32(FIX_CMDPAR1 + (N - 1) * 4, Val);

        /// <summary>Axis position in counts: demand (both copies that the VCPU reads) and real.</summary>
        private void SetQuota(int Asse, int Val)
        {
            WriteInt32(QUOTE_T + Asse * 4, Val);
            WriteInt32(QUOTE_T - Nassi * 4 + Asse * 4, Val);
            WriteInt32(QUOTE_R + Asse * 4, Val);
        }
        #endregion

        #region Commands (ComandVcpu, GestCommand codes)
        private void ExecuteCmd(int Cmd)
        {
            switch (Cmd)
            {
                case 9: // MUOVI_ASSE: Par1 quota, Par2 asse
                    SetQuota(Par(2), Par(1));
                    break;
                case 10: // ABS_REL
                    SetBit(STATUS, BIT_ABSREL, Par(1) != 0);
                    break;
                case 11: // SETRES_OUT: Par1 uscita, Par2 stato
                    SetBit(USCITE + Par(1) / 32 * 4, 1 << (Par(1) % 32), Par(2) != 0);
                    break;
                case 12: // WRITE_ANALOG: Par1 canale, Par2 valore
                    MyAnalogOut[Par(1)] = Par(2);
                    break;
                case 25: // READ_ANALOG_OUT
                    int Val;
                    MyAnalogOut.TryGetValue(Par(1), out Val);
                    SetPar(1, Val);
                    break;
                case 14: case 15: case 16: case 70: // ingresso analogico, encoder, SDO download, velocità asse: 0
                    SetPar(1, 0);
                    break;
                case 17: // SDO upload: valore 0, nessun errore
                    SetPar(1, 0);
                    SetPar(2, 0);
                    break;
                case 18: // RESET_ALLARM
                    for (int i = 0; i < 8; i++) WriteInt32(ALLARMI + i * 4, 0);
                    break;
                case 31: // ENABLE_AXIS: Par1 asse, Par2 stato
                    SetBit(STATUS, BIT_ENABLEX << Par(1), Par(2) != 0);
                    break;
                case 32: // START_HOME: Par1 asse, in home alla quota 0
                    SetQuota(Par(1), 0);
                    SetBit(STATUS, BIT_HOMEX << Par(1), true);
                    break;
                case 43: // RESET_BIT_ACQ
                    SetBit(STATUS, BIT_ACQOK, false);
                    break;
                case 46: // PRESET_COUNT: Par1 asse, Par2 quota
                    SetQuota(Par(1), Par(2));
                    break;
                case 52: // RESET_BIT_HOMING: Par1 maschera degli assi
                    WriteInt32(STATUS, ReadInt32(STATUS) & ~(Par(1) * BIT_HOMEX));
                    break;
            }
            WriteInt32(FIX_CMD, 0);
        }
        #endregion

        #region IFS calls (Interpola*, GestInterpola)
        /// <summary>Number of 4-byte parameters of each PX function for this board's axes.</summary>
        public int NumParam(int Funz)
        {
            switch (Funz)
            {
                case PX_MOVETO: return Nassi + 3;   // assi, Ferma, Vel, Nlinea
                case PX_LINETO: return Nassi + 2;   // assi, Vel, Nlinea
                case PX_ARCTO: return Nassi + 5;    // CentroY, CentroX, assi, Senso, Vel, Nlinea
                case PX_ACQ: return Nassi + 1;      // assi, Nlinea
                case PX_PRESET: return Nassi;
                case PX_SETPIANO: return 2;
                case PX_CMD: return 1;
                default: return 0;                  // Move, Stop, Stop1
            }
        }

        /// <summary>Runs a PX function; returns its result: 0 from Px_Move (no axis moving), 1 (taken) from the others.</summary>
        public byte CallIfs(int Funz, byte[] Param)
        {
            int First = Funz == PX_ARCTO ? 2 : 0; // l'arco passa prima il centro
            switch (Funz)
            {
                case PX_MOVE:
                    return 0;
                case PX_MOVETO: case PX_LINETO: case PX_ARCTO: case PX_PRESET: case PX_ACQ:
                    for (int i = 0; i < Nassi; i++) // assi in ordine inverso
                        SetQuota(Nassi - 1 - i, BitConverter.ToInt32(Param, (First + i) * 4));
                    if (Funz != PX_PRESET) WriteInt32(FIX_NLINEA, BitConverter.ToInt32(Param, Param.Length - 4));
                    if (Funz == PX_ACQ) SetBit(STATUS, BIT_ACQOK, true);
                    return 1;
                default:
                    return 1;
            }
        }
        #endregion
    }
}
