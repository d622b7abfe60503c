/*
 * Draws the edges of an axis-aligned box as a mesh and controls its material and opacity. Unlike
 * the other visuals here, its setters only store values. The mesh is built in GetBoundingBox
 * alone, from BoundingBox and Diameter, onto a MeshGeometryModel3D created once in the
 * constructor. Material and Visible pass straight through to that model, and Opacity rewrites the
 * alpha of the current Phong material's diffuse colour.
 */
using System;

namespace UsSimulation
{
    public class BoundingBoxVisual3D
    {
        #region Declare variables
        private HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D _MeshGeometry;
        private HelixToolkit.Wpf.SharpDX.MeshBuilder _MyMesh;
        private System.Windows.Media.Media3D.Rect3D _BoundingBox;
        private Single _Opacity;
        #endregion

        #region Constructors
        public BoundingBoxVisual3D()
        {
            _MeshGeometry = new HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D();
            _Opacity = 1;
            // Rect3D takes a corner and a size, so the default box runs from (0,0,0) to
            // (10,10,10).
            _BoundingBox = new System.Windows.Media.Media3D.Rect3D(new System.Windows.Media.Media3D.Point3D(0, 0, 0), new System.Windows.Media.Media3D.Size3D(10, 10, 10));
            Name = "BoundingBoxVisual3D";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Passed to AddBoundingBox as the edge thickness. It is not set in the constructor, so it
        /// stays 0 until assigned.
        /// </summary>
        public double Diameter { get; set; }
        public System.Windows.Media.Media3D.Rect3D BoundingBox
        {
            get
            {
                return _BoundingBox;
            }
            set
            {
                _BoundingBox = value;
            }
        }
        public string Name { get; set; }
        public Single Opacity
        {
            get
            {
                return _Opacity;
            }
            set
            {
                _Opacity = value;
                try
                {
                    // A Material that is not a PhongMaterial, or a null one, throws in these
                    // lines. The catch below swallows the exception, so _Opacity keeps the new
                    // value while the material is left as it was.
                    HelixToolkit.Wpf.SharpDX.PhongMaterial txt = (HelixToolkit.Wpf.SharpDX.PhongMaterial)Material;
                    System.Windows.Media.Color txtColor = HelixToolkit.Wpf.SharpDX.Media3DExtension.ToColor(txt.DiffuseColor);
                    // The colour goes through a byte Color and back. For example, red (1,0,0,1)
                    // becomes (255,0,0) and then (1,0,0,_Opacity), so channels keep only 1/255
                    // steps.
                    txt.DiffuseColor = new SharpDX.Color4(txtColor.R / 255f, txtColor.G / 255f, txtColor.B / 255f, _Opacity);
                    Material = txt;
                }
                catch (Exception ex)
                {
                }
            }
        }
        public HelixToolkit.Wpf.SharpDX.Material Material
        {
            get
            {
                return _MeshGeometry.Material;
            }
            set
            {
                _MeshGeometry.Material = value;
            }
        }
        public Boolean Visible
        {
            get
            {
                return _MeshGeometry.Visible;
            }
            set
            {
                if (value == false)
                {
                    _MeshGeometry.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    _MeshGeometry.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        #endregion

        #region Methods
        public HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D GetBoundingBox()
        {
            _MyMesh = new HelixToolkit.Wpf.SharpDX.MeshBuilder();
            _MyMesh.AddBoundingBox(BoundingBox, Diameter);
            _MeshGeometry.Geometry = _MyMesh.ToMeshGeometry3D();
            _MeshGeometry.Tag = new UsObjDefClass(this, new SharpDX.Vector3(0, 0, 0), false);
            return _MeshGeometry;
        }
        #endregion
    }

}
