/*
 * Compiles the remote statement into bytecode with prefix byte 205. RemoteFunc takes a directive,
 * a channel and operands from the parser and hands them to one emitter for each operand shape.
 * Each emitter lets _CkParRemote vet the count, parses the integers it needs, and appends to
 * IsoNs.CodeOut the prefix, a sub-code from the constants and the channel byte. Its operands
 * follow as raw bytes, an address through AddInt32, GetVar output for a two-string slice, or
 * zero-terminated text. Parse errors go through _AddErrPar and emit nothing.
 */
using System;
using Compiler.Code;

namespace Compiler
{
    public class RemoteSub
    {
		private const byte REMOTE_LOAD		 = 1;
		private const byte REMOTE_RUN		 = 2;
		private const byte REMOTE_STOP		 = 3;
		private const byte REMOTE_PAUSE		 = 4;
		private const byte REMOTE_STATUS	 = 5;
		private const byte REMOTE_MOVE		 = 6;
		private const byte REMOTE_INFO		 = 7;
		private const byte REMOTE_AXIS		 = 8;
		private const byte REMOTE_GROUP		 = 9;
		private const byte REMOTE_READISOVAR = 10;
		private const byte REMOTE_WRITEISOVAR= 11;
		private const byte REMOTE_READCNVAR  = 12;
		private const byte REMOTE_WRITECNVAR = 13;
		private const byte REMOTE_READINPUT  = 14;
		private const byte REMOTE_READOUT    = 15;
		private const byte REMOTE_WRITEOUT   = 16;
		private const byte REMOTE_READVARNAME= 17;
		private const byte REMOTE_WRITEVARNAME=18;
		private const byte REMOTE_CMD		 = 19;
		private const byte REMOTE_OFFSET	 = 22;

        // Instance
		private Parser MyParser;

		public RemoteSub( Parser _MyParser ) { MyParser = _MyParser; }

        internal void RemoteFunc() 
        {
            string _Directive;
			int _Channel;
            string[] Exp;
			if ( !MyParser._GetParamCnCRemote( out _Directive, out _Channel, out Exp ) )
				return;

			// Several directives share one emitter and differ only by sub-code; for example, all
			// seven read/write address forms use Remote3AddrPar.
			switch ( _Directive )
			{
				case "LOAD":			RemoteLoad( _Channel, Exp );				break;
				case "RUN":				Remote1Par( _Channel, Exp, REMOTE_RUN );	break;
				case "STOP":			Remote1Par( _Channel, Exp, REMOTE_STOP );	break;
				case "PAUSE":			Remote1Par( _Channel, Exp, REMOTE_PAUSE );	break;
				case "STATUS":			Remote2Par( _Channel, Exp, REMOTE_STATUS );	break;
				case "MOVE":			Remote2Par( _Channel, Exp, REMOTE_MOVE );	break;
				case "INFO":			Remote3Par( _Channel, Exp, REMOTE_INFO );	break;
				case "AXIS":			Remote4Par( _Channel, Exp, REMOTE_AXIS );	break;
				case "GROUP":			Remote4Par( _Channel, Exp, REMOTE_GROUP );	break;
				case "READISOVAR":		Remote3AddrPar( _Channel, Exp, REMOTE_READISOVAR );	break;
				case "WRITEISOVAR":		Remote3AddrPar( _Channel, Exp, REMOTE_WRITEISOVAR );break;
				case "READCNVAR":		Remote3AddrPar( _Channel, Exp, REMOTE_READCNVAR );	break;
				case "WRITECNVAR":		Remote3AddrPar( _Channel, Exp, REMOTE_WRITECNVAR );	break;
				case "READINPUT":		Remote3AddrPar( _Channel, Exp, REMOTE_READINPUT );	break;
				case "READOUT":			Remote3AddrPar( _Channel, Exp, REMOTE_READOUT );	break;
				case "WRITEOUT":		Remote3AddrPar( _Channel, Exp, REMOTE_WRITEOUT );	break;
				case "READVARNAME":		RemoteRWName( _Channel, Exp, REMOTE_READVARNAME );	break;
				case "WRITEVARNAME":	RemoteRWName( _Channel, Exp, REMOTE_WRITEVARNAME );	break;
				case "CMD":				Remote3Par( _Channel, Exp, REMOTE_CMD );			break;
				case "OFFSET":			Remote4Par( _Channel, Exp, REMOTE_OFFSET );			break;
				// An unmatched directive name is reported against the current line, with the
				// current token as detail.
				default:				MyParser.IsoNs.AddError( MyParser.Nlinea, "PARAMETERS ERROR", MyParser.Tokens[ MyParser.Index ].ToString() );						break;
			}
        }

		/// <summary>
		/// Writes the header, then GetVar on Exp[1] and Exp[2], then Exp[3] as the low byte of each
		/// character with a closing 0.
		/// </summary>
		private void RemoteRWName( int Cn, string[] Exp, byte CodeSub )
		{
			if ( !MyParser._CkParRemote( Exp, 4 ) )
				return;
			string[] _Exp = { Exp[ 1 ], Exp[ 2 ] };
			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( CodeSub );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.GetVar( _Exp );
			for ( int x = 0; x < Exp[ 3 ].Length; x++ )
				MyParser.IsoNs.CodeOut.Add( (byte) Exp[ 3 ][ x ] );
			MyParser.IsoNs.CodeOut.Add( (byte) 0 );
		}

		/// <summary>
		/// The address in Exp[1] is parsed before any output and written through AddInt32, not as a
		/// single byte like the other numeric operands here.
		/// </summary>
		private void Remote3AddrPar( int Cn, string[] Exp, byte CodeSub )
		{
			if ( !MyParser._CkParRemote( Exp, 4 ) )
				return;
			string[] _Exp = { Exp[ 2 ], Exp[ 3 ] };
			int Addr = -1;
			try { Addr = int.Parse( Exp[ 1 ] ); }
			catch { MyParser._AddErrPar(); return; }
			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( CodeSub );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.AddInt32( Addr );
			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// The numbers in Exp[1] and Exp[2] are parsed before output and written as one byte each,
		/// followed by GetVar on Exp[3] and Exp[4]. AXIS, GROUP and OFFSET share this layout.
		/// </summary>
		private void Remote4Par( int Cn, string[] Exp, byte CodeSub )
		{
			if ( !MyParser._CkParRemote( Exp, 5 ) )
				return;
			string[] _Exp = { Exp[ 3 ], Exp[ 4 ] };
			int _Data = -1;
			try { _Data = int.Parse( Exp[ 1 ] ); }
			catch { MyParser._AddErrPar(); return; }
			int _Data1 = -1;
			try { _Data1 = int.Parse( Exp[ 2 ] ); }
			catch { MyParser._AddErrPar(); return; }
			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( CodeSub );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data1 );
			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// Writes one number as a byte, then GetVar on Exp[2] and Exp[3]; serves INFO and CMD.
		/// </summary>
		private void Remote3Par( int Cn, string[] Exp, byte CodeSub )
		{
			if ( !MyParser._CkParRemote( Exp, 4 ) )
				return;
			string[] _Exp = { Exp[ 2 ], Exp[ 3 ] };
			int _Data = -1;
			try { _Data = int.Parse( Exp[ 1 ] ); }
			catch { MyParser._AddErrPar(); return; }
			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( CodeSub );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// Has no numbers: GetVar writes Exp[1] and Exp[2] after the header. Used by STATUS and
		/// MOVE.
		/// </summary>
		private void Remote2Par( int Cn, string[] Exp, byte CodeSub )
		{
			if ( !MyParser._CkParRemote( Exp, 3 ) )
				return;
			string[] _Exp = { Exp[ 1 ], Exp[ 2 ] };
			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( CodeSub );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.GetVar( _Exp );
		}

		/// <summary>
		/// Writes the header only: 205, sub-code, channel.
		/// </summary>
		private void Remote1Par( int Cn, string[] Exp, byte CodeSub )
        {
			if ( !MyParser._CkParRemote( Exp, 1 ) )
				return;
			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( CodeSub );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
        }

        /// <summary>
        /// Expects three operands, unlike the four of the CNC load: one number written as a byte,
        /// then Exp[2] as zero-terminated text.
        /// </summary>
        private void RemoteLoad( int Cn, string[] Exp )
        {
			if ( !MyParser._CkParRemote( Exp, 3 ) )
				return;

			int _Data;
			try { _Data = int.Parse( Exp[ 1 ] ); }
			catch { MyParser._AddErrPar(); return; }

			MyParser.IsoNs.CodeOut.Add( 205 );
			MyParser.IsoNs.CodeOut.Add( REMOTE_LOAD );
			MyParser.IsoNs.CodeOut.Add( (byte) Cn );
			MyParser.IsoNs.CodeOut.Add( (byte) _Data );
			for ( int x = 0; x < Exp[ 2 ].Length; x++ )
				MyParser.IsoNs.CodeOut.Add( (byte) Exp[ 2 ][ x ] );
			MyParser.IsoNs.CodeOut.Add( (byte) 0 );
		}
	}
}
