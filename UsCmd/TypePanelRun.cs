namespace UsCmd
{
    /// <summary>
    /// Tipo di esecuzione segnalato da RunStopChangedWithType (TypeRunArgs.TypeRun):
    /// con Diagnostica in run la lettura degli ingressi/uscite dei comandi e' sospesa (GestUsCmd)
    /// </summary>
    public enum TypePanelRun
    {
        /// <summary>
        /// The only member, with its value set explicitly to 4 instead of the default 0.
        /// </summary>
        Diagnostica = 4
    }
}
