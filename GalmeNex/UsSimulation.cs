/*
 * Declares the callback signatures used to report a simulation, with one public field per
 * signature. The class has no logic of its own, so the work is done by whatever methods are
 * assigned to these fields. A field left unassigned is null, and invoking it directly throws
 * NullReferenceException.
 */
using System;

namespace GalmeNex
{
    public class UsSimulation
    {
        #region Public Constructor
        public UsSimulation()
        { 
        }
        #endregion

        #region Public Enum
        /// <summary>
        /// The kind of step passed along with DMoveG1.
        /// </summary>
        public enum TypeMove
        {
            PX_LINETO,
            PX_MOVETO,
            PX_MOVETO_3D, 
        }
        #endregion

        #region Public Delegate
        public delegate void DAddToolOffsetError(int Line);

        public delegate void DEndSimulation();

        public delegate void DIsoG43(bool Activated, bool Suspension, double ToolLen, int AxisIndex, bool Direction);

        public delegate void DIsoG45(bool Activated, double ToolLen, int AxisIndex, bool Direction);

        /// <summary>
        /// Axis positions in the move delegates are int arrays, while tool lengths, offsets,
        /// origins and arc centres are doubles.
        /// </summary>
        public delegate void DMoveG0(int[] AxesValue, int Line, int Feed);

        public delegate void DMoveG1(int[] AxesValue, int Line, int Feed, TypeMove Type);

        public delegate void DMoveG2G3(int[] AxesValue, int Gcode, double CenterX, double CenterY, double Radius,
            int Line, int Feed);

        public delegate void DSetHead(int Head, int[] HeadOffset);

        public delegate void DSetOffset(double _OffX, double _OffY, double _OffZ);

        public delegate void DSetOrigin(double _OffX, double _OffY, double _OffZ);

        public delegate void DSetToolDiameter(double Value);

        public delegate void DSetWorkPlane(int[] Value);

        public delegate void DSetZaxis(int Value);

        public delegate void DShowDrawToolOffset();

        public delegate void DStartSimulation();

        public delegate void DUpdateParameters(int[] NegativeLimits, int[] PositiveLimits); 
        #endregion

        #region Public Field
        /// <summary>
        /// Each field holds one delegate: assigning with = replaces any earlier target, while +=
        /// adds another target to the invocation list.
        /// </summary>
        public DSetToolDiameter SimulationSetToolDiameter;

        public DSetWorkPlane SimulationSetWorkPlane;

        public DSetZaxis SimulationSetZaxis;

        public DUpdateParameters SimulationUpdateParameters;

        public DStartSimulation SimulationStartSimulation;

        public DSetHead SimulationSetHead;

        public DIsoG43 IsoG43;

        public DIsoG45 IsoG45;

        public DMoveG0 SimulationMoveG0;

        public DMoveG1 SimulationMoveG1;

        public DMoveG2G3 SimulationMoveG2G3;

        public DAddToolOffsetError SimulationAddToolOffsetError;

        public DShowDrawToolOffset SimulationShowDrawToolOffset;

        public DEndSimulation SimulationEndSimulation;

        public DSetOffset SimulationSetOffset;

        public DSetOrigin SimulationSetOrigin;

        #endregion
    }
}
