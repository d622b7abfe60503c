/*
 * Compiles the task statement into bytecode with prefix byte 235. TaskProcess gets a directive, a
 * task number and operands from _GetParamUsTask, checks the task number through _LimitTask, then
 * calls the emitter that matches the operand shape. Each emitter validates its input before
 * appending 235, the sub-code and the task byte to IsoNs.CodeOut, followed by its operands.
 */
using System;
using Compiler.Code;

namespace Compiler
{
    public class UsTask
    {
		private const byte TASK_RUN			= 0;
		private const byte TASK_STOP		= 1;
		private const byte TASK_PAUSE		= 2;
		private const byte TASK_READVAR		= 3;
		private const byte TASK_WRITEVAR	= 4;
		private const byte TASK_STATUS		= 5;
		private const byte TASK_LOADCMD		= 6;
		private const byte TASK_PRIORITY	= 7;

        // Instance
		private readonly Parser MyParser;

		public UsTask( Parser _MyParser ) { MyParser = _MyParser; }

		/// <summary>
		/// Inclusive range check. A value outside the range reports _AddErrPar and returns false,
		/// so TaskProcess stops before emitting anything.
		/// </summary>
		private bool _LimitTask( int _Task, int _Min, int _Max )
		{
			if ( _Task < _Min || _Task > _Max )
			{	MyParser._AddErrPar();
				return false;
			}
			return true;
		}

        internal void TaskProcess() 
		{
            string _Directive;
			int _Channel;
            string[] Exp;
			if ( !MyParser._GetParamUsTask( out _Directive, out _Channel, out Exp ) )
				return;
			
			switch ( _Directive )
			{
				// Task 0 is accepted only by READVAR, WRITEVAR and STATUS; the other directives
				// need task 1 or 2.
				case "RUN":			if ( !_LimitTask( _Channel, 1, 2 ) ) return;
									Task1Par( _Channel, Exp, TASK_RUN );	break;
				case "STOP":		if ( !_LimitTask( _Channel, 1, 2 ) ) return;
									Task1Par( _Channel, Exp, TASK_STOP );	break;
				case "PAUSE":		if ( !_LimitTask( _Channel, 1, 2 ) ) return;
									Task1Par( _Channel, Exp, TASK_PAUSE );	break;
				case "READVAR":		if ( !_LimitTask( _Channel, 0, 2 ) ) return;
									Task4Par( _Channel, Exp, TASK_READVAR,		0, 32767, false );	break;
				case "WRITEVAR":	if ( !_LimitTask( _Channel, 0, 2 ) ) return;
									Task4Par( _Channel, Exp, TASK_WRITEVAR, 0, 32767, false );		break;
				case "STATUS":		if ( !_LimitTask( _Channel, 0, 2 ) ) return;
									Task3Par( _Channel, Exp, TASK_STATUS );	break;
				case "LOADCMD":		if ( !_LimitTask( _Channel, 1, 2 ) ) return;
									TaskString( _Channel, Exp, TASK_LOADCMD );				break;
				case "PRIORITY":	if ( !_LimitTask( _Channel, 1, 2 ) ) return;
									Task2Par( _Channel, Exp, TASK_PRIORITY,		0, 100 );	break;
				// An unknown directive is reported with the current token as detail.
				default:			MyParser.IsoNs.AddError( MyParser.Nlinea, "PARAMETERS ERROR", MyParser.Tokens[ MyParser.Index ].ToString() );				break;
			}
        }

		/// <summary>
		/// The number in Exp[1] must lie in the given range, 0 to 100 for PRIORITY, and is written
		/// through AddInt32 whatever its size.
		/// </summary>
		private void Task2Par( int _Task, string[] Exp, byte _Code, int _LimN, int _LimP )
		{
			if ( ! MyParser._CkParRemote( Exp, 2 ) )
				return;

			int _Data;
			try
			{
				_Data = int.Parse( Exp[ 1 ] );
				if ( _Data < _LimN || _Data > _LimP )
				{   MyParser._AddErrPar();
					return;
				}
			}
			catch
			{   MyParser._AddErrPar();
				return;
			}

			MyParser.IsoNs.CodeOut.Add( 235 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) _Task );
			MyParser.AddInt32( _Data );
		}

		/// <summary>
		/// Writes Exp[1] as zero-terminated text of low bytes; an empty string yields just the 0.
		/// </summary>
		private void TaskString( int _Task, string[] Exp, byte _Code )
		{
			if ( ! MyParser._CkParRemote( Exp, 2 ) )
				return;
			MyParser.IsoNs.CodeOut.Add( 235 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) _Task );
			for ( int x = 0; x < Exp[ 1 ].Length; x++ )
				MyParser.IsoNs.CodeOut.Add( (byte) Exp[ 1 ][ x ] );
			MyParser.IsoNs.CodeOut.Add( (byte) 0 );
		}

        /// <summary>
        /// Both callers pass false, so the value in 0..32767 goes out through AddInt32 before
        /// GetVar handles Exp[2] and Exp[3].
        /// </summary>
        private void Task4Par( int _Task, string[] Exp, byte _Code, int _LimN, int _LimP, bool _IsByte )
		{
			if ( ! MyParser._CkParRemote( Exp, 4 ) )
				return;

			int _Data;
			try
			{
				_Data = int.Parse( Exp[ 1 ] );
				if ( _Data < _LimN || _Data > _LimP )
				{   MyParser._AddErrPar();
					return;
				}
			}
			catch
			{   MyParser._AddErrPar();
				return;
			}

			string[] _Exp = { Exp[ 2 ], Exp[ 3 ] };
			MyParser.IsoNs.CodeOut.Add( 235 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) _Task );

			if ( _IsByte )
				MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			else
				MyParser.AddInt32( _Data );

			MyParser.GetVar( _Exp );
		}

        /// <summary>
        /// Has no numeric operand; GetVar writes Exp[1] and Exp[2] after the header.
        /// </summary>
        private void Task3Par( int _Task, string[] Exp, byte _Code )
        {
			if ( ! MyParser._CkParRemote( Exp, 3 ) )
				return;
			string[] _Exp = { Exp[ 1 ], Exp[ 2 ] };

			MyParser.IsoNs.CodeOut.Add( 235 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) _Task );

			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// Writes the header only; used by RUN, STOP and PAUSE.
		/// </summary>
		private void Task1Par( int _Task, string[] Exp, byte _Code )
		{
			if ( ! MyParser._CkParRemote( Exp, 1 ) )
				return;
			MyParser.IsoNs.CodeOut.Add( 235 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) _Task );
		}
	}
}
