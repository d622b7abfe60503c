/*
 * Builds a rectangular box mesh centred on Center and hands it out as the mesh model held by the
 * UsBaseObjectscs base. Every setter rebuilds the mesh from all four current values, and
 * GetBoxVisual3D rebuilds again before returning it. The constructor only stores defaults.
 */
namespace UsSimulation
{
    public class BoxVisual3D : UsBaseObjectscs
    {
        #region Declare variables
        private SharpDX.Vector3 _Center;
        private double _Width;
        private double _Height;
        private double _Length;
        #endregion

        #region Constructors
        public BoxVisual3D()
        {
            Name = "BoxVisual3D";
            _Width = 10;
            _Height = 5;
            _Length = 10;
            _Center = new SharpDX.Vector3(0, 0, 0);
        }
        #endregion

        #region Properties
        public SharpDX.Vector3 Center
        {
            get
            {
                return _Center;
            }
            set
            {
                // Each assignment triggers a full rebuild, so setting several sizes in a row
                // builds one throwaway mesh per set.
                _Center = value;
                _GenerateBox();
            }
        }
        public double Width
        {
            get
            {
                return _Width;
            }
            set
            {
                _Width = value;
                _GenerateBox();
            }
        }
        public double Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
                _GenerateBox();
            }
        }
        public double Length
        {
            get
            {
                return _Length;
            }
            set
            {
                _Length = value;
                _GenerateBox();
            }
        }
        #endregion

        #region Methods
        void _GenerateBox()
        {
            MyMesh = new HelixToolkit.Wpf.SharpDX.MeshBuilder();
            // Width, Height and Length become the x, y and z extents. With the defaults 10, 5 and
            // 10 around (0,0,0), the box spans x and z from -5 to 5 and y from -2.5 to 2.5.
            MyMesh.AddBox(Center, Width, Height, Length);
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Center);
        }
        // Return MeshGeometryModel
        public HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D GetBoxVisual3D()
        {
            this._GenerateBox();
            return MeshGeometry;
        }
        #endregion
    }
}
