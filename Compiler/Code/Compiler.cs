/*
 * Translates G-code commands and expression items into a byte stream appended to IsoNs.CodeOut.
 * The G handlers read their parameters from the shared Tokens list, starting at Index, and report
 * problems through IsoNs.AddError against the current Nlinea. Expression items are encoded by
 * ConvertBinario, which looks each item up in Tabe and lets the matching TabellaAscii entry
 * advance through the item list. The push and operator methods all take a position in such a list
 * and return a new one. Axis reads set IsMoveAxis, and EndOfBlock or CodeG88 later flush that flag
 * as a trailing byte.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace Compiler.Code
{
    public partial class Parser
    {
        #region G Code Function

        /// <summary>
        /// Each parameterless G handler from here to CodeG83 appends exactly one fixed byte to
        /// IsoNs.CodeOut and reads no tokens, so Index stays where the caller left it.
        /// </summary>
        private void CodeG20()
        {
            IsoNs.CodeOut.Add((byte)94);
        }

        private void CodeG21()
        {
            IsoNs.CodeOut.Add((byte)95);
        }

        private void CodeG120(){
            IsoNs.CodeOut.Add((byte)214);
        }

        private void CodeG121()
        {
            IsoNs.CodeOut.Add((byte)215);
        }

        private void CodeG22()
        {
            IsoNs.CodeOut.Add((byte)96);
        }

        private void CodeG17()
        {
            IsoNs.CodeOut.Add((byte)113);
        }

        private void CodeG18()
        {
            IsoNs.CodeOut.Add((byte)114);
        }

        private void CodeG44()
        {
            IsoNs.CodeOut.Add((byte)118);
        }

        private void CodeG10()
        {
            IsoNs.CodeOut.Add((byte)121);
        }

        private void CodeG11()
        {
            IsoNs.CodeOut.Add((byte)122);
        }

        private void CodeG40()
        {
            IsoNs.CodeOut.Add((byte)130);
        }

        private void CodeG41()
        {
            IsoNs.CodeOut.Add((byte)131);
        }

        private void CodeG42()
        {
            IsoNs.CodeOut.Add((byte)132);
        }

        private void CodeG51()
        {
            IsoNs.CodeOut.Add((byte)120);
        }

        private void CodeG52()
        {
            IsoNs.CodeOut.Add((byte)127);
        }

        private void CodeG19()
        {
            IsoNs.CodeOut.Add((byte)115);
        }

        private void CodeG23()
        {
            IsoNs.CodeOut.Add((byte)97);
        }

        private void CodeG101()
        {
            IsoNs.CodeOut.Add((byte)110);
        }

        private void CodeG83()
        {
            IsoNs.CodeOut.Add((byte)213);
        }

        /// <summary>
        /// The handlers from CodeG92 to CodeG84 all hand their parameter reading to GestCodeG92G95
        /// and differ only in the byte they pass to it.
        /// </summary>
        private void CodeG92()
        {
            GestCodeG92G95(111);
        }

        private void CodeG86()
        {
            GestCodeG92G95(191);
        }

        private void CodeG49()
        {
            GestCodeG92G95(219);
        }

        private void CodeG82()
        {
            GestCodeG92G95(157);
        }

        private void CodeG95()
        {
            GestCodeG92G95(112);
        }

        private void CodeG85()
        {
            GestCodeG92G95(158);
        }

        private void CodeG84()
        {
            GestCodeG92G95(208);
        }

        #region off - on Axes
        /// <summary>
        /// Linear search of IsoNs.NomeAssi for an exact, case-sensitive string match. Returns the
        /// first matching position, or -1 when the name is not configured. Callers use the position
        /// both as a value and as an offset from 98.
        /// </summary>
        private int _FindName(string _Axis)
        {
            for (int Ind = 0; Ind < IsoNs.NomeAssi.Length; Ind++)
            {
                if (_Axis == IsoNs.NomeAssi[Ind]) return Ind;
            }
            return -1;
        }
        /// <summary>
        /// Handles one axis-name parameter followed by end of block. Output is 109, then the axis
        /// position encoded by ConvertBinario from the pair "#" and the number, then 98 plus the
        /// position, then 226. Example: with the named axis at position 2 of NomeAssi, the slot
        /// byte is 100.
        /// </summary>
        private void _GetG108FtoI()
        {
            string MyChar;
            IList<string> Temp;
            int RData;

            List<int> LL =  new List<int>();
        
            Temp = new List<string>();

            // Index moves off the command token onto the first parameter; reaching the end here
            // means the block has no parameters at all.
            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            IsoNs.CodeOut.Add(109);

            try
            {
                // Appending "EOB" when Index has run past the last token makes the end of the list
                // behave like an explicit end-of-block marker for the checks below. This changes
                // the shared Tokens list.
                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();

                RData = _FindName(MyChar);
                
                
                if (RData == -1)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                 Index++;

                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();

                
                // Exactly one parameter is accepted; anything after the axis name other than EOB
                // is rejected.
                if (MyChar != "EOB")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                Index--; //lascia l'indice prima di EOB
            }
            catch { IsoNs.AddError(Nlinea, "PARAMETERS ERROR", ""); return; }

            Temp.Add("#");
            Temp.Add(RData.ToString());
            ConvertBinario(Temp);
            Temp.Clear();
            IsoNs.CodeOut.Add((byte)(98 + RData));
            IsoNs.CodeOut.Add(226);
        }

        /// <summary>
        /// Reads the parameter list for ExtCode 0 to 3. Accepted forms are a single digit 0, 1 or 2
        /// on its own, or two or more distinct axis names separated by optional commas, each after
        /// the first optionally preceded by "-" or "+". Axis entries are stored as their NomeAssi
        /// position plus 100, negated after a minus, so they can never equal a digit value.
        /// </summary>
        private void _GetG108Slaves()
        {
            string MyChar;
            IList<string> Temp;
            int RData;
            int Segno;
            
            List<int> LL = new List<int>();

            Temp = new List<string>();

            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            IsoNs.CodeOut.Add(109);


            // Segno applies only to the next axis name and is reset to 1 once that axis is stored.
            Segno = 1;

            bool HaNum = false;

            try
            {
                while (true)
                {
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    MyChar = Tokens[Index].ToString();

                    // Commas are pure separators and are skipped without affecting Segno or the
                    // collected list.
                    if (MyChar == ",")
                    {
                        Index++;
                        continue;
                    }

                    // After a digit has been read, only EOB may follow, so a digit can never be
                    // combined with axis names.
                    if ((HaNum)&&(MyChar != "EOB"))
                    {
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                    }

                    if (MyChar == "EOB") { Index--; break; }

                    // A minus before the first entry is rejected because LL is still empty, so the
                    // first axis is always stored positive.
                    if (MyChar == "-")
                    {
                        if (LL.Count == 0)
                        {
                            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                            return;
                        }
                        Segno = -1;
                        Index++;
                        continue;
                    }

                    if (MyChar == "+")
                    {
                        Segno = 1;
                        Index++;
                        continue;
                    }

                    // A digit is only valid as the very first entry; once anything is in LL, a
                    // later digit is an error.
                    if ((MyChar == "0")||(MyChar == "1")||(MyChar == "2"))
                    {
                        if (LL.Count>0)
                        {
                            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                            return;
                        }
                        LL.Add(int.Parse(MyChar));
                        Index++;
                        HaNum = true;
                        continue;
                    }

                    RData = _FindName(MyChar);
                    if(RData == -1)
                    {
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                    }

                    RData = RData + 100;

                    // The duplicate check compares absolute values against the unsigned position
                    // plus 100, so "X" and "-X" in the same list count as the same axis.
                    for(int Ind=0; Ind < LL.Count; Ind++)
                    {
                        if (Math.Abs(LL[Ind]) == RData)
                        {
                            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                            return;
                        }
                    }

                    // Example: with X at position 0 and Y at 1 in NomeAssi, the tokens X , - Y
                    // give LL = [100, -101].
                    RData = RData * Segno;
                    LL.Add(RData);
                    Segno = 1;
                    
                    Index++;
                }
            }
            catch { IsoNs.AddError(Nlinea, "PARAMETERS ERROR", ""); return; }
         
            if (LL.Count == 0)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            else
            {
                // A single entry must be a digit. One axis name on its own fails here because axis
                // entries are at least 100 in absolute value.
                if (LL.Count == 1)
                {
                    if ((LL[0] != 0)&&(LL[0] != 1)&&(LL[0] != 2))
                    {
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                    }
                }
            }

            // Each entry is emitted as "#" plus its value through ConvertBinario, followed by a
            // slot byte of 98 plus its list position. For LL = [100, -101] the slot bytes are 98
            // and 99, and 226 closes the list.
            for (int Ind = 0; Ind < LL.Count; Ind++)
            {
                
                Temp.Add("#");
                Temp.Add(LL[Ind].ToString());
                ConvertBinario(Temp);
                Temp.Clear();
                IsoNs.CodeOut.Add( (byte) (98 + Ind));
            }

            IsoNs.CodeOut.Add(226);
        }

        /// <summary>
        /// Chooses the G108 variant from ExtCode, treating an empty extension as 0. A non-numeric
        /// ExtCode makes int.Parse throw, and the catch turns that into the same parameters error
        /// as an out-of-range value.
        /// </summary>
        private void CodeG108()
        {
            if (ExtCode == "") ExtCode = "0";

            try
            {
                switch (int.Parse(ExtCode))
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        _GetG108Slaves();
                        break;

                    case 4:
                    case 5:
                    case 6:
                        _GetG108FtoI();
                        break;

                    case 7:
                    case 8:
                        _GetG108Change();
                        break;

                    case 9:
                        _GetG108ResetChange();
                        break;

                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                }
            }
            catch
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
            }
        }

        /// <summary>
        /// Accepts only end of block after the command and emits just 226, with no 109 prefix and
        /// no values.
        /// </summary>
        private void _GetG108ResetChange()
        {
            string MyChar;
            IList<string> Temp;
            
            List<int> LL = new List<int>();

            Temp = new List<string>();

            Index++;

            if (Index == Tokens.Count) Tokens.Add("EOB");
            MyChar = Tokens[Index].ToString();
            if (MyChar != "EOB")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            Index--; //lascia l'indice prima di EOB

            IsoNs.CodeOut.Add(226);
        }

        /// <summary>
        /// Expects a single token of exactly two characters, each of which must be a configured
        /// axis name different from the other, for example "XY". Because _FindName compares whole
        /// strings, only single-character entries of NomeAssi can match here.
        /// </summary>
        private void _GetG108Change()
        {
            string MyChar;
            IList<string> Temp;

            int RData1, RData2;

            List<int> LL = new List<int>();

            Temp = new List<string>();

            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            IsoNs.CodeOut.Add(109);

            try
            {
                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();

                if (MyChar.Length != 2)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                string SS1 = MyChar[0].ToString();
                string SS2 = MyChar[1].ToString();

                RData1 = _FindName(SS1);
                RData2 = _FindName(SS2);


                if ((RData1 == -1)||(RData2==-1))
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                if (RData1 == RData2)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                Index++;

                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();


                if (MyChar != "EOB")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                Index--; //lascia l'indice prima di EOB
            }
            catch { IsoNs.AddError(Nlinea, "PARAMETERS ERROR", ""); return; }

            // Both axes are emitted in token order. Each goes out as "#" plus its position, then a
            // slot byte of 98 plus that position, and 226 follows the pair. With X at 0 and Y at
            // 1, "XY" yields slot bytes 98 and 99.
            Temp.Add("#");
            Temp.Add(RData1.ToString());
            ConvertBinario(Temp);
            Temp.Clear();
            IsoNs.CodeOut.Add((byte)(98 + RData1));

            Temp.Add("#");
            Temp.Add(RData2.ToString());
            ConvertBinario(Temp);
            Temp.Clear();
            IsoNs.CodeOut.Add((byte)(98 + RData2));
            IsoNs.CodeOut.Add(226);
        }
        #endregion

        private void CodeG87()
        {
            IsoNs.CodeOut.Add(166);
        }

        /// <summary>
        /// A pending axis move flagged by IsMoveAxis is flushed as byte 1 before 167, the same
        /// flush EndOfBlock performs. The flag is cleared so the byte is not emitted twice.
        /// </summary>
        private void CodeG88()
        {
            if (IsMoveAxis)
            {
                IsoNs.CodeOut.Add(1);
                IsMoveAxis = false;
            }

            IsoNs.CodeOut.Add(167);
        }

        private void CodeG27()
        {
            IsoNs.CodeOut.Add(163);
        }

        private void CodeG28()
        {
            IsoNs.CodeOut.Add(164);
        }

        /// <summary>
        /// G30 and G33 share CodeG30G33 and differ only in the closing byte.
        /// </summary>
        private void CodeG30()
        {
            CodeG30G33(133);
        }

        private void CodeG31()
        {
            IsoNs.CodeOut.Add(134);
        }
        private void CodeG32()
        {
            IsoNs.CodeOut.Add(135);
        }

        private void CodeG33()
        {
            CodeG30G33(136);
        }

        private void CodeG34()
        {
            IsoNs.CodeOut.Add(137);
        }

        private void CodeG35()
        {
            IsoNs.CodeOut.Add(138);
        }

        /// <summary>
        /// Without a loaded MyExtension the line gets an error and nothing is emitted. Otherwise
        /// CODE_G1000 goes out first, and MyExtension.ParseG1000 continues the parsing with this
        /// parser and DotG1000.
        /// </summary>
        private void CodeG1000()
        {
            if (MyExtension == null)
            {
                IsoNs.AddError(Nlinea, "NsParseExtension.dll Not Found", "");
                return;
            }
            IsoNs.CodeOut.Add(CODE_G1000);
            MyExtension.ParseG1000(this, DotG1000);
        }
        /// <summary>
        /// Reads any sequence of R and A parameters until end of block, calling ReadAsse with 98
        /// for R and 99 for A. Code is appended only afterwards, so parameter output always
        /// precedes the command byte. Any other token stops parsing with an error that names it,
        /// and Code is not emitted.
        /// </summary>
        private void CodeG30G33(byte Code)
        {
            string MyChar;

            Index++;

            if (Index == Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            while (true)
            {
                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();
                if (MyChar == "EOB")
                {
                    Index--;
                    break;
                }

                switch (MyChar)
                {
                    case "R":
                        ReadAsse(98);
                        break;

                    case "A":
                        ReadAsse(99);
                        break;

                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + MyChar);
                        return;
                }

                Index++;
            }

            IsoNs.CodeOut.Add(Code);
       }

        /// <summary>
        /// Requires X, Y and Z in any order before emitting 119. Presente is a bitmask with X=1,
        /// Y=2 and Z=4, so all three give 7; X and Z alone give 5 and fail. Repeating a letter sets
        /// the same bit again and is not itself rejected.
        /// </summary>
        private void CodeG50()
        {
            string MyChar; int Presente = 0;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }


            while (true)
            {
                if (Index > Tokens.Count)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();
                
                if (MyChar == "EOB") { Index--; break; }

                switch (MyChar)
                {
                    case "X":
                        ReadAsse(98);
                        Presente |= 1;
                        break;

                    case "Y":
                        ReadAsse(99);
                        Presente |= 2;
                        break;

                    case "Z":
                        ReadAsse(100);
                        Presente |= 4;
                        break;

                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + MyChar);
                        return;
                }

                Index++;
            }

            if (Presente != 7)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            IsoNs.CodeOut.Add(119);
        }

        /// <summary>
        /// Needs a non-empty ExtCode, though ExtCode is not written to the output here. Emits 109,
        /// then the ReadAsse output for any of X, A and B (98, 99, 100) in token order, then 217.
        /// </summary>
        private void CodeG106()
        {
            string MyChar;
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }


            if (ExtCode == "")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            IsoNs.CodeOut.Add(109);


            while (true)
            {
                if (Index > Tokens.Count)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }

                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();

                if (MyChar == "EOB") { Index--; break; }

                switch (MyChar)
                {
                    case "X":
                        ReadAsse(98);
                        break;

                    case "A":
                        ReadAsse(99);
                        break;

                    case "B":
                        ReadAsse(100);
                        break;

                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + MyChar);
                        return;
                }

                Index++;
            }

            IsoNs.CodeOut.Add(217);
        }

        /// <summary>
        /// Accepts X, Y, Z and A, passing 98, 99, 100 and NUMG to ReadAsse. X is mandatory, and its
        /// absence is reported as a missing X parameter. Output is 109, then the parameter output,
        /// then 185. CodeG73 parses the same letters and differs only in ending with 186.
        /// </summary>
        private void CodeG72()
        {
            string MyChar;
                bool Presente = false;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            IsoNs.CodeOut.Add(109);

                while (true)
                {
                    if (Index > Tokens.Count)
                    {
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                        return;
                    }
                    if (Index == Tokens.Count) Tokens.Add("EOB");
                    MyChar = Tokens[Index].ToString();
                    if (MyChar == "EOB") { Index--; break; }

                    switch (MyChar)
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

                        case "A":
                            ReadAsse(NUMG);
                            break;

                        default:
                            IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + MyChar);
                            return;
                    }

                    Index++;
                }

                if (Presente == false)
                {
                    IsoNs.AddError(Nlinea, "X - PARAMETER MISSING", "");
                    return;
                }

            IsoNs.CodeOut.Add(185);
        }

        /// <summary>
        /// Same pattern as CodeG72, restricted to X and Y, with X mandatory and 187 as the closing
        /// byte.
        /// </summary>
        private void CodeG74()
        {
            string MyChar;
            bool Presente = false;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            IsoNs.CodeOut.Add(109);

            while (true)
            {
                if (Index > Tokens.Count)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();
                if (MyChar == "EOB") { Index--; break; }

                switch (MyChar)
                {
                    case "X":
                        ReadAsse(98);
                        Presente = true;
                        break;

                    case "Y":
                        ReadAsse(99);
                        break;

                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + MyChar);
                        return;
                }

                Index++;
            }

            if (Presente == false)
            {
                IsoNs.AddError(Nlinea, "X - PARAMETER MISSING", "");
                return;
            }

            IsoNs.CodeOut.Add(187);
        }

        private void CodeG73()
        {
            string MyChar;
            bool Presente = false;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            IsoNs.CodeOut.Add(109);

            while (true)
            {
                if (Index > Tokens.Count)
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return;
                }
                if (Index == Tokens.Count) Tokens.Add("EOB");
                MyChar = Tokens[Index].ToString();
                if (MyChar == "EOB") { Index--; break; }

                switch (MyChar)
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
                    
                    case "A":
                        ReadAsse(NUMG);
                        break;
                    
                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", " " + MyChar);
                        return;
                }

                Index++;
            }

            if (Presente == false)
            {
                IsoNs.AddError(Nlinea, "X - PARAMETER MISSING", "");
                return;
            }

            IsoNs.CodeOut.Add(186);
        }

        #endregion

        /// <summary>
        /// Closes the current block. Pending state is flushed first, byte 1 for an axis move and
        /// byte 200 for IsMovePosiz, and each flag is reset. When IsoNs.InsertNlinea is set and a
        /// following token exists that is not EOB, byte 59 and the current Nlinea as a 32-bit value
        /// are emitted before the counter advances. Nlinea grows by exactly one on every path.
        /// </summary>
        private void EndOfBlock()
        {
            
            if (IsMoveAxis)
            {
                IsoNs.CodeOut.Add(1);
                IsMoveAxis = false;
            }
            if (IsMovePosiz)
            {
                IsoNs.CodeOut.Add(200);
                IsMovePosiz = false;
            }

            // The early returns cover the last token of the list and an empty following block. No
            // line marker is written there, but the line count still advances.
            if (IsoNs.InsertNlinea)
            {
                if (Index == Tokens.Count - 1)
                {
                    Nlinea++;
                    return;
                }

                if (Tokens[Index+1].Equals("EOB"))
                {
                    Nlinea++;
                    return;
                }

                IsoNs.CodeOut.Add(59);
                AddInt32(Nlinea);
            }

            Nlinea = Nlinea + 1;
        }

        /// <summary>
        /// Linear search of Tabe returning the first match or -1. ConvertBinario uses the result as
        /// an index into TabellaAscii, so the two tables must keep matching positions.
        /// </summary>
        private int GetIndexAscii(string Temp)
        {
            for (int Cnt = 0; Cnt < Tabe.Length; Cnt++)
            {
                if (Temp == Tabe[Cnt]) return Cnt;
            }
            return -1;
        }

        #region Push Variabili

        /// <summary>
        /// The push handlers below share one shape: an opcode byte, then the item after Index
        /// parsed as a byte, returning Index+1 as the position of the last item consumed.
        /// byte.Parse throws for text that is not numeric or lies outside 0 to 255, and none of
        /// these methods catch that exception.
        /// </summary>
        private int PushVarQuotaT(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(53);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarTimer(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(10);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarTabUt(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(76);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarTabHd(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(143);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarGeneric(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(154);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        /// <summary>
        /// Same layout as the push handlers, with opcode 227 and one byte operand taken from the
        /// next item.
        /// </summary>
        private int WriteSpindle(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(227);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarZeroPezzo(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(155);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);

            return Index = Index + 1;
        }

        /// <summary>
        /// Emits 160 with no operand and consumes no extra item, so Index comes back unchanged.
        /// </summary>
        private int NegStack(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(160);
            return Index;
        }

        private int PushVarUser(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(159);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarOffsetPezzo(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(156);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarCount(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(84);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushLimiteNegativo(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(64);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushLimitePositivo(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(63);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushPreview(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(62);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushDigInput(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(60);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushDigOutput(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(61);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        private int PushVarQuotaR(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(NUM_ASCII);
            byte MyByte = byte.Parse(Temp[Index + 1]);
            IsoNs.CodeOut.Add(MyByte);
            return Index = Index + 1;
        }

        /// <summary>
        /// Skips the following item without emitting anything.
        /// </summary>
        private int PushVarFixed(int Index, IList<string> Temp)
        {
            return Index = Index + 1;
        }


        
        /// <summary>
        /// Emits 26 followed by a 16-bit operand in BitConverter's host byte order, which is low
        /// byte first on little-endian machines; "300" gives 44 then 1. Ar16 is a shared field
        /// overwritten on each call.
        /// </summary>
        private int PushVarPcode(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(26);
            UInt16 MyByte = UInt16.Parse(Temp[Index + 1]);
            Ar16 = BitConverter.GetBytes(MyByte);
            IsoNs.CodeOut.Add(Ar16[0]);
            IsoNs.CodeOut.Add(Ar16[1]);
            return Index = Index + 1;
        }

        /// <summary>
        /// Same encoding as PushVarPcode with opcode 220, so the operand ranges from 0 to 65535.
        /// </summary>
        private int PushVarArray(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(220);
            UInt16 MyByte = UInt16.Parse(Temp[Index + 1]);
            Ar16 = BitConverter.GetBytes(MyByte);
            IsoNs.CodeOut.Add(Ar16[0]);
            IsoNs.CodeOut.Add(Ar16[1]);
            return Index = Index + 1;
        }

        /// <summary>
        /// Emits 27 and the eight bytes of a double parsed with NewProvider, in host byte order. On
        /// a little-endian host the value 1.5 gives 0, 0, 0, 0, 0, 0, 248, 63. Ar64 is reused
        /// across calls.
        /// </summary>
        private int PushConstPcode(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(27);

            Double MyByte = Double.Parse(Temp[Index + 1], NewProvider);
            Ar64 = BitConverter.GetBytes(MyByte);
            IsoNs.CodeOut.Add(Ar64[0]);
            IsoNs.CodeOut.Add(Ar64[1]);
            IsoNs.CodeOut.Add(Ar64[2]);
            IsoNs.CodeOut.Add(Ar64[3]);
            IsoNs.CodeOut.Add(Ar64[4]);
            IsoNs.CodeOut.Add(Ar64[5]);
            IsoNs.CodeOut.Add(Ar64[6]);
            IsoNs.CodeOut.Add(Ar64[7]);
            return Index = Index + 1;
        }

        #endregion

        #region Pcode

        /// <summary>
        /// The operator handlers from here to Acos each emit a single opcode and return Index
        /// unchanged, consuming no operand items.
        /// </summary>
        private int Somma(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(3);
            return Index;
        }

        private int Sottrazione(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(4);
            return Index;
        }

        private int Moltiplicazione(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(5);
            return Index;
        }

        private int Divisione(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(6);
            return Index;
        }

        private int Potenza(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(7);
            return Index;
        }


        private int Maggiore(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(11);
            return Index;
        }

        private int Minore(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(12);
            return Index;
        }

        private int MaggioreUguale(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(13);
            return Index;
        }

        private int MinoreUguale(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(14);
            return Index;
        }

        private int Diverso(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(15);
            return Index;
        }

        private int Uguale(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(16);
            return Index;
        }


        private int OrLogico(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(17);
            return Index;
        }

        private int AndLogico(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(18);
            return Index;
        }

        private int OrBit(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(19);
            return Index;
        }

        private int AndBit(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(20);
            return Index;
        }

        private int Negazione(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(21);
            return Index;
        }

        private int NotBit(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(22);
            return Index;
        }

        private int Xor(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(23);
            return Index;
        }

        private int FixStack(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(194);
            return Index;
        }

        /// <summary>
        /// The only handler here with two operands: it emits PAR_POSIZ, then parses each of the
        /// next two items as a byte, and returns Index+2.
        /// </summary>
        private int PushParPosiz(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(PAR_POSIZ);
            byte B1 = byte.Parse(Temp[Index+1]);
            byte B2 = byte.Parse(Temp[Index + 2]);
            IsoNs.CodeOut.Add(B1);
            IsoNs.CodeOut.Add(B2);
            Index = Index + 2;
            return Index;
        }

        private int AbsStack(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(195);
            return Index;
        }

        private int ShiftDx(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(24);
            return Index;
        }

        private int ShiftSx(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(25);
            return Index;
        }

        private int Sin(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(38);
            return Index;
        }

        private int IntStack(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(165);
            return Index;
        }

        /// <summary>
        /// IstrDrg and IstrRad take no item list and return nothing, unlike the position-returning
        /// handlers around them.
        /// </summary>
        private void IstrDrg()
        {
            IsoNs.CodeOut.Add(171);
        }

        private void IstrRad()
        {
            IsoNs.CodeOut.Add(172);
        }

        private int Cos(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(39);
            return Index;
        }

        private int Log(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(40);
            return Index;
        }

        private int Exp(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(41);
            return Index;
        }

        private int Sqr(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(42);
            return Index;
        }

        private int Tan(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(43);
            return Index;
        }

        private int Atan(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(44);
            return Index;
        }

        private int Asin(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(45);
            return Index;
        }

        private int Acos(int Index, IList<string> Temp)
        {
            IsoNs.CodeOut.Add(46);
            return Index;
        }

        #endregion

        #region Conversione Binario

        /// <summary>
        /// Encodes a list of items in order. Each item must be found in Tabe. The matching
        /// TabellaAscii entry's Jump receives the current position and the list and returns the
        /// position to continue from, after which the loop's increment moves on. An unknown item
        /// records ILLEGAL ITEM with that item and stops, leaving the bytes of earlier items in
        /// place. An empty list emits nothing.
        /// </summary>
        public void ConvertBinario(IList<string> Temp)
        {
            int MyIndex;

            for(int Cnt = 0; Cnt < Temp.Count; Cnt++)
            {
                MyIndex = GetIndexAscii(Temp[Cnt]);
                if (MyIndex==-1)
                {

                    IsoNs.AddError(Nlinea, "ILLEGAL ITEM", Temp[Cnt]);
                    return;
                }
                Cnt = TabellaAscii[MyIndex].Jump(Cnt, Temp);
            }
        }

        #endregion


        

        #region Commandi Asse

        /// <summary>
        /// Passes 28 to ReadAsse and sets IsMoveAxis, so the block later receives byte 1 from
        /// EndOfBlock or CodeG88. ReadY and ReadZ do the same with 29 and 30.
        /// </summary>
        private void ReadX()
        {
            ReadAsse(28);
            IsMoveAxis = true;
        }

        /// <summary>
        /// The d variants put 193 in front of the plain axis read; the rest of the output is
        /// identical.
        /// </summary>
        private void ReadXd()
        {
            IsoNs.CodeOut.Add(193);
            ReadX();
        }



        private void ReadY()
        {
            ReadAsse(29);
            IsMoveAxis = true;
        }

        private void ReadYd()
        {
            IsoNs.CodeOut.Add(193);
            ReadY();
        }

        private void ReadZ()
        {
            ReadAsse(30);
            IsMoveAxis = true;
        }

        private void ReadZd()
        {
            IsoNs.CodeOut.Add(193);
            ReadZ();
        }

        /// <summary>
        /// Scans all of NomeAssi without stopping, so when a name appears twice the last position
        /// wins. An unconfigured axis records an error naming the current token and emits nothing.
        /// Otherwise the ReadAsse(Code) output comes first, followed by the axis position as a
        /// byte; with A at position 3, SetOa ends with byte 3.
        /// </summary>
        private void SetOr(byte Code, string Asse)
        {
            int RData=-1 ;
            for (int Cnt = 0; Cnt < IsoNs.NomeAssi.Length; Cnt++)
            {
                if (IsoNs.NomeAssi[Cnt] == Asse) RData = Cnt;
            }

            if (RData < 0)
            {
                IsoNs.AddError(Nlinea, "AXIS NOT CONFIGURED", Tokens[Index].ToString());
            }
            else
            {
                ReadAsse(Code);
                IsoNs.CodeOut.Add((byte)RData);
            }
        }

        /// <summary>
        /// The SetO methods differ only in the axis name; all of them use code 55.
        /// </summary>
        private void SetOx()
        {
            SetOr(55,"X");
        }

        private void SetOy()
        {
            SetOr(55, "Y");
        }

        private void SetOz()
        {
            SetOr(55, "Z");
        }

        private void SetOa()
        {
            SetOr(55, "A");
        }

        private void SetOb()
        {
            SetOr(55, "B");
        }

        #endregion
    }
}
