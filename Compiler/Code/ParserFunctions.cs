/*
 * Turns parsed statements into bytecode appended to IsoNs.CodeOut. It handles library calls with
 * string and integer parameters, remote commands, two-axis G codes, HM and M function calls,
 * G-code dispatch and variable assignments. Most methods check the token count or format and log
 * an error against the current line Nlinea; only when the checks pass do they write an opcode byte
 * and its operands. Expressions are compiled by ParseFunz.ReadFunction. Its Pcode result is then
 * either checked as an "@0", value pair written as 4 bytes, or handed to ConvertBinario. HM and M
 * calls write GOSUB and four zero bytes recorded in ListGoto, then add the called routine's source
 * lines to the token stream once, as a labelled block ending in a return token.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Compiler.Code
{
    public partial class Parser
    {

private bool GetAddrVar(string[] Texp)
{
	int R;
	IList<string> MyCodeIso = new List<string>();

	ParseFunz.ReadFunction(Texp);
	MyCodeIso = ParseFunz.Pcode;
	if (MyCodeIso.Count != 2)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
		return false;
	}
	if (MyCodeIso[0] != "@0")
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
		return false;
	}
	R = int.Parse(MyCodeIso[1]);
	AddInt32(R);

  return true;
}




/// <summary>
/// Writes Val in the byte order of BitConverter.GetBytes, which goes through the shared Ar32 field;
/// on a little-endian machine 300 becomes 44, 1, 0, 0.
/// </summary>
private void AddInt32(int Val)
{
	Ar32 = BitConverter.GetBytes(Val);

	IsoNs.CodeOut.Add(Ar32[0]);
	IsoNs.CodeOut.Add(Ar32[1]);
	IsoNs.CodeOut.Add(Ar32[2]);
	IsoNs.CodeOut.Add(Ar32[3]);
}


/// <summary>
/// Exp holds the string parameters first and the integer parameters after them; an integer
/// parameter may also be a two-token variable reference starting with "$" or ":". Each integer is
/// written as a flag byte (0 = literal plus 4-byte value, 1 = variable plus address), then each
/// string as bytes ending in 0. Example: NparString 1, NparInt 2, Exp ["name","5","$","x"] gives
/// 211, CodeSubF, 0, 5 as 4 bytes, 1, address of x, then "name" and 0.
/// </summary>
private void Lib2String(string[] Exp, int NparInt, int NparString, byte CodeSubF)
{
	int N;
	int[] Npos;
	bool Npari1;
	string[] Pinp1;
	int Pint1;
	bool Npari2;
	string[] Pinp2;
	int Pint2;


	// With no expression, bytes are written only when both counts are zero; otherwise nothing is
	// written and no error is logged.
	if (Exp == null)
	{
		if (NparInt == 0)
		{
			if (NparString == 0)
			{
				IsoNs.CodeOut.Add(211);
				IsoNs.CodeOut.Add(CodeSubF);
			}
		}
	}
	else
	{
		// Signs are merged first so that "-" "5" counts as the single token "-5".
		Exp = Accorpate(Exp);

		N = 0;
		for (int i = 0; i < Exp.Length; i++)
		{
			if (Exp[i] == "$")
				N++;
			if (Exp[i] == ":")
				N++;
		}
		// Every "$" or ":" adds one expected token, because a variable reference takes two slots.
		N = NparInt + NparString + N;

		if (Exp.Length != N)
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
		}
		else
		{
			// Slots 0 and 1 hold the positions of the strings, slots 2 and 3 those of the
			// integers, and -1 marks an absent parameter.
			Npos = new int[4];
			for (int i = 0; i < 4; i++)
				Npos[i] = -1;

			switch(NparInt)
			{
				case 1:
					Npos[2] = 0;
					break;
				case 2:
					Npos[2] = 0;
					Npos[3] = 1;
					break;
			}

			// The integers sit after the strings, so their positions move right by the string
			// count.
			switch(NparString)
			{
				case 1:
					Npos[0] = 0;
					if (Npos[2] != -1)
						Npos[2]++;
					if (Npos[3] != -1)
						Npos[3] += 1;
					break;
				case 2:
					Npos[0] = 0;
					Npos[1] = 1;
					if (Npos[2] != -1)
						Npos[2] += 2;
					if (Npos[3] != -1)
						Npos[3] += 2;
					break;
			}

			Npari1 = false;
			Pinp1 = new string[2];
			Pint1 = -1;
			if (Npos[2] != -1)
			{
				try
				{
					// A variable in the first integer slot takes two tokens, so the second
					// integer's position moves one further right.
					if (Exp[Npos[2]] == "$" || Exp[Npos[2]] == ":")
					{
						Pinp1[0] = Exp[Npos[2]];
						Pinp1[1] = Exp[Npos[2]+1];
						Npari1 = true;
						Npos[2] += 1;
						if (Npos[3] != -1)
							Npos[3] += 1;
					}
					else
						Pint1 = int.Parse(Exp[Npos[2]]);
				}
				catch
				{
					IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
					return;
				}
			}


			Npari2 = false;
			Pinp2 = new string[2];
			Pint2 = -1;
			if (Npos[3] != -1)
			{
				try
				{
					if (Exp[Npos[3]] == "$" || Exp[Npos[3]] == ":")
					{
						Pinp2[0] = Exp[Npos[3]];
						Pinp2[1] = Exp[Npos[3] + 1];
						Npari2 = true;
						Npos[3] += 1;
					}
					else
						Pint2 = int.Parse(Exp[Npos[3]]);
				}
				catch
				{
					IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
					return;
				}
			}

			// The integer operands come before the strings even though they follow the strings in
			// Exp.
			IsoNs.CodeOut.Add(211);
			IsoNs.CodeOut.Add(CodeSubF);

			if (Npos[2] != -1)
			{
				if (Npari1)
				{
					IsoNs.CodeOut.Add(1);
					if (!GetAddrVar(Pinp1)) return;
				}
				else
				{
					IsoNs.CodeOut.Add(0);
					AddInt32(Pint1);
				}
			}

			if (Npos[3] != -1)
			{
				if (Npari2)
				{
					IsoNs.CodeOut.Add(1);
					if (!GetAddrVar(Pinp2)) return;
				}
				else
				{
					IsoNs.CodeOut.Add(0);
					AddInt32(Pint2);
				}
			}


			if (Npos[0] != -1)
			{
				// Each char is cast to byte, which keeps only its low 8 bits.
				for (int i = 0; i < Exp[Npos[0]].Length; i++)
					IsoNs.CodeOut.Add((byte)Exp[Npos[0]][i]);
				IsoNs.CodeOut.Add(0);
			}

			if (Npos[1] != -1)
			{
				for (int i = 0; i < Exp[Npos[1]].Length; i++)
					IsoNs.CodeOut.Add((byte)Exp[Npos[1]][i]);
				IsoNs.CodeOut.Add(0);
			}
		}
	}
}

/// <summary>
/// Exp[0] is not read; Exp[1] is a numeric index written as one byte (so 300 becomes 44), and
/// Exp[2] is written as zero-terminated text after sub-code 1 and the channel Cn.
/// </summary>
private void RemoteLoad(int Cn, string[] Exp)
{
	int IndexP;

	if (Exp.Length != 3)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		IndexP = -1;
		try
		{
			IndexP = int.Parse(Exp[1]);
		}
		catch
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
			return;
		}


		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(1);
		IsoNs.CodeOut.Add((byte)Cn);
		IsoNs.CodeOut.Add((byte)IndexP);
		for (int i = 0; i < Exp[2].Length; i++)
			IsoNs.CodeOut.Add((byte)Exp[2][i]);
		IsoNs.CodeOut.Add(0);
	}
}

/// <summary>
/// Accepts only a single token and writes just the remote opcode, CodeSub and the channel.
/// </summary>
private void Remote1Par(int Cn, string[] Exp, byte CodeSub)
{
	if (Exp.Length != 1)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(CodeSub);
		IsoNs.CodeOut.Add((byte)Cn);
	}
}

/// <summary>
/// Exp[1] and Exp[2] form a variable reference whose 4-byte value GetVar writes after the header;
/// if GetVar fails, the header bytes stay in CodeOut with the error logged.
/// </summary>
private void Remote2Par(int Cn, string[] Exp, byte CodeSub)
{
	string[] Texp;

	if (Exp.Length != 3)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		Texp = new string[2];
		Texp[0] = Exp[1];
		Texp[1] = Exp[2];
		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(CodeSub);
		IsoNs.CodeOut.Add((byte)Cn);
		GetVar(Texp);
	}
}

/// <summary>
/// Writes the index from Exp[1] as a single byte, so only values 0 to 255 survive unchanged.
/// </summary>
private void Remote2NumericPar(int Cn, string[] Exp, byte CodeSub)
{
int IndexExp;
	if (Exp.Length != 2)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		IndexExp = -1;
		try
		{
			IndexExp = int.Parse(Exp[1]);
		}
		catch
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
			return;
		}	
	
  		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(CodeSub);
		IsoNs.CodeOut.Add((byte)Cn);
		IsoNs.CodeOut.Add((byte)IndexExp);
	}
	
}

/// <summary>
/// Exp[1] is an index written as one byte and Exp[2..3] a variable reference written through
/// GetVar.
/// </summary>
private void Remote3Par(int Cn, string[] Exp, byte CodeSub)
{
	string[] Texp;

	int IndexExp;

	if (Exp.Length != 4)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		Texp = new string[2];
		Texp[0] = Exp[2];
		Texp[1] = Exp[3];



		IndexExp = -1;
		try
		{
			IndexExp = int.Parse(Exp[1]);
		}
		catch
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
			return;
		}


		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(CodeSub);
		IsoNs.CodeOut.Add((byte)Cn);
		IsoNs.CodeOut.Add((byte)IndexExp);
		GetVar(Texp);
	}
}

/// <summary>
/// Unlike GetAddrVar, this catches exceptions from compiling or parsing. A message of the form
/// "text#detail" is split at '#' into the error text and its detail.
/// </summary>
private bool GetVar(string[] Texp)
{
  IList<string> MyCodeIso = new List<string>();

  try
  {
  	ParseFunz.ReadFunction(Texp);
  	MyCodeIso = ParseFunz.Pcode;
	if (MyCodeIso.Count != 2)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
		return false;
	}
	if (MyCodeIso[0] != "@0")
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
		return false;
	}
	int Val = int.Parse(MyCodeIso[1]);
	AddInt32(Val);
  }
  catch (Exception ex)
  {
  	    string[] MyEx = ex.Message.Split(new char[] { '#' });

  		if (MyEx.Length == 2)
  			IsoNs.AddError(Nlinea, MyEx[0], MyEx[1]);
  		else
  			IsoNs.AddError(Nlinea, MyEx[0], "");

  	return false;
  }
  return true;
}

/// <summary>
/// Same layout as Remote3Par except the index is written as a full 4-byte integer.
/// </summary>
private void Remote3AddrPar(int Cn, string[] Exp, byte CodeSub)
{
	string[] Texp;
	int IndexExp;

	if (Exp.Length != 4)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		Texp = new string[2];
		Texp[0] = Exp[2];
		Texp[1] = Exp[3];
		IndexExp = -1;
		try
		{
			IndexExp = int.Parse(Exp[1]);
		}
		catch
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
			return;
		}


		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(CodeSub);
		IsoNs.CodeOut.Add((byte)Cn);
		AddInt32(IndexExp);

		GetVar(Texp);
	}
}

/// <summary>
/// Exp[1] and Exp[2] are two one-byte indexes and Exp[3..4] a variable reference.
/// </summary>
private void Remote4Par(int Cn, string[] Exp, byte CodeSub)
{
	string[] Texp;
	int IndexExp1;
	int IndexExp2;

	if (Exp.Length != 5)
	{
		IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
	}
	else
	{
		Texp = new string[2];
		Texp[0] = Exp[3];
		Texp[1] = Exp[4];

		IndexExp1 = -1;
		try
		{
			IndexExp1 = int.Parse(Exp[1]);
		}
		catch
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
			return;
		}


		IndexExp2 = -1;
		try
		{
			IndexExp2 = int.Parse(Exp[2]);
		}
		catch
		{
			IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
			return;
		}


		IsoNs.CodeOut.Add(CODE_REMOTE);
		IsoNs.CodeOut.Add(CodeSub);
		IsoNs.CodeOut.Add((byte)Cn);
		IsoNs.CodeOut.Add((byte)IndexExp1);
		IsoNs.CodeOut.Add((byte)IndexExp2);
		GetVar(Texp);
	}
}

/// <summary>
/// CodeG70 and CodeG26 share CodeG70xx and differ only in the opcode byte they pass.
/// </summary>
private void CodeG70()
{
	CodeG70xx(116);	
}

private void CodeG26()
{
	CodeG70xx(162);
}


/// <summary>
/// Skips the G-number token and concatenates the rest of the block, which must come to exactly two
/// characters: ["A","B"] and ["AB"] both give "AB". Each character must map through CrParG70 to an
/// axis below IsoNs.Naxis, and the two axes must differ.
/// </summary>
private void CodeG70xx(byte CodeG)
{
  int Gnum;
  int G1Unsigned;
  string[] MyExp;
  string MyExp1;

  Index++;

   MyExp = ReadEsprEob();
    if (MyExp == null) {IsoNs.AddError(Nlinea, "PARAMETERS ERROR",""); return;}
    MyExp1 = "";
    for (int i = 0; i < MyExp.Length; i++) MyExp1 += MyExp[i];
    if (MyExp1.Length != 2) {IsoNs.AddError(Nlinea, "PARAMETERS ERROR",""); return;}


  Gnum = CrParG70(MyExp1[0].ToString());
  if ( (Gnum == -1) || (Gnum >= IsoNs.Naxis)) {IsoNs.AddError(Nlinea, "PARAMETERS ERROR", MyExp[0]); return;}



  G1Unsigned = CrParG70(MyExp1[1].ToString());
  if ( (G1Unsigned == -1) || (G1Unsigned >= IsoNs.Naxis)) {IsoNs.AddError(Nlinea, "PARAMETERS ERROR", MyExp[1]); return;}
  if (Gnum == G1Unsigned) {IsoNs.AddError(Nlinea, "PARAMETERS ERROR", MyExp[0] + " " + MyExp[1]); return;}



	IsoNs.CodeOut.Add(CodeG);
	IsoNs.CodeOut.Add((byte)Gnum);
	IsoNs.CodeOut.Add((byte)G1Unsigned);

}


/// <summary>
/// Merges each "+" or "-" into the token after it and compacts the array: ["3","-","2"] becomes
/// ["3","-2"]. The input array is changed in place, and a sign in the last slot is kept as it is.
/// </summary>
private string[] Accorpate(string[] Exp)
{
	int N = 0;
  for (int i = 0; i < Exp.Length; i++)
  {
    if ((Exp[i] == "-") || (Exp[i] == "+"))
    {
      if (i < (Exp.Length - 1))
      {
        Exp[i + 1] = Exp[i] + Exp[i + 1];
        // A single space marks the emptied slot, so the compaction below drops it.
        Exp[i] = " ";
	    N++;
      }
    }
  }


  if (N > 0)
  {
    string[] MyExp = new string[Exp.Length - N];
    int R = 0;
    for (int i = 0; i < Exp.Length; i++)
    {
      if (Exp[i] != " ")
        MyExp[R++] = Exp[i];
    }

    Exp = new string[MyExp.Length];
    MyExp.CopyTo(Exp, 0);
  }

	return Exp;
}


/// <summary>
/// Reads the HM number, which must be an integer; "007" is normalised to "7" for labels and file
/// names. GetNparHm gives the expected argument count, and -1 means the function is unknown, in
/// which case the rest of the block is consumed.
/// </summary>
private void FuncHm()
{
  string[] MyExp;
  string Scode;
  int Ncod, Nexp;
  IList<string> MyCodeIso = new List<string>();
  string PathHM,MyCod1;
  int Nint;
  Got MyGot;
  IList<object> CurrToken;

  Index++;
  if (!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "HM - PARAMETERS ERROR", "");return; }
  Scode = Tokens[Index].ToString();
  try {Nint = int.Parse(Scode);} catch {IsoNs.AddError(Nlinea, "HM - PARAMETERS ERROR", ""); return;}
  if (!IsNumericInt(Scode)) {IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Scode);return; }
  Scode = int.Parse(Scode).ToString();
  Index++;


  Ncod = GetNparHm(Nint);
  if (Ncod == -1)  {IsoNs.AddError(Nlinea, "HM - FUNCTION NOT DEFINED", "HM" + Scode); ReadEsprEob(); return; }

  if (Ncod != 0)
  {
    try
    {
    	MyExp = ReadEsprEob();
    	MyExp = Accorpate(MyExp);
    }
    catch {IsoNs.AddError(Nlinea, "HM - PARAMETERS ERROR" + Scode + "," + Ncod.ToString(), "");return; }

    if (MyExp == null) {IsoNs.AddError(Nlinea, "HM - PARAMETERS ERROR" + Scode + "," + Ncod.ToString(), "");return; }


    Nexp = 0;

    for (int i = 0; i < MyExp.Length; i++)
    {
	    // Tokens equal to "$" or "-" are not counted as arguments.
	    if ( (MyExp[i] != "$") && (MyExp[i]  != "-")) Nexp++;
    }
    if (Nexp != Ncod)  {IsoNs.AddError(Nlinea, "HM - PARAMETERS ERROR" + Scode + "," + Ncod.ToString(), "");return; }



      try
      {

      	ParseFunz.ReadFunction(MyExp);
	    MyCodeIso = ParseFunz.Pcode;

      }
      catch(Exception ex)
  	  {
  	    string[] Error = ex.Message.Split(new char[] { '#' });
  		if (Error.Length == 2)
  			IsoNs.AddError(Nlinea, Error[0], Error[1]);
  		else
  			IsoNs.AddError(Nlinea, Error[0], "");

  		return;
  	  }
    // The argument code is written before the GOSUB, so it comes first in CodeOut.
    ConvertBinario(MyCodeIso);
	}

  MyGot = new Got();
  MyGot.Label = "FUNZ_HM_" + Scode;



  // When either IsoNs.FuncM or IsoNs.FuncHM is non-negative, no call is written and no routine is
  // added.
  if (IsoNs.FuncM >= 0) return;
  if (IsoNs.FuncHM >= 0) return;

  MyGot.AddrLinea = Nlinea;
  IsoNs.CodeOut.Add(GOSUB);

  // ListGoto keeps the label together with the offset at which the four zero bytes below begin,
  // tying that offset to the label's routine.
  MyGot.AddrPcode = IsoNs.CodeOut.Count;
  ListGoto.Add(MyGot);


  IsoNs.CodeOut.Add(0);
  IsoNs.CodeOut.Add(0);
  IsoNs.CodeOut.Add(0);
  IsoNs.CodeOut.Add(0);


  // The routine's tokens go to TokensAdd when IsoNs.UseFileTokens is set, otherwise to the end of
  // the Tokens list being parsed.
  if (IsoNs.UseFileTokens)
  	CurrToken = TokensAdd;
  else
    CurrToken = Tokens;

  // HMinserite makes sure each HM routine body is added only once, even when it is called many
  // times.
  if (HMinserite.Contains(Nint)) return;

  PathHM = "HM_" + Scode + ".isx";


  MyCod1 = PathFuncHM + PathHM;


// InsertEop makes sure that only one end marker is added before the first routine: END_IMPORT when
// StartAddr is positive, otherwise END_PROGRAM.
if (IsoNs.StartAddr > 0)
	{
	if (!InsertEop)
	{
	CurrToken.Add("END_IMPORT");
	InsertEop = true;
	}
	}
	else
	{
		if (!InsertEop)
		{
		CurrToken.Add("END_PROGRAM");
	InsertEop = true;
	}

	}
  HMinserite.Add(Nint);
  // The routine becomes label "@ FUNZ_HM_n" followed by "G 62", then each line of the file from
  // PathFuncHM, then "RETURN".
  CurrToken.Add("@");
  CurrToken.Add(MyGot.Label);
  CurrToken.Add("G");
  CurrToken.Add("62");


  StreamReader SR = new System.IO.StreamReader(MyCod1);
  while(!SR.EndOfStream)
    CurrToken.Add(SR.ReadLine());
  CurrToken.Add("RETURN");
}


private void EndProgram()
{
	IsoNs.CodeOut.Add(END_PROGRAM);
}

private void EndImport()
{
	IsoNs.CodeOut.Add(END_IMPORT);
}

private void ForcePause()
{
	IsoNs.CodeOut.Add(126);
}

private void RestoreProcess()
{
	IsoNs.CodeOut.Add(128);
}

private void StopAllProcess()
{
	IsoNs.CodeOut.Add(129);
}

private void FuncT()
{
	ReadAsse(70);
}

private void ResumeT()
{
	ReadAsse(210);
}

private void FuncH()
{
	ReadAsse(142);
}

/// <summary>
/// After M3 or M4, an immediately following "S" token is consumed and read as a speed.
/// </summary>
private void CeckSeqMs()
{

  if (!(Index + 1 < Tokens.Count)) return;
  if (Tokens[Index + 1].ToString() == "S")
  {
    Index++;
    ReadSpeed();
  }
}

/// <summary>
/// After M6, a following "T" (then an optional "H") or a following "H" (then an optional "T") is
/// consumed, so either order is accepted.
/// </summary>
private void CeckSeqM()
{

 if (!(Index + 1 < Tokens.Count)) return;
 if (Tokens[Index + 1].ToString() == "T")
 {
    Index++;
    FuncT();

    if (!(Index + 1 < Tokens.Count)) return;
    if (Tokens[Index + 1].ToString() == "H")
    {
	    Index++;
	    FuncH();

    }

  }
  if (Tokens[Index + 1].ToString() == "H")
  {
    Index++;
    FuncH();

    if (!(Index + 1 < Tokens.Count)) return;
    if (Tokens[Index + 1].ToString() == "T")
    {
	    Index++;
	    FuncT();

    	}

  }


}

/// <summary>
/// Linear search for CodeM in Mcfg.
/// </summary>
private bool IfInCfg(int CodeM)
{
bool FIfInCfg = false;
	for (int j = 0; j < Mcfg.Length; j++)
	{
		if (CodeM == Mcfg[j])
		{
			FIfInCfg = true;
			break;
		}
	}

	return FIfInCfg;
}
 /// <summary>
 /// M codes listed in Mcfg are rejected. A code with no M_n.isx file is written as opcode 69 and a
 /// 4-byte number; one with a file becomes a GOSUB to a routine built from that file, in the same
 /// way as FuncHM.
 /// </summary>
 private void FuncM_M()
  {
  	string  Scode;
  	int Ncod;

  	IList<object> CurrToken;


  	Index++;
  	if(!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "M - PARAMETERS ERROR", "");return; }
  	Scode = Tokens[Index].ToString();

  	if (!IsNumericInt(Scode)) {IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Scode);return; }




  	string PathCod;
    string MyCod1;
    Got MyGot;
    int RefFnc;

  	Ncod = int.Parse(Scode);
    if (IfInCfg(Ncod))
  	{
  		IsoNs.AddError(Nlinea, "M CODE IS ALREADY USED IN CFG M PRECONFIGURED", Scode);return;
  	}

  	Scode = Ncod.ToString();



    PathCod = "M_" + Scode + ".isx";
    MyCod1 = PathFuncM + PathCod;
    RefFnc = int.Parse(Scode);

    // This return comes before the file check, so inside such a context no bytes are written for
    // any M code.
    if (IsoNs.FuncM >= 0) return;
  if (IsoNs.FuncHM >= 0) return;

  if (!File.Exists(MyCod1))
  	{



  		// The T/H or S follow-on tokens are handled before opcode 69, so their bytes come before
  		// it in CodeOut.
  		if (RefFnc == 6) CeckSeqM();
  		if (RefFnc == 3 || RefFnc == 4) CeckSeqMs();

  		IsoNs.CodeOut.Add(69);
  		AddInt32(RefFnc);
    }
    else
    {


      	if (RefFnc == 6) CeckSeqM();
  		if (RefFnc == 3 || RefFnc == 4) CeckSeqMs();



   	  MyGot = new Got();
    	MyGot.Label = "FUNZ_M_" + Scode;



   	  MyGot.AddrLinea = Nlinea;
	  IsoNs.CodeOut.Add(GOSUB);

  	  MyGot.AddrPcode = IsoNs.CodeOut.Count;
      ListGoto.Add(MyGot);


  	  IsoNs.CodeOut.Add(0);
	  IsoNs.CodeOut.Add(0);
	  IsoNs.CodeOut.Add(0);
	  IsoNs.CodeOut.Add(0);

	  if (IsoNs.UseFileTokens)
  	  	CurrToken = TokensAdd;
      else
        CurrToken = Tokens;


   	  if (Minserite.Contains(RefFnc)) return;



	if (IsoNs.StartAddr > 0)
	{
		if (!InsertEop)
		{
		 CurrToken.Add("END_IMPORT");
		 InsertEop = true;
		}
	}
	else
	{
		if (!InsertEop)
		{
		CurrToken.Add("END_PROGRAM");
		InsertEop = true;
		}

	}

	  Minserite.Add(RefFnc);


      CurrToken.Add("@");
      CurrToken.Add(MyGot.Label);
      CurrToken.Add("G");
      CurrToken.Add("62");
      // The file lines are wrapped in "FILTER_MODE 0" and "FILTER_MODE 1" before "RETURN".
      CurrToken.Add("FILTER_MODE");
      CurrToken.Add("0");

      StreamReader SR = new System.IO.StreamReader(MyCod1);
      while(!SR.EndOfStream)//Codice
        CurrToken.Add(SR.ReadLine());

      CurrToken.Add("FILTER_MODE");
      CurrToken.Add("1");
      CurrToken.Add("RETURN");


		}
  }


  /// <summary>
  /// Adds the routine for Mcode straight to Tokens: an "EOB END_PROGRAM" marker once, then the
  /// label, an optional "G 62", the file lines, the optional ForceP token and the TipoReturn token.
  /// It returns false without changes when the file is missing.
  /// </summary>
  private bool AddM_Predef(int Mcode, string TipoReturn, string ForceP, bool InsG62)
  {
     string MyPath;
     string PathM;

     string MyGotM;


     MyPath = "M_" + Mcode.ToString() + ".isx";
     PathM  = PathFuncM + MyPath;


    if (!File.Exists(PathM)) return false;


    if (!InsertEop)
    {
    	Tokens.Add("EOB");
    	Tokens.Add("END_PROGRAM");
    	InsertEop = true;
     }


    Minserite.Add(Mcode);

    MyGotM = "FUNZ_M_" + Mcode.ToString();

    	if (!InsertEop)
    	Tokens.Add("EOB");

	  Tokens.Add("@");
      Tokens.Add(MyGotM);
      if (InsG62)
      {
      		Tokens.Add("G");
      		Tokens.Add("62");
      }




      StreamReader SR = new System.IO.StreamReader(PathM);
      while(!SR.EndOfStream)
        Tokens.Add(SR.ReadLine());

        if (ForceP != "")
        	Tokens.Add(ForceP);

      Tokens.Add(TipoReturn);



      return true;

  }

  /// <summary>
  /// Accepts only "n.m" where both parts are integers, m is non-negative and CkIfDot accepts n.
  /// "1000.5" gives Gcode "1000" and ExtCode "5"; on failure both outputs are empty.
  /// </summary>
  private bool CrVal(string Val, out string Gcode, out string ExtCode)
  {
  string Scode1;
  string Scode2;
  int N1;
  int N2;

   string[] Code = Val.Split(new char[] {'.'});
   Gcode = "";
   ExtCode = "";
   if (Code.Length != 2) return false;
   Scode1 = Code[0];
   Scode2 = Code[1];

   if (!IsNumericInt(Scode1)) return false;
   if (!IsNumericInt(Scode2)) return false;
   N1 = int.Parse(Scode1);
   N2 = int.Parse(Scode2);
   if (N2 < 0) return false;
   if (!CkIfDot(N1)) return false;
   Gcode = Scode1;
   ExtCode = Scode2;

  return true;
}



  /// <summary>
  /// ExtCode is a field here and is reset on every call. For a dotted code other than 1000, the
  /// extension is written as a "#" constant followed by byte 216, before the G handler's own bytes.
  /// G1000.m instead stores m in DotG1000. CercaCodeG maps the number to a handler index whose Jump
  /// writes the instruction.
  /// </summary>
  private void DecodeG()
  {
  		string Scode;
  		int N, OcbCod;
  		IList<string> MyEx;


    Index++;
    ExtCode = "";
	if (!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "G - PARAMETERS ERROR", "");return; }
    Scode = Tokens[Index].ToString();
    if (!IsNumericInt(Scode))
	{
		string MyCode;

		if (!CrVal(Scode, out MyCode, out ExtCode))
		{
           IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Scode);
           return;
		}

		Scode = MyCode;

		if (Scode != "1000")
		{
			if ((ExtCode != "") && (Scode != "1000"))
			{
				MyEx = new List<string>();
				MyEx.Add("#");
				MyEx.Add(ExtCode);
				ConvertBinario(MyEx);
				IsoNs.CodeOut.Add(216);
			}
		}
		else
			DotG1000 = int.Parse(ExtCode);
	}
      N = int.Parse(Scode);
      OcbCod = CercaCodeG(N);

      if (OcbCod == -1) {IsoNs.AddError(Nlinea, "ILLEGAL INSTRUCTION" + Scode, Scode);return;}
      CodeG[OcbCod].Jump();

  }


/// <summary>
/// Allocates NreservedVarm reserved variables named NOME_RESERVED_M plus 1, 2 and so on; while
/// FuncM or FuncHM is non-negative, the names are also added to GlobalVar.
/// </summary>
private void AllocPredefVar()
{

	 int i;
    string Prt;
    string Ptp;
    for (i = 0; i < IsoNs.NreservedVarm; i++ )
	{
	    if (IsoNs.FuncM >= 0 || IsoNs.FuncHM >= 0) GlobalVar.Add(NOME_RESERVED_M + (i + 1).ToString());
	    ParseFunz.AllocVar(NOME_RESERVED_M + (i + 1).ToString(), out Prt, out Ptp);
	}
}



/// <summary>
/// Returns 0 when NameVar is not in IsoNs.MyArray and -1 after logging an error. It returns 1 with
/// the compiled index expression in Code and the array's list position in _IndexList. It expects
/// the tokens name "[" expression "]".
/// </summary>
private int CheckIfArray(string NameVar, out IList<string> Code, out int _IndexList)
{
  int CurrIndex;
  bool Exist;
  int Pstart;
  bool Find;
  int Pend;
  string[] MyEx;
  int i;

  CurrIndex = 0;
  Exist = false;
  Code = null;
  Code = new List<string>();
  _IndexList = 0;

  for (int j = 0; j < IsoNs.MyArray.Count; j++)
  {
    if (IsoNs.MyArray[j].NameVar == NameVar)
    {
     Exist = true;
     _IndexList =j;
     break;
    }
  }

  if (!Exist) return 0;//Non è un array

  Index++;

	if (Tokens[Index].ToString() != "[")
    {
        IsoNs.AddError(Nlinea, "INVALID ARRAY USE", NameVar);
        ReadEsprEob();
        return -1;
    }

   Index++;
   Pstart = Index;
   Find = false;
    for (int j = Index; j < Tokens.Count; j++)
    {
      Index++;
      if (Tokens[j].ToString() == "]")
	  {
      Find = true;
      break;
	  }
    }

    // A "]" that is the last token counts as an error, because a token must follow it.
    if ((!Find)|| (!(Index < Tokens.Count)))
    {
        IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
        return -1;
    }
      // Trace for "A [ 2 ] =" with A at 0: Pstart is 2, "]" at 3 leaves Index at 4, Pend is 2, and
      // Index is moved back to 3, so the caller's next Index++ reaches "=".
      Pend = Index - 2;
      Index--;


    MyEx = new string[Pend - Pstart + 1];
    CurrIndex = 0;
    for (i = Pstart; i <= Pend; i++)
    {
       MyEx[CurrIndex++] = Tokens[i].ToString();
    }

    try
    {
       ParseFunz.ReadFunction(MyEx);
       // Pcode is copied entry by entry, so the index code is kept in its own list while
       // ReadFunction is run again for the value.
       Code = new List<string>();
       for (i = 0; i < ParseFunz.Pcode.Count; i++)
       	Code.Add(ParseFunz.Pcode[i] );
    }
    catch(Exception ex)
    {
        string[] Error = ex.Message.Split(new char[] { '#' });
        if (Error.Length == 2)
          IsoNs.AddError(Nlinea, Error[0], Error[1]);
        else
          IsoNs.AddError(Nlinea, Error[0], "");
        return -1;
    }


	return 1;
}


  private void AssignVar()
  {
    int RSarr;
    int Iarr;
    string Scode;
    string[] MyExp;
    string Nvar, Ptp;
    IList<string> MyCodeIso = new List<string>();
    IList<string> MyCodeIsoArr;
    byte[] Nar = new byte[2];
    Ptp = "";
    Nvar  = "";


    Index++;
    if (!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");return;}
    Scode = Tokens[Index].ToString();

    if (IsNumeric(Scode)) {IsoNs.AddError(Nlinea, "THE VARIABLE CAN NOT BE A NUMBER",
     Scode);ReadEsprEob(); return;}

	try
    {

    if ((RSarr = CheckIfArray(Scode, out MyCodeIsoArr, out Iarr)) == -1) return;
    ParseFunz.AllocVar(Scode, out Nvar, out Ptp);
    }
    catch (Exception ex)
    {
  		string[] Error = ex.Message.Split(new char[] { '#' });
  		if (Error.Length == 2)
  			IsoNs.AddError(Nlinea, Error[0], Error[1]);
  		else
  			IsoNs.AddError(Nlinea, Error[0], "");
  		ReadEsprEob();
  		return;
  	}

    // Targets whose type appears in TIPI_ASSIGN_ESCLUSI cannot be assigned.
    if (!CrTipoAmmesso(Nvar)) {IsoNs.AddError(Nlinea, "READ ONLY VARIABLE", Scode);ReadEsprEob();return; }

    Index++;
    // Each failure after allocation removes the last ParseFunz.Variabili entry.
    if (!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "MISSING ASSIGNMENT", Scode);ReadEsprEob();ParseFunz.Variabili.RemoveAt(ParseFunz.Variabili.Count - 1);return; }
    Scode = Tokens[Index].ToString();
    if (Scode != "=") {IsoNs.AddError(Nlinea, "ONLY ASSIGNEMENT IS ADMITTED", Scode);ReadEsprEob();ParseFunz.Variabili.RemoveAt(ParseFunz.Variabili.Count - 1);return; }

  	Index++;
    MyExp = ReadEsprEob();//Espressione

    try
    {
    	ParseFunz.ReadFunction(MyExp);
	    MyCodeIso = ParseFunz.Pcode;

    }
    catch(Exception ex)
    {
        ParseFunz.Variabili.RemoveAt(ParseFunz.Variabili.Count - 1);

        string[] Error = ex.Message.Split(new char[] { '#' });
  		if (Error.Length == 2)
  			IsoNs.AddError(Nlinea, Error[0], Error[1]);
  		else
  			IsoNs.AddError(Nlinea, Error[0], "");

  		return;
	}

    ConvertBinario(MyCodeIso);
    MyCodeIso.Clear();

    if ((RSarr == 1) && (MyCodeIsoArr != null))
	{
		ConvertBinario(MyCodeIsoArr);
		MyCodeIsoArr.Clear();
		IsoNs.CodeOut.Add(47);

		MyCodeIsoArr.Add("@0");
		MyCodeIsoArr.Add(IsoNs.MyArray[Iarr].Addr.ToString());

		ConvertBinario(MyCodeIsoArr);
	}


	IsoNs.CodeOut.Add(47);

	if (RSarr == 1) Nvar = "@18";

   	MyCodeIso.Add(Nvar);
    MyCodeIso.Add(Ptp);


	ConvertBinario(MyCodeIso);
  }

  private void AssignAddrVar()
  {
    string Scode;
    string[] MyExp;
    string Nvar, Ptp;
    IList<string> MyCodeIso = new List<string>();
    byte[] Nar = new byte[2];



    Index++;
    if (!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");return;}
    Scode = Tokens[Index].ToString();


  	if (!IsNumericInt(Scode)) {IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Scode); ReadEsprEob();return; }
  	if (!(int.Parse(Scode) < 32768)) {IsoNs.AddError(Nlinea, "MAXIMUM NUMBER OF VARIABLE", Scode); ReadEsprEob();return; }



	Nvar = Scode;
	Ptp = "@0";


    Index++;
    if (!(Index < Tokens.Count)) {IsoNs.AddError(Nlinea, "MISSING ASSIGNMENT", Scode);ReadEsprEob();return; }
    Scode = Tokens[Index].ToString();
    if (Scode != "=") {IsoNs.AddError(Nlinea, "ONLY ASSIGNEMENT IS ADMITTED", Scode);ReadEsprEob();return; }

    Index++;
    MyExp = ReadEsprEob();//Espressione


    try
    {
    	ParseFunz.ReadFunction(MyExp);
	    MyCodeIso = ParseFunz.Pcode;

    }
    catch(Exception ex)
    {
        ParseFunz.Variabili.RemoveAt(ParseFunz.Variabili.Count - 1);

        string[] Error = ex.Message.Split(new char[] { '#' });
  		if (Error.Length == 2)
  			IsoNs.AddError(Nlinea, Error[0], Error[1]);
  		else
  			IsoNs.AddError(Nlinea, Error[0], "");

  		return;
	}

    ConvertBinario(MyCodeIso);
    MyCodeIso.Clear();


	IsoNs.CodeOut.Add(47);
   	MyCodeIso.Add(Ptp);
   	MyCodeIso.Add(Nvar);

	ConvertBinario(MyCodeIso);


  }

  /// <summary>
  /// True unless Tipo is found in TIPI_ASSIGN_ESCLUSI.
  /// </summary>
  private bool CrTipoAmmesso(string Tipo)
  {

	if (TIPI_ASSIGN_ESCLUSI.IndexOf(Tipo) != -1)
    return false;
   else
    return true;

  }

  /// <summary>
  /// Each of these wrappers differs only in the code it passes to RwProcess or RwWait.
  /// </summary>
  private void DebugInfo()
  {
    RwProcess(231);
  }

  private void ReadParMac()
  {
    RwProcess(74);
  }

  private void WriteParMac()
  {
    RwProcess(75);
  }


  private void WaitInput()
  {
    RwWait(87);
  }

}
}
