/*
 * Compiles the token stream into bytecode appended to IsoNs.CodeOut. Decode drives the pass: for
 * each token it looks up the instruction with CercaIstr and calls that entry's Jump handler. The
 * handlers read their operands by advancing the shared Index over Tokens and write opcode bytes.
 * They report problems through IsoNs.AddError with the current Nlinea, usually consuming the rest
 * of the block with ReadEsprEob so compilation resumes at the next block. Tokens come either from
 * memory or from "_tokens.tmp" in chunks that end on "EOB". AllocMpredef adds the bodies of the
 * predefined M functions, and for block compiles it caches them in IsoNs.
 */
namespace Compiler.Code
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    partial class Parser
    {
        #region Funzioni private

        /// <summary>
        /// Appends the token bodies of the predefined M functions whose addresses are set in IsoNs.
        /// It also fills the matching NomeM* names as "FUNZ_M_" plus the address, so address 30
        /// gives "FUNZ_M_30". When block compile is active, the first call generates these tokens
        /// and caches them in IsoNs together with the names, Minserite and InsertEop. Later calls
        /// replay that cache instead of calling AddM_Predef again.
        /// </summary>
        private void AllocMpredef()
        {
            // Runs only for a main compile: it returns while an M or HM function body is being
            // compiled (FuncM or FuncHM zero or above) and for any compile from import.
            if (!(IsoNs.FuncM < 0 && IsoNs.FuncHM < 0) || IsoNs._CompileFromImport)
                return;

            // Replay path; TokensBlock is only non-empty after an earlier call in block compile
            // mode filled it in the branch at the end of this method.
            if (IsoNs.CompileBlockActive && IsoNs.TokensBlock.Count > 0)
            {
                //Carico Event di blocco inseriti nel codice
                for (int i = 0; i < IsoNs.TokensBlock.Count; i++)
                    Tokens.Add(IsoNs.TokensBlock[i]);

                // Minserite is copied whole from the cache and appended after any entries the
                // parser already holds.
                for (int i = 0; i < IsoNs.Minserite.Count; i++)
                    Minserite.Add(IsoNs.Minserite[i]);

                NomeMstop = IsoNs.NomeMstop;
                NomeMstartProgram = IsoNs.NomeMstartProgram;
                NomeMendProgram = IsoNs.NomeMendProgram;
                NomeMgoBlock = IsoNs.NomeMgoBlock;
                NomeMgoRetrace = IsoNs.NomeMgoRetrace;
                NomeMerror = IsoNs.NomeMerror;
                NomeMpause = IsoNs.NomeMpause;
                NomeMgoPause = IsoNs.NomeMgoPause;

                NomeMtime = IsoNs.NomeMtime;
                NomeMDI = IsoNs.NomeMDI;
                NomeMDO = IsoNs.NomeMDO;
                NomeM50003 = IsoNs.NomeM50003;
                NomeM50004 = IsoNs.NomeM50004;

                // InsertEop travels with the cache so the choice of end opcode in Decode matches
                // the run that built these tokens.
                InsertEop = IsoNs.InsertEop;
            }
            else
            {
                // Marks where the token list ended before any AddM_Predef call, so the cache below
                // takes only the tokens appended from here on.
                int NInserite = Tokens.Count;

                // For this M and the next seven, the name is assigned before AddM_Predef runs, so
                // it stays set even when the call returns false and the address is reset.
                if (IsoNs.AddrMstop != -1)
                {
                    NomeMstop = "FUNZ_M_" + IsoNs.AddrMstop.ToString();
                    // A false result resets the address to -1, which the rest of the compile
                    // treats as "not configured", including the later checks in this method.
                    if (!AddM_Predef(IsoNs.AddrMstop, "STOP_ALL_PROCESS", "", false))
                        IsoNs.AddrMstop = -1;
                }

                if (IsoNs.AddrMstartProgram != -1)
                {
                    NomeMstartProgram = "FUNZ_M_" + IsoNs.AddrMstartProgram.ToString();
                    if (!AddM_Predef(IsoNs.AddrMstartProgram, "RETURN", "", true))
                        IsoNs.AddrMstartProgram = -1;
                }

                if (IsoNs.AddrMendProgram != -1)
                {
                    NomeMendProgram = "FUNZ_M_" + IsoNs.AddrMendProgram.ToString();
                    if (!AddM_Predef(IsoNs.AddrMendProgram, "RETURN", "", true))
                        IsoNs.AddrMendProgram = -1;
                }

                if (IsoNs.AddrMgoBlock != -1)
                {
                    NomeMgoBlock = "FUNZ_M_" + IsoNs.AddrMgoBlock.ToString();
                    if (!AddM_Predef(IsoNs.AddrMgoBlock, "RETURN", "RESTORE_PROCESS", true))
                        IsoNs.AddrMgoBlock = -1;
                }

                if (IsoNs.AddrMgoRetrace != -1)
                {
                    NomeMgoRetrace = "FUNZ_M_" + IsoNs.AddrMgoRetrace.ToString();
                    if (!AddM_Predef(IsoNs.AddrMgoRetrace, "RETURN", "RESTORE_PROCESS", true))
                        IsoNs.AddrMgoRetrace = -1;
                }
                if (IsoNs.AddrMerror != -1)
                {
                    NomeMerror = "FUNZ_M_" + IsoNs.AddrMerror.ToString();
                    if (!AddM_Predef(IsoNs.AddrMerror, "STOP_ALL_PROCESS", "", false))
                        IsoNs.AddrMerror = -1;
                }

                if (IsoNs.AddrMpause != -1)
                {
                    NomeMpause = "FUNZ_M_" + IsoNs.AddrMpause.ToString();
                    if (!AddM_Predef(IsoNs.AddrMpause, "RETURN", "FORCE_PAUSE", true))
                        IsoNs.AddrMpause = -1;
                }

                if (IsoNs.AddrMgoPause != -1)
                {
                    NomeMgoPause = "FUNZ_M_" + IsoNs.AddrMgoPause.ToString();
                    if (!AddM_Predef(IsoNs.AddrMgoPause, "RETURN", "RESTORE_PROCESS", true))
                        IsoNs.AddrMgoPause = -1;

                }

                //M di pausa di sistema
                if (IsoNs.AddrMTime != -1)
                {
                    // Here the name is assigned only after AddM_Predef succeeds, so a failed
                    // registration leaves NomeMtime as it was; the digital-input M below follows
                    // the same order.
                    if (!AddM_Predef(IsoNs.AddrMTime, "RETURN", "", false))
                        IsoNs.AddrMTime = -1;
                    else
                        NomeMtime = "FUNZ_M_" + IsoNs.AddrMTime.ToString();
                }

                if (IsoNs.AddrMInterruptDI != -1)
                {
                    if (!AddM_Predef(IsoNs.AddrMInterruptDI, "RETURN", "", false))
                        IsoNs.AddrMInterruptDI = -1;
                    else
                        NomeMDI = "FUNZ_M_" + IsoNs.AddrMInterruptDI.ToString();
                }

                if (IsoNs.AddrMInterruptDO != -1)
                {
                    // The name is set before the call and set again to the same value on success,
                    // so after this block it holds "FUNZ_M_" plus the address whichever way the
                    // call goes.
                    NomeMDO = "FUNZ_M_" + IsoNs.AddrMInterruptDO.ToString();

                    if (!AddM_Predef(IsoNs.AddrMInterruptDO, "RETURN", "", false))
                        IsoNs.AddrMInterruptDO = -1;
                    else
                        NomeMDO = "FUNZ_M_" + IsoNs.AddrMInterruptDO.ToString();
                }

                if (IsoNs.AddrM50003 != -1)
                {
                    NomeM50003 = "FUNZ_M_" + IsoNs.AddrM50003.ToString();

                    if (!AddM_Predef(IsoNs.AddrM50003, "RETURN", "", true))
                        IsoNs.AddrM50003 = -1;
                    else
                        NomeM50003 = "FUNZ_M_" + IsoNs.AddrM50003.ToString();
                }

                if (IsoNs.AddrM50004 != -1)
                {
                    NomeM50004 = "FUNZ_M_" + IsoNs.AddrM50004.ToString();

                    if (!AddM_Predef(IsoNs.AddrM50004, "RETURN", "", true))
                        IsoNs.AddrM50004 = -1;
                    else
                        NomeM50004 = "FUNZ_M_" + IsoNs.AddrM50004.ToString();
                }
                // Fills the cache that the replay branch above reads on later calls while block
                // compile stays active.
                if (IsoNs.CompileBlockActive)
                {
                    // Only tokens from NInserite onward are cached, the ones this call appended,
                    // so the program's own tokens stay out of the cache.
                    for (int i = NInserite; i < Tokens.Count; i++)
                        IsoNs.TokensBlock.Add(Tokens[i]);

                    // Unlike the tokens, all of Minserite is appended to the cache, not only the
                    // entries added during this call.
                    for (int i = 0; i < Minserite.Count; i++)
                        IsoNs.Minserite.Add(Minserite[i]);

                    IsoNs.NomeMstop = NomeMstop;
                    IsoNs.NomeMstartProgram = NomeMstartProgram;
                    IsoNs.NomeMendProgram = NomeMendProgram;
                    IsoNs.NomeMgoBlock = NomeMgoBlock;
                    IsoNs.NomeMgoRetrace = NomeMgoRetrace;
                    IsoNs.NomeMerror = NomeMerror;
                    IsoNs.NomeMpause = NomeMpause;
                    IsoNs.NomeMgoPause = NomeMgoPause;
                    IsoNs.InsertEop = InsertEop;

                    IsoNs.NomeMtime = NomeMtime;
                    IsoNs.NomeMDI = NomeMDI;
                    IsoNs.NomeMDO = NomeMDO;
                    IsoNs.NomeM50003 = NomeM50003;
                    IsoNs.NomeM50004 = NomeM50004;
                }
            }
        }

        /// <summary>
        /// Replaces Tokens with the next chunk of lines from LoadFileTemp, one token per line. Once
        /// more than MAXTOKENS lines have been read, the chunk ends at the next "EOB" line, so no
        /// block is split across chunks. That case returns false with the reader left open for the
        /// next call. True means the stream ended and the reader was closed, so this chunk is the
        /// last one.
        /// </summary>
        private bool LoadTokens()
        {
            int i = 0;

            Tokens.Clear();

            while (!LoadFileTemp.EndOfStream)
            {
                String s = LoadFileTemp.ReadLine();
                Tokens.Add(s);
                // EventCount is compared before it is incremented, so starting from 0 the first
                // progress step comes on line TotalBlock+1. The counter is then overwritten with
                // 0, giving one step every TotalBlock+1 lines.
                if (EventCount++ == TotalBlock)
                {
                    EventCount = 0;
                    IsoNs.SetPercento();
                }
                i++;
                // The EOB check is reached only after the MAXTOKENS threshold, so an "EOB" earlier
                // in the chunk does not end it.
                if (i > MAXTOKENS)
                    if (s == "EOB")
                        return false;
            }
            LoadFileTemp.Close();
            return true;
        }

        /// <summary>
        /// Moves the tokens queued in TokensAdd to the end of Tokens and empties the queue. The
        /// decode loops reread Tokens.Count on each pass, so appended tokens are compiled in the
        /// same pass.
        /// </summary>
        private void AllocMInsert()
        {
            if (TokensAdd.Count == 0)
                return;

            for (int i=0;i<TokensAdd.Count;i++)
                Tokens.Add(TokensAdd[i]);
            TokensAdd.Clear();
        }

        /// <summary>
        /// Ends a skipped conditional region. While _IsSwitch is true, Decode calls this for each
        /// token and skips it, so the ENDIFDEF or ELSEDEF token that clears the flag is itself
        /// skipped as well.
        /// </summary>
        private void _TestEndSwitch()
        {
            if (Tokens[Index].ToString() == "ENDIFDEF" ||
                Tokens[Index].ToString() == "ELSEDEF")
                _IsSwitch = false;
        }

        /// <summary>
        /// Runs one full compile pass. It resets per-run state, prepares predefined variables and M
        /// functions, and optionally writes a line marker. It then compiles either the in-memory
        /// list or the temp file chunk by chunk, and finally writes the pending motion and end
        /// opcodes.
        /// </summary>
        private void Decode()
        {
            _IsSwitch = false;
            // In memory mode an empty list returns with nothing written. Otherwise a final "EOB"
            // is guaranteed, so the last block is terminated like every other block.
            if (!IsoNs.UseFileTokens)
            {
                if (Tokens.Count == 0)
                    return;

                if (Tokens[Tokens.Count - 1].ToString() != "EOB")
                    Tokens.Add("EOB");
            }
            
            // Progress and error-limit state are reset here so a previous pass does not carry over
            // into this one.
            EventCount = 0;
            IsoNs.IsMaxError = false;

            // A fresh queue for tokens that instructions add during compile; in file mode
            // AllocMInsert drains it into the last chunk.
            TokensAdd = new List<Object>();

            //Alloco le variabili predefinite
            AllocPredefVar();
            // In file mode the predefined M bodies are appended to the last chunk inside the loop
            // below instead of here.
            if (!IsoNs.UseFileTokens)
                AllocMpredef();

            //Se indicato nella alloco linea
            if (IsoNs.InsertNlinea)
            {
                // The line marker is opcode 59 followed by the line number as a 32-bit value;
                // Nlinea is incremented after it is written.
                IsoNs.CodeOut.Add(59); //Codice linea
                AddInt32(Nlinea++);
            }

            // Pos holds the Istr slot of the current instruction; c0 holds the Index at the last
            // progress update.
            int Pos = -1;
            int c0 = 0;

            #region Compilazione da Ram
            if (!IsoNs.UseFileTokens)
            {
                // Tokens.Count is reread on every pass, so the M bodies AllocMpredef appended
                // after the final EOB are compiled in this same loop. Handlers such as GetWriteVar
                // move Index over the operands they read, and the loop's increment then steps to
                // the following token.
                for (Index = 0; Index < Tokens.Count; Index++)
                {
                    if (_IsSwitch)
                    {
                        _TestEndSwitch();
                        continue;
                    }

                    // CercaIstr returns -1 for a token that names no instruction. In that case the
                    // error is recorded and the rest of the block is consumed, so compilation
                    // picks up at the next block.
                    Pos = CercaIstr();
                    if (Pos == -1)
                    {
                        //Se il token non corrisponde a istruzioni
                        IsoNs.AddError(Nlinea, "ILLEGAL INSTRUCTION", Tokens[Index].ToString());
                        ReadEsprEob();
                        continue;
                    }

                    // Calls the handler stored for this instruction, which reads its operands from
                    // Tokens and writes its bytecode.
                    Istr[Pos].Jump();

                    // Once IsoNs flags that the error limit was reached, the pass stops with one
                    // more error, but the motion and end opcodes below are still written.
                    if (IsoNs.IsMaxError)
                    {
                        IsoNs.AddError(Nlinea, "MANY ERRORS TO CONTINUE", "");
                        break;
                    }

                    // Progress counts the tokens consumed since the last update. For example, with
                    // TotalBlock 100, EventCount 95 and Index moving from 40 to 50, the count
                    // reaches 105; 5 is kept and one progress step is reported.
                    EventCount += Index - c0;
                    c0 = Index;

                    if (EventCount >= TotalBlock)
                    {
                        EventCount -= TotalBlock;
                        IsoNs.SetPercento();
                    }
                }
            }
            #endregion
            #region Compilazione da file
            else
            {
                // File mode reads the token file chunk by chunk; LoadTokens closes this reader
                // when it returns the last chunk.
                LoadFileTemp = new StreamReader("_tokens.tmp");
                while (true)
                {
                    // ff is true only for the final chunk, the one that reached the end of the
                    // file.
                    bool ff = LoadTokens();
                    if (ff)
                    {
                        // Queued tokens and the predefined M bodies are appended only to the last
                        // chunk, after the program's final EOB.
                        AllocMInsert();
                        AllocMpredef();
                    }
                    {
                        // This block runs for every chunk, not only the last. Index restarts at 0
                        // because Tokens now holds only the current chunk.
                        for (Index = 0; Index < Tokens.Count; Index++)
                        {
                            if (_IsSwitch)
                            {
                                _TestEndSwitch();
                                continue;
                            }
                            Pos = CercaIstr();
                            if (Pos == -1)
                            {
                                //Se il token non corrisponde a istruzioni
                                IsoNs.AddError(Nlinea, "ILLEGAL INSTRUCTION" + Tokens[Index].ToString(), Tokens[Index].ToString());
                                ReadEsprEob();
                                continue;
                            }

                            Istr[Pos].Jump();
                            // In the last chunk, tokens an instruction has queued in TokensAdd are
                            // appended right after its handler runs, so the same loop reaches and
                            // compiles them.
                            if (ff) AllocMInsert(); //le M/HM chiamate nell'ultimo blocco di token

                            if (IsoNs.IsMaxError)
                            {
                                IsoNs.AddError(Nlinea, "MANY ERRORS TO CONTINUE", "");
                                // This break leaves only the chunk loop; the outer loop still
                                // loads and compiles further chunks until it reaches the last one.
                                break;
                            }
                        }
                    }
                    if (ff)
                        break;
                }
            }
            #endregion

            // A pending axis-move flag causes opcode 1 to be written and the flag cleared; a
            // pending positioning flag does the same with opcode 200. Both are written before any
            // end opcode.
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
            // Unless InsertEop is set, a main program (StartAddr 0) ends with END_PROGRAM and an
            // import (StartAddr above 0) with END_IMPORT. A negative StartAddr gets neither.
            if (!InsertEop)
                if (IsoNs.StartAddr == 0)
                    IsoNs.CodeOut.Add(END_PROGRAM); //Fine programma
            if (IsoNs.StartAddr > 0 && !InsertEop)
                IsoNs.CodeOut.Add(END_IMPORT);

            // Tokens are kept when an M or HM function body is being compiled, the same
            // FuncM/FuncHM test AllocMpredef uses to return early.
            if (IsoNs.FuncM < 0 && IsoNs.FuncHM < 0)
                Tokens.Clear();
        }

        /// <summary>
        /// Scans the first NISTR entries of Istr in order and returns the index of the first Code
        /// equal to the current token, or -1 when none matches.
        /// </summary>
        private int CercaIstr()
        {
            for (int i = 0; i < NISTR; i++)
            {
                if (Tokens[Index].Equals(Istr[i].Code))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Scans the first NUMG entries of CodeG for a matching numeric code; it returns the first
        /// match's index, or -1.
        /// </summary>
        private int CercaCodeG(int Val)
        {
            for (int i = 0; i < NUMG; i++)
            {
                if (Val == CodeG[i].Code)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// GetVar and WriteVar share GetWriteVar and differ only in the opcode written, 145 or 146.
        /// </summary>
        private void GetVar()
        {
            GetWriteVar(145);
        }

        private void WriteVar()
        {
            GetWriteVar(146);
        }

        /// <summary>
        /// Reads the rest of the block as a file name: either one token, or three tokens with "."
        /// in the middle, joined without spaces. For example, "PROG", ".", "CNC" gives "PROG.CNC".
        /// Two tokens, more than three, or a middle token other than "." add an error and return
        /// "". Callers treat "" as failure and write nothing. An empty expression also yields "",
        /// but with no error added.
        /// </summary>
        private string GetNomeFile()
        {
            string S = "";
            string[] Exp = ReadEsprEob();
            if (Exp == null)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return "";
            }

            if (Exp.Length == 3)
            {
                if (Exp[1] != ".")
                {
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                    return "";
                }
            }
            else if (Exp.Length > 1)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return "";
            }

            for (int i = 0; i < Exp.Length; i++)
                S += Exp[i];
            return S;
        }

        private void FileExists()
        {
            string s1;
            IList<string> R = new List<string>();
            byte[] Byt = new byte[2];

            string sT;
            string CodeVar;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            s1 = Tokens[Index].ToString();
            if (s1 != "$")
            {
                IsoNs.AddError(Nlinea, "VARIABLE FORMAT ERROR", s1);
                ReadEsprEob();
                return;
            }

            Index++;
            s1 = Tokens[Index].ToString();
            if (IsNumeric(s1))
            {
                IsoNs.AddError(Nlinea, "THE VARIABLE CAN NOT BE A NUMBER", s1);
                ReadEsprEob();
                return;
            }

            try
            {
                // AllocVar reports problems by throwing. The message carries the error text and an
                // optional detail separated by '#', so "X#Y" becomes message X with detail Y, and
                // a message without '#' has no detail.
                ParseFunz.AllocVar(s1, out sT, out CodeVar);
            }
            catch (Exception ee)
            {
                string[] Err = ee.Message.Split('#');
                if (Err.Length == 2)
                    IsoNs.AddError(Nlinea, Err[0], Err[1]);
                else
                    IsoNs.AddError(Nlinea, Err[0], "");
                ReadEsprEob();
                return;
            }
            if (sT != "@0")
            {
                IsoNs.AddError(Nlinea, "VARIABLE TYPE NOT CORRECT", s1);
                ReadEsprEob();
                return;
            }

            // Steps past the variable name so GetNomeFile starts reading at the file name.
            Index++;
            string NomeFile = GetNomeFile();
            if (NomeFile == "")
                return;

            IsoNs.CodeOut.Add(148);
            R.Add(sT);
            R.Add(CodeVar);
            ConvertBinario(R);

            // Each character is cast to byte, keeping its low 8 bits, and a zero byte closes the
            // name.
            for (int i = 0; i < NomeFile.Length; i++)
                IsoNs.CodeOut.Add((byte)NomeFile[i]);
            IsoNs.CodeOut.Add((byte)'\0');
        }

        /// <summary>
        /// Applies the same "$" name checks as FileExists, but writes only opcode 153 and the
        /// variable's type and code, with no file name.
        /// </summary>
        private void CountVar()
        {
            string s1;
            IList<string> R = new List<string>();
            byte[] Byt = new byte[2];

            string sT;
            string CodeVar;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            s1 = Tokens[Index].ToString();
            if (s1 != "$")
            {
                IsoNs.AddError(Nlinea, "VARIABLE FORMAT ERROR", s1);
                ReadEsprEob();
                return;
            }

            Index++;
            s1 = Tokens[Index].ToString();
            if (IsNumeric(s1))
            {
                IsoNs.AddError(Nlinea, "THE VARIABLE CAN NOT BE A NUMBER", s1);
                ReadEsprEob();
                return;
            }

            try
            {
                ParseFunz.AllocVar(s1, out sT, out CodeVar);
            }
            catch (Exception ee)
            {
                string[] Err = ee.Message.Split('#');
                if (Err.Length == 2)
                    IsoNs.AddError(Nlinea, Err[0], Err[1]);
                else
                    IsoNs.AddError(Nlinea, Err[0], "");
                ReadEsprEob();
                return;
            }
            if (sT != "@0")
            {
                IsoNs.AddError(Nlinea, "VARIABLE TYPE NOT CORRECT", s1);
                ReadEsprEob();
                return;
            }

            IsoNs.CodeOut.Add(153);
            R.Add(sT);
            R.Add(CodeVar);
            ConvertBinario(R);
        }

        /// <summary>
        /// Sets one predefined M address from a compiler option; int.Parse throws on a value that
        /// is not an integer. A negative value stores the address but adds no name or body. Zero or
        /// above sets the name and registers the body with the same arguments AllocMpredef uses,
        /// without checking the AddM_Predef result. Only these eight option names are recognised;
        /// any other name adds an ILLEGAL OPTION error.
        /// </summary>
        private void SetOptCompiler(string Opt, string Value)
        {
            switch (Opt)
            {
                case "MSTOP":
                    IsoNs.AddrMstop = int.Parse(Value);
                    if (IsoNs.AddrMstop >= 0)
                    {
                        NomeMstop = "FUNZ_M_" + IsoNs.AddrMstop.ToString();
                        AddM_Predef(IsoNs.AddrMstop, "STOP_ALL_PROCESS", "", false);
                    }
                    break;
                case "MSTART":
                    IsoNs.AddrMstartProgram = int.Parse(Value);
                    if (IsoNs.AddrMstartProgram >= 0)
                    {
                        NomeMstartProgram= "FUNZ_M_" + IsoNs.AddrMstartProgram.ToString();
                        AddM_Predef(IsoNs.AddrMstartProgram, "RETURN", "", true);
                    }
                    break;
                case "MEND":
                    IsoNs.AddrMendProgram = int.Parse(Value);
                    if (IsoNs.AddrMendProgram >= 0)
                    {
                        NomeMendProgram = "FUNZ_M_" + IsoNs.AddrMendProgram.ToString();
                        AddM_Predef(IsoNs.AddrMendProgram, "RETURN", "", true);
                    }
                    break;
                case "MGOBLOCK":
                    IsoNs.AddrMgoBlock = int.Parse(Value);
                    if (IsoNs.AddrMgoBlock >= 0)
                    {
                        NomeMgoBlock= "FUNZ_M_" + IsoNs.AddrMgoBlock.ToString();
                        AddM_Predef(IsoNs.AddrMgoBlock, "RETURN", "RESTORE_PROCESS", true);
                    }
                    break;
                case "MGORETRACE":
                    IsoNs.AddrMgoRetrace = int.Parse(Value);
                    if (IsoNs.AddrMgoRetrace >= 0)
                    {
                        NomeMgoRetrace = "FUNZ_M_" + IsoNs.AddrMgoRetrace.ToString();
                        AddM_Predef(IsoNs.AddrMgoRetrace, "RETURN", "RESTORE_PROCESS", true);
                    }
                    break;
                case "MERROR":
                    IsoNs.AddrMerror = int.Parse(Value);
                    if (IsoNs.AddrMerror >= 0)
                    {
                        NomeMerror = "FUNZ_M_" + IsoNs.AddrMerror.ToString();
                        AddM_Predef(IsoNs.AddrMerror, "STOP_ALL_PROCESS", "", false);
                    }
                    break;
                case "MPAUSE":
                    IsoNs.AddrMpause = int.Parse(Value);
                    if (IsoNs.AddrMpause >= 0)
                    {
                        NomeMpause = "FUNZ_M_" + IsoNs.AddrMpause.ToString();
                        AddM_Predef(IsoNs.AddrMpause, "RETURN", "FORCE_PAUSE", true);
                    }
                    break;
                case "MGOPAUSE":
                    IsoNs.AddrMgoPause = int.Parse(Value);
                    if (IsoNs.AddrMgoPause >= 0)
                    {
                        NomeMgoPause = "FUNZ_M_" + IsoNs.AddrMgoPause.ToString();
                        AddM_Predef(IsoNs.AddrMgoPause, "RETURN", "RESTORE_PROCESS", true);
                    }
                    break;
                default:
                    IsoNs.AddError(Nlinea, "ILLEGAL OPTION " + Opt, "");
                    break;
            }

        }

        /// <summary>
        /// Expects an option name token, then the value as the rest of the block. The value tokens
        /// are joined into one string before the numeric check, so a value split over several
        /// tokens is tested as a whole. It is then passed to SetOptCompiler.
        /// </summary>
        private void OptCompiler()
        {
            string sT;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            sT = Tokens[Index].ToString();
            if (IsNumeric(sT))
            {
                IsoNs.AddError(Nlinea, "THE VARIABLE CAN NOT BE A NUMBER", sT);
                ReadEsprEob();
                return;
            }

            // Moves from the option name to the first token of the value.
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            string[] Exp = ReadEsprEob();
            if (Exp == null)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            string S = "";
            
            for (int i = 0; i < Exp.Length; i++)
                S += Exp[i];

            if (!IsNumeric(S))
            {
                IsoNs.AddError(Nlinea, "THE VARIABLE CAN NOT BE A NUMBER", sT);
                ReadEsprEob();
                return;
            }

            SetOptCompiler(sT, S);
        }

        private void GetWriteVar(byte CodeFun)
        {
            string s1;
            IList<string> R = new List<string>();
            byte[] Byt = new byte[2];

            string sT;
            string CodeVar;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            s1 = Tokens[Index].ToString();
            if (s1 != "$")
            {
                IsoNs.AddError(Nlinea, "VARIABLE FORMAT ERROR", s1);
                ReadEsprEob();
                return;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING VARIABLE NAME", "");
                return;
            }

            s1 = Tokens[Index].ToString();
            if (IsNumeric(s1))
            {
                IsoNs.AddError(Nlinea, "THE VARIABLE CAN NOT BE A NUMBER", s1);
                ReadEsprEob();
                return;
            }

            try
            {
                ParseFunz.AllocVar(s1, out sT, out CodeVar);
            }
            catch (Exception ee)
            {
                string[] Err = ee.Message.Split('#');
                if (Err.Length == 2)
                    IsoNs.AddError(Nlinea, Err[0], Err[1]);
                else
                    IsoNs.AddError(Nlinea, Err[0], "");
                ReadEsprEob();
                return;
            }
            if (sT != "@0")
            {
                IsoNs.AddError(Nlinea, "VARIABLE TYPE NOT CORRECT", s1);
                ReadEsprEob();
                return;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }

            string[] Exp = ReadEsprEob();
            
            try
            {
                ParseFunz.ReadFunction(Exp);
                R = ParseFunz.Pcode;
            }
            catch (Exception e)
            {
                // Before reporting an expression error, the last entry of ParseFunz.Variabili is
                // removed.
                ParseFunz.Variabili.RemoveAt(ParseFunz.Variabili.Count - 1);
                string[] Err = e.Message.Split('#');
                if (Err.Length == 2)
                    IsoNs.AddError(Nlinea, Err[0], Err[1]);
                else
                    IsoNs.AddError(Nlinea, Err[0], "");
                return;
            }

            // R is reused. It is cleared after the expression code is written so that it then
            // holds only the type and code pair of the variable.
            ConvertBinario(R);
            R.Clear();
            IsoNs.CodeOut.Add(CodeFun);
            R.Add(sT);
            R.Add(CodeVar);
            ConvertBinario(R);
        }

        private void AddVar()
        {
            AddRemoveVar(149);
        }

        private void RemoveVar()
        {
            AddRemoveVar(150);
        }

        private void ClearVar()
        {
            IsoNs.CodeOut.Add(151);
        }

        private void DimVar()
        {
            AddRemoveVar(152);
        }

        /// <summary>
        /// Compiles the rest of the block as one expression and writes its code followed by
        /// CodeFun: 149 for add, 150 for remove, 152 for dim. ClearVar instead writes 151 alone,
        /// with no operand.
        /// </summary>
        private void AddRemoveVar(byte CodeFun)
        {
            string[] Exp;
            IList<string> R = new List<string>();
            byte[] Byt = new byte[2];

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "MISSING EXPRESSION", "");
                return;
            }
            
            Exp = ReadEsprEob();
            
            try
            {
                ParseFunz.ReadFunction(Exp);
                R = ParseFunz.Pcode;
            }
            catch (Exception e)
            {
                string[] Err = e.Message.Split('#');
                if (Err.Length == 2)
                    IsoNs.AddError(Nlinea, Err[0], Err[1]);
                else
                    IsoNs.AddError(Nlinea, Err[0], "");
                return;
            }

            ConvertBinario(R);
            IsoNs.CodeOut.Add(CodeFun);
        }

        private void LoadVar()
        {
            LoadSaveVar(144);
        }

        private void SaveVar()
        {
            LoadSaveVar(147);
        }

        /// <summary>
        /// Writes opcode 144 (load) or 147 (save), then the file name one byte per character with a
        /// closing zero. Nothing is written when GetNomeFile returns "".
        /// </summary>
        private void LoadSaveVar(byte CodeFun)
        {
            IList<string> R = new List<string>();

            Index++;
            string NomeFile = GetNomeFile();
            if (NomeFile == "")
                return;
            
            IsoNs.CodeOut.Add(CodeFun);
            
            for (int i = 0; i < NomeFile.Length; i++)
                IsoNs.CodeOut.Add((byte)NomeFile[i]);
            IsoNs.CodeOut.Add((byte)'\0');
        }

        /// <summary>
        /// Takes a list of variables given as "$" name pairs. For each pair of entries in
        /// ParseFunz.Pcode, it writes opcode 47 followed by that pair. For example, "$", "A", "$",
        /// "B" produces two records, each starting with 47.
        /// </summary>
        private void FuncGet()
        {
            string[] Exp;
            IList<string> R = new List<string>();

            Index++;
            Exp = ReadEsprEob();
            if (Exp == null)
            {
                IsoNs.AddError(Nlinea, "GET - PARAMETERS ERROR", "");
                return;
            }

            try
            {
                // Checks that every even position holds "$". Building the error text reads Exp[i +
                // 1], which on an odd-length list can run past the end; the outer catch turns that
                // into the ONLY VARIABLES error.
                for (int i = 0; i < Exp.Length; i += 2)
                {
                    if (Exp[i] != "$")
                    {
                        IsoNs.AddError(Nlinea, "VARIABLE TYPE NOT CORRECT", Exp[i] + Exp[i + 1]);
                        return;
                    }
                }

                try
                {
                    ParseFunz.ReadFunction(Exp);

                    // Each two-entry slice of Pcode is converted on its own, and R is cleared
                    // after each, so every 47 is followed by exactly one pair.
                    for (int i = 0; i < ParseFunz.Pcode.Count; i += 2)
                    {
                        IsoNs.CodeOut.Add(47);
                        R.Add(ParseFunz.Pcode[i]);
                        R.Add(ParseFunz.Pcode[i + 1]);
                        ConvertBinario(R);
                        R.Clear();
                    }
                }
                catch (Exception e)
                {
                    string[] Err = e.Message.Split('#');
                    if (Err.Length == 2)
                        IsoNs.AddError(Nlinea, Err[0], Err[1]);
                    else
                        IsoNs.AddError(Nlinea, Err[0], "");
                }
            }
            catch
            {
                IsoNs.AddError(Nlinea, "ONLY VARIABLES ARE ADMITTED FOR GET", "");
            }
        }

        /// <summary>
        /// Returns the position of Val in IsoNs.NomeAssi, by exact string match, or -1 when Val is
        /// not one of the axis names.
        /// </summary>
        private int CrParG70(string Val)
        {
            for (int i = 0; i < IsoNs.NomeAssi.Length; i++)
            {
                if (Val == IsoNs.NomeAssi[i])
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Expects "." then a function name. The name selects one Lib2String call, passing the
        /// operand list, two numbers and a sub-code as its last argument. Each name has its own
        /// sub-code from 1 to 17.
        /// </summary>
        private void IstrLib()
        {
            string[] Exp;
            
            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "LIB - PARAMETERS ERROR", "");
                return;
            }

            if (Tokens[Index].ToString() != ".")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Tokens[Index].ToString());
                return;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "LIB - PARAMETERS ERROR", "");
                return;
            }

            string S = Tokens[Index].ToString();
            
            Index++; //Si incrementa e si salta la parentesi
            
            try
            {
                switch (S)
                {
                    case "MESSAGE":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 2, 2, 1);
                        break;
                    case "SHOWFORM":
                        // SHOWFORM and CLOSEFORM take no operands, so they pass null instead of
                        // reading an expression.
                        Exp = null;
                        Index--; //lascia l'indice prima di EOB
                        Lib2String(Exp, 0, 0, 2);
                        break;
                    case "CLOSEFORM":
                        Exp = null;
                        Index--; //lascia l'indice prima di EOB
                        Lib2String(Exp, 0, 0, 7);
                        break;
                    case "HMESSAGE":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 1, 17);
                        break;
                    case "FORMPROP":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 1, 3);
                        break;
                    case "FORMTEXT":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 0, 1, 4);
                        break;
                    case "ADDLABEL":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 0, 1, 5);
                        break;
                    case "LABELPROP":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 2, 6);
                        break;
                    case "LABELTEXT":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 0, 2, 8);
                        break;
                    case "LABELPRINT":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 2, 9);
                        break;
                    case "ADDBUTTON":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 0, 1, 10);
                        break;
                    case "BUTTONPROP":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 2, 11);
                        break;
                    case "BUTTONTEXT":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 0, 2, 12);
                        break;
                    case "BUTTONPRINT":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 2, 13);
                        break;
                    case "ADDINPUT":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 0, 1, 14);
                        break;
                    case "INPUTPROP":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 2, 15);
                        break;
                    case "INPUTSETVALUE":
                        Exp = ReadEsprEob();
                        Lib2String(Exp, 1, 1, 16);
                        break;
                    // The token shown is the one after the function name, since Index was already
                    // advanced past it.
                    default:
                        IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Tokens[Index].ToString());
                        break;
                }
            }
            catch
            {
                // Any exception from reading the operands or from Lib2String is reported as a
                // generic parameters error.
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
        }

        /// <summary>
        /// Expects "." then a command name, then a controller number token, then the remaining
        /// operands read with ReadEsprEob. The name selects a helper by operand shape and a
        /// sub-code: 2 to 19, plus 22 for OFFSET. LOAD goes to RemoteLoad, which takes no sub-code.
        /// </summary>
        private void RemoteFunc()
        {
            string[] Exp;

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "REMOTE - PARAMETERS ERROR", "");
                return;
            }

            if (Tokens[Index].ToString() != ".")
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Tokens[Index].ToString());
                return;
            }

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "REMOTE - PARAMETERS ERROR", "");
                return;
            }

            string S = Tokens[Index].ToString();

            Index++;
            if (Index >= Tokens.Count)
            {
                IsoNs.AddError(Nlinea, "REMOTE - PARAMETERS ERROR", "");
                return;
            }
            string S1 = Tokens[Index].ToString();
            int Cn;

            try
            {
                // The controller number must be an integer token; int.Parse throws otherwise, and
                // that is reported as a numeric error.
                Cn = int.Parse(S1);
            }
            catch
            {
                IsoNs.AddError(Nlinea, "ONLY NUMERICAL VALUES ARE ADMITTED", "");
                return;
            }
            
            try
            {
                // A failure while reading the operands is reported as a parameters error, and no
                // helper is called.
                Exp = ReadEsprEob();
            }
            catch
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }
            switch (S)
            {
                case "LOAD":
                    RemoteLoad(Cn, Exp);
                    break;
                case "RUN":
                    Remote1Par(Cn, Exp, 2);
                    break;
                case "STOP":
                    Remote1Par(Cn, Exp, 3);
                    break;
                case "PAUSE":
                    Remote1Par(Cn, Exp, 4);
                    break;
                case "STATUS":
                    Remote2Par(Cn, Exp, 5);
                    break;
                case "MOVE":
                    Remote2Par(Cn, Exp, 6);
                    break;
                case "INFO":
                    Remote3Par(Cn, Exp, 7);
                    break;
                case "AXIS":
                    Remote4Par(Cn, Exp, 8);
                    break;
                case "GROUP":
                    Remote4Par(Cn, Exp, 9);
                    break;
                case "READISOVAR":
                    Remote3AddrPar(Cn, Exp, 10);
                    break;
                case "WRITEISOVAR":
                    Remote3AddrPar(Cn, Exp, 11);
                    break;
                case "READCNVAR":
                    Remote3AddrPar(Cn, Exp, 12);
                    break;
                case "WRITECNVAR":
                    Remote3AddrPar(Cn, Exp, 13);
                    break;
                case "READINPUT":
                    Remote3AddrPar(Cn, Exp, 14);
                    break;
                case "READOUT":
                    Remote3AddrPar(Cn, Exp, 15);
                    break;
                case "WRITEOUT":
                    Remote3AddrPar(Cn, Exp, 16);
                    break;
                case "READVARNAME":
                    RemoteRWName(Cn, Exp, 17);
                    break;
                case "WRITEVARNAME":
                    RemoteRWName(Cn, Exp, 18);
                    break;
                case "CMD":
                    Remote3Par(Cn, Exp, 19);
                    break;
                case "OFFSET":
                    Remote4Par(Cn, Exp, 22);
                    break;
                default:
                    IsoNs.AddError(Nlinea, "PARAMETERS ERROR", Tokens[Index].ToString());
                    return;
            }
        }

        /// <summary>
        /// Legge o scrive il nome di una variabile sul controllo numerico remoto
        /// </summary>
        private void RemoteRWName(int Cn, string[] Exp, byte CodeSub)
        {
            // Exactly four operands are required. Items 1 and 2 form the variable passed to
            // GetVar(string[]), item 3 is the name written as text, and item 0 is not read here.
            if (Exp.Length != 4)
            {
                IsoNs.AddError(Nlinea, "PARAMETERS ERROR", "");
                return;
            }

            string[] Exp1 = new string[2];
            Exp1[0] = Exp[1];
            Exp1[1] = Exp[2];

            // Record layout: CODE_REMOTE, the sub-code, the controller number as one byte, the
            // variable, then the name one byte per character with a closing zero.
            IsoNs.CodeOut.Add(Parser.CODE_REMOTE);
            IsoNs.CodeOut.Add(CodeSub);
            IsoNs.CodeOut.Add((byte)Cn);

            GetVar(Exp1);

            for (int i = 0; i < Exp[3].Length; i++)
                IsoNs.CodeOut.Add((byte)Exp[3][i]);
            IsoNs.CodeOut.Add((byte)'\0');
        }

        #endregion
    }
}
