/*
 * Adds the raw-stock box to the viewport when _ShowMyBox is set, using a start corner and sizes
 * held in internal fields that this class never sets.
 */
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace UsSimulation
{
    /// <summary>
    /// Grezzo (box) dato dal G-code con i parametri di preview 8..14 (UsPreviewParams)
    /// </summary>
    public class UsSimulationUtility
    {
        private Simulation3D MySimulation3D;

        internal double _BoxStartX, _BoxStartY, _BoxStartZ;
        internal double _BoxSizeX, _BoxSizeY, _BoxSizeZ;
        internal bool _ShowMyBox;

        public UsSimulationUtility(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }

        /// <summary>Mette il grezzo nel viewport prima del percorso</summary>
        internal void InitMesh()
        {
            if (!_ShowMyBox) return;
            BoxVisual3D _Box = new BoxVisual3D
            {
                Center = new Point3D(_BoxStartX + _BoxSizeX / 2, _BoxStartY + _BoxSizeY / 2, _BoxStartZ + _BoxSizeZ / 2),
                Length = _BoxSizeX,
                Width = _BoxSizeY,
                Height = _BoxSizeZ,
                Material = MySimulation3D.DrawPlaneMaterial
            };
            AttachedProperties.SetName(_Box, "MY_BOX");
            MySimulation3D.MyViewport3D.Children.Add(_Box);
        }
    }
}
