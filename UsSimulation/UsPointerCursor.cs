/*
 * Shows the axis position as a red arrow whose tip sits at the X, Y, Z values and whose tail rises
 * PreviewToolLength above it along +Z. The arrow exists only between AddInViewPort and Close; size
 * and position changes made outside that span are kept in the base state and replayed when the
 * arrow is added.
 */
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace UsSimulation
{
    /// <summary>
    /// Cursore Pointer: una freccia verticale, lunga quanto l'utensile, con la punta sulla posizione XYZ degli assi
    /// </summary>
    public class UsPointerCursor : UsCursorBase
    {
        private ArrowVisual3D _Arrow;

        public UsPointerCursor(Simulation3D _MySimulation3D) : base(_MySimulation3D)
        {
        }

        public override void AddInViewPort()
        {
            _Arrow = new ArrowVisual3D { Diameter = PreviewToolDiameter, Material = Materials.Red };
            AttachedProperties.SetName(_Arrow, "Tool");
            MySimulation3D.MyViewport3D.Children.Add(_Arrow);
            // Replays the last stored position so the new arrow appears at the current place.
            SetAxesValues(_LastAxesPos);
        }

        public override void Close()
        {
            if (_Arrow != null) MySimulation3D.MyViewport3D.Children.Remove(_Arrow);
            _Arrow = null;
        }

        protected override void ShowToolSize()
        {
            if (_Arrow != null) _Arrow.Diameter = PreviewToolDiameter;
            ShowAxesValues(_LastAxesPos);
        }

        protected override void ShowAxesValues(double[] Values)
        {
            if (_Arrow == null) return;
            // With fewer than three values Z is 0. For example, values (10, 20) with length 120
            // give a tip at (10, 20, 0) and a tail at (10, 20, 120).
            Point3D _Tip = new Point3D(Values[0], Values[1], Values.Length > 2 ? Values[2] : 0);
            _Arrow.Point1 = _Tip + new Vector3D(0, 0, PreviewToolLength);
            _Arrow.Point2 = _Tip;
        }
    }
}
