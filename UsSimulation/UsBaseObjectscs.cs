/*
 * Wraps one mesh model that subclasses fill with geometry, and forwards transform, material and
 * visibility straight to that model, so every change shows up on the rendered object at once.
 * Opacity works only on a Phong material and rebuilds its diffuse color with the new alpha.
 */
using HelixToolkit.Wpf.SharpDX;
using System.Windows.Media.Media3D;
using SharpDX;
using System.Windows.Media;
using System.Windows;

namespace UsSimulation
{
    public class UsBaseObjectscs
    {
        /// <summary>
        /// Created in the constructor and kept for the object's lifetime; subclasses replace its
        /// geometry, not the model itself, so references held by the viewport stay valid.
        /// </summary>
        public MeshGeometryModel3D MeshGeometry;
        public MeshBuilder MyMesh;

        public UsBaseObjectscs()
        {
            MeshGeometry = new MeshGeometryModel3D();
            _Opacity = 1;
        }

        public Transform3D Transform
        {
            get { return MeshGeometry.Transform; }
            set { MeshGeometry.Transform = value; }
        }

        public string Name
        {
            get;
            set;
        }

        public HelixToolkit.Wpf.SharpDX.Material Material
        {
            get {
                return MeshGeometry.Material;
            }
            set {
                MeshGeometry.Material = value; 
            }
        }

        private float _Opacity;
        public float Opacity
        {
            get { return _Opacity; }
            set
            {
                // _Opacity is stored before the cast, so with a missing or non-Phong material the
                // value is kept but the color is left as it was, and the exception is swallowed.
                try
                {
                    _Opacity = value;
                    PhongMaterial MyM = (PhongMaterial)Material;
                    System.Windows.Media.Color MyC = (MyM.DiffuseColor).ToColor();
                    MyM.DiffuseColor = new SharpDX.Color4(MyC.R / 255f, MyC.G / 255f, MyC.B / 255f, _Opacity);
                    Material = MyM;
                }
                catch { }
            }
        }

        public bool Visible
        {
            get { return MeshGeometry.Visible; }
            // The setter writes Visibility while the getter reads Visible; false maps to Hidden
            // rather than Collapsed.
            set { if (!value) MeshGeometry.Visibility = Visibility.Hidden;
                else MeshGeometry.Visibility = Visibility.Visible; }
        }
    }
}
