/*
 * Compiles the CNC statement into bytecode. CnCProcess asks the parser for a directive, a channel
 * and an array of operand strings, then sends the directive to one emitter. Each emitter first
 * lets _CkParRemote vet the operand count and parses and range-checks any numbers. Only then does
 * it append to the shared IsoNs.CodeOut list the prefix byte 232, a sub-code from the constants
 * below and the channel as one byte. Operands follow as numbers, zero-terminated text, or whatever
 * GetVar writes for a two-string slice.
 */
using System;
using Compiler.Code;

namespace Compiler
{
    public class MultiProcess
    {
		/// <summary>
		/// Sub-codes written as the second byte after 232; the switch pairs each directive name
		/// with one of them.
		/// </summary>
		private const byte CNC_LOAD			   = 0;
		private const byte CNC_RUN			   = 1;
		private const byte CNC_PREVIEW		   = 2;
		private const byte CNC_STOP			   = 3;
		private const byte CNC_PAUSE		   = 4;
		private const byte CNC_STATUS		   = 5;
		private const byte CNC_STATUSBIT	   = 6;
		private const byte CNC_INFO		       = 7;
		private const byte CNC_AXIS		       = 8;
		private const byte CNC_GROUP		   = 9;
		private const byte CNC_READVARADDR     = 10;
		private const byte CNC_READVARNAME     = 11;
		private const byte CNC_WRITEVARADDR    = 12;
		private const byte CNC_WRITEVARNAME    = 13;
		private const byte CNC_READPARMAC      = 14;
		private const byte CNC_WRITEPARMAC     = 15;
		private const byte CNC_ENABLEAXIS      = 16;
		private const byte CNC_HOMEAXIS        = 17;
		private const byte CNC_READGENERIC     = 18;
		private const byte CNC_WRITEGENERIC    = 19;

        // Instance
		private Parser MyParser;
		public MultiProcess(Parser _MyParser) { MyParser = _MyParser; }

        internal void CnCProcess() 
        {
            string _Directive;
			int _Channel;
            string[] Exp;
			// A false result ends the statement without output.
			if ( !MyParser._GetParamCnCRemote( out _Directive, out _Channel, out Exp ) )
				return;

			switch ( _Directive )
			{
				case "LOAD":		CnCLoad( _Channel, Exp );						break;
				case "RUN":			CnC1Par( _Channel, Exp, CNC_RUN );				break;
				case "PREVIEW":		CnC1Par( _Channel, Exp, CNC_PREVIEW );			break;
				case "STOP":		CnC1Par( _Channel, Exp, CNC_STOP );				break;
				case "PAUSE":		CnC1Par( _Channel, Exp, CNC_PAUSE );			break;
				case "STATUS":		CnC3Par( _Channel, Exp, CNC_STATUS );			break;
				// The limits bound Exp[1]: STATUSBIT accepts 0 to 31 and writes it as one byte,
				// while READVARADDR accepts up to 32767 and writes it through AddInt32.
				case "STATUSBIT":	CnC4Par( _Channel, Exp, CNC_STATUSBIT,		0,    31, true  );	break;
				case "INFO":		CnC4Par( _Channel, Exp, CNC_INFO,			0,     3, true  );	break;
				// AXIS and GROUP check two numbers; CnC5Par later narrows the first range to
				// 0..255.
				case "AXIS":		CnC5Par( _Channel, Exp, CNC_AXIS,			0, 9999999, 0, 4 );	break;
				case "GROUP":		CnC5Par( _Channel, Exp, CNC_GROUP,			0, 9999999, 0, 2 );	break;
				case "READVARADDR": CnC4Par( _Channel, Exp, CNC_READVARADDR,	0, 32767, false );	break;
                case "READVARNAME": CnCRWVarName( _Channel, Exp, CNC_READVARNAME  );				break;
				case "WRITEVARADDR": CnC4Par( _Channel, Exp, CNC_WRITEVARADDR,	0, 32767, false );	break;
				case "WRITEVARNAME": CnCRWVarName( _Channel, Exp, CNC_WRITEVARNAME );				break;
				case "READPARMAC":  CnCRWVarName( _Channel, Exp, CNC_READPARMAC  );					break;
				case "WRITEPARMAC": CnCRWVarName( _Channel, Exp, CNC_WRITEPARMAC );					break;
				case "ENABLEAXIS":	CnC4Par( _Channel, Exp, CNC_ENABLEAXIS,		   0, 8, true  );	break;
				case "HOMEAXIS":	CnC2Par( _Channel, Exp, CNC_HOMEAXIS,		   0, 8, true  );	break;
				case "READGENERIC": CnC6Par( _Channel, Exp, CNC_READGENERIC,	   0, 15, true );	break;
				case "WRITEGENERIC": CnC6Par( _Channel, Exp, CNC_WRITEGENERIC,	   0, 15, true );	break;
				// An unmatched directive is reported against the current line, with the token at
				// MyParser.Index as detail, and emits nothing.
				default:			MyParser.IsoNs.AddError( MyParser.Nlinea, "PARAMETERS ERROR", MyParser.Tokens[ MyParser.Index ].ToString() );				break;
			}
        }

		/// <summary>
		/// Checks for four operands, writes the header, passes Exp[1] and Exp[2] to GetVar and
		/// appends Exp[3] as text. The variable-name and machine-parameter directives share this
		/// layout.
		/// </summary>
		private void CnCRWVarName( int Cn, string[] Exp, byte _Code )
		{
			if ( !MyParser._CkParRemote( Exp, 4 ) )
				return;
			string[] _Exp = { Exp[1], Exp[2] };
			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.GetVar( _Exp );
			_GetText( Exp[3] );
		}

		/// <summary>
		/// Appends the low byte of each character and then a 0 terminator, so "AB" becomes 65, 66,
		/// 0; an empty string yields only the 0.
		/// </summary>
		private void _GetText( string _Text )
		{
			for ( int x = 0; x < _Text.Length; x++ )
				MyParser.IsoNs.CodeOut.Add( (byte) _Text[ x ] );
			MyParser.IsoNs.CodeOut.Add( (byte) 0 );
		}

		/// <summary>
		/// Both numbers are validated before any byte is written, so a rejected statement leaves
		/// CodeOut as it was; a failed int.Parse and an out-of-range value both end in _AddErrPar.
		/// </summary>
		private void CnC5Par( int Cn, string[] Exp, byte _Code, int _LimN, int _LimP, int _LimN1, int _LimP1 )
		{
			if ( !MyParser._CkParRemote( Exp, 5 ) )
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

			int _Data1;
			try
			{
				_Data1 = int.Parse( Exp[ 2 ] );
				if ( _Data1 < _LimN1 || _Data1 > _LimP1 )
				{   MyParser._AddErrPar();
					return;
				}
			}
			catch
			{   MyParser._AddErrPar();
				return;
			}
			
			// The caller allows up to 9999999, but the value is written as a single byte, so
			// anything above 255 is rejected here; for example, 300 passes the first check and
			// fails this one.
			if ( _Data > byte.MaxValue )
			{   MyParser._AddErrPar();
				return;
			}
			string[] _Exp = { Exp[3], Exp[4] };
			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			// Byte layout is 232, code, channel, first number, second number, then what GetVar
			// writes for Exp[3] and Exp[4].
			MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data1 );
			MyParser.GetVar( _Exp );
		}

		private void CnC2Par( int Cn, string[] Exp, byte _Code, int _LimN, int _LimP, bool _IsByte )
		{
			if ( !MyParser._CkParRemote( Exp, 2 ) )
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

			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			// With _IsByte the value goes out as one byte, otherwise through AddInt32; HOMEAXIS
			// passes true.
			if ( _IsByte )
				MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			else
				MyParser.AddInt32( _Data );
		}

		/// <summary>
		/// Takes six operands: one checked number, then two GetVar slices written in order,
		/// Exp[2..3] and then Exp[4..5].
		/// </summary>
		private void CnC6Par( int Cn, string[] Exp, byte _Code, int _LimN, int _LimP, bool _IsByte )
		{
			if ( !MyParser._CkParRemote( Exp, 6 ) )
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

			string[] _Exp = { Exp[2], Exp[3] };
			string[] _Exp1 = { Exp[4], Exp[5] };
			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			if ( _IsByte )
				MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			else
				MyParser.AddInt32( _Data );
			MyParser.GetVar( _Exp );
			MyParser.GetVar( _Exp1 );
		}

		/// <summary>
		/// Takes four operands: one checked number, then GetVar on Exp[2] and Exp[3].
		/// </summary>
		private void CnC4Par( int Cn, string[] Exp, byte _Code, int _LimN, int _LimP, bool _IsByte )
		{
			if ( !MyParser._CkParRemote( Exp, 4 ) )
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
			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			if ( _IsByte )
				MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			else
				MyParser.AddInt32( _Data );
			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// Has no numeric operand; GetVar writes Exp[1] and Exp[2] right after the three-byte
		/// header.
		/// </summary>
		private void CnC3Par( int Cn, string[] Exp, byte _Code )
		{
			if ( !MyParser._CkParRemote( Exp, 3 ) )
				return;
			string[] _Exp = { Exp[ 1 ], Exp[ 2 ] };
			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// Emits just the three-byte header: 232, code, channel.
		/// </summary>
		private void CnC1Par( int Cn, string[] Exp, byte _Code )
        {
			if ( !MyParser._CkParRemote( Exp, 1 ) )
				return;
			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( _Code );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
        }

        /// <summary>
        /// Parses Exp[1] and Exp[2], writes each as one byte after the header, then Exp[3] as
        /// zero-terminated text. A bad second number is reported through AddError with empty detail
        /// rather than through _AddErrPar.
        /// </summary>
        private void CnCLoad( int Cn, string[] Exp )
        {
			if ( !MyParser._CkParRemote( Exp, 4 ) )
				return;

			int _Data;
			int _Data1;
			try { _Data = int.Parse( Exp[ 1 ] ); }
			catch { MyParser._AddErrPar(); return; }
			try { _Data1 = int.Parse( Exp[ 2 ] ); }
			catch { MyParser.IsoNs.AddError( MyParser.Nlinea, "PARAMETERS ERROR", "" ); return; }

			MyParser.IsoNs.CodeOut.Add( 232 );
			MyParser.IsoNs.CodeOut.Add( CNC_LOAD );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data1 );
			_GetText( Exp[ 3 ] );
		}
	}
}
