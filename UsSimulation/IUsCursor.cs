namespace UsSimulation
{
    /// <summary>
    /// Cursore che segue gli assi nel viewport (RealTool, Pointer, Blade, RTCP)
    /// </summary>
    public interface IUsCursor
    {
        /// <summary>
        /// Cursor settings stored by the host; the implementing class decides how each one changes
        /// the drawn cursor.
        /// </summary>
        string ToolType { get; set; }
        double OffsetBlade { get; set; }
        int IndexBladeAxis { get; set; }
        double PreviewToolDiameter { get; set; }

        /// <summary>Mette gli oggetti del cursore nel viewport</summary>
        void AddInViewPort();

        /// <summary>Clear events before closing</summary>
        void Close();

        /// <summary>Posizione corrente degli assi (unita reali)</summary>
        void SetAxesValues(double[] Values);

        /// <summary>Posizione data a mano (informazioni di linea)</summary>
        void SetManualAxesValues(double[] Values);

        /// <summary>Parametri del G103; il primo e la lunghezza utensile</summary>
        void G103GetPar(double[] _Par);
    }
}
