/*
 * Computes the addresses of a fixed variable block whose base comes from the loaded configuration,
 * and resolves them once in the constructor. SetAddr lays the slots out one IncVar apart from the
 * status slot, with the command area starting 27 slots past it. AllocAddr then reads some slots
 * through the Master's link and keeps the stored value as the address of that area, while for the
 * others it keeps the slot address itself. The properties only return these cached values, so the
 * link must be readable when the object is built.
 */
namespace GalmeNex.Gest
{
    public class FixedVar
    {
        /// <summary>
        /// Set to 0 in the constructor and added to the configured AddressFixed to form the base.
        /// </summary>
        private int ADDRFIXED;
        private int FixedPtrStatus;
        private int FixedPtrIngVrt;
        private int FixedPtrOutVrt;
        private int FixedPtrQt;
        private int FixedPtrQr;
        private int FixedPtrZeri;
        private int FixedPtrOffset;
        private int FixedPtrOffsetTesta;
        private int FixedPtrPosizionatori;
        private int FixedPtrAllarmi;
        private int FixedProg;
        private int FixedDimProg;
        private int FixedNumLinea;
        private int FixedFeed;
        private int FixedSpeed;
        private int FixedPtrParMac;
        private int FixedCodePause;
        private int FixedPtVper;
        private int FixedPianoLav;
        private int FixedPtVarIsoNs;
        private int FixedPtTeste;
        private int FixedDiamUt;
        private int FixedLenUt;
        private int FixedCmd;
        private int FixedCmdPar1;
        private int FixedCmdPar2;
        private int FixedCmdPar3;
        private int FixedCmdPar4;
        private int FixedAssiPres;
        private int m_Status;
        private int m_IngVrt;
        private int m_OutVrt;
        private int m_QuoteTeoriche;
        private int m_QuoteReali;
        private int m_Zeri;
        private int m_Offset;
        private int m_OffsetTesta;
        private int m_Generic;
        private int m_Allarmi;
        private int m_Prog;
        private int m_DimProg;
        private int m_NumLinea;
        private int m_Feed;
        private int m_Speed;
        private int m_ParMac;
        private int m_CodePause;
        private int m_Vper;
        private int m_PianoLav;
        private int m_PtVarIsoNs;
        private int m_PtTeste;
        private int m_DiamUt;
        private int m_LenUt;
        private int m_Cmd;
        private int m_CmdPar1;
        private int m_CmdPar2;
        private int m_CmdPar3;
        private int m_CmdPar4;
        private int m_AssiPres;
        private Master MyMaster;
        /// <summary>
        /// Spacing between consecutive slots, set to 1 in the constructor.
        /// </summary>
        private int IncVar;

        public FixedVar(Master My)
        {
            MyMaster = My;
            ADDRFIXED = 0;
            IncVar = 1;
            // SetAddr must run before AllocAddr, because AllocAddr reads and copies the slot
            // addresses that SetAddr computes.
            SetAddr();
            AllocAddr();
        }

        /// <summary>
        /// Worked layout with AddressFixed = 100: Status 100, IngVrt 101, Allarmi 108, Prog 109,
        /// Feed 112, ParMac 114, VarIsoNs 118, OffsetTesta and Teste both 119, DiamUt 120, AssiPres
        /// 121, LenUt 122.
        /// </summary>
        private void SetAddr()
        {
            FixedPtrStatus = ADDRFIXED + MyMaster.GetLoadConfig.AddressFixed;
            FixedPtrIngVrt = FixedPtrStatus + IncVar;
            FixedPtrOutVrt = FixedPtrIngVrt + IncVar;
            FixedPtrQt = FixedPtrOutVrt + IncVar;
            FixedPtrQr = FixedPtrQt + IncVar;
            FixedPtrZeri = FixedPtrQr + IncVar;
            FixedPtrOffset = FixedPtrZeri + IncVar;
            FixedPtrPosizionatori = FixedPtrOffset + IncVar;
            FixedPtrAllarmi = FixedPtrPosizionatori + IncVar;
            FixedProg = FixedPtrAllarmi + IncVar;
            FixedDimProg = FixedProg + IncVar;
            FixedNumLinea = FixedDimProg + IncVar;
            FixedFeed = FixedNumLinea + IncVar;
            FixedSpeed = FixedFeed + IncVar;
            FixedPtrParMac = FixedSpeed + IncVar;
            FixedCodePause = FixedPtrParMac + IncVar;
            FixedPtVper = FixedCodePause + IncVar;
            FixedPianoLav = FixedPtVper + IncVar;
            FixedPtVarIsoNs = FixedPianoLav + IncVar;
            FixedPtrOffsetTesta = FixedPtVarIsoNs + IncVar;
            FixedPtTeste = FixedPtVarIsoNs + IncVar;
            FixedDiamUt = FixedPtrOffsetTesta + IncVar;
            FixedAssiPres = FixedDiamUt + IncVar;
            FixedLenUt = FixedAssiPres + IncVar;
            // CMD area is offset by 27 from Status
            FixedCmd = FixedPtrStatus + IncVar * 27;
            FixedCmdPar1 = FixedCmd + IncVar;
            FixedCmdPar2 = FixedCmdPar1 + IncVar;
            FixedCmdPar3 = FixedCmdPar2 + IncVar;
            FixedCmdPar4 = FixedCmdPar3 + IncVar;
        }

        /// <summary>
        /// The status, I/O, coordinate, zero, offset, positioner, alarm, machine parameter, ISO
        /// variable, head offset and head table slots are read with ReadInt32. Their properties
        /// therefore return the address stored in memory; every other property returns the slot
        /// address itself.
        /// </summary>
        private void AllocAddr()
        {
            m_Status = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrStatus);
            m_IngVrt = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrIngVrt);
            m_OutVrt = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrOutVrt);
            m_QuoteTeoriche = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrQt);
            m_QuoteReali = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrQr);
            m_Zeri = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrZeri);
            m_Offset = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrOffset);
            // The positioner slot's stored address is exposed as AddrGeneric.
            m_Generic = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrPosizionatori);
            m_Allarmi = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrAllarmi);
            // From here on, values are slot addresses copied directly, except the few that are
            // still read through the link.
            m_Prog = FixedProg;
            m_DimProg = FixedDimProg;
            m_NumLinea = FixedNumLinea;
            m_Feed = FixedFeed;
            m_Speed = FixedSpeed;
            m_AssiPres = FixedAssiPres;
            m_ParMac = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrParMac);
            m_CodePause = FixedCodePause;
            m_Vper = FixedPtVper;
            m_PianoLav = FixedPianoLav;
            m_PtVarIsoNs = MyMaster.GetLink.ReadInt32.Invoke(FixedPtVarIsoNs);
            m_OffsetTesta = MyMaster.GetLink.ReadInt32.Invoke(FixedPtrOffsetTesta);
            m_PtTeste = MyMaster.GetLink.ReadInt32.Invoke(FixedPtTeste);
            m_DiamUt = FixedDiamUt;
            m_LenUt = FixedLenUt;
            m_Cmd = FixedCmd;
            m_CmdPar1 = FixedCmdPar1;
            m_CmdPar2 = FixedCmdPar2;
            m_CmdPar3 = FixedCmdPar3;
            m_CmdPar4 = FixedCmdPar4;
        }

        public int AddrAssiPres => m_AssiPres;

        public int DiametroUtensile => m_DiamUt;

        public int LungezzaUtensile => m_LenUt;

        public int AddrCmd => m_Cmd;

        public int AddrCmdPar1 => m_CmdPar1;

        public int AddrCmdPar2 => m_CmdPar2;

        public int AddrCmdPar3 => m_CmdPar3;

        public int AddrCmdPar4 => m_CmdPar4;

        public int AddrPianoLav => m_PianoLav;

        public int AddrVarIsoNs => m_PtVarIsoNs;

        public int AddrTabTeste => m_PtTeste;

        public int AddrCodePause => m_CodePause;

        public int AddrParMac => m_ParMac;

        public int AddrSpeed => m_Speed;

        public int AddrFeed => m_Feed;

        public int AddrNumLinea => m_NumLinea;

        public int AddrStatus => m_Status;

        public int AddrIngVrt => m_IngVrt;

        public int AddrOutVrt => m_OutVrt;

        public int AddrQuoteTeoriche => m_QuoteTeoriche;

        public int AddrQuoteReali => m_QuoteReali;

        public int AddrZeri => m_Zeri;

        public int AddrVper => m_Vper;

        public int AddrOffset => m_Offset;

        public int AddrOffsetTesta => m_OffsetTesta;

        public int AddrGeneric => m_Generic;

        public int AddrAllarmi => m_Allarmi;

        /// <summary>
        /// The only settable address; assigning it replaces the computed slot for every later read.
        /// </summary>
        public int AddrProg { get => m_Prog; set => m_Prog = value; }

        public int AddrDimProg => m_DimProg;
    }
}
