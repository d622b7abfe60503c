using HelixToolkit.Wpf.SharpDX;
using SharpDX;


namespace UsSimulation
{
    /// <summary>
    /// Código para añadir esferas con propiedades
    /// </summary>
    public class SphereVisual3D :UsBaseObjectscs
    {
        
        /// <summary>
        /// Each setter regenerates the whole mesh immediately, so setting several properties in a
        /// row rebuilds it once per property.
        /// </summary>
        int _ThetaDiv;
        int _PhiDiv;
        double _Radius;
        Vector3 _Center; 
        /// <summary>
        /// Constructor de la esfera
        /// </summary>
        public SphereVisual3D()
        {
            // Defaults give a unit-radius sphere at the origin with 32 divisions each way.
            Name = "SphereVisual3D";
            _ThetaDiv = 32;
            _PhiDiv = 32;
            _Radius = 1;
            _Center = new Vector3(0, 0, 0);
        }
        /// <summary>
        /// Propiedad para captar el valor del radio de la esfera
        /// </summary>
        public double Radius
        {
            get { return _Radius; }
            // Radius is not validated, and any value goes straight to AddSphere.
            set { _Radius = value; _GenerateSphere(); }
        }
        /// <summary>
        /// Propiedad para captar el valor de la cantidad de poligonales a lo largo del plano XY
        /// </summary>
        public int ThetaDiv
        {
            get { return _ThetaDiv; }
            set { _ThetaDiv = value; _GenerateSphere(); }
        }
        /// <summary>
        /// Propiedad para captar el valor de la cantidad de poligonales a lo largo del plano Z
        /// </summary>
        public int PhiDiv
        {
            get { return _PhiDiv; }
            set { _PhiDiv = value; _GenerateSphere(); }
        }
        /// <summary>
        /// Propiedad para captar la posición en el espacio 3D de la esfera
        /// </summary>
        public Vector3 Center
        {
            get { return _Center; }
            set { _Center = value; _GenerateSphere(); }
        }

        private void _GenerateSphere()
        {
            // The Tag carries Center and true, which is the reference point that measures snap to.
            MyMesh = new MeshBuilder();
            MyMesh.AddSphere(Center, Radius, ThetaDiv, PhiDiv);
            MeshGeometry.Geometry = MyMesh.ToMeshGeometry3D();
            MeshGeometry.Tag = new UsObjDefClass(this, Center, true);
        }
        /// <summary>
        /// Funcion para extrae cualquier tipo de objeto 3DMEsh
        /// </summary>
        /// <returns>regresa el objeto mesh</returns>
        public MeshGeometryModel3D GetSphereVisual3D()
        {
            // Regenerates before returning, so the mesh matches the current properties even if no
            // setter ran.
            _GenerateSphere();
            return MeshGeometry;
        }


    }


}
