/*
 * Shows the real tool as an .obj model loaded from the tool folder under the IsoUs path, scaled to
 * the preview size and moved with the X, Y, Z axis values. AddInViewPort builds the transform
 * chain once: scale, then a 90 degree turn about X, then a translation that ShowAxesValues
 * updates. The scale object lives for the whole cursor, so size changes made before the model is
 * loaded still apply when it is added.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using StyleProp;

namespace UsSimulation
{
    /// <summary>
    /// Cursore RealTool: il modello .obj dell'utensile (UsSimulationParts\Tools\ToolType) che segue gli assi XYZ
    /// </summary>
    public class UsToolCursor : UsCursorBase
    {
        /// <summary>
        /// Model size that the scale is measured against: a preview diameter of 11 gives ScaleX and
        /// ScaleZ of 0.5, and a length of 290 gives ScaleY of 2.
        /// </summary>
        public const double LEN_DEF_TOOL = 145;
        public const double DIAMETER_DEF_TOOL = 22;

        private readonly ScaleTransform3D _Scale = new ScaleTransform3D();
        private ModelVisual3D MyVisual;
        private TranslateTransform3D _XYZPos;

        public UsToolCursor(Simulation3D _MySimulation3D) : base(_MySimulation3D)
        {
        }

        protected override void ShowToolSize()
        {
            // Diameter scales the X and Z cross-section and length scales Y, both before the turn
            // about X stands the model up.
            if (PreviewToolDiameter > 0) _Scale.ScaleX = _Scale.ScaleZ = PreviewToolDiameter / DIAMETER_DEF_TOOL;
            if (PreviewToolLength > 0) _Scale.ScaleY = PreviewToolLength / LEN_DEF_TOOL;
        }

        public override void AddInViewPort()
        {
            string _File = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Tools\\" + ToolType;
            // On a missing or unreadable file a message is shown and no model is added; _XYZPos
            // stays null, so position updates do nothing.
            if (!File.Exists(_File))
            {
                MessageBox.Show(Locale.Instance["@_FILE NOT FOUND"] + "\n" + _File, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            Model3DGroup _Model;
            try
            {
                _Model = new ObjReader().Read(_File);
            }
            catch
            {
                MessageBox.Show(Locale.Instance["@_ERROR"] + "\n" + _File, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Every child is cast to GeometryModel3D and painted gray, replacing the file's
            // materials.
            for (int i = 0; i < _Model.Children.Count; i++) ((GeometryModel3D)_Model.Children[i]).Material = Materials.Gray;

            Transform3DGroup _Group = new Transform3DGroup();
            _Group.Children.Add(_Scale);
            _Group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 90)));   // modello lungo Y, punta in 0: in piedi su Z
            _XYZPos = new TranslateTransform3D();
            _Group.Children.Add(_XYZPos);
            _Model.Transform = _Group;
            MyVisual = new ModelVisual3D { Content = _Model };
            MySimulation3D.MyViewport3D.Children.Add(MyVisual);
            // Places the model at the last stored position.
            SetAxesValues(_LastAxesPos);
        }

        public override void Close()
        {
            if (MyVisual != null) MySimulation3D.MyViewport3D.Children.Remove(MyVisual);
            MyVisual = null;
            // Clearing _XYZPos turns later ShowAxesValues calls into no-ops.
            _XYZPos = null;
        }

        protected override void ShowAxesValues(double[] Values)
        {
            if (_XYZPos == null) return;
            _XYZPos.OffsetX = Values[0];
            _XYZPos.OffsetY = Values[1];
            _XYZPos.OffsetZ = Values.Length > 2 ? Values[2] : 0;
        }
    }
}
