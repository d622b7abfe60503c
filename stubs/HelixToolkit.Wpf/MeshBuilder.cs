// Stand-in for HelixToolkit.Wpf, written from this project's callers (UsSimulation); not the real library.
// Collects quads and polygons (fan-triangulated) into a WPF MeshGeometry3D.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class MeshBuilder
    {
        private readonly bool _Normals;
        private readonly bool _TextureCoordinates;
        private readonly Point3DCollection _Positions = new Point3DCollection();
        private readonly Vector3DCollection _NormalList = new Vector3DCollection();
        private readonly PointCollection _TextureList = new PointCollection();
        private readonly Int32Collection _Indices = new Int32Collection();

        public MeshBuilder(bool generateNormals, bool generateTextureCoordinates)
        {
            _Normals = generateNormals;
            _TextureCoordinates = generateTextureCoordinates;
        }

        public void AddQuad(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            AddPolygon(new List<Point3D> { p0, p1, p2, p3 });
        }

        public void AddPolygon(IList<Point3D> points)
        {
            if (points.Count < 3) return;
            int first = _Positions.Count;
            Vector3D normal = Vector3D.CrossProduct(points[1] - points[0], points[2] - points[0]);
            if (normal.Length > 0) normal.Normalize();
            for (int i = 0; i < points.Count; i++)
            {
                _Positions.Add(points[i]);
                if (_Normals) _NormalList.Add(normal);
                if (_TextureCoordinates) _TextureList.Add(new Point(i == 1 || i == 2 ? 1 : 0, i >= 2 ? 1 : 0));
            }
            for (int i = 1; i < points.Count - 1; i++)
            {
                _Indices.Add(first);
                _Indices.Add(first + i);
                _Indices.Add(first + i + 1);
            }
        }

        public MeshGeometry3D ToMesh()
        {
            var mesh = new MeshGeometry3D { Positions = _Positions, TriangleIndices = _Indices };
            if (_Normals) mesh.Normals = _NormalList;
            if (_TextureCoordinates) mesh.TextureCoordinates = _TextureList;
            return mesh;
        }
    }
}
