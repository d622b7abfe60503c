/*
 * Turns G-code commands and a few instructions (wait, process, import, SDO transfer, N labels,
 * error) into bytes appended to IsoNs.CodeOut. Each handler starts with Index on its command token
 * and advances through Tokens to read parameters. It writes opcode bytes, often bracketed by a
 * leading 109 and a closing code, and calls IsoNs.AddError with Nlinea on bad input. Parameter
 * loops append "EOB" when Tokens runs out and step Index back one on reaching it, leaving Index on
 * the last parameter token. The motion codes G0 to G3 share UltimoCodeG to skip re-emitting the
 * same code when IsoNs.Gottimizzate is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Compiler.Code
{
    public partial class Parser
    {
        /// <summary>
        /// Compiles a four-parameter wait instruction. The parsed parameter bytes go out first and
        /// the CoderW opcode after them, the reverse of RwProcess and GestSdo.
        /// </summary>
        private void RwWait(byte CoderW)
        {
            string[] TempPAR, TempPAR1;
            int i;
            IList<string> PCode = new List<string>();

            // Moves past the command token so ReadEsprEob starts at the first parameter.
            Index++;

            // A null result means the parameter expression could not be read, and the instruction
            // is dropped with an error.
            TempPAR = ReadEsprEob();
            i = 0;

            if (TempPAR == null)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            // Entries equal to "$" are not counted as parameters, so exactly four other entries
            // must be present.
            for (int k = 0; k < TempPAR.Length; k++)
            {
                if (TempPAR[k] != "$")
                    i++;
            }

            if (i != 4)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            try
            {
                // ReadFunction signals errors by throwing; the handler below splits the message on
                // '#' into error text and detail. A message without '#' gives an empty detail.
                ParseFunz.ReadFunction(TempPAR);
                PCode = ParseFunz.Pcode;
            }
            catch (Exception Ex)
            {
                TempPAR1 = Ex.Message.Split(new char[] { '#' });
                if (TempPAR1.Length == 2)
                    IsoNs.AddError(Nlinea, TempPAR1[0], TempPAR1[1]);
                else
                    IsoNs.AddError(Nlinea, TempPAR1[0], "");
                return;
            }

            // Parameter bytes are written before the opcode; on any earlier error nothing at all
            // has been emitted.
            ConvertBinario(PCode);

            // The opcode is appended only after all parameters were accepted.
            IsoNs.CodeOut.Add(CoderW);         // Code

        }

        /// <summary>
        /// Compiles a process instruction with a name and one integer. The output is CoderW, the
        /// name's characters as bytes, a terminating 0, then the integer via AddInt32.
        /// </summary>
        private void RwProcess(byte CoderW)
        {

            string[] TempPAR, TempPAR1;
            int i;
            string[] TempPAR2;

            IList<string> PCode = new List<string>();

            Index++;

            TempPAR = ReadEsprEob();
            i = 0;

            if (TempPAR == null)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            for (int k = 0; k < TempPAR.Length; k++)
            {
                if (TempPAR[k] != "$")
                    i++;
            }

            if (i != 2)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            // Opcode and name are written before the second parameter is checked, so a later error
            // leaves them in CodeOut.
            IsoNs.CodeOut.Add(CoderW);         // Code
            // Each char is cast to byte, keeping only its low 8 bits, so the name is expected to
            // be single-byte text.
            for (int j = 0; j < TempPAR[0].Length; j++)
                IsoNs.CodeOut.Add((byte)TempPAR[0][j]);

            // Zero byte terminating the name string.
            IsoNs.CodeOut.Add((byte)0);

            // Copies every entry after the name, "$" entries included, so only the numeric part
            // goes to ReadFunction. For example {"P1","$","5"} becomes {"$","5"}.
            TempPAR2 = new string[TempPAR.Length - 1];

            for (int j = 0; j < TempPAR.Length - 1; j++)
                TempPAR2[j] = TempPAR[j + 1];

            try
            {
                ParseFunz.ReadFunction(TempPAR2);
                PCode = ParseFunz.Pcode;
                // The numeric part must reduce to exactly one type/value pair.
                if (PCode.Count != 2)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                // Only the "@0" type tag is accepted here; any other tag, such as "#", is a
                // parameters error.
                if (PCode[0] != "@0")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                // A non-numeric value makes Int32.Parse throw, and the catch below records it as
                // an error.
                int Val = System.Int32.Parse(PCode[1]); // PARAM
                AddInt32(Val);
            }
            catch (Exception Ex)
            {
                TempPAR1 = Ex.Message.Split(new char[] { '#' });
                if (TempPAR1.Length == 2)
                    IsoNs.AddError(Nlinea, TempPAR1[0], TempPAR1[1]);
                else
                    IsoNs.AddError(Nlinea, TempPAR1[0], "");
            }
        }

        /// <summary>
        /// Compiles an IMPORT of one name as opcode 197, the name's bytes and a terminating 0.
        /// </summary>
        private void Import()
        {
            string[] TempPAR;
            int i;
            IList<string> PCode = new List<string>();

            Index++;

            TempPAR = ReadEsprEob();
            i = 0;

            if (TempPAR == null)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            for (int k = 0; k < TempPAR.Length; k++)
            {
                if (TempPAR[k] != "$")
                    i++;
            }

            // Exactly one entry other than "$" is allowed, and it is taken verbatim as the name.
            if (i != 1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            IsoNs.CodeOut.Add((byte)197);         // IMPORT
            for (int j = 0; j < TempPAR[0].Length; j++)
                IsoNs.CodeOut.Add((byte)TempPAR[0][j]);

            IsoNs.CodeOut.Add((byte)0);

        }

        /// <summary>
        /// The SDO download and upload instructions differ only in the opcode passed to GestSdo:
        /// 0x43 and 0x44.
        /// </summary>
        private void IstrSdoDownLoad()
        {
            GestSdo(0x43);
        }
        private void IstrSdoUpLoad()
        {
            GestSdo(0x44);
        }

        private void GestSdo(byte CodeSdo)
        {
            string[] TempPAR,TempPAR1;

            int i;
            IList<string> PCode = new List<string>();

            Index++;

            TempPAR = ReadEsprEob();

            if (TempPAR == null)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            i = 0;
            for (int k = 0; k < TempPAR.Length; k++)
            {
                if (TempPAR[k] != "$")
                    i++;
            }

            // Exactly five entries other than "$" are required before parsing.
            if (i != 5)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            try
            {
                ParseFunz.ReadFunction(TempPAR);
                PCode = ParseFunz.Pcode;
            }
            catch (Exception Ex)
            {
                TempPAR1 = Ex.Message.Split(new char[] { '#' });
                if (TempPAR1.Length == 2)
                    IsoNs.AddError(Nlinea, TempPAR1[0], TempPAR1[1]);
                else
                    IsoNs.AddError(Nlinea, TempPAR1[0], "");
                return;
            }

            // Tags sit at even positions and values at odd ones, so Pcode[1], [3], [5], [7] and
            // [9] are the values written below.
            if ((PCode[0] != "#" || PCode[2] != "#" || PCode[4] != "#" || PCode[6] != "#" || PCode[8] != "@0"))
            {
                IsoNs.AddError(Nlinea, "PARAMETERS TYPE ERROR", "");
                return;
            }

            // The opcode goes out only after the tag check, so a type error emits nothing.
            IsoNs.CodeOut.Add(CodeSdo);      // Code

            // Values are written in parameter order; one that Int32.Parse rejects throws out of
            // this method after the earlier values were already written.
            int Val = System.Int32.Parse(PCode[1]);
            AddInt32(Val);

            Val = System.Int32.Parse(PCode[3]);
            AddInt32(Val);

            Val = System.Int32.Parse(PCode[5]);
            AddInt32(Val);

            Val = System.Int32.Parse(PCode[7]);
            AddInt32(Val);

            Val = System.Int32.Parse(PCode[9]);
            AddInt32(Val);
        }
       
        // GXXX
        private void CodeG93()
        {
            // G93, G94, G103 and G89 share GestCodeG93G94 and differ only in the closing opcode;
            // G93 uses NISTR.
            GestCodeG93G94(NISTR);
        }
        /// <summary>
        /// Closing opcode 108 for G94.
        /// </summary>
        private void CodeG94()
        {
            GestCodeG93G94(108);

        }
        private void CodeG103()
        {
            GestCodeG93G94(168);
        }
        private void CodeG89()
        {
            GestCodeG93G94(161);
        }
        /// <summary>
        /// G54 goes through GestCodeG92G95 with 177, which defaults to the first axis name when no
        /// axis is given.
        /// </summary>
        private void CodeG54()
        {
            GestCodeG92G95(177);
        }
        /// <summary>
        /// Compiles G107 with its extension. The output is 109, then one ReadAsse per axis letter
        /// up to EOB, then closing 224. TrovaCode_107 limits which letters are valid for each
        /// ExtCode.
        /// </summary>
        private void CodeG107()
        {
            string TTemp;
            IList<string> PCode = new List<string>();
            int _CodeIndex;

            bool Presente = false;

            // Only an empty extension or "0" to "4" is accepted. The single & behaves like &&
            // here, since both sides are plain bools.
            if (ExtCode != "" & ExtCode != "0" && ExtCode != "1" && ExtCode != "2" && ExtCode != "3" && ExtCode != "4")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            Index++;
            // The leading 109 is written before the empty-parameter check, so that error leaves it
            // in CodeOut.
            IsoNs.CodeOut.Add((byte)109);         // G

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            try
            {
                while (true)
                {
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    TTemp = Tokens[Index].ToString();

                    if (TTemp == "EOB")
                    {
                        Index--;
                        break;
                    }

                    // The letter index becomes an axis opcode at 98 plus the index, the same base
                    // CodeG66 uses for X. For example "Z" gives 2 and opcode 100.
                    _CodeIndex = TrovaCode_107(TTemp, Presente);

                    if (_CodeIndex == -1)
                    {
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                    }
                    // ReadAsse consumes the value belonging to this letter; the Index++ below then
                    // moves to the next letter or to EOB.
                    ReadAsse((byte)(98 + _CodeIndex));

                    Index++;

                }
                // Closing opcode, reached only when the loop breaks on EOB.
                IsoNs.CodeOut.Add((byte)224);         // EndG
            }
            catch (Exception Ex)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
        }
        // Axis & pos ed indirizzi conversione da axis a indirizzi convers. 
        private int TrovaCode_107(string Code, bool _Mcode)
        {
            if (Code.Length == 0) return -1;

            // Extensions 0, 1 and 2 allow only X. The others, including the empty one, allow X, Y,
            // Z, A, B, C as indexes 0 to 5.
            if (ExtCode == "0" || ExtCode == "1" || ExtCode == "2")
            {
                if (Code != "X") return -1;
                return 0;
            }

            switch (Code)
            {
                case "X":
                    return 0;
                case "Y":
                    return 1;
                case "Z":
                    return 2;
                case "A":
                    return 3;
                case "B":
                    return 4;
                case "C":
                    return 5;
            }
            return -1;
        }

        // G55 G56 G57 G58

        private void CodeG55()  // % dir
        {
            // G55 to G59 each emit a single opcode, 178 to 182 in order, with no parameters.
            IsoNs.CodeOut.Add((byte)178);
        }
        private void CodeG56()  // % dir
        {
            IsoNs.CodeOut.Add((byte)179);
        }
        private void CodeG57()  // % dir
        {
            IsoNs.CodeOut.Add((byte)180);
        }
        private void CodeG58()  // % dir
        {
            IsoNs.CodeOut.Add((byte)181);
        }
        private void CodeG59()  // % dir
        {
            IsoNs.CodeOut.Add((byte)182);
        }

        // Ritorna il Codice nell'area Var per ileggere subito dopo il Valore.
        public int TrovaCode(string Axis)
        {
            // TrovaCode has side effects. A leading 'D' writes opcode 193 to CodeOut at once and
            // is removed before the lookup. A leading 'P' advances Index and reads a positional
            // parameter.
            if (Axis[0] == 'D')
            {
                IsoNs.CodeOut.Add((byte)193);
                Axis = Axis.Remove(0, 1);
            }


            // A bare "D" is empty after removal and yields -1; byte 193 has already been written.
            if (Axis.Length == 0) return -1;

            // The check runs after any 'D' removal, so "DP" also takes the positional path.
            if (Axis[0] == 'P')
            {
                Index++;
                int _Index;
                int POn = PrendiParPosiz(out _Index, true);
                // Positional results are shifted by 9 so they sit above 8; GestCodeG93G94 treats
                // any result above 8 as positional. For example a PrendiParPosiz result of 2
                // returns 11.
                if (POn != -1) POn += 9;
                return POn;
            }

            // Otherwise the whole string must equal an entry of IsoNs.NomeAssi, and its position
            // is returned.
            for (int i = 0; i < IsoNs.NomeAssi.Length; i++)
            {
                if (Axis == IsoNs.NomeAssi[i]) return i;
            }
            return -1;
        }
        /// <summary>
        /// Exact lookup in _ParG1051_1, used by G1051 with extension 1. An empty or unknown name
        /// returns -1.
        /// </summary>
        public int TrovaCode_1051_1(string Axis)
        {
            
            if (Axis.Length == 0) return -1;

            for (int i = 0; i < _ParG1051_1.Length; i++)
            {
                if (Axis == _ParG1051_1[i]) return i;
            }
            return -1;
        }
        /// <summary>
        /// Exact lookup in _ParG1051 for plain G1051, with the same -1 convention.
        /// </summary>
        public int TrovaCode_1051(string Axis)
        {

            if (Axis.Length == 0) return -1;

            for (int i = 0; i < _ParG1051.Length; i++)
            {
                if (Axis == _ParG1051[i]) return i;
            }
            return -1;
        }

        // G87
        private void CodeG940()
        {
            // G940 is rewritten in Tokens rather than compiled. The command token becomes "87"
            // followed by G 96 G 98, and G 88 G 97 G 99 is placed just before the block's EOB. For
            // example [G,940,X,5,EOB] becomes [G,87,G,96,G,98,X,5,G,88,G,97,G,99,EOB].
            Tokens[Index] = "87";
            Tokens.Insert(Index + 1, "G");
            Tokens.Insert(Index + 2, "96");
            Tokens.Insert(Index + 3, "G");
            Tokens.Insert(Index + 4, "98");

            // The search starts at Index, after the first insertions, so it finds the EOB of the
            // current block.
            int _Index = 0;
            // Its makes EOB Invisible
            for (int i = Index; i < Tokens.Count; i++)
            {
                if (Tokens[i].ToString() == "EOB")
                {
                    _Index = i;
                    break;
                }
            }
            // With no EOB the closing tokens are appended at the end. Position 0 cannot hold EOB
            // at this point, so 0 safely means not found.
            if (_Index == 0) _Index = Tokens.Count;

            // Inserting at the EOB position pushes EOB right, keeping it after the new tokens.
            Tokens.Insert(_Index, "G");
            Tokens.Insert(_Index + 1, "88");
            Tokens.Insert(_Index + 2, "G");
            Tokens.Insert(_Index + 3, "97");
            Tokens.Insert(_Index + 4, "G");
            Tokens.Insert(_Index + 5, "99");

            // Moves Index two tokens before the rewritten "87" so the new sequence is parsed
            // instead of skipped.
            Index -= 2;

        }

        /// <summary>
        /// Shared by G54 and others that list axis letters. The output is 109, then for each axis a
        /// zero value (via ConvertBinario) and opcode 98 plus the axis index, then closing
        /// CodeG92G95. Each character of a token is a separate axis, so "XY" names two.
        /// </summary>
        private void GestCodeG92G95(byte CodeG92G95)
        {
            string TTemp ;

            bool Presente = false;
            IList<string> PCode = new List<string>();

            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            // Written only after the check that a token follows the command.
            IsoNs.CodeOut.Add((byte)109);         // G

            try
            {
                while (true)
                {
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    TTemp = Tokens[Index].ToString();

                    // When EOB arrives before any axis, a default axis string is built and
                    // processed before the loop ends. Index is stepped back so the Index++ below
                    // returns to EOB, and the second visit breaks with Presente set.
                    if (TTemp == "EOB")
                    {
                        if (!Presente)
                        {
                            Presente = true;
                            Index--;
                            TTemp = "";
                            // 177 defaults to the first name in IsoNs.NomeAssi and 219 to none.
                            // Every other code defaults to all names concatenated.
                            if (CodeG92G95 != 177 && CodeG92G95 != 219)
                            {
                                for (int i = 0; i < IsoNs.NomeAssi.Length; i++)
                                    TTemp += IsoNs.NomeAssi[i];
                            }
                            else
                            {
                                if (CodeG92G95 != 219)
                                    TTemp += IsoNs.NomeAssi[0];
                            }
                        }
                        else { Index--; break; }
                    }

                    int _CodeIndex;

                    // Presente is set per character, so an empty default string, as with 219,
                    // still ends the loop on the next EOB visit.
                    for (int i = 0; i < TTemp.Length; i++)
                    {
                        Presente = true;
                        // Each character is passed alone, so only single-character names can match
                        // NomeAssi entries here.
                        _CodeIndex = TrovaCode(TTemp[i].ToString());

                        if (_CodeIndex == -1)
                        {
                            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                            return;
                        }
                        // A "#","0" pair makes ConvertBinario write a constant zero before each
                        // axis opcode; PCode is cleared after each use so pairs don't accumulate.
                        PCode.Add("#"); PCode.Add("0");
                        ConvertBinario(PCode);
                        PCode.Clear();
                        IsoNs.CodeOut.Add((byte)(98 + _CodeIndex));
                    }

                    // Moves to the next token. After the default-axis pass this lands back on EOB.
                    Index++;

                }
                // Closing opcode, written only after leaving the loop at EOB.
                IsoNs.CodeOut.Add(CodeG92G95);
            }
            catch
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;

            }
        }
        /// <summary>
        /// Compiles axis/value lists for G93, G94, G103 and G89. The output is 109, each parameter
        /// via ReadAsse, then closing CodeG93G94. Axis names use opcode 98 plus their index.
        /// Positional parameters (index above 8) use ReadAsse(CODE_PARZ_POS) followed by their
        /// index byte.
        /// </summary>
        public void GestCodeG93G94(byte CodeG93G94)
        {
            string TTemp;
            IList<string> PCode = new List<string>();

            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            IsoNs.CodeOut.Add((byte)109);         // G

            try
            {
                while (true)
                {
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    TTemp = Tokens[Index].ToString();

                    if (TTemp == "EOB")
                    {
                        Index--;
                        break;
                    }

                    // TrovaCode may write 193 for a 'D' prefix or advance Index for a 'P'
                    // parameter before this returns.
                    int _CodeIndex = TrovaCode(TTemp);
                    if (_CodeIndex == -1)
                    {
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                    }

                    // Results above 8 come from the 'P' path of TrovaCode. For example P with
                    // result 11 writes the CODE_PARZ_POS value and then byte 11.
                    if (_CodeIndex > 8)
                    {
                        ReadAsse(CODE_PARZ_POS);
                        IsoNs.CodeOut.Add((byte)_CodeIndex);
                    }
                    else ReadAsse((byte)(98 + _CodeIndex));

                    Index++;

                }
                // Closing opcode; an error inside the loop returns before it, leaving 109 and
                // earlier values unclosed.
                IsoNs.CodeOut.Add(CodeG93G94);
            }
            catch
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;

            }
        }

        /// <summary>
        /// Emits 222 with no parameters.
        /// </summary>
        public void CodeG1050()     // definisce joystick cont.
        {
            IsoNs.CodeOut.Add((byte)222);       // G1050 
        }

        /// <summary>
        /// G1051 with extension 1. It writes 109, then values for names found in _ParG1051_1, then
        /// 221. Running out of tokens or meeting an unknown name is not an error: 221 is written at
        /// once and parsing stops.
        /// </summary>
        public void codeG1051_1()     // Mostra Macchina
        {
            string TTemp;
            string Temp;
            IList<string> PCode = new List<string>();
            int _Code;

            Index++;
            IsoNs.CodeOut.Add((byte)109);         // G

            // With no tokens after the command, 109 is followed directly by 221.
            if (Index == Tokens.Count)
            {
                IsoNs.CodeOut.Add((byte)221);       // G1051 tutti gli assi. 
                return;
            }

            try
            {
                while (true)
                {
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    TTemp = Tokens[Index].ToString();

                    if (TTemp == "EOB")
                    {
                        Index--;
                        break;
                    }

                    // An unknown name ends the list with 221 and returns with Index still on that
                    // name.
                    _Code = TrovaCode_1051_1(TTemp);
                    if (_Code == -1)
                    {
                        IsoNs.CodeOut.Add((byte)221);       // G1051 tutti gli assi. 
                        return;
                    }

                    ReadAsse((byte)(98 + _Code));

                    Index++;

                }
                IsoNs.CodeOut.Add((byte)221);       // G1051 soltanto x gli assi indicati 
            }
            catch (Exception Ex)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
        }


        /// <summary>
        /// G1051 without extension, or with an extension other than "1". It behaves like
        /// codeG1051_1 but looks names up in _ParG1051.
        /// </summary>
        public void CodeG1051()     // Mostra Macchina
        {
            // Extension "1" is handled entirely by codeG1051_1.
            if (ExtCode == "1")
            {
                codeG1051_1();
                return;
            }

            string TTemp;
            string Temp;
            IList<string> PCode = new List<string>();
            int _Code;

            Index++;
            IsoNs.CodeOut.Add((byte)109);         // G

            if (Index == Tokens.Count)
            {
                IsoNs.CodeOut.Add((byte)221);       // G1051 tutti gli assi. 
                return;
            }

            try
            {
                while (true)
                {
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    TTemp = Tokens[Index].ToString();

                    if (TTemp == "EOB")
                    {
                        Index--;
                        break;
                    }

                    _Code = TrovaCode_1051(TTemp);
                    if (_Code == -1)
                    {
                        IsoNs.CodeOut.Add((byte)221);       // G1051 tutti gli assi. 
                        return;
                    }
                    
                    ReadAsse((byte)(98 + _Code));

                    Index++;

                }
                IsoNs.CodeOut.Add((byte)221);       // G1051 soltanto x gli assi indicati 
            }
            catch (Exception Ex)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
        }

        /// <summary>
        /// Compiles G43. The output is 109, the X value (98), an optional K value written with
        /// opcode 99, then 117, an axis index from TrovaCode, and a direction byte: 1 for "+", 0
        /// for "-".
        /// </summary>
        private void CodeG43()  // Length +
        {
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            IsoNs.CodeOut.Add((byte)109);         // G

            if (Index == Tokens.Count) Tokens.Add("EOB");

            String TTemp = Tokens[Index].ToString();

            if (TTemp != "X")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }

            // X is mandatory and must be the first parameter.
            ReadAsse(98);   // X

            Index++;

            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            TTemp = Tokens[Index].ToString();

            // K is optional; when present, the axis token is the one after it.
            if (TTemp == "K")
            {
                ReadAsse(99);   // YX
                Index++;
                if (Index >= Tokens.Count)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                TTemp = Tokens[Index].ToString();
            }

            // 117 comes before the TrovaCode call, so any 193 written for a 'D' prefix follows it.
            IsoNs.CodeOut.Add((byte)117);     // L

            // The axis index is written as one byte, including positional results shifted by 9.
            int i = TrovaCode(TTemp);
            if (i == -1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }
            IsoNs.CodeOut.Add((byte)i);

            Index++;

            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            TTemp = Tokens[Index].ToString();
            // Only "+" and "-" are accepted; anything else records a sense error after the earlier
            // bytes were already written.
            switch (TTemp)
            {
                case "+":
                    IsoNs.CodeOut.Add(1);      // Dir 1
                    break;
                case "-":
                    IsoNs.CodeOut.Add(0);      // Dir 0
                    break;
                default:
                    IsoNs.AddError(Nlinea, "G43 - SENSE ERROR", TTemp);
                    return;
            }

            Index++;

            if (Index == Tokens.Count) Tokens.Add("EOB");

            TTemp = Tokens[Index].ToString();

            // On EOB, Index steps back so it stays on the last parameter token.
            if (TTemp == "EOB")
            {
                Index--;
                return;
            }

        }

        /// <summary>
        /// Compiles G69. The output is the X value (98), opcode 184, then an axis index from
        /// TrovaCode, or 255 when no axis follows. No leading 109 is written.
        /// </summary>
        private void CodeG69()
        {
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Index == Tokens.Count) Tokens.Add("EOB");
            String TTemp = Tokens[Index].ToString();

            if (TTemp != "X")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }
            ReadAsse(98);   // X
            // 184 is written after the X value and before the optional axis.
            IsoNs.CodeOut.Add((byte)184);  // Clear Tool
            Index++;
            // Running out of tokens or reaching EOB both mean no axis and write 255 in its place.
            if (Index >= Tokens.Count)
            {
                IsoNs.CodeOut.Add((byte)255);      // so w-zero 
                return;
            }

            TTemp = Tokens[Index].ToString();

            if (TTemp == "EOB")
            {
                IsoNs.CodeOut.Add((byte)255);      // so w-zero 
                Index--;
                return;
            }

            // An unknown axis records an error with the X value and 184 already emitted.
            int i = TrovaCode(TTemp);
            if (i == -1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }
            IsoNs.CodeOut.Add((byte)i);



        }
        /// <summary>
        /// Compiles G36 like G69 but with opcode 189, and the axis after X is mandatory: a missing
        /// axis or EOB is an error.
        /// </summary>
        private void CodeG36()
        {
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Index == Tokens.Count) Tokens.Add("EOB");
            String TTemp = Tokens[Index].ToString();

            if (TTemp != "X")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }

            ReadAsse(98);   // X
            // Written before the axis is validated, so later errors leave it in CodeOut.
            IsoNs.CodeOut.Add(189);                                    // X_Zeor
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }

            TTemp = Tokens[Index].ToString();

            // Index is stepped back after recording the error, leaving it before EOB.
            if (TTemp == "EOB")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                Index--;
                return;
            }

            int i = TrovaCode(TTemp);
            if (i == -1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }
            IsoNs.CodeOut.Add((byte)i);
        }
        /// <summary>
        /// Compiles G45 as 123, an axis index, and a direction byte (1 for "+", 0 for "-"). Exactly
        /// these two parameters must precede EOB.
        /// </summary>
        private void CodeG45()  // G45 (Dir1) Tool
        {
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Index == Tokens.Count) Tokens.Add("EOB");

            // Opcode 123 is written before the axis lookup, so an unknown axis leaves it in
            // CodeOut.
            IsoNs.CodeOut.Add(123);

            String TTemp = Tokens[Index].ToString();

            int i = TrovaCode(TTemp);

            if (i == -1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }
            IsoNs.CodeOut.Add((byte)i);

            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            TTemp = Tokens[Index].ToString();
            // Same direction encoding as G43: "+" gives 1 and "-" gives 0.
            switch (TTemp)
            {
                case "+":
                    IsoNs.CodeOut.Add(1);      // Dir 1
                    break;
                case "-":
                    IsoNs.CodeOut.Add(0);      // Dir 0
                    break;
                default:
                    IsoNs.AddError(Nlinea, "G45 - SENSE ERROR", TTemp);
                    return;
            }

            Index++;

            if (Index == Tokens.Count) Tokens.Add("EOB");

            TTemp = Tokens[Index].ToString();

            // Anything after the direction other than EOB is a parameters error.
            if (TTemp == "EOB")
            {
                Index--;
                return;
            }
            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");

        }
        /// <summary>
        /// Compiles G48 as 190 followed by one axis index; the block must end right after the axis.
        /// </summary>
        private void CodeG48()  // o G / o Tool
        {
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Index == Tokens.Count) Tokens.Add("EOB");


            // Written before the axis lookup.
            IsoNs.CodeOut.Add(190);


            String TTemp = Tokens[Index].ToString();

            int i = TrovaCode(TTemp);

            if (i == -1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }

            IsoNs.CodeOut.Add((byte)i);

            Index++;

            if (Index == Tokens.Count) Tokens.Add("EOB");

            TTemp = Tokens[Index].ToString();

            // On EOB, Index steps back onto the axis token; any extra token is an error.
            if (TTemp == "EOB")
            {
                Index--;
                return;
            }
            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
        }
        /// <summary>
        /// Compiles G71 as 183 followed by one axis index. Tokens after the axis are left for the
        /// caller.
        /// </summary>
        private void CodeG71()      // Rott. 180
        {
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Index == Tokens.Count) Tokens.Add("EOB");

            // Written before the axis lookup, so an unknown axis leaves it in CodeOut.
            IsoNs.CodeOut.Add(183);

            String TTemp = Tokens[Index].ToString();

            int i = TrovaCode(TTemp);

            if (i == -1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", TTemp);
                return;
            }
            IsoNs.CodeOut.Add((byte)i);

        }
        private void CodeG46()      // Pialla X - Y
        {
            IsoNs.CodeOut.Add(124);
        }
        /// <summary>
        /// Emits motion code 37, skipping it when the last emitted motion code was already 37.
        /// </summary>
        private void CodeG1()
        {
            // UltimoCodeG keeps a code only while IsoNs.Gottimizzate is set; otherwise it is reset
            // to -1 so the next G1 emits again. For example, with optimization, G1 G1 writes 37
            // once.
            if (UltimoCodeG != 37)
            {
                IsoNs.CodeOut.Add(37);
                if (IsoNs.Gottimizzate) UltimoCodeG = 37; else UltimoCodeG = -1;
            }
        }
        private void CodeG102()
        {
            IsoNs.CodeOut.Add(141);
        }

        /// <summary>
        /// Advances past N and checks that its number is an integer, but emits nothing and creates
        /// no label.
        /// </summary>
        private void FuncN_Remove()
        {
            Index++;
            if (!IsNumericInt(Tokens[Index].ToString()))
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Tokens[Index].ToString());
        }

        /// <summary>
        /// Turns "N number" into a label. The number token is renamed with the "_LBL_N_" prefix and
        /// ReadLabel is called.
        /// </summary>
        private void FuncN()
        {
            Index++;

            if (!IsNumericInt(Tokens[Index].ToString()))
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Tokens[Index].ToString());
            else
            {
                // For example the token "10" becomes "_LBL_N_10".
                Tokens[Index] = "_LBL_N_" + Tokens[Index].ToString();
                // Index is stepped back to the token before the renamed number before ReadLabel is
                // called.
                Index--;
                ReadLabel();
            }
        }
        /// <summary>
        /// Compiles an error instruction as opcode 73 followed by a 16-bit number.
        /// </summary>
        private void FuncError()
        {
            Index++;
            string Value = Tokens[Index].ToString();

            if (!IsNumericInt(Value))
            {
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", Tokens[Index].ToString());
                return;
            }
            IsoNs.CodeOut.Add(73);
            // The value must fit 0 to 65535 for ushort.Parse. The two bytes follow BitConverter's
            // byte order, which is low byte first on little-endian machines.
            Ar16 = BitConverter.GetBytes(ushort.Parse(Value));
            IsoNs.CodeOut.Add(Ar16[0]); IsoNs.CodeOut.Add(Ar16[1]);

        }

        // X or F X or F X or F F X
        //    PREND X PREND F X SCRIVO F QUando esco dal ciclo scrivo 
        private void CodeG4()       // Pausa
        {
            // G4 X
            if (Index + 1 >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            // A letter other than F or X records a type error, but parsing still continues and
            // ReadAsse(71) runs on that token.
            if (Tokens[Index + 1].ToString() != "F" && Tokens[Index + 1].ToString() != "X")
                IsoNs.AddError(Nlinea, "PARAMETERS TYPE ERROR", Tokens[Index + 1].ToString());

            // Moves Index onto the parameter letter so ReadAsse reads it and its value.
            Index++;
            ReadAsse(71);
        }
        /// <summary>
        /// G100 reads one X parameter with ReadAsse(139). A wrong letter records an error but is
        /// still read.
        /// </summary>
        private void CodeG100()     // Pulizia Errore
        {
            // G100 X
            if (Index + 1 >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Tokens[Index + 1].ToString() != "X")
                IsoNs.AddError(Nlinea, "PARAMETERS TYPE ERROR", Tokens[Index + 1].ToString());

            Index++;
            ReadAsse(139);
        }
        /// <summary>
        /// G80 reads one X parameter with ReadAsse(140), with the same checking as G100.
        /// </summary>
        private void CodeG80()      // Set Delta Time
        {
            // G80 X
            if (Index + 1 >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Tokens[Index + 1].ToString() != "X")
                IsoNs.AddError(Nlinea, "PARAMETERS TYPE ERROR", Tokens[Index + 1].ToString());

            Index++;
            ReadAsse(140);
        }
        private void CodeG47()      // Set timer Out
        {
            CodeG47_81(188);
        }
        private void CodeG81()      // Set Stop2delay
        {
            CodeG47_81(209);
        }
        /// <summary>
        /// Shared by G47 (188) and G81 (209): one X parameter read by ReadAsse with the given code.
        /// A wrong letter records an error without stopping.
        /// </summary>
        private void CodeG47_81(byte Code)
        {
            // G47 X
            if (Index + 1 >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            if (Tokens[Index + 1].ToString() != "X")
                IsoNs.AddError(Nlinea, "PARAMETERS TYPE ERROR", Tokens[Index + 1].ToString());

            Index++;
            ReadAsse(Code);

        }

        // G0 ASSI
        private int TrovaCode_G0_1(string _Temp)
        {
            // Exact lookup in IsoNs.NomeAssi, without the 'D' and 'P' handling and side effects of
            // TrovaCode.
            for (int i = 0; i < IsoNs.NomeAssi.Length; i++)
            {
                if (_Temp == IsoNs.NomeAssi[i]) return i;
            }
            return -1;
        }
        /// <summary>
        /// G0 with extension 1. It writes byte 0, then one axis name with its value via ReadAsse(0,
        /// false), and requires EOB right after.
        /// </summary>
        private void ReadG0_1()
        {
            string TTemp;
            int _Index;
            // The command position is saved and restored on success. Error paths return without
            // restoring it.
            int SIndex = Index;

            Index++;
            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            // Written before the axis is checked, so a missing or unknown axis leaves it in
            // CodeOut.
            IsoNs.CodeOut.Add((byte)0);
            try
            {
                if (Index == Tokens.Count) Tokens.Add("EOB");
                TTemp = Tokens[Index].ToString();

                if (TTemp == "EOB")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                // The index only validates the name; it is not written.
                _Index = TrovaCode_G0_1(TTemp);

                if (_Index == -1)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                // Reads at Index, which is still on the axis name token.
                ReadAsse(0, false);

                Index++;
                TTemp = Tokens[Index].ToString();

                // More than one axis is an error. Reading past the end of Tokens throws and lands
                // in the catch below.
                if (TTemp != "EOB")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

            }
            catch
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            // Index goes back to the G0 token.
            Index = SIndex;
        }
        /// <summary>
        /// G0 without extension is modal code 0. Extension "1" goes to ReadG0_1, and any other
        /// extension is an error.
        /// </summary>
        private void CodeG0()
        {
            // Any non-empty extension skips the modal logic below.
            if (ExtCode != "")
            {
                if (ExtCode != "1")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                ReadG0_1();
                return;
            }

            // Same suppression as CodeG1: repeated G0 under IsoNs.Gottimizzate writes 0 once.
            if (UltimoCodeG != 0)
            {
                IsoNs.CodeOut.Add(0);
                if (IsoNs.Gottimizzate) UltimoCodeG = 0; else UltimoCodeG = -1;
            }
        }
        /// <summary>
        /// G2 and G3 use the same suppression with codes 8 and 9. The shared UltimoCodeG means
        /// that, for example, G1 G2 G1 writes 37, 8, 37.
        /// </summary>
        private void CodeG2()
        {
            if (UltimoCodeG != 8)
            {
                IsoNs.CodeOut.Add(8);
                if (IsoNs.Gottimizzate) UltimoCodeG = 8; else UltimoCodeG = -1;
            }
        }
        private void CodeG3()
        {
            if (UltimoCodeG != 9)
            {
                IsoNs.CodeOut.Add(9);
                if (IsoNs.Gottimizzate) UltimoCodeG = 9; else UltimoCodeG = -1;
            }
        }
        private void CodeG60()
        {
            IsoNs.CodeOut.Add(77);
        }
        private void CodeG61()
        {
            IsoNs.CodeOut.Add(78);
        }
        private void CodeG62()
        {
            IsoNs.CodeOut.Add(79);
        }
        private void CodeG63()
        {
            IsoNs.CodeOut.Add(80);
        }
        private void CodeG64()
        {
            IsoNs.CodeOut.Add(81);
        }
        private void CodeG90()
        {
            IsoNs.CodeOut.Add(82);
        }
        private void CodeG91()
        {
            IsoNs.CodeOut.Add(83);
        }
        private void CodeG96()
        {
            IsoNs.CodeOut.Add(88);
        }
        /// <summary>
        /// G97 writes 89. When IsMoveAxis is set, a 1 is written first and the flag is cleared, so
        /// a later G97 or G99 doesn't repeat it.
        /// </summary>
        private void CodeG97()
        {
            // G99 below applies the same check before its 91.
            if (IsMoveAxis)
            {
                IsoNs.CodeOut.Add(1);
                IsMoveAxis = false;
            }

            IsoNs.CodeOut.Add(89);
        }
        private void CodeG98()
        {
            IsoNs.CodeOut.Add(90);
        }
        private void CodeG99()
        {
            if (IsMoveAxis)
            {
                IsoNs.CodeOut.Add(1);
                IsMoveAxis = false;
            }

            IsoNs.CodeOut.Add(91);
        }
        private void CodeG104()
        {
            IsoNs.CodeOut.Add(169);
        }
        private void CodeG105()
        {
            IsoNs.CodeOut.Add(170);
        }
        private void CodeG65()
        {
            IsoNs.CodeOut.Add(173);
        }
        private void CodeG75()
        {
            IsoNs.CodeOut.Add(CODE_G75);
        }

        /// <summary>
        /// G76 to G79 share one opcode, followed by a variant byte 0 to 3 in order.
        /// </summary>
        private void CodeG76()
        {
            IsoNs.CodeOut.Add(CODE_G76_G77_G78_G79);
            IsoNs.CodeOut.Add(0);
        }
        private void CodeG77()
        {
            IsoNs.CodeOut.Add(CODE_G76_G77_G78_G79);
            IsoNs.CodeOut.Add(1);
        }
        private void CodeG78()
        {
            IsoNs.CodeOut.Add(CODE_G76_G77_G78_G79);
            IsoNs.CodeOut.Add(2);
        }
        private void CodeG79()
        {
            IsoNs.CodeOut.Add(CODE_G76_G77_G78_G79);
            IsoNs.CodeOut.Add(3);
        }
        /// <summary>
        /// Compiles G66 as 109, then one value per axis letter up to EOB, then closing 174. X, Y,
        /// Z, B, C, U, V, W use 98 to 106 (A uses NUMG), F uses 228 and S 229; X is mandatory.
        /// </summary>
        private void CodeG66()  // Attach
        {
            string TTemp;
            bool Presente = false;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            IsoNs.CodeOut.Add((byte)109);         // G

            while (true)
            {

                if (Index > Tokens.Count)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                if (Index == Tokens.Count) Tokens.Add("EOB");
                TTemp = Tokens[Index].ToString();

                if (TTemp == "EOB")
                {
                    Index--;
                    break;
                }

                // An unknown letter records an error and returns without the closing 174.
                switch (TTemp)
                {
                    case "X":

                        ReadAsse(98);
                        Presente = true;
                        break;
                    case "Y":

                        ReadAsse(99);
                        break;
                    case "Z":

                        ReadAsse(100);
                        break;
                    // A is the only letter whose code comes from NUMG rather than a literal.
                    case "A":
                        ReadAsse(NUMG);
                        break;
                    case "B":

                        ReadAsse(102);
                        break;
                    case "C":
                        ReadAsse(103);
                        break;
                    case "U":

                        ReadAsse(104);
                        break;
                    case "V":

                        ReadAsse(105);
                        break;
                    case "W":

                        ReadAsse(106);
                        break;
                    case "F":

                        ReadAsse(228);
                        break;
                    case "S":

                        ReadAsse(229);
                        break;
                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + TTemp);
                        return;
                }

                Index++;

            }
            // Without X, an error is recorded and 174 is not written, leaving 109 and the other
            // values open.
            if (!Presente)
                IsoNs.AddError(Nlinea, "X - PARAMETER MISSING", "");
            else
                IsoNs.CodeOut.Add((byte)174);

        }
        private void CodeG67()  // De-Attach
        {
            IsoNs.CodeOut.Add(175);

        }

        /// <summary>
        /// Compiles G68 as 109, X/Y values (98 and 99), then closing 176. The loop also stops at
        /// END_PROGRAM or past the token list, and 176 is still written.
        /// </summary>
        private void CodeG68()  // adjustX_Y
        {
            // 109 is written before Index moves, so it goes out even when no parameters follow.
            IsoNs.CodeOut.Add((byte)109);         // G

            Index++;

            while (true)
            {

                // Index can exceed Tokens.Count only if ReadAsse moved it past the end; the loop
                // then simply closes.
                if (Index > Tokens.Count)
                {
                    break;
                }
                if (Index == Tokens.Count) Tokens.Add("EOB");
                String TTemp = Tokens[Index].ToString();

                if (TTemp == "EOB")
                {
                    Index--;
                    break;
                }
                // END_PROGRAM ends the list without stepping back, so Index stays on it.
                if (TTemp == "END_PROGRAM")
                {
                    break;
                }

                switch (TTemp)
                {
                    case "X":

                        ReadAsse(98);
                        break;
                    case "Y":

                        ReadAsse(99);
                        break;
                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + TTemp);
                        return;

                }

                Index++;

            }

            // Closing opcode, skipped only by the unknown-letter error return.
            IsoNs.CodeOut.Add((byte)176);

        }

        /// <summary>
        /// G24 and G25 each write one opcode, 92 and 93, with no parameters.
        /// </summary>
        private void CodeG24()  // Scrittura Abs Analisi.
        {
            IsoNs.CodeOut.Add((byte)92);
        }
        private void CodeG25()  // Lettura Abs Analisi.
        {
            IsoNs.CodeOut.Add((byte)93);
        }



    }
}
