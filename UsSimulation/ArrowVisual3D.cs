/*
 * Builds an arrow mesh between two points and hands it out as the mesh model held by the
 * UsBaseObjectscs base. Each setter stores its value and then rebuilds the whole mesh from all
 * five current values. GetArrowVisual3D rebuilds once more before returning the model, so the
 * returned geometry matches the current properties. The constructor only stores defaults, so no
 * geometry exists until a property is set or the getter is called.
 */
namespace UsSimulation
{
    public class ArrowVisual3D : UsBaseObjectscs
    {
        #region Declare variables
        private SharpDX.Vector3 _Point1;
        private SharpDX.Vector3 _Point2;
        private double _HeadLength;
        private double _Diameter;
        private int _ThetaDiv;
        #endregion

        #region Constructors
        public ArrowVisual3D()
        {
            Name = "ArrowVisual3D";
            _Diameter = 2;
            _HeadLength = 3;
            // Eighteen divisions around the shaft give side faces 20 degrees apart; more divisions
            // make a rounder arrow with more triangles.
            _ThetaDiv = 18;
        }
        #endregion

        #region Properties
        public SharpDX.Vector3 Point1
        {
            get
            {
                return _Point1;
            }
            set
            {
                // Setting Point1 and then Point2 builds an intermediate arrow that still uses the
                // old Point2, which is zero on a new object. The second set then replaces that
                // mesh.
                _Point1 = value;
                _GenerateArrow();
            }
        }
        public SharpDX.Vector3 Point2
        {
            get
            {
                return _Point2;
            }
            set
            {
                _Point2 = value;
                _GenerateArrow();
            }
        }
        public double Diameter
        {
            get
            {
                return _Diameter;
            }
            set
            {
                _Diameter = value;
                _GenerateArrow();
            }
        }
        public double HeadLength
        {
            get
            {
                return _HeadLength;
            }
            set
            {
                _HeadLength = value;
                _GenerateArrow();
            }
        }
        public int ThetaDiv
        {
            get
            {
                return _ThetaDiv;
            }
            set
            {
                _ThetaDiv = value;
                _GenerateArrow();
            }
        }
        #endregion

        #region Methods
        // Generate
        void _GenerateArrow()
        {
            MyMesh = new HelixToolkit.Wpf.SharpDX.MeshBuilder();
            MyMesh.AddArrow(Point1, Point2, Diameter, HeadLength, ThetaDiv);
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Point1);
        }
        // Return MeshGeometryModel
        public HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D GetArrowVisual3D()
        {
            this._GenerateArrow();
            return MeshGeometry;
        }
        #endregion
    }
}
