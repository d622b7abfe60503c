/*
 * Holds two sets of X, Y and Z minimum and maximum values plus six integer properties named after
 * each bound. The class only stores these values and has no logic of its own.
 */
namespace UsSimulation
{
    public class UsGcodeDimensions
    {
        public UsGcodeDimensions()
        {
            // Minimums start at double.MaxValue and maximums at double.MinValue, so any real
            // coordinate lies below the first and above the second. A bound still at its start
            // value has not been written.
            Xmin = double.MaxValue;
            Ymin = double.MaxValue;
            Zmin = double.MaxValue;
            Xmax = double.MinValue;
            Ymax = double.MinValue;
            Zmax = double.MinValue;

            Xmin1 = double.MaxValue;
            Ymin1 = double.MaxValue;
            Zmin1 = double.MaxValue;
            Xmax1 = double.MinValue;
            Ymax1 = double.MinValue;
            Zmax1 = double.MinValue;

            // These integer properties start at -1 as their unset value.
            LineErrorXmin = -1;
            LineErrorXmax = -1;
            LineErrorYmin = -1;
            LineErrorYmax = -1;
            LineErrorZmin = -1;
            LineErrorZmax = -1;
        }
        public double Xmin { get; set; }
        public double Xmax { get; set; }
        public double Ymin { get; set; }
        public double Ymax { get; set; }
        public double Zmin { get; set; }
        public double Zmax { get; set; }

        public double Xmin1 { get; set; }
        public double Xmax1 { get; set; }
        public double Ymin1 { get; set; }
        public double Ymax1 { get; set; }
        public double Zmin1 { get; set; }
        public double Zmax1 { get; set; }

        public int LineErrorXmin { get; set; }
        public int LineErrorXmax { get; set; }
        public int LineErrorYmin { get; set; }
        public int LineErrorYmax { get; set; }
        public int LineErrorZmin { get; set; }
        public int LineErrorZmax { get; set; }

    }
}
