// Stand-in for HelixToolkit.Wpf, written from this project's callers (UsSimulation); not the real library.
// Reads the vertices ("v") and faces ("f", fan-triangulated) of a Wavefront .obj file; each group ("g"/"o") is one model.
using System.Globalization;
using System.IO;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class ObjReader
    {
        public Model3DGroup Read(string path)
        {
            var group = new Model3DGroup();
            var vertices = new Point3DCollection();
            MeshGeometry3D mesh = null;
            // Only v, f, g and o lines count here, and a face keeps just each vertex index;
            // normals, texture coordinates and materials are dropped, unlike HelixToolkit's
            // reader, which loads them.
            foreach (string raw in File.ReadAllLines(path))
            {
                string[] parts = raw.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                if (parts[0] == "v" && parts.Length >= 4)
                    vertices.Add(new Point3D(_Num(parts[1]), _Num(parts[2]), _Num(parts[3])));
                else if (parts[0] == "g" || parts[0] == "o")
                    mesh = null;
                else if (parts[0] == "f" && parts.Length >= 4)
                {
                    if (mesh == null)
                    {
                        mesh = new MeshGeometry3D();
                        group.Children.Add(new GeometryModel3D { Geometry = mesh });
                    }
                    int first = mesh.Positions.Count;
                    for (int i = 1; i < parts.Length; i++)
                    {
                        int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                        mesh.Positions.Add(vertices[index > 0 ? index - 1 : vertices.Count + index]);
                    }
                    for (int i = 1; i < parts.Length - 2; i++)
                    {
                        mesh.TriangleIndices.Add(first);
                        mesh.TriangleIndices.Add(first + i);
                        mesh.TriangleIndices.Add(first + i + 1);
                    }
                }
            }
            return group;
        }

        private static double _Num(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
