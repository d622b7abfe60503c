using System.Windows.Media.Media3D;

namespace UsSimulation
{
    /// <summary>
    /// Parte comune di UsG0 e UsG1 usata per avvolgere il segmento sull'asse rotativo (UsRotateSimulation)
    /// </summary>
    public interface IG0G1
    {
        bool IsRotate { get; set; }
        Point3D[] Points { get; set; }
        /// <summary>
        /// End point of the segment; StartX, StartY and StartZ hold its start point.
        /// </summary>
        double AxisX { get; set; }
        double AxisY { get; set; }
        double AxisZ { get; set; }
        double StartX { get; set; }
        double StartY { get; set; }
        double StartZ { get; set; }
        double Len3D { get; set; }
    }
}
