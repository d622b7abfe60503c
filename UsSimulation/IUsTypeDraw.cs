using HelixToolkit.Wpf;

namespace UsSimulation
{
    /// <summary>
    /// Modo di disegno del percorso (Lines, Mesh, Lathe, CloseMesh, LayerT): DrawCs ne tiene uno in MyTypeDraw
    /// </summary>
    public interface IUsTypeDraw
    {
        double PreviewToolDiameter { get; set; }

        /// <summary>Disegna MyList e MyListComp di DrawCs nel viewport</summary>
        void DrawList();

        /// <summary>
        /// _Vis true shows layer _LayerT and false hides it; other layers keep their state.
        /// </summary>
        void ShowLayerT(int _LayerT, bool _Vis);

        /// <summary>Clear events before closing</summary>
        void Close();

        /// <summary>
        /// Pairs with RemoveInformations, which takes away from the viewport what this call adds.
        /// </summary>
        void ShowInformations(TruncatedConeVisual3D _Ts);

        void RemoveInformations();

        /// <summary>Rotazione del percorso sull'asse rotativo</summary>
        void Rotate(double _Angle);
    }
}
