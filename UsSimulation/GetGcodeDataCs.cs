/*
 * Holds the plain data types for a G-code toolpath simulation. ShowDataCs accumulates totals over
 * a program: path length with and without G0 rapid moves, counts of G0 to G3 moves, and an X/Y/Z
 * bounding box. GetGcodeData describes a single parsed line with its start and end coordinates, an
 * optional point list and its own bounds. MarkerBall ties a 3D sphere to a line number, an index
 * and a percentage, and UsObjDefClass pairs an arbitrary object with an origin vector and a flag.
 * UsObjectNames gathers fixed name strings, and UsUpdateLimits keeps its own copies of positive
 * and negative limit arrays.
 */
using System.Windows.Media.Media3D;



using HelixToolkit.Wpf.SharpDX;


using SharpDX;
using System.Collections.Generic;
using System;

namespace UsSimulation
{
    //----------------------------- 
    class ShowDataCs
    {
        internal double LenWithG0, LenWithoutG0, MinX, MinY, MinZ, MaxX, MaxY, MaxZ;
        internal int G0Number, G1Number, G2Number, G3Number;

        internal ShowDataCs()
        {
            LenWithG0 = LenWithoutG0 = 0.0f;
            G0Number = G1Number = G2Number = G3Number = 0;
            // Minimums start at double.MaxValue and maximums at double.MinValue so the first
            // coordinate compared replaces both; if nothing is ever recorded, every minimum stays
            // above its maximum, which marks an empty box.
            MinX = MinY = MinZ = double.MaxValue;
            MaxX = MaxY = MaxZ = double.MinValue;
        }
    }
    //----------------------------- 
    class GetGcodeData
    {
        internal int Nline;
        internal double StartX, StartY, StartZ, EndX, EndY, EndZ;
        /// <summary>
        /// Points stays null until a caller fills it, so readers must check for null; Vect always
        /// holds two zero vectors after construction.
        /// </summary>
        internal Vector3[] Points;
        internal Vector3[] Vect;
        internal double LenWithG0;
        internal double LenWithOutG0;
        internal double Len3D, MinX, MinY, MinZ, MaxX, MaxY, MaxZ;
        internal GetGcodeData()
        {
            Vect = new Vector3[2];
            Vect[0] = new Vector3();
            Vect[1] = new Vector3();
            Points = null;
            LenWithOutG0 = LenWithG0 = 0.0f;
            // Same empty-box starting values as ShowDataCs, so each line's bounds are set by its
            // first recorded coordinate.
            MinX = MinY = MinZ = double.MaxValue;
            MaxX = MaxY = MaxZ = double.MinValue;
        }
    }
    //----------------------------- 
    class MarkerBall
    {
        internal SphereVisual3D Point;
        internal double Percentage;
        internal int Nline, Index;
        public MarkerBall()
        {
        }
    }
    //----------------------------- 
    class UsObjDefClass
    {
        internal  UsObjDefClass( object _ObjClass, Vector3 _Origins, bool _HasOrigins )
        {
            ObjClass     = _ObjClass;
            Origins      = _Origins;
            HasOrigins   = _HasOrigins;
        }

        /// <summary>
        /// ObjClass is typed as object, so callers must cast it back to whatever type they stored.
        /// </summary>
        internal object ObjClass { get; set; }
        //-------------------
        internal Vector3 Origins { get; set; }
        //-------------------
        internal bool HasOrigins { get; set; }
    }
    //----------------------------- 
    public static class UsObjectNames
    {
        public static string RotatePipeArrow = "ROTATE_PIPE_ARROW";
        public static string RotatePipeText = "ROTATE_PIPE_TEXT";
        public static string RotatePipeAxis = "ROTATE_PIPE_AXIS";
        public static string CannedMarker = "CANNED_MARKER";
        public static string ZeroOrigins = "ZERO_ORIGINS";

        public static string PlaneWork = "PLANE_WORK";

        public static string UsMarker = "_MARKER_";
        public static string UsAbsMin = "ABSMIN_";
        public static string UsAbsMax = "ABSMAX_";
        public static string WorkOrigin = "WORIGIN_";
        public static string WorkOffset = "WOFFSET_";
        public static string FileOrigin = "FILEORIGIN_";
        public static string HeadOrigin = "HORIGIN_";
        public static string MarkerTxt = "_MARKER_TXT";
        public static string PresMarker = "PRES_MARKER";

        public static string Blade = "Blade";
        public static string NameFirst = "FIRST_POINT";
        public static string NameSecond = "SECOND_POINT";
        public static string NameLine = "LINE_REF_POINT";
        public static string NameLinesMarker = "LINES_MARKER";
        public static string BoundingBoxVisual3D = "BoundingBoxVisual3D";
        public static string EdgeMesh = "EdgeMesh";
        public static string Tool = "Tool";
        public static string TxtGrid = "_TXT_GRID";
        public static string UsGrid = "US_GRID";
        public static string DirectionArrow = "DIR_ARROW";
    }
    //----------------------------- 
    public class UsUpdateLimits
    {
        public int[] PositiveLimits;
        public int[] NegativeLimits;
        //-------------------
        public UsUpdateLimits(int[] NewPositiveLimits, int[] NewNegativeLimits)
        {
            // Both arrays are copied rather than stored, so later changes to the caller's arrays
            // don't reach this object; a null argument throws NullReferenceException on Length
            // before anything is copied.
            PositiveLimits = new int[NewPositiveLimits.Length];
            NegativeLimits = new int[NewNegativeLimits.Length];

            NewPositiveLimits.CopyTo(PositiveLimits, 0);
            NewNegativeLimits.CopyTo(NegativeLimits, 0);
        }
    }
}
