using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace UsSimulation
{
    /// <summary>
    /// Creates a truncated cone.
    /// A truncated cone is a cone with the tip lopped off (think traffic cone or orange safety cone).
    /// </summary>
    public class TruncatedConeVisual3D: UsBaseObjectscs
    {

        /// <summary>
        /// The constructor writes the backing fields directly rather than the properties, so no
        /// mesh is built here. Height stays 0 until it is set.
        /// </summary>
        public TruncatedConeVisual3D()
        {
            _ThetaDiv = 35;
            _BaseCap = false;
            _TopCap = false;
            this._Direction = new Vector3(1,0,0);
            this._Origin = new Vector3(0, 0, 0);
            // With equal radii of 10 the shape is a plain cylinder until one radius is changed.
            this._BaseRadius = _TopRadius = 10;
            this.Name = "TruncatedConeVisual3D"; 
        }

        #region "- - - - - - - - - - Proprietà pubbliche - - - - - - - - - - "

    
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Height
        {
            get { return _Height; }
            set { _Height = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// Gets or sets the radius of the top of the clyinder.
        /// </summary>
        public double TopRadius
        {
            get { return _TopRadius; }
            set {
                // Only the exact extremes double.MinValue and double.MaxValue are replaced with 1.
                // Zero and negative radii pass through unchanged.
                if (value == double.MinValue || value == double.MaxValue) value = 1;
                _TopRadius = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// Gets or sets the base radius of the clyinder.
        /// </summary>
        public double BaseRadius
        {
            get { return _BaseRadius; }
            set {
                if (value == double.MinValue || value == double.MaxValue) value = 1;
                _BaseRadius = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// The direction.
        /// </summary>
        public Vector3 Direction
        {
            get { return _Direction; }
            set { _Direction = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// The origin.
        /// </summary>
        public Vector3 Origin
        {
            get { return _Origin; }
            set { _Origin = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// The number of divisions around the clyinder
        /// </summary>
        public int ThetaDiv
        {
            get { return _ThetaDiv; }
            set { _ThetaDiv = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// A value indicating whether to add a base cap.
        /// </summary>
        public bool BaseCap
        {
            get { return _BaseCap; }
            set { _BaseCap = value;
                _GenerateCone();
            }
        }
        
        /// <summary>
        /// A value indicating whether to add a top cap.
        /// </summary>
        public bool TopCap
        {
            get { return _TopCap; }
            set { _TopCap = value;
                _GenerateCone();
            }
        }

        #endregion "- - - - - - - - - - Proprietà pubbliche - - - - - - - - - - "
        
        /// <summary>
        /// Rebuilds the whole mesh from scratch on every call, and every property setter calls it,
        /// so setting five properties builds five meshes. The Tag is also replaced with a new
        /// UsObjDefClass each time.
        /// </summary>
        private void _GenerateCone()
        {
            MyMesh = new MeshBuilder();
            MyMesh.AddCone(Origin, Direction, BaseRadius, TopRadius, Height, BaseCap, TopCap, ThetaDiv);
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Origin, true);
        }

        /// <summary>
        /// Regenerates before returning, so the mesh matches the current values even if no setter
        /// has run since construction. Every call returns the same MeshGeometry instance.
        /// </summary>
        public MeshGeometryModel3D GetTruncatedConeVisual3D()
        {
            _GenerateCone();
            return MeshGeometry;
        }

        #region "- - - - - - - - - - Variabili private - - - - - - - - - - "

        private double _BaseRadius;
        private double _TopRadius;
        private double _Height;
        private Vector3 _Direction;
        private Vector3 _Origin;
        private int _ThetaDiv;
        private bool _BaseCap;
        private bool _TopCap;

        #endregion "- - - - - - - - - - Variabili private - - - - - - - - - - "

    }


}
