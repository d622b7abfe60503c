/*
 * Maps a table of 32-bit slots in the linked CNC memory to the addresses and values the rest of
 * the program uses. The table starts at a base address taken from the loaded configuration. The
 * constructor stores the master and CPU, takes that base, and has SetAddr work out each slot
 * address as base plus a fixed offset, without touching memory. AllocAddr must then be called to
 * read the table through the link: some slots hold pointers to other areas and are followed, while
 * others are used as addresses themselves. If a read throws, the address fields fall back to the
 * slot addresses and the version is taken as zero; until AllocAddr runs, the numeric getters give
 * zero.
 */
using System;

namespace GalmeNex
{
    public class FixedCpuVirtual
    {
        /// <summary>
        /// Base address of the table, read once from the loaded configuration in the constructor;
        /// the Fixed* fields below are computed from it by SetAddr and are not changed afterwards.
        /// </summary>
        private int ADDRFIXED;

        /// <summary>
        /// Each Fixed* field holds the memory address of one 4-byte slot in the table, not the
        /// slot's contents.
        /// </summary>
        private int FixedPtrStatus;  // register
        private int FixedPtrIngVrt;  // register
        private int FixedPtrOutVrt;  // register
        private int FixedPtrQt;      // Quote Teoriche
        private int FixedPtrQr;      // Quote Reali
        private int FixedPtrGeneric;  // Free
        private int FixedPtrAllarmi;
        private int FixedTauMicro;
        private int FixedAcc;
        private int FixedFeed;
        private int FixedSpeed;
        private int FixedPtrParMac;
        private int FixedPtVper;
        private int FixedPianoLav;
        private int FixedParM;       // param M
        private int FixedFuncM;      // funzioni M
        private int FixedCmd;
        private int FixedCmdPar1;
        private int FixedCmdPar2;
        private int FixedCmdPar3;
        private int FixedCmdPar4;
        private int FixedCmdPar5;
        private int FixedCodePause;
        private int FixedPxMoveto;
        private int FixedPxLineto;
        private int FixedPxArcto;
        private int FixedPxMove;
        private int FixedPxSetPiano;
        private int FixedPxStop;
        private int FixedPxStop1;
        private int FixedPxPreset;
        private int FixedPxCmd;
        private int FixedPxAcq;
        // S3.06
        private int FixedAssiPres;
        // S3.09
        private int FixedErrSpace;
        // S3.20
        private int FixedPtrTacche;
        // S3.37
        private int FixedVersIsoVirtual; // Versione COMPLETA del software Isovirtual.INT (dec*100)
        // S3.56
        private int FixedNlineaReal;
        // S3.57
        private int FixedAxisSelect;
        // S3.60
        private int FixedCncVersion;
        private int FixedDimAreaCorr;
        private int FixedPtrAreaCorr;
        private int FixedBufferLen;
        private int FixedNumberPosiz;
        /// <summary>
        /// Internal so other classes in the assembly can reach these slot addresses directly; of
        /// the three, AllocAddr reads only the message slot.
        /// </summary>
        internal int FixedOwSpindle;
        internal int FixedStringHmessage;
        internal int FixedRealFeed;

        /// <summary>
        /// The m_* fields hold what AllocAddr settles on: for pointer slots the value read from the
        /// slot, for the rest the slot address itself; the version, buffer length and positioner
        /// count are plain numbers read from their slots.
        /// </summary>
        private int m_Status;
        private int m_IngVrt;
        private int m_OutVrt;
        private int m_QuoteTeoriche;
        private int m_QuoteReali;
        private int m_Generic;
        private int m_Allarmi;
        private int m_TauMicro;
        private int m_Acc;
        private int m_Feed;
        private int m_Speed;
        private int m_ParMac;
        private int m_Vper;
        private int m_PianoLav;
        private int m_ParM;
        private int m_FunzM;
        private int m_Cmd;
        private int m_CmdPar1;
        private int m_CmdPar2;
        private int m_CmdPar3;
        private int m_CmdPar4;
        private int m_CmdPar5;
        private int m_FixedCodePause;
        private int m_Px_Moveto;
        private int m_Px_Lineto;
        private int m_Px_Arcto;
        private int m_Px_Move;
        private int m_Px_SetPiano;
        private int m_Px_Stop;
        private int m_Px_Stop1;
        private int m_Px_Preset;
        private int m_Px_Cmd;
        private int m_Px_Acq;
        // S3.06
        private int m_AssiPres;
        // S3.09
        private int m_ErrorSpace;
        // S3.20
        private int m_SfasaTacche;
        // S3.37
        private int m_VersIsoVirtual;
        // S3.56
        private int m_NlineaReal;
        // S3.57
        private int m_AxisSelect;
        // S3.60
        private int m_AddrCncVersion;
        private int m_DimAreaCorr;
        private int m_AddrPtrCorr;
        private int m_BufferLen;
        private int m_NumberPosiz;
        private int m_StringHmessage;
        /// <summary>
        /// Built by GetCncVersion, so it stays null until that method has run.
        /// </summary>
        private string m_CncVersion;

        private Master MyMaster;
        private Vcpu MyCpu;

        /// <summary>
        /// MyMaster must be set before the configuration is read for the base. SetAddr only
        /// computes addresses and performs no reads, so the link need not be usable yet; AllocAddr
        /// has to be called later to fill the m_* fields.
        /// </summary>
        public FixedCpuVirtual(Master Ms, Vcpu My)
        {
            MyMaster = Ms;
            MyCpu = My;
            ADDRFIXED = MyMaster.GetLoadConfig.VeryAddressFixed;
            SetAddr();

        }

        /// <summary>
        /// Reads a zero-terminated byte string from the address found in the CNC-version slot,
        /// keeping at most 299 bytes. A zero or negative address, which the fallback path in
        /// AllocAddr leaves, gives an empty string. Each byte becomes one char through
        /// Convert.ToChar, so the bytes 65, 66, 0 give "AB".
        /// </summary>
        private void GetCncVersion()
        {
            byte[] Ret = new byte[300];
            if (m_AddrCncVersion <= 0)
                m_CncVersion = "";
            else
            {
                for (int i = 0; i < Ret.Length; i++) Ret[i] = 0;
                // Stops one short of the buffer end so the last byte stays zero and the next loop
                // always meets a terminator.
                for (int i = 0; i < Ret.Length - 1; i++)
                {
                    byte temp = MyMaster.GetLink.GetVeryLink.ReadByte(m_AddrCncVersion + i);
                    if (temp == 0) break;
                    Ret[i] = temp;
                }
                m_CncVersion = "";
                // Rebuilds the string from scratch up to the first zero byte, so a shorter text
                // read later leaves nothing of an earlier one.
                for (int i = 0; i < Ret.Length; i++)
                {
                    if (Ret[i] == 0) break;
                    m_CncVersion += Convert.ToChar(Ret[i]).ToString();
                }
            }
        }
        public int BufferLen
        {
            get { return m_BufferLen; }
        }
        public int NumberPosiz
        {
            get { return m_NumberPosiz; }
        }
        public int StringHmessage
        {
            get { return m_StringHmessage; }
        }
        public string CncVersion
        {
            get { return m_CncVersion; }
        }

        /// <summary>
        /// Slots are 4 bytes apart. With a base of 1000, FixedCmd is 1108 and FixedCmdPar1 to
        /// FixedCmdPar5 are 1112 to 1128; these are consecutive slots, which FuncPosiz.Posiz writes
        /// as one block. The offsets are fixed here, so the layout of the table in CNC memory must
        /// match them.
        /// </summary>
        private void SetAddr()
        {
            FixedPtrStatus = ADDRFIXED;   // register
            FixedPtrIngVrt = FixedPtrStatus + 4;   // register
            FixedPtrOutVrt = FixedPtrStatus + 8;   // register
            FixedPtrQt = FixedPtrStatus + 12;      // Quote Teoriche
            FixedPtrQr = FixedPtrStatus + 16;      // Quote Reali
            FixedPtrGeneric = FixedPtrStatus + 20;  // Free
            FixedPtrAllarmi = FixedPtrStatus + 24;
            FixedTauMicro = FixedPtrStatus + 28;
            FixedAcc = FixedPtrStatus + 32;
            FixedFeed = FixedPtrStatus + 28;
            FixedSpeed = FixedPtrStatus + 32;
            FixedPtrParMac = FixedPtrStatus + 36;
            FixedPtVper = FixedPtrStatus + 40;
            FixedPianoLav = FixedPtrStatus + 44;
            FixedFuncM = FixedPtrStatus + 48;
            FixedParM = FixedPtrStatus + 52;
            FixedCodePause = FixedPtrStatus + 88;
            // S3.06
            FixedAssiPres = FixedPtrStatus + 92;
            // S3.09
            FixedErrSpace = FixedPtrStatus + 96;
            // S3.20
            FixedPtrTacche = FixedPtrStatus + 100;
            // S3.56
            FixedNlineaReal = FixedPtrStatus + 104;
            FixedCmd = FixedPtrStatus + 108;
            FixedCmdPar1 = FixedPtrStatus + 112;
            FixedCmdPar2 = FixedPtrStatus + 116;
            FixedCmdPar3 = FixedPtrStatus + 120;
            FixedCmdPar4 = FixedPtrStatus + 124;
            FixedCmdPar5 = FixedPtrStatus + 128;
            FixedPxMoveto = FixedPtrStatus + 132;
            FixedPxLineto = FixedPtrStatus + 136;
            FixedPxArcto = FixedPtrStatus + 140;
            FixedPxMove = FixedPtrStatus + 144;
            FixedPxSetPiano = FixedPtrStatus + 148;
            FixedPxStop = FixedPtrStatus + 152;
            FixedPxStop1 = FixedPtrStatus + 156;
            FixedPxPreset = FixedPtrStatus + 160;
            FixedPxCmd = FixedPtrStatus + 164;
            FixedPxAcq = FixedPtrStatus + 168;
            // S3.37
            FixedVersIsoVirtual = FixedPtrStatus + 172;
            // S3.57
            FixedAxisSelect = FixedPtrStatus + 176;
            // S3.60
            FixedCncVersion = FixedPtrStatus + 180;
            FixedDimAreaCorr = FixedPtrStatus + 184;
            FixedPtrAreaCorr = FixedPtrStatus + 188;
            FixedBufferLen = FixedPtrStatus + 192;
            FixedNumberPosiz = FixedPtrStatus + 196;
            FixedOwSpindle = FixedPtrStatus + 200;
            FixedStringHmessage = FixedPtrStatus + 204;
            FixedRealFeed = FixedPtrStatus + 208;
        }

        /// <summary>
        /// Called after construction, once the link can read memory. On success it reads the
        /// pointer slots and the plain values. From the axis-select and version slots it sets the
        /// jog and alarm flags on the CPU and master, then reads the version string.
        /// </summary>
        public void AllocAddr()
        {
            try
            {
                // Pointer slot: the value read is the address of an area elsewhere, and that
                // address replaces the slot address in the m_ field.
                m_Status = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrStatus);
                m_IngVrt = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrIngVrt);
                m_OutVrt = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrOutVrt);
                m_QuoteTeoriche = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrQt);
                m_QuoteReali = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrQr);
                m_ErrorSpace = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedErrSpace);
                m_Generic = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrGeneric);
                m_Allarmi = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrAllarmi);
                // Not followed: the slot address itself is what callers of TauMicro get.
                m_TauMicro = FixedTauMicro;
                m_Acc = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedAcc);
                m_Feed = FixedFeed;
                m_Speed = FixedSpeed;
                m_AssiPres = FixedAssiPres;
                m_ParMac = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrParMac);
                m_Vper = FixedPtVper;
                m_PianoLav = FixedPianoLav;
                m_ParM = FixedParM;
                m_FixedCodePause = FixedCodePause;
                m_Cmd = FixedCmd;
                m_FunzM = FixedFuncM;
                m_CmdPar1 = FixedCmdPar1;
                m_CmdPar2 = FixedCmdPar2;
                m_CmdPar3 = FixedCmdPar3;
                m_CmdPar4 = FixedCmdPar4;
                m_CmdPar5 = FixedCmdPar5;
                m_Px_Moveto = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxMoveto);
                m_Px_Lineto = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxLineto);
                m_Px_Arcto = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxArcto);
                m_Px_Move = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxMove);
                m_Px_SetPiano = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxSetPiano);
                m_Px_Stop = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxStop);
                m_Px_Stop1 = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxStop1);
                m_Px_Preset = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxPreset);
                m_Px_Cmd = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxCmd);
                m_Px_Acq = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPxAcq);
                m_SfasaTacche = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrTacche);
                m_NlineaReal = FixedNlineaReal;
                m_AxisSelect = FixedAxisSelect;
                m_VersIsoVirtual = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedVersIsoVirtual);
                // This slot holds the address of the version text, which GetCncVersion reads at
                // the end of this block.
                m_AddrCncVersion = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedCncVersion);
                m_DimAreaCorr = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedDimAreaCorr);
                m_AddrPtrCorr = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedPtrAreaCorr);
                m_BufferLen = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedBufferLen);
                m_NumberPosiz = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedNumberPosiz);
                m_StringHmessage = MyMaster.GetLink.GetVeryLink.ReadInt32(FixedStringHmessage);
                // nuova versione
                if (MyMaster.GetLink.GetVeryLink.ReadInt32(FixedAxisSelect) < 256)
                    MyCpu.EnableExtJog = false;
                else
                    MyCpu.EnableExtJog = true;
                // Both thresholds use the number read from the version slot. At 238 or 239 only
                // UseAckAlarm is set, and at 240 or above both flags are set. These lines only
                // ever set the flags to true and never clear them.
                if (m_VersIsoVirtual >= 238) MyMaster.UseAckAlarm = true;
                if (m_VersIsoVirtual > 239) MyMaster.UseG108_0 = true;
                // lettura stringa
                GetCncVersion();
            }
            // vecchia versione
            catch
            {
                // Reached when any read or later step in the try block throws. The fields become
                // the slot addresses themselves, as if each slot held its data in place.
                // m_CncVersion is not rebuilt and keeps whatever it held before.
                m_Status = FixedPtrStatus;
                m_IngVrt = FixedPtrIngVrt;
                m_OutVrt = FixedPtrOutVrt;
                m_QuoteTeoriche = FixedPtrQt;
                m_QuoteReali = FixedPtrQr;
                m_ErrorSpace = FixedErrSpace;
                m_Generic = FixedPtrGeneric;
                m_Allarmi = FixedPtrAllarmi;
                m_TauMicro = FixedTauMicro;
                m_Feed = FixedFeed;
                m_Speed = FixedSpeed;
                m_ParMac = FixedPtrParMac;
                m_Vper = FixedPtVper;
                m_PianoLav = FixedPianoLav;
                m_ParM = FixedParM;
                m_FixedCodePause = FixedCodePause;
                m_FunzM = FixedFuncM;
                m_Cmd = FixedCmd;
                m_CmdPar1 = FixedCmdPar1;
                m_CmdPar2 = FixedCmdPar2;
                m_CmdPar3 = FixedCmdPar3;
                m_CmdPar4 = FixedCmdPar4;
                m_CmdPar5 = FixedCmdPar5;
                m_Px_Moveto = FixedPxMoveto;
                m_Px_Lineto = FixedPxLineto;
                m_Px_Arcto = FixedPxArcto;
                m_Px_Move = FixedPxMove;
                m_Px_SetPiano = FixedPxSetPiano;
                m_Px_Stop = FixedPxStop;
                m_Px_Stop1 = FixedPxStop1;
                m_Px_Preset = FixedPxPreset;
                m_Px_Cmd = FixedPxCmd;
                m_Px_Acq = FixedPxAcq;
                // cutter 3.06
                m_AssiPres = FixedAssiPres;
                // S3.20
                m_SfasaTacche = FixedPtrTacche;
                // S3.37
                m_VersIsoVirtual = 0;
                // S3.57
                m_AxisSelect = FixedAxisSelect;
                // S3.60
                m_AddrCncVersion = 0;
                // Zero here makes DimAreaCorr and AddrPtrCorr report no correction area, and
                // NumberPosiz report no positioners; FuncPosiz.NumberOfPosit passes that count on.
                m_DimAreaCorr = 0;
                m_AddrPtrCorr = 0;
                m_NumberPosiz = 0;
            }

        }

        public int DimAreaCorr
        {
            get { return m_DimAreaCorr; }
        }

        public int AddrPtrCorr
        {
            get { return m_AddrPtrCorr; }
        }

        /// <summary>
        /// In both AllocAddr paths this is the slot address, not a value read from memory.
        /// </summary>
        public int AddrNlineaReal
        {
            get { return m_NlineaReal; }
        }

        /// <summary>
        /// Returns the slot address; the raw value in that slot is used only for the external jog
        /// decision in AllocAddr.
        /// </summary>
        public int AddrAxisSelect
        {
            get { return m_AxisSelect; }
        }

        /// <summary>
        /// Zero when AllocAddr took the fallback path.
        /// </summary>
        public int GetVersIsoVirtual
        {
            get { return m_VersIsoVirtual; }
        }

        public int AssiPes
        {
            get { return m_AssiPres; }
        }

        public int TauMicro
        {
            get { return m_TauMicro; }
        }

        /// <summary>
        /// Read from its slot only on the successful path; the fallback path does not touch it.
        /// </summary>
        public int SystemAcc
        {
            get { return m_Acc; }
        }

        public int PxMoveto
        {
            get { return m_Px_Moveto; }
        }

        public int PxMove
        {
            get { return m_Px_Move; }
        }

        public int PxLineto
        {
            get { return m_Px_Lineto; }
        }

        public int PxArcto
        {
            get { return m_Px_Arcto; }
        }

        public int PxSetPiano
        {
            get { return m_Px_SetPiano; }
        }

        public int PxStop
        {
            get { return m_Px_Stop; }
        }

        public int PxStop1
        {
            get { return m_Px_Stop1; }
        }

        public int PxPreset
        {
            get { return m_Px_Preset; }
        }

        public int PxCmd
        {
            get { return m_Px_Cmd; }
        }

        public int PxAcq
        {
            get { return m_Px_Acq; }
        }

        /// <summary>
        /// A pointer read from the table on success, or the slot address in the fallback path.
        /// </summary>
        public int GetUserGeneric
        {
            get { return m_Generic; }
        }

        /// <summary>
        /// The configured base address, which AllocAddr does not change.
        /// </summary>
        public int GetAddrFixed
        {
            get { return ADDRFIXED; }
        }

        /// <summary>
        /// Parameter slots are 4 bytes wide and counted from m_ParM, so Npar 3 gives m_ParM + 12.
        /// The index is used as given.
        /// </summary>
        public int GetAddrParM(int Npar)
        {
            return m_ParM + (Npar * 4);
        }

        public int GetAddrCodePause
        {
            get { return m_FixedCodePause; }
        }



        public int GetAddrAllarmi
        {
            get { return m_Allarmi; }
        }

        public int GetOutVrt
        {
            get { return m_OutVrt; }
        }

        public int GetVper
        {
            get { return m_Vper; }
        }

        public int GetAddrStatus1
        {
            get { return m_Status; }
        }

        public int GetAddrSfasaTacche
        {
            get { return m_SfasaTacche; }
        }

        public int GetIngVrt
        {
            get { return m_IngVrt; }
        }

        public int GetQuoteTeor
        {
            get { return m_QuoteTeoriche; }
        }

        public int GetQuoteReal
        {
            get { return m_QuoteReali; }
        }

        public int GetErrorSpace
        {
            get { return m_ErrorSpace; }
        }

        public int GetParMac
        {
            get { return m_ParMac; }
        }

        /// <summary>
        /// Command slot. FuncPosiz writes its parameter block at AddrCmdPar1 first and only then
        /// writes the command code here.
        /// </summary>
        public int AddrCmd
        {
            get { return m_Cmd; }
        }

        public int AddrFunzM
        {
            get { return m_FunzM; }
        }

        public int AddrCmdPar1
        {
            get { return m_CmdPar1; }
        }
        public int AddrCmdPar2
        {
            get { return m_CmdPar2; }
        }
        public int AddrCmdPar3
        {
            get { return m_CmdPar3; }
        }
        public int AddrCmdPar4
        {
            get { return m_CmdPar4; }
        }
        public int AddrCmdPar5
        {
            get { return m_CmdPar5; }
        }
    }
}
