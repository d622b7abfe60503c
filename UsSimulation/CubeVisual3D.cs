/*
 * Builds a cube mesh with equal sides and hands it out as the mesh model held by the
 * UsBaseObjectscs base. Each setter and GetCubeVisual3D rebuild it from the current Origin and
 * SideLength.
 */
namespace UsSimulation
{
    public class CubeVisual3D : UsBaseObjectscs
    {
        #region Declare variables
        private SharpDX.Vector3 _Origin;
        private double _SideLength;
        #endregion

        #region Constructors
        public CubeVisual3D()
        {
            Name = "CubeVisual3D";
            _Origin = new SharpDX.Vector3(0, 0, 0);
            _SideLength = 3;
        }
        #endregion

        #region Properties
        public SharpDX.Vector3 Origin
        {
            get
            {
                return _Origin;
            }
            set
            {
                _Origin = value;
                _GenerateCube();
            }
        }
        public double SideLength
        {
            get
            {
                return _SideLength;
            }
            set
            {
                _SideLength = value;
                _GenerateCube();
            }
        }
        #endregion

        #region Methods
        // Generate
        private void _GenerateCube()
        {
            MyMesh = new HelixToolkit.Wpf.SharpDX.MeshBuilder();
            // Origin is used as the cube's centre, not a corner. With the default side of 3 at
            // (0,0,0), the cube spans -1.5 to 1.5 on every axis.
            MyMesh.AddBox(Origin, SideLength, SideLength, SideLength);
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Origin);
        }
        // Return MeshGeometryModel
        public HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D GetCubeVisual3D()
        {
            this._GenerateCube();
            return MeshGeometry;
        }
        #endregion

    }
}
