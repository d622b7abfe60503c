/*
 * Holds a box's minimum and maximum X, Y and Z as settable doubles, all starting at 0.
 */
namespace UsSimulation
{
    public class UsWorkPlaneDimensions
    {
        public double Xmin { get; set; }
        public double Xmax { get; set; }
        public double Ymin { get; set; }
        public double Ymax { get; set; }
        public double Zmin { get; set; }
        public double Zmax { get; set; }

    }
}
