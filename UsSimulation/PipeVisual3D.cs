using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Media3D = System.Windows.Media.Media3D;
using System.Windows.Media;

namespace UsSimulation
{
    /// <summary>
    /// Código para añadir tubos con propiedades
    /// </summary>
    public class PipeVisual3D :UsBaseObjectscs
    {
        /// <summary>
        /// Every setter rebuilds the whole mesh at once, so setting N properties rebuilds N times.
        /// </summary>
        double _Diameter;
        double _InnerDiameter;
        int _ThetaDiv;
        Vector3 _Point1;
        Vector3 _Point2;
        /// <summary>
        /// Constructor del tubo
        /// </summary>
        public PipeVisual3D()
        {
            // Marker pipes are recognised by Name against UsObjectNames.UsMarker, so the default
            // name never counts as a marker.
            Name = "PipeVisual3D";
            _ThetaDiv = 36;
            _Diameter = 10;
            _InnerDiameter = 0;
        }

        /// <summary>
        /// Diametro del tubo
        /// </summary>
        public double Diameter
        {
            set
            {
                // Negative diameters clamp to 0. No check relates Diameter and InnerDiameter to
                // each other.
                if (value < 0) value = 0;
                _Diameter = value;
                _GeneratePipe();
            }
            get { return _Diameter; }
        }
        /// <summary>
        /// Diametro interno del tubo
        /// </summary>
        public double InnerDiameter
        {
            set
            {
                if (value < 0) value = 0;
                _InnerDiameter = value;
                _GeneratePipe();
            }
            get { return _InnerDiameter; }
        }

        /// <summary>
        /// Punto 1 del tubo
        /// </summary>
        public Vector3 Point1
        {
            set
            {
                _Point1 = value;
                _GeneratePipe();
            }
            get { return _Point1; }
        }

        /// <summary>
        /// Punto 2 del tubo
        /// </summary>
        public Vector3 Point2
        {
            set
            {
                _Point2 = value;
                _GeneratePipe();
            }
            get
            {
                return _Point2;
            }
        }
        /// <summary>
        /// Poligonal que genera cada sección
        /// </summary>
        public int ThetaDiv
        {
            set
            {
                _ThetaDiv = value;
                _GeneratePipe();
            }
            get { return _ThetaDiv; }
        }


        private void _GeneratePipe()
        {
            // A new builder and a new Tag are created on every rebuild. The Tag carries Point1 and
            // false, while rectangles and spheres pass true.
            MyMesh = new MeshBuilder();
            MyMesh.AddPipe(Point1, Point2, InnerDiameter, Diameter, ThetaDiv);
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Point1, false);
        }
        /// <summary>
        /// Funcion para extrae cualquier tipo de objeto 3DMEsh
        /// </summary>
        /// <returns>regresa el objeto mesh</returns>
        public MeshGeometryModel3D GetPipeVisual3D()
        {
            // Regenerates before returning, so the mesh reflects the current properties even if no
            // setter ran.
            _GeneratePipe();
            return MeshGeometry;
        }
    }




}
