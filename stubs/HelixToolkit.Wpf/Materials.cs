// Stand-in for HelixToolkit.Wpf, written from this project's callers (UsSimulation); not the real library.
// The ready-made materials the simulation asks for.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class Materials
    {
        public static readonly Material Red = new DiffuseMaterial(Brushes.Red);
        public static readonly Material Gray = new DiffuseMaterial(Brushes.Gray);
        public static readonly Material Hue = new DiffuseMaterial(new LinearGradientBrush(
            new GradientStopCollection { new GradientStop(Colors.Red, 0), new GradientStop(Colors.Yellow, 0.17), new GradientStop(Colors.Lime, 0.33),
                new GradientStop(Colors.Cyan, 0.5), new GradientStop(Colors.Blue, 0.67), new GradientStop(Colors.Magenta, 0.83), new GradientStop(Colors.Red, 1) }, 0));
        public static readonly Material Rainbow = new DiffuseMaterial(new LinearGradientBrush(
            new GradientStopCollection { new GradientStop(Colors.Red, 0), new GradientStop(Colors.Orange, 0.17), new GradientStop(Colors.Yellow, 0.33),
                new GradientStop(Colors.Green, 0.5), new GradientStop(Colors.Blue, 0.67), new GradientStop(Colors.Indigo, 0.83), new GradientStop(Colors.Violet, 1) }, 0));
    }
}
