using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Media3D = System.Windows.Media.Media3D;
using System.Windows.Media;

namespace UsSimulation
{
    /// <summary>
    /// Código para añadir rectangulos con propiedades
    /// </summary>
    public class RectangleVisual3D :UsBaseObjectscs
    {
        /// <summary>
        /// Every setter rebuilds the mesh. Width and Length are not clamped, so negative values
        /// swap the corner sides.
        /// </summary>
        Vector3 _Origin;
        double _Width;
        double _Length;
        /// <summary>
        /// Constructor del rectangulo
        /// </summary>
        public RectangleVisual3D()
        {
            Name = "RectangleVisual3D";
            _Origin = new Vector3(0, 0, 0);
            _Width = 10;
            _Length = 5;
        }

        /// <summary>
        /// Origen del rectangulo, es la posición del centro
        /// </summary>
        public Vector3 Origin
        {
            set
            {
                _Origin = value;
                _GenerateRect();
            }
            get { return _Origin; }
        }
        /// <summary>
        /// Ancho del rectangulo
        /// </summary>
        public double Width
        {
            set
            {
                _Width = value;
                _GenerateRect();
            }
            get { return _Width; }
        }
        /// <summary>
        /// Largo del rectangulo
        /// </summary>
        public double Length
        {
            set
            {
                _Length = value;
                _GenerateRect();
            }
            get
            {
                return _Length;
            }
        }

        private void _GenerateRect()
        {
            MyMesh = new MeshBuilder();
            _AddMeshPoints();
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Origin, true);
        }
        /// <summary>
        /// Funcion para extrae cualquier tipo de objeto 3DMEsh
        /// </summary>
        /// <returns>regresa el objeto mesh</returns>
        public MeshGeometryModel3D GetRectangleVisual3D()
        {
            _GenerateRect();
            return MeshGeometry;
        }

        private void _AddMeshPoints()
        {
            // Corners around the centre: Origin (0,0), Width 10, Length 5 gives x from -5 to 5 and
            // y from -2.5 to 2.5.
            double x1 = Origin.X - Width / 2, y1 = Origin.Y + Length / 2; //esquina superior izquierda
            double x2 = Origin.X + Width / 2, y2 = y1; //esquina superior derecha
            double x3 = x2, y3 = Origin.Y - Length / 2; //esquina inferior derecha
            double x4 = x1, y4 = y3; //esquina inferior izquierda

            // Z is always 0, so Origin.Z has no effect on the mesh. The corners are reduced to
            // float precision.
            Vector3 a = new Vector3((float)x1, (float)y1, 0);
            Vector3 b = new Vector3((float)x2, (float)y2, 0);
            Vector3 c = new Vector3((float)x3, (float)y3, 0);
            Vector3 d = new Vector3((float)x4, (float)y4, 0);
            // The corner order d, c, b, a runs counter-clockwise seen from +Z, and this winding
            // decides which side is the front face.
            MyMesh.AddQuad(d, c, b, a);
            

        }
       
    }




}
