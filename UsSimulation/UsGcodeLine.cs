using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace UsSimulation
{
    /// <summary>
    /// Plain data holder for one G-code line. Nothing is computed here: numbers default to 0,
    /// IsRotate to false, Points and RotatePoints to null until assigned.
    /// </summary>
    public class UsGcodeLine
    {
        internal PointsG0G1 RotatePoints;

        public UsGcodeLine()
        {
        }
        /// <summary>
        /// Identifica una linea da disegnare non convertita dalla rotazione
        /// </summary>
        public bool IsRotate
        {
            get;
            set;
        }

        public Vector3[] Points
        {
            get;
            set;
        }

        public double AxisX
        {
            get;
            set;
        }

        public double AxisY
        {
            get;
            set;
        }

        public double AxisZ
        {
            get;
            set;
        }

        public double AxisA
        {
            get;
            set;
        }

        public double AxisB
        {
            get;
            set;
        }

        /// <summary>
        /// Per uso interno utilizzato nelle correzioni di rotazione
        /// </summary>
        public double SaveAxisX
        {
            // The Save fields keep the axis values aside during rotation corrections, so the Axis
            // values can be overwritten and later recovered. They cover X, Y, Z and A only.
            get;
            set;
        }

        /// <summary>
        /// Per uso interno utilizzato nelle correzioni di rotazione
        /// </summary>
        public double SaveAxisY
        {
            get;
            set;
        }

        /// <summary>
        /// Per uso interno utilizzato nelle correzioni di rotazione
        /// </summary>
        public double SaveAxisZ
        {
            get;
            set;
        }

        /// <summary>
        /// Per uso interno utilizzato nelle correzioni di rotazione
        /// </summary>
        public double SaveAxisA
        {
            get;
            set;
        }

        
        /// <summary>
        /// numero di linea gcode
        /// </summary>
        public int NLine
        {
            get;
            set;
        }

        /// <summary>
        /// Velocità della linea
        /// </summary>
        public int Vel
        {
            // Speed is held as an integer, so any fractional value must be rounded or truncated
            // before it is stored.
            get;
            set;
        }

        /// <summary>
        /// Asse rotazione X utile per visualizzare a colori
        /// </summary>
        public int WorkPlaneX
        {
            get;
            set;
        }

        /// <summary>
        /// Asse rotazione Y utile per visualizzare a colori
        /// </summary>
        public int WorkPlaneY
        {
            get;
            set;
        }

        /// <summary>
        /// Valore di inizio posizione dell'asse X in fase di esecuzione
        /// utile per visualizzare a colori
        /// </summary>
        public double StartX
        {
            get;
            set;
        }
        /// <summary>
        /// Valore di inizio posizione dell'asse Y in fase di esecuzione
        /// utile per visualizzare a colori
        /// </summary>
        public double StartY
        {
            get;
            set;
        }

        /// <summary>
        /// Valore di inizio posizione dell'asse Z in fase di esecuzione 
        /// utile per visualizzare a colori
        /// </summary>
        public double StartZ
        {
            get;
            set;
        }

        /// <summary>
        /// Valore di inizio posizione dell'asse A in fase di esecuzione
        /// utile per visualizzare a colori
        /// </summary>
        public double StartA
        {
            get;
            set;
        }

        /// <summary>
        /// Lunghezza in uno spazio di 3 dimensioni
        /// </summary>
        public double Len3D
        {
            // Stored, not derived. For a move of 3, 4 and 12 on X, Y and Z, Len3D would be 13
            // while Len2D would be 5.
            get;
            set;
        }

        /// <summary>
        /// Lunghezza in uno spazio di 2 dimensioni X e Y
        /// </summary>
        public double Len2D
        {
            get;
            set;
        }





    }
}
