namespace GalmeNex
{
    /// <summary>
    /// A class, so assignments share one instance and its mutable X, Y.
    /// </summary>
    class Pdouble // Струтура "координатная пара действительных чисел"
    {
        public double X;
        public double Y;
        public Pdouble(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
