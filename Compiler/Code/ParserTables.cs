
/*
 * Builds the parser's two dispatch tables and implements a few of the statement handlers those
 * tables point to. SetIstr fills Istr with keyword text (Code) and handler delegates (Jump), and
 * SetCodeG fills CodeG with G numbers and their handlers. SetIstr reads IsoNs.Naxis and
 * IsoNs.RemoveLineNumber when it runs, so later changes to those settings reach the table only if
 * it runs again. The handlers DimensionArray, AddMarker, AddGlobal and NoAsse read the shared
 * Tokens list from the current Index and report problems through IsoNs.AddError with the current
 * line Nlinea. After an error they usually call ReadEsprEob to consume the rest of the block, and
 * they reserve variables through ParseFunz.AllocVar, whose exception messages carry an error text
 * and an optional detail separated by '#'.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Compiler.Code
{
	public partial class Parser
	{
		/// <summary>
		/// Fills the keyword table, where each Istr slot pairs a token text with the method that
		/// parses it. The axis slots 2 to 10 are first pointed at NoAsse, so an axis letter beyond
		/// the configured count reports an error instead of reading a value.
		/// </summary>
		void SetIstr ()
		{
			// Disabilitazione Assi Non Usati .....................................
			Istr[ 2].Jump  = NoAsse;
			Istr[ 3].Jump  = NoAsse; 
			Istr[ 4].Jump  = NoAsse; 
			Istr[ 5].Jump  = NoAsse; 
			Istr[ 6].Jump  = NoAsse; 
			Istr[ 7].Jump  = NoAsse; 
			Istr[ 8].Jump  = NoAsse; 
			Istr[ 9].Jump  = NoAsse; 
			Istr[10].Jump  = NoAsse; 
			// SetNomeAssi runs after the NoAsse defaults and before the configured axes get their
			// readers; the axis slots get no Code assignment in this method, only Jump.
			SetNomeAssi() ;
			
    	Istr[0].Code = "G"         ; Istr[0].Jump = DecodeG          ;
    	Istr[1].Code = "EOB"       ; Istr[1].Jump = EndOfBlock       ;
    	// The first axis reader is set without a condition, while each later one needs IsoNs.Naxis
    	// above its position. For example, with Naxis = 3, slots 2, 3 and 4 get ReadX, ReadY and
    	// ReadZ, and slots 5 to 10 keep NoAsse.
    	Istr[2].Jump = ReadX       ;
    	if ( IsoNs.Naxis > 1 ) 
    		     Istr[3].Jump = ReadY       ;
    	if ( IsoNs.Naxis > 2 ) 
    		     Istr[4].Jump = ReadZ       ;
    	if ( IsoNs.Naxis > 3 ) 
    		     Istr[5].Jump = ReadA       ;
    	if ( IsoNs.Naxis > 4 ) 
    		     Istr[6].Jump = ReadB       ;
    	if ( IsoNs.Naxis > 5 ) 
    		     Istr[7].Jump = ReadC       ;
    	if ( IsoNs.Naxis > 6 ) 
    		     Istr[8].Jump = ReadU       ;
    	if ( IsoNs.Naxis > 7 ) 
    		     Istr[9].Jump = ReadV       ;
    	if ( IsoNs.Naxis > 8 ) 
    		     Istr[10].Jump = ReadW       ;
    	
    	// Slot 11 handles the '$' token, which marks a variable name elsewhere in this file (DIM,
    	// MARKER and GLOBAL all expect '$' before the name).
    	Istr[11].Code = "$"        ; Istr[11].Jump = AssignVar          ;
    	Istr[12].Code = "F"        ; Istr[12].Jump = ReadFeed        ;
    	Istr[13].Code = "S"        ; Istr[13].Jump = ReadSpeed       ;
    	Istr[14].Code = "I"        ; Istr[14].Jump = ReadI           ;
    	Istr[15].Code = "J"        ; Istr[15].Jump = ReadJ           ;
    	Istr[16].Code = "R"        ; Istr[16].Jump = ReadR           ;
    	
    	Istr[17].Code = "@"        ; Istr[17].Jump = ReadLabel       ;
    	Istr[18].Code = "GOTO"     ; Istr[18].Jump = GotoLabel       ;
    	Istr[19].Code = "GOSUB"    ; Istr[19].Jump = GosubLabel      ;
    	// This slot's index is the constant MAX_POSIZ rather than a literal, so changing that
    	// constant moves the RETURN entry within the table.
    	Istr[MAX_POSIZ].Code = "RETURN"   ; Istr[MAX_POSIZ].Jump = ReturnGosub     ;
    	
    	Istr[21].Code = "IF"       ; Istr[21].Jump = IstrIf          ;
    	Istr[22].Code = "ELSE"     ; Istr[22].Jump = IstrElse        ;
    	Istr[23].Code = "END_IF"   ; Istr[23].Jump = IstrEndif       ;
    	Istr[24].Code = "LOOP"     ; Istr[24].Jump = IstrLoop        ;
    	Istr[25].Code = "END_LOOP" ; Istr[25].Jump = IstrEndLoop     ; 
    	Istr[26].Code = "SDO_DL"   ; Istr[26].Jump = IstrSdoDownLoad ; 
    	Istr[27].Code = "SDO_UL"   ; Istr[27].Jump = IstrSdoUpLoad   ;

    	Istr[28].Code = "M"        ; Istr[28].Jump = FuncM_M         ;
    	Istr[29].Code = "END_PROGRAM"    ; Istr[29].Jump = EndProgram      ;
    	Istr[30].Code = "T"        ; Istr[30].Jump = FuncT           ;
    	Istr[31].Code = "GET"      ; Istr[31].Jump = FuncGet         ;
    	Istr[32].Code = "HM"       ; Istr[32].Jump = FuncHm          ;
    	// Slot 33 keeps the "N" code in both cases; only its handler depends on
    	// IsoNs.RemoveLineNumber, with FuncN when it is false and FuncN_Remove when it is true.
    	Istr[33].Code = "N"        ;
    	if ( IsoNs.RemoveLineNumber == false )
    	  Istr[33].Jump = FuncN         ;
    	else
    	  Istr[33].Jump = FuncN_Remove  ;
    	
    	Istr[34].Code = "ERROR"    ; Istr[34].Jump = FuncError       ;
    	Istr[35].Code = "READ_PARMAC"    ; Istr[35].Jump = ReadParMac      ;
    	Istr[36].Code = "WRITE_PARMAC"   ; Istr[36].Jump = WriteParMac     ;
    	Istr[37].Code = "USER_ZERO"      ; Istr[37].Jump = SetPointerZero  ;
    	Istr[38].Code = "USER_OFFSET"    ; Istr[38].Jump = SetPointerOffset;
    	Istr[39].Code = "WAIT_INPUT"     ; Istr[39].Jump = WaitInput       ;
    	Istr[40].Code = "D"        ; Istr[40].Jump = ReadD           ;
    	Istr[41].Code = "GLOBAL"   ; Istr[41].Jump = AddGlobal       ;
    	Istr[42].Code = "FORCE_PAUSE"      ; Istr[42].Jump = ForcePause      ;
    	Istr[43].Code = "RESTORE_PROCESS"  ; Istr[43].Jump = RestoreProcess  ;
    	Istr[44].Code = "STOP_ALL_PROCESS" ; Istr[44].Jump = StopAllProcess  ;
    	Istr[45].Code = "H"        ; Istr[45].Jump = FuncH        ;

    	Istr[46].Code = "LOAD_VAR" ; Istr[46].Jump = LoadVar      ;
    	Istr[47].Code = "GET_VAR"  ; Istr[47].Jump = GetVar       ;
    	Istr[48].Code = "WRITE_VAR"; Istr[48].Jump = WriteVar     ;
    	Istr[49].Code = "SAVE_VAR" ; Istr[49].Jump = SaveVar      ;
    	Istr[50].Code = "FILE_EXISTS"; Istr[50].Jump = FileExists ;
    	Istr[51].Code = "ADD_VAR"  ; Istr[51].Jump = AddVar       ;
    	Istr[52].Code = "REMOVE_VAR"; Istr[52].Jump = RemoveVar   ;
    	Istr[53].Code = "CLEAR_VAR"; Istr[53].Jump = ClearVar     ;
    	// The index comes from the constant NUM_ASCII, so the DIM_VAR entry's position follows
    	// that constant.
    	Istr[NUM_ASCII].Code = "DIM_VAR" ; Istr[NUM_ASCII].Jump = DimVar      ;
    	Istr[55].Code = "COUNT_VAR"; Istr[55].Jump = CountVar     ;
    	Istr[56].Code = "DRG"       ; Istr[56].Jump = IstrDrg      ;
    	Istr[57].Code = "RAD"       ; Istr[57].Jump = IstrRad      ;
    	Istr[58].Code = "MARKER"    ; Istr[58].Jump = AddMarker    ;
    	Istr[59].Code = "OPT"       ; Istr[59].Jump = OptCompiler  ;
    	Istr[60].Code = "PAUSE_MODE"; Istr[60].Jump = SetPauseMode ;
    	// Slots 61 to 69 repeat the axis pattern with the "d" readers, each slot after 61 gated by
    	// IsoNs.Naxis. Unlike slots 2 to 10, this method gives them no NoAsse default, so an
    	// unconfigured slot keeps whatever Jump it already had.
    	Istr[61].Jump = ReadXd      ;
    	if ( IsoNs.Naxis > 1 ) 
    		  Istr[62].Jump = ReadYd      ;
    	if ( IsoNs.Naxis > 2 ) 
    		  Istr[63].Jump = ReadZd      ;
    	if ( IsoNs.Naxis > 3 ) 
    		  Istr[64].Jump = ReadAd      ;
    	if ( IsoNs.Naxis > 4 ) 
    		  Istr[65].Jump = ReadBd      ;
    	if ( IsoNs.Naxis > 5 ) 
    		  Istr[66].Jump = ReadCd      ;
    	if ( IsoNs.Naxis > 6 ) 
    		  Istr[67].Jump = ReadUd      ;
    	if ( IsoNs.Naxis > 7 ) 
    		  Istr[68].Jump = ReadVd      ;
    	if ( IsoNs.Naxis > 8 ) 
    		  Istr[69].Jump = ReadWd      ;

    	// ':' goes to AssignAddrVar, a separate handler from the '$' entry in slot 11.
    	Istr[70].Code = ":"          ; Istr[70].Jump = AssignAddrVar  ;

    	Istr[71].Code = "IMPORT"     ; Istr[71].Jump = Import  ;
    	Istr[72].Code = "OX"         ; Istr[72].Jump = SetOx  ;
    	Istr[73].Code = "OY"         ; Istr[73].Jump = SetOy  ;
    	Istr[74].Code = "OZ"         ; Istr[74].Jump = SetOz  ;
    	Istr[75].Code = "OA"         ; Istr[75].Jump = SetOa  ;
    	Istr[76].Code = "OB"         ; Istr[76].Jump = SetOb  ;
    	Istr[77].Code = "OC"         ; Istr[77].Jump = SetOc  ;
    	Istr[78].Code = "OU"         ; Istr[78].Jump = SetOu  ;
    	Istr[79].Code = "OV"         ; Istr[79].Jump = SetOv  ;
    	Istr[80].Code = "OW"         ; Istr[80].Jump = SetOw  ;

    	Istr[81].Code = "DOX"         ; Istr[81].Jump = SetDOx  ;
    	Istr[82].Code = "DOY"         ; Istr[82].Jump = SetDOy  ;
    	Istr[83].Code = "DOZ"         ; Istr[83].Jump = SetDOz  ;
    	Istr[84].Code = "DOA"         ; Istr[84].Jump = SetDOa  ;
    	Istr[85].Code = "DOB"         ; Istr[85].Jump = SetDOb  ;
    	Istr[86].Code = "DOC"         ; Istr[86].Jump = SetDOc  ;
    	Istr[87].Code = "DOU"         ; Istr[87].Jump = SetDOu  ;
    	Istr[88].Code = "DOV"         ; Istr[88].Jump = SetDOv  ;
    	Istr[89].Code = "DOW"         ; Istr[89].Jump = SetDOw  ;

    	Istr[90].Code = "PA"         ; Istr[90].Jump = SetPosizAbs  ;
    	Istr[91].Code = "PD"         ; Istr[91].Jump = SetPosizRel ;
    	Istr[92].Code = "PF"         ; Istr[92].Jump = SetPosizFeed ;
    	Istr[93].Code = "PS"         ; Istr[93].Jump = SetPosizStop ;
    	Istr[94].Code = "REMOTE"     ; Istr[94].Jump = RemoteFunc ;
    	Istr[95].Code = "END_IMPORT" ; Istr[95].Jump = EndImport ;
    	
    	Istr[96].Code = "RESUME_T" ; Istr[96].Jump = ResumeT ;
    	Istr[97].Code = "LIB"      ; Istr[97].Jump = IstrLib ;
    	Istr[98].Code = "SAVE_T"   ; Istr[98].Jump = SaveT ;
    	Istr[99].Code = "FILTER_MODE" ; Istr[99].Jump = SetFilterMode  ;
    	Istr[100].Code = "DIM"       ; Istr[100].Jump = DimensionArray      ;
    	// The index comes from the constant NUMG, so this entry's slot moves with that constant.
    	Istr[NUMG].Code = "STOP_MODE" ; Istr[NUMG].Jump = SetStopMode  ;
    	
    	Istr[102].Code = "IFDEF" ; Istr[102].Jump = IfDef  ;
    	Istr[103].Code = "ENDIFDEF" ; Istr[103].Jump = EndIfDef  ; 
    	Istr[104].Code = "ELSEDEF" ; Istr[104].Jump = ElseDef  ; 
    	
    	Istr[105].Code = "K"       ; Istr[105].Jump = ReadK           ;
    	Istr[106].Code = "DEBUG_INFO"; Istr[106].Jump = DebugInfo ;
    	
		}
	  void DimensionArray ()
	  {
	      // Moves past the DIM keyword itself; running out of tokens here means the statement has
	      // nothing after it.
	      Index++;
	      if (!(Index < Tokens.Count))
	      { IsoNs.AddError (Nlinea, "MISSING EXPRESSION" , "") ;
	        return ;
	      }
	      // vb holds the size token later on; v1 first holds the '$' marker and is then reused for
	      // the array name.
	      string vb , v1 = Tokens[Index].ToString () ;
	      if (  v1 != "$" ) { IsoNs.AddError (Nlinea, "VARIABLE NAME NOT CORRECT" , "" ) ;
	                          ReadEsprEob () ;
	                          return ;
	                        }
	      Index++;
	      v1 = Tokens[Index].ToString () ;
	      string [] es    ;
	      // A name already in IsoNs.MyArray is rejected, so the same array cannot be dimensioned
	      // twice.
	      for (int ia = 0 ; ia < IsoNs.MyArray.Count ; ia++)
	      {
	        if ((IsoNs.MyArray[ia].NameVar == v1)) 
	        {
	          IsoNs.AddError (Nlinea, "ARRAY ALREADY DIMENSIONED" , "" ) ;
	          ReadEsprEob () ;
	          return ;
	        }
	      }
	      // A name already present in ParseFunz.Variabili is also rejected, so an existing scalar
	      // cannot be turned into an array.
	      for (int ia = 0 ; ia < ParseFunz.Variabili.Count ; ia++)
	      {
	        if ((ParseFunz.Variabili [ia] == v1)) 
	        {
	          IsoNs.AddError (Nlinea, "VARIABLE ALREADY USED" , "" ) ;
	          ReadEsprEob () ;
	          return ;
	        }
	      }
	      // Moves to the size token after the name.
	      Index++;
	      if (!(Index < Tokens.Count))
	      {
	        IsoNs.AddError (Nlinea, "MISSING EXPRESSION" , "") ;
	        return ;
	      }
	      vb = Tokens[Index].ToString () ;
	      // The size must pass IsNumericInt, so an expression or another variable cannot give the
	      // element count.
	      if (!IsNumericInt(vb))
	      { IsoNs.AddError (Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED" , vb ) ;
	        ReadEsprEob () ;
	        return  ;
	      }
	      try
	      {  string o1, o2 ;
	         // AllocVar reserves the base name; its two outputs come back as strings, and o2 is
	         // parsed below as an int.
	         ParseFunz.AllocVar(v1, out o1 , out o2 ) ;
	         // Any kind code other than "@0" stops the dimensioning before anything is added to
	         // MyArray.
	         if (o1 != "@0")
	         {  IsoNs.AddError (Nlinea, "ARRAY TYPE NOT ADMITTED" , vb ) ;
	            ReadEsprEob () ;
	            return ;
	         }
	         int i1, i2 ;
	         // int.Parse can throw here; the catch below then splits the exception message on '#'
	         // like any AllocVar failure.
	         i1 = int.Parse (o2) ;
	         i2 = int.Parse (vb) ;
	         DimArray ld = new DimArray (i1, i2, v1) ;
	         IsoNs.MyArray.Add (ld) ;
	         // Element names are the base name plus "_ARR_" plus the index from 0 to size minus 1.
	         // A size of 0 adds the DimArray entry but no element variables.
	         for (int ia = 0 ; ia < i2 ; ia++)
	           ParseFunz.AllocVar(v1 + "_ARR_" + ia.ToString (), out o1 , out o2 ) ;
	      }
      	catch( Exception exp) 
      	{  es =  exp.Message.Split('#') ;
      	   // A message of the form "TEXT#DETAIL" is reported as error text and detail; with no '#'
      	   // (or more than one), only the first part is reported.
      	   if ( es.Length == 2 )
               IsoNs.AddError (Nlinea, es[0] , es[1] ) ;
      	   else IsoNs.AddError (Nlinea, es[0] , "" ) ;
      	   ReadEsprEob () ;
      	}
	  }
	  /// <summary>
	  /// Handles MARKER: expects '$', a variable name, and then free text up to the end of the
	  /// block. The name is reserved with AllocVar, its address output is parsed as an int, and the
	  /// joined text is registered through IsoNs.AddMarker.
	  /// </summary>
	  void AddMarker ()
	  {
	      Index++;
	      if (!(Index < Tokens.Count))
	      { IsoNs.AddError (Nlinea, "MISSING VARIABLE NAME FOR MARKER" , "") ;
	        return ;
	      }
	      // s2 checks for the '$' marker; s1 later holds the marker's variable name.
	      string s1 , s2 = Tokens[Index].ToString () ;
	      if (  s2 != "$" ) { IsoNs.AddError (Nlinea, "ERROR MARKER PARAMETERS" , "" ) ;
	                          return ;
	                        }
	      Index++;
	      if (!(Index < Tokens.Count))
	      { IsoNs.AddError (Nlinea, "MISSING VARIABLE NAME FOR MARKER" , "") ;
	        return ;
	      }
	      s1 = Tokens[Index].ToString () ;
	      // If "EOB" follows '$' directly, the name is missing; ReadEsprEob is not called in this
	      // case.
	      if ( s1 == "EOB" )
	      { IsoNs.AddError (Nlinea, "MISSING VARIABLE NAME FOR MARKER" , "") ;
	        return ;
	      }
	      else if ( IsNumeric (s1)) 
	      {
	         // A numeric token in the name position is rejected and the rest of the block is
	         // consumed.
	         IsoNs.AddError (Nlinea, "THE VARIABLE CAN NOT BE A NUMBER" , s1) ;
	         ReadEsprEob () ;
	         return ;
	      }
	      string [] es ;
	      string iAddr, iPos ;
	      // iPos is received but not used afterwards; only iAddr is passed to AddMarker.
	      try
	      {  ParseFunz.AllocVar(s1, out iPos , out iAddr ) ;  }
      	catch( Exception exp) 
      	{  es =  exp.Message.Split('#') ;
      	   // Same "TEXT#DETAIL" split as in DimensionArray; after reporting, the marker is not
      	   // registered.
      	   if ( es.Length == 2 )
               IsoNs.AddError (Nlinea, es[0] , es[1] ) ;
      	   else IsoNs.AddError (Nlinea, es[0] , "" ) ;
      	   ReadEsprEob () ;
      	   return ;
      	}
	      // Steps past the name so ReadEsprEob starts at the marker's text; es is reused for the
	      // returned tokens.
	      Index++;
	      	string ss ;
	      	es = ReadEsprEob () ;
	      	ss = "" ;
	      	if ( es != null )
	      	{
	      	  // The tokens are joined with single spaces and the trailing space is trimmed, so the
	      	  // tokens A, + and 1 become "A + 1". A null result leaves the text empty.
	      	  for (int ia = 0 ; ia < es.Length ; ia++) ss = ss + es[ia] + " " ;
	      	  ss = ss.TrimEnd () ;
	      	}
            // IsoNs.AddMarker returns false on a clash, which is reported as an already defined
            // marker, with the name as detail.
            if (!IsoNs.AddMarker (int.Parse(iAddr) ,
                                  s1 ,
                                  ss) )
                IsoNs.AddError (Nlinea, "MARKER ALREADY DEFINED" , s1) ;
	  }
	  /// <summary>
	  /// Handles GLOBAL: the rest of the block must be exactly the two tokens '$' and a name. The
	  /// name is added to GlobalVar, and the GLOBAL statement's tokens are then removed from
	  /// Tokens.
	  /// </summary>
	  void AddGlobal ()
	  {
        string [] es ;
        // Saves the keyword's position, because the removal below works from there after
        // ReadEsprEob has moved Index.
        int pos = Index ;
	      Index++;
	      // A null result, a token count other than 2, or a first token other than '$' all give
	      // the same parameter error. In each case nothing is removed from Tokens.
	      es = ReadEsprEob () ;
	      if ( es == null )
	      { IsoNs.AddError (Nlinea, "GLOBAL - ERROR PARAMETERS" , "") ;
	        return ;
	      }
	      if ( es.Length != 2 ) { IsoNs.AddError (Nlinea, "GLOBAL - ERROR PARAMETERS" , "") ;
	                              return ;
	                            }
	      if ( es[0] != "$")    { IsoNs.AddError (Nlinea, "GLOBAL - ERROR PARAMETERS" , "") ;
	                              return ;
	                            }
	      // Duplicate names are not checked here; the name is added to GlobalVar as it stands.
	      GlobalVar.Add (es[1]) ;
	      // Each RemoveAt(pos) shifts the later tokens down, so three calls at the same position
	      // remove the keyword, the '$' and the name.
	      Tokens.RemoveAt (pos) ;
	      Tokens.RemoveAt (pos) ;
	      Tokens.RemoveAt (pos) ;
	      // Index is set one before pos, the slot that now holds whatever followed the removed
	      // tokens.
	      Index = pos - 1 ;
	  }
    /// <summary>
    /// Installed as the Jump for unconfigured axis slots; it reports the current token as detail
    /// and does not move Index.
    /// </summary>
    void NoAsse ()
    {
    	IsoNs.AddError (Nlinea, "AXIS NOT CONFIGURED" ,  Tokens[Index].ToString ()) ;
    }
		/// <summary>
		/// Fills the G-code table, pairing each G number (Code) with its handler. The entries are
		/// not in numeric order; for example, 24 and 25 sit before 20 to 23. The array position is
		/// therefore not the G number, and a lookup has to compare the Code values.
		/// </summary>
		void SetCodeG ()
		{
      	// The first block covers G0 to G4, then G60 to G64 and G90, G91 and G96 to G99.
      	CodeG[ 0].Code =   0 ; CodeG[ 0].Jump = CodeG0     ;
      	CodeG[ 1].Code =   1 ; CodeG[ 1].Jump = CodeG1     ;
      	CodeG[ 2].Code =   2 ; CodeG[ 2].Jump = CodeG2     ;
      	CodeG[ 3].Code =   3 ; CodeG[ 3].Jump = CodeG3     ;
      	CodeG[ 4].Code =   4 ; CodeG[ 4].Jump = CodeG4     ;
      	CodeG[ 5].Code =  60 ; CodeG[ 5].Jump = CodeG60    ;
      	CodeG[ 6].Code =  61 ; CodeG[ 6].Jump = CodeG61    ;
      	CodeG[ 7].Code =  62 ; CodeG[ 7].Jump = CodeG62    ;
      	CodeG[ 8].Code =  63 ; CodeG[ 8].Jump = CodeG63    ;
      	CodeG[ 9].Code =  64 ; CodeG[ 9].Jump = CodeG64    ;
      	CodeG[10].Code =  90 ; CodeG[10].Jump = CodeG90    ;
      	CodeG[11].Code =  91 ; CodeG[11].Jump = CodeG91    ;
      	CodeG[12].Code =  96 ; CodeG[12].Jump = CodeG96    ;
      	CodeG[13].Code =  97 ; CodeG[13].Jump = CodeG97    ;
      	CodeG[14].Code =  98 ; CodeG[14].Jump = CodeG98    ;
      	CodeG[15].Code =  99 ; CodeG[15].Jump = CodeG99    ;
      	
      	CodeG[16].Code =  24 ; CodeG[16].Jump = CodeG24    ;
      	CodeG[17].Code =  25 ; CodeG[17].Jump = CodeG25    ;
      	CodeG[18].Code =  20 ; CodeG[18].Jump = CodeG20    ;
      	CodeG[19].Code =  21 ; CodeG[19].Jump = CodeG21    ;
      	CodeG[20].Code =  22 ; CodeG[20].Jump = CodeG22    ;
      	CodeG[21].Code =  23 ; CodeG[21].Jump = CodeG23    ;
      	CodeG[22].Code =  93 ; CodeG[22].Jump = CodeG93    ;
      	CodeG[23].Code = 101 ; CodeG[23].Jump = CodeG101    ;
      	CodeG[24].Code =  92 ; CodeG[24].Jump = CodeG92    ;
      	CodeG[25].Code =  95 ; CodeG[25].Jump = CodeG95    ;
      	
      	// G17, G18 and G19 occupy slots 26 to 28.
      	CodeG[26].Code =  17 ; CodeG[26].Jump = CodeG17    ;
      	CodeG[27].Code =  18 ; CodeG[27].Jump = CodeG18    ;
      	CodeG[28].Code =  19 ; CodeG[28].Jump = CodeG19    ;
      	
      	CodeG[29].Code =  70 ; CodeG[29].Jump = CodeG70    ;
      	CodeG[30].Code =  43 ; CodeG[30].Jump = CodeG43    ;
      	CodeG[31].Code =  44 ; CodeG[31].Jump = CodeG44    ;
      	CodeG[32].Code =  50 ; CodeG[32].Jump = CodeG50    ;
      	CodeG[33].Code =  51 ; CodeG[33].Jump = CodeG51    ;
      	CodeG[34].Code =  10 ; CodeG[34].Jump = CodeG10    ;
      	CodeG[35].Code =  11 ; CodeG[35].Jump = CodeG11    ;
      	CodeG[36].Code =  45 ; CodeG[36].Jump = CodeG45    ;
      	CodeG[37].Code =  46 ; CodeG[37].Jump = CodeG46    ;
      	CodeG[38].Code =  94 ; CodeG[38].Jump = CodeG94    ;
      	CodeG[39].Code =  52 ; CodeG[39].Jump = CodeG52    ;
      	CodeG[40].Code =  40 ; CodeG[40].Jump = CodeG40    ;
      	CodeG[41].Code =  41 ; CodeG[41].Jump = CodeG41    ;
      	CodeG[42].Code =  42 ; CodeG[42].Jump = CodeG42    ;
      	CodeG[43].Code =  30 ; CodeG[43].Jump = CodeG30    ;
      	CodeG[44].Code =  31 ; CodeG[44].Jump = CodeG31    ;
      	CodeG[45].Code =  32 ; CodeG[45].Jump = CodeG32    ;
      	CodeG[46].Code =  33 ; CodeG[46].Jump = CodeG33    ;
      	CodeG[47].Code =  34 ; CodeG[47].Jump = CodeG34    ;
      	CodeG[48].Code =  35 ; CodeG[48].Jump = CodeG35    ;
      	CodeG[49].Code = 100 ; CodeG[49].Jump = CodeG100    ;
      	CodeG[50].Code =  80 ; CodeG[50].Jump = CodeG80    ;
      	CodeG[51].Code = 102 ; CodeG[51].Jump = CodeG102    ;
      	CodeG[52].Code =  82 ; CodeG[52].Jump = CodeG82    ;
      	CodeG[53].Code =  85 ; CodeG[53].Jump = CodeG85    ;
      	CodeG[54].Code =  89 ; CodeG[54].Jump = CodeG89    ;
      	CodeG[55].Code =  26 ; CodeG[55].Jump = CodeG26    ;
      	CodeG[56].Code =  27 ; CodeG[56].Jump = CodeG27    ;
      	CodeG[57].Code =  28 ; CodeG[57].Jump = CodeG28    ;
      	CodeG[58].Code =  87 ; CodeG[58].Jump = CodeG87    ;
      	CodeG[59].Code =  88 ; CodeG[59].Jump = CodeG88    ;
      	CodeG[60].Code = 103 ; CodeG[60].Jump = CodeG103    ;
      	CodeG[61].Code = 104 ; CodeG[61].Jump = CodeG104    ;
      	CodeG[62].Code = 105 ; CodeG[62].Jump = CodeG105    ;
      	CodeG[63].Code =  65 ; CodeG[63].Jump = CodeG65    ;
      	CodeG[64].Code =  66 ; CodeG[64].Jump = CodeG66    ;
      	CodeG[65].Code =  67 ; CodeG[65].Jump = CodeG67    ;
      	CodeG[66].Code =  68 ; CodeG[66].Jump = CodeG68    ;
      	CodeG[67].Code =  53 ; CodeG[67].Jump = CodeG98    ;
      	CodeG[68].Code =  54 ; CodeG[68].Jump = CodeG54    ;
      	CodeG[69].Code =  55 ; CodeG[69].Jump = CodeG55    ;
      	CodeG[70].Code =  56 ; CodeG[70].Jump = CodeG56    ;
      	CodeG[71].Code =  57 ; CodeG[71].Jump = CodeG57    ;
      	CodeG[72].Code =  58 ; CodeG[72].Jump = CodeG58    ;
      	CodeG[73].Code =  59 ; CodeG[73].Jump = CodeG59    ;
      	CodeG[74].Code =  71 ; CodeG[74].Jump = CodeG71    ;
      	CodeG[75].Code =  69 ; CodeG[75].Jump = CodeG69    ;
      	CodeG[76].Code =  72 ; CodeG[76].Jump = CodeG72    ;
      	CodeG[77].Code =  73 ; CodeG[77].Jump = CodeG73    ;
      	CodeG[78].Code =  74 ; CodeG[78].Jump = CodeG74    ;
      	CodeG[79].Code =  47 ; CodeG[79].Jump = CodeG47    ;
      	CodeG[80].Code =  36 ; CodeG[80].Jump = CodeG36    ;
      	CodeG[81].Code =  48 ; CodeG[81].Jump = CodeG48    ;
      	CodeG[82].Code =  86 ; CodeG[82].Jump = CodeG86    ;
      	// Codes above 100 are allowed: 1000 and 940 here, 1050 and 1051 further down.
      	CodeG[83].Code = 1000; CodeG[83].Jump = CodeG1000  ;
   	  	CodeG[84].Code = 940 ; CodeG[84].Jump = CodeG940    ;
      	CodeG[85].Code =  75 ; CodeG[85].Jump = CodeG75    ;
      	CodeG[86].Code =  76 ; CodeG[86].Jump = CodeG76    ;
      	CodeG[87].Code =  77 ; CodeG[87].Jump = CodeG77    ;
      	CodeG[88].Code =  78 ; CodeG[88].Jump = CodeG78    ;
      	CodeG[89].Code =  79 ; CodeG[89].Jump = CodeG79    ;
      	CodeG[90].Code =  84 ; CodeG[90].Jump = CodeG84    ;
      	CodeG[91].Code =  81 ; CodeG[91].Jump = CodeG81    ;
      	CodeG[92].Code =  83 ; CodeG[92].Jump = CodeG83    ;
      	CodeG[93].Code = 120 ; CodeG[93].Jump = CodeG120    ;
      	CodeG[94].Code = 121 ; CodeG[94].Jump = CodeG121    ;
      	CodeG[95].Code = 106 ; CodeG[95].Jump = CodeG106    ;
      	CodeG[96].Code =  49 ; CodeG[96].Jump = CodeG49    ;
      	CodeG[97].Code = 1051; CodeG[97].Jump = CodeG1051    ;
      	CodeG[98].Code = 1050; CodeG[98].Jump = CodeG1050    ;
      	// The G number for this slot is the value of the constant NISTR, while its handler is
      	// CodeG107.
      	CodeG[99].Code = NISTR ; CodeG[99].Jump = CodeG107    ;
      	CodeG[100].Code = 108 ; CodeG[100].Jump = CodeG108    ;
		}
	}
}
