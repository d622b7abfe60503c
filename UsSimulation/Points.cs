using System;
using DrawCs;


namespace UsSimulation
{
    /// <summary>
    /// Clase para guardar todas las lineas G0 y G1
    /// </summary>
    public class PointsG0G1
    {
        /// <summary>
        /// Lista de los puntos del eje en las coordenadas ABC.. etc
        /// </summary>
        public int[] AxisPoints;
        /// <summary>
        /// Linea del yCode
        /// </summary>
        public int Line;
        /// <summary>
        /// Posicion inicial X
        /// </summary>
        public double StartX;

        /// <summary>
        /// Posicion inicial Y
        /// </summary>
        public double StartY;

        /// <summary>
        /// Posicion inicial Z
        /// </summary>
        public double StartZ;

        /// <summary>
        /// Posicion inicial A
        /// </summary>
        public double StartA;

        /// <summary>
        /// Posicion inicial B
        /// </summary>
        public double StartB;

        /// <summary>
        /// Velocidad de avance
        /// </summary>
        public int Vel;


        /// <summary>
        /// Clase de dibujo del sistema coordenado
        /// </summary>
        public DrawCs MyDraw;

        /// <summary>
        /// Tipo de movimiento 1 si es movimiento Lineal o 0 oi es movimiento G0
        /// </summary>
        public int TypeMove;

        /// <summary>
        /// Constructor de la clase
        /// </summary>

        public PointsG0G1()
        {
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="Points">Pasa todos los valores actualmente guardados a una nueva ecuación</param>

        public PointsG0G1(PointsG0G1 Points)
        {
            // Copy constructor: value fields are copied, and MyDraw is shared by reference.
            Line = Points.Line;
            MyDraw = Points.MyDraw;
            StartX = Points.StartX;
            StartY = Points.StartY;
            StartZ = Points.StartZ;
            StartA = Points.StartA;
            StartB = Points.StartB;
            TypeMove = Points.TypeMove;
            Vel = Points.Vel;
            // AxisPoints gets its own array so that edits to the copy do not change the source.
            // Points.AxisPoints must not be null, otherwise this throws.
            AxisPoints = new int[Points.AxisPoints.Length];
            Points.AxisPoints.CopyTo(AxisPoints, 0);

        }
    }

    /// <summary>
    /// Clase para guardar todas las lineas G2 y G3
    /// </summary>
    public class PointsG2G3
    {
        /// <summary>
        /// Lista de los puntos del eje en las coordenadas ABC.. etc
        /// </summary>
        public int[] AxisPoints;
        /// <summary>
        /// Linea del yCode
        /// </summary>
        public int Line;
        /// <summary>
        /// Posicion inicial X
        /// </summary>
        public double StartX;

        /// <summary>
        /// Posicion inicial Y
        /// </summary>
        public double StartY;
        /// <summary>
        /// Posicion inicial Z
        /// </summary>
        public double StartZ;
        /// <summary>
        /// Velocidad de avance
        /// </summary>
        public int Vel;


        /// <summary>
        /// Clase de dibujo del sistema coordenado
        /// </summary>
        public DrawCs MyDraw;

        /// <summary>
        /// Sentido de giro 0 para horario ó 1 para antihorario.
        /// </summary>
        public int Sense;
        /// <summary>
        /// Centro del circulo X
        /// </summary>
        public double CenterX;
        /// <summary>
        /// Centro del circulo Y
        /// </summary>
        public double CenterY;
        /// <summary>
        /// Radio del circulo
        /// </summary>
        public double Radius;

        /// <summary>
        /// Constructor de la clase
        /// </summary>

        public PointsG2G3()
        {
        }

        
    }
}
