// Stand-in for HelixToolkit.Wpf, written from this project's callers (UsSimulation); not the real library.
// The visuals: ModelVisual3D subclasses that hold the points, sizes and materials they are given and draw nothing more.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Like the other visuals down to SunLight, it only stores plain properties and builds no
    /// geometry, so it shows nothing; HelixToolkit's visuals rebuild their model whenever one of
    /// these dependency properties changes.
    /// </summary>
    public class LinesVisual3D : ModelVisual3D
    {
        public LinesVisual3D() { Points = new Point3DCollection(); Thickness = 1; Color = Colors.Black; }
        public Color Color { get; set; }
        public double Thickness { get; set; }
        public Point3DCollection Points { get; set; }
        public bool IsRendering { get; set; }
    }

    public class PipeVisual3D : ModelVisual3D
    {
        public PipeVisual3D() { Diameter = 1; Visible = true; }
        public Point3D Point1 { get; set; }
        public Point3D Point2 { get; set; }
        public double Diameter { get; set; }
        public double InnerDiameter { get; set; }
        public Material Material { get; set; }
        public Material BackMaterial { get; set; }
        public bool Visible { get; set; }
    }

    public class ArrowVisual3D : ModelVisual3D
    {
        public ArrowVisual3D() { Diameter = 1; Visible = true; }
        public Point3D Point1 { get; set; }
        public Point3D Point2 { get; set; }
        public double Diameter { get; set; }
        public Material Material { get; set; }
        public bool Visible { get; set; }
    }

    public class BoxVisual3D : ModelVisual3D
    {
        public BoxVisual3D() { Width = Height = Length = 1; }
        public Point3D Center { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Length { get; set; }
        public Material Material { get; set; }
    }

    public class CubeVisual3D : ModelVisual3D
    {
        public CubeVisual3D() { SideLength = 1; }
        public Point3D Center { get; set; }
        public double SideLength { get; set; }
        public Material Material { get; set; }
    }

    public class SphereVisual3D : ModelVisual3D
    {
        public SphereVisual3D() { Radius = 1; }
        public Point3D Center { get; set; }
        public double Radius { get; set; }
        public Material Material { get; set; }
    }

    public class RectangleVisual3D : ModelVisual3D
    {
        public RectangleVisual3D() { Normal = new Vector3D(0, 0, 1); LengthDirection = new Vector3D(1, 0, 0); Width = Length = 1; }
        public Point3D Origin { get; set; }
        public Vector3D Normal { get; set; }
        public Vector3D LengthDirection { get; set; }
        public double Length { get; set; }
        public double Width { get; set; }
        public Material Material { get; set; }
    }

    public class TruncatedConeVisual3D : ModelVisual3D
    {
        public TruncatedConeVisual3D() { Normal = new Vector3D(0, 0, 1); }
        public Point3D Origin { get; set; }
        public Vector3D Normal { get; set; }
        public double Height { get; set; }
        public double BaseRadius { get; set; }
        public double TopRadius { get; set; }
        public Material Material { get; set; }
    }

    public class BillboardTextVisual3D : ModelVisual3D
    {
        public Point3D Position { get; set; }
        public string Text { get; set; }
        public Material Material { get; set; }
    }

    /// <summary>
    /// Empty here, so no grid appears; HelixToolkit's draws grid lines.
    /// </summary>
    public class GridLinesVisual3D : ModelVisual3D
    {
    }

    /// <summary>
    /// Adds no light in this stub, unlike HelixToolkit's, which lights the scene.
    /// </summary>
    public class SunLight : ModelVisual3D
    {
    }

    /// <summary>A light setup: an ambient light and three directional lights, key/fill/back, placed at Distance.</summary>
    public class ThreePointLights : ModelVisual3D
    {
        public ThreePointLights()
        {
            var lights = new Model3DGroup();
            lights.Children.Add(new AmbientLight(Color.FromRgb(64, 64, 64)));
            lights.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-1, -1, -1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(128, 128, 128), new Vector3D(1, -1, -0.5)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(96, 96, 96), new Vector3D(0, 1, -1)));
            Content = lights;
            Distance = 10;
        }
        public double Distance { get; set; }
    }
}
