// Stand-in for HelixToolkit.Wpf, written from this project's callers (UsSimulation); not the real library.
// Hit testing through WPF's own 3-D hit test; the attached Name the simulation tags its visuals with.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class Viewport3DHelper
    {
        /// <summary>
        /// Keeps only Visual, Position and Distance; HelixToolkit's hit result also carries the hit
        /// normal, mesh and model.
        /// </summary>
        public class HitResult
        {
            public Visual3D Visual { get; set; }
            public Point3D Position { get; set; }
            public double Distance { get; set; }
        }

        public static IList<HitResult> FindHits(Viewport3D viewport, Point position)
        {
            var hits = new List<HitResult>();
            VisualTreeHelper.HitTest(viewport, null, delegate (HitTestResult hit)
            {
                var meshHit = hit as RayMeshGeometry3DHitTestResult;
                if (meshHit != null && meshHit.VisualHit is Visual3D)
                    hits.Add(new HitResult { Visual = meshHit.VisualHit, Position = meshHit.PointHit, Distance = meshHit.DistanceToRayOrigin });
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(position));
            return hits.OrderBy(h => h.Distance).ToList();
        }
    }

    public static class AttachedProperties
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached(
            "Name", typeof(string), typeof(AttachedProperties), new PropertyMetadata(""));

        public static string GetName(DependencyObject element)
        {
            return (string)element.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject element, string value)
        {
            element.SetValue(NameProperty, value);
        }
    }
}
