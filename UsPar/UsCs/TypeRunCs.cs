namespace UsPar.UsCs
{
    /// <summary>
    /// Tipi di esecuzione confrontati con TypeRunArgs.TypeRun (RunStopChangedWithType):
    /// il valore e' il TypeRun della Vcpu (VcpuCore.TYPE_RUN_NORMAL = 0 per lo start normale)
    /// </summary>
    public static class TypeRunCs
    {
        /// <summary>
        /// Must stay equal to the Vcpu normal run type, zero, or a standard start will not match
        /// StdRun.
        /// </summary>
        public const int StdRun = 0;    // TYPE_RUN_NORMAL
    }
}
