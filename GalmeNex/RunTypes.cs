namespace GalmeNex
{
    /// <summary>
    /// Run time error codes of the Vcpu (same values as Vcpu.ERROR_*)
    /// </summary>
    public class RunError
    {
        /// <summary>
        /// Each value is taken from the Vcpu constant so the two sets cannot drift apart. The
        /// trailing numbers are not read by the compiler.
        /// </summary>
        public const int TimerNumber = Vcpu.ERROR_N_TIMER;            // 1000
        public const int NumberVarIso = Vcpu.ERROR_N_VAR;             // 1001
        public const int NumberFixedPar = Vcpu.ERROR_N_FIXED;         // 1002
        public const int NumberIO = Vcpu.ERROR_N_OUT;                 // 1003
        public const int NumberAnalogOutput = Vcpu.ERROR_N_OUT_A;     // 1004
        public const int NumberParMac = Vcpu.ERROR_PAR_MAC;           // 1006
        public const int GosubReturn = Vcpu.ERROR_RETURN;             // 1007
        public const int WrongInputM60 = Vcpu.ERROR_N_INP;            // 1008
        public const int NumberAnalogInput = Vcpu.ERROR_N_INP_A;      // 1009
        public const int NumberEncoder = Vcpu.ERROR_N_CH_ENC;         // 1010
        public const int NumberParM = Vcpu.ERROR_PAR_M;               // 1013
        public const int AxisNumber = Vcpu.ERROR_NO_AXIS;             // 1018
        public const int NotLoadFileVar = Vcpu.ERROR_FILE_VAR_NOT_FOUND;  // 1025
        public const int VarArrayResult = Vcpu.ERROR_VAR_SAVE_NOT_FOUND;  // 1026
        public const int VarArrayDimension = Vcpu.ERROR_DIM_VAR;      // 1027
        public const int NumberVarUser = Vcpu.ERROR_MAX_VAR_USER;     // 1028
        public const int StackFull = Vcpu.ERROR_STACK;                // 1104
    }

    /// <summary>
    /// Type of run of the cpu (compared with VcpuCore.TypeRun)
    /// </summary>
    public class CpuType
    {
        public const int S5Type = VcpuCore.TYPE_RUN_CALC_TIME;        // posizioni dal PxInterp
    }

    /// <summary>
    /// TypeRun without speed reduction on the corners (no move sent to the board)
    /// </summary>
    public enum CorsaRapidaVel
    {
        /// <summary>
        /// CrIfActive returns -1 for either run type, so no corner reduction is computed.
        /// </summary>
        Send = VcpuCore.TYPE_RUN_GOBLOCK,
        StendoNormal = VcpuCore.TYPE_RUN_GORETRACE
    }

    /// <summary>
    /// Vcpu.TipoInterpLine: how the moves outside the working plane are done
    /// </summary>
    public class ParamRoSpi
    {
        /// <summary>
        /// With Up_Only_Xy every G1 corner goes to the 3D reduction. Otherwise CrFuoriPiano decides
        /// (PerformSglpVel).
        /// </summary>
        public const int Xy_Only = 0;      // solo assi del piano
        public const int Up_Only_Xy = 2;   // sempre in rapido
        public const int Up_Down_Xy = 3;   // rapido fuori dal piano, interpolato nel piano
    }

    /// <summary>
    /// Code written to AddrCodePause
    /// </summary>
    public enum StartStopCode
    {
        PauseByNextAsked = 2
    }

    /// <summary>
    /// Bits of the status word (Vcpu.SetBitStatus, 1 = lsb)
    /// </summary>
    public enum enumBitStatus
    {
        /// <summary>
        /// Bit 7 counted from 1 at the lsb is the mask 1 &lt;&lt; 6 = 64.
        /// </summary>
        BitVcpuStep = 7                    // Master BIT_STEPMODE = 64
    }

    /// <summary>
    /// Type of the parameters of Link.CallIfs
    /// </summary>
    public enum CMTReturnType
    {
        typeSingle = 4
    }
}
