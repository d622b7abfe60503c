namespace UsWork
{
    /// <summary>
    /// Tipi di esecuzione (valori di TypeRunArgs.TypeRun, come VcpuCore.TYPE_RUN_*)
    /// </summary>
    public static class TypeRun
    {
        /// <summary>
        /// These are compared as plain ints, so changing a value breaks the match with
        /// TypeRunArgs.TypeRun.
        /// </summary>
        public const int Run = 0;            // TYPE_RUN_NORMAL
        public const int Simulation = 1;     // TYPE_RUN_SIMULA
        public const int BlockStep = 2;      // TYPE_RUN_GOBLOCK
        public const int Retrace = 3;        // TYPE_RUN_GORETRACE
        public const int CalcTime = 4;       // TYPE_RUN_CALC_TIME
        public const int PreviousLimit = 5;  // TYPE_RUN_PREVIOUS_LIMIT
    }
}
