/*
 * Holds machine status flags; code elsewhere in the assembly sets them through the internal m_
 * fields, while outside callers only read them through the IsStatus properties. The two axis
 * arrays are handed out as the same array objects, so callers can change their elements.
 */
using System;

namespace MelleTia
{
	public class StatusCnCs
	{
		internal Boolean m_Run;
		internal Boolean m_Error;
		internal Boolean m_PotVper;

		internal Boolean m_StepMode;
		internal Boolean m_AbsRel;

		internal Boolean m_Mexecute;
		/// <summary>
		/// Per-axis flags; null until code elsewhere in the assembly assigns them, since the
		/// constructor leaves them unset.
		/// </summary>
		internal Boolean[] m_HomeAxis;
		internal Boolean[] m_EnableAxis;

		internal Boolean m_Pause;
		internal Boolean m_Acq;
		internal Boolean m_Move;

		private IsoNs MyIsoNs;
		public StatusCnCs(IsoNs Is)
		{ MyIsoNs = Is;}

		//Metodi  per lesetto degli stati della macchina
		public Boolean IsStatusPause
		{get{return(m_Pause);}}
		public Boolean IsStatusMove
		{get{return(m_Move);}}
		public Boolean IsStatusM
		{get{return(m_Mexecute);}}
		public Boolean IsStatusRun
		{get{return(m_Run);}}
		public Boolean IsStatusError
		{get{return(m_Error);}}
		public Boolean IsStatusPotVper
		{get{return(m_PotVper);}}
		public Boolean IsStatusAcq
		{get{return(m_Acq);}}
		public Boolean IsStatusStepMode
		{get{return(m_StepMode);}}
		public Boolean IsAbsRel
		{get{return(m_AbsRel);}}
		public Boolean[] IsStatusHomeAxis
		{get{return(m_HomeAxis);}}
		public Boolean[] IsStatusEnableAxis
		{get{return(m_EnableAxis);}}
	}
}
