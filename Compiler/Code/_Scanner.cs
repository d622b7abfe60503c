/*
 * Turns G-code-style program text into a flat token stream and hands each token to an Itokens
 * sink: MemResult appends it to the Scanner's list, and FileResult writes it as one line of
 * "_tokens.tmp". Two constructors scan the whole source at once, reading either a TextReader or a
 * string through CpFromMem. The path-based constructor only counts lines and reopens the file, and
 * repeated ScanBlock calls then tokenize it one chunk of lines at a time. Scan reads only through
 * the Peek/Read delegates, so it runs the same way for every source, and the read wrappers report
 * load progress to CodeIsoNs. Each newline becomes an "EOB" token and drives line counting and the
 * block countdown.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Compiler.Code {
		public class Scanner	{
				delegate int peek();
				delegate int read();

				/// <summary>
				/// Newlines left in the current block. -1 means there is no block limit, so Scan
				/// runs to the end of input. ScanBlock sets it and Scan decrements it on each
				/// newline.
				/// </summary>
				int NumScanBlock;
				Itokens result;
				internal TextWriter Ftokens;
				/// <summary>
				/// Only MemResult fills this list. When tokens go to a file it stays empty, so
				/// Tokens then returns an empty list.
				/// </summary>
				internal readonly IList<Object> m_result;
				TextReader input;
				peek Peek;
				read Read;
				CpFromMem CompFromMem;
				internal int Nlinea;
				internal CodeIsoNs IsoNs;
        /// <summary>
        /// Character reads between progress updates. ReadF and ReadBlock call SetPercento each time
        /// TotalRead reaches this value, then reset the counter.
        /// </summary>
        internal Int64 EventTokens;
				Int64 TotalTokens;
        /// <summary>
        /// Both result sinks increment this on every token added, so it counts tokens, not lines.
        /// </summary>
        internal int TotalBlock;
				internal TextReader Finput;
				internal int TotalRead;
        /// <summary>
        /// Characters that merge into multi-character operator tokens such as "&lt;=" or
        /// "&amp;&amp;".
        /// </summary>
        private string Logical = "<>&|=";
        /// <summary>
        /// Terminators for the word after '$' or '@'. FineVar1 is the same set without brackets and
        /// is used when the word starts with '['.
        /// </summary>
        private string FineVar = " <>&|+-*/!%^=~\n[]\t()";
        private string FineVar1 = " <>&|+-*/!%^=~\n\t()";
        /// <summary>
        /// Digits join an identifier only while this is true. It is set only after GOTO or GOSUB,
        /// so the label that follows stays whole, while "G01" splits into "G" and "01".
        /// </summary>
        private bool ParseNormal = false;
				
        /// <summary>
        /// Line number at the start of the latest Scan call, passed to CheckEventBlockLoad.
        /// </summary>
        int _NlinaStartBlock = 0;

        public Scanner(TextReader input, CodeIsoNs iso, Int64 Dim) {
						NumScanBlock = -1;
						IsoNs = iso;
						TotalTokens = Dim;
            TotalBlock = 0;
            // For example, Dim 10000 with NumEventForBlock 50 gives a progress update every 200
            // reads.
            EventTokens = TotalTokens / iso.NumEventForBlock;
						TotalRead = 0;
						Finput = input;
						m_result = new List<Object>();
						if (!IsoNs.UseFileTokens) result = new MemResult(this);
						else result = new FileResult(this);
						this.input = input;
            Peek = this.input.Peek;
            Read = ReadF;
						Nlinea = 0;
						// The whole scan happens inside the constructor. The Close that follows
						// flushes the token file in file mode.
						Scan();
						IsoNs.TotalCodeLine = Nlinea;
						result.Close();
				}

				/// <summary>
				/// Create the buffer for GcodeFvMode, the counter for load progress bar
				/// and create the buffer for showLineFvMode
				/// </summary>
				/// <param name="input"></param>
				/// <param name="PathFile">The File for read</param>
				public Scanner(TextReader input, CodeIsoNs iso, string PathFile) {
						// Only prepares block-wise loading; no tokens are produced until ScanBlock
						// is called.
						IsoNs = iso;
						TotalBlock = 0;
						TotalRead = 0;
						Finput = input;
						m_result = new List<Object>();
						result = new MemResult(this);
						this.input = input;
            Peek = this.input.Peek;
            Read = ReadF;
						Nlinea = 0;
						string tears;
						// A first pass counts lines to set TotalCodeLine. It uses up the reader,
						// which is then closed, and the file is reopened from PathFile for the
						// real scan.
						while (true) {
							tears = input.ReadLine();
							if (tears == null) break;
							else Nlinea++;
						}
						input.Close();
						Finput = File.OpenText(PathFile);
						this.input = Finput;
            Peek = this.input.Peek;
            // Block reads go through ReadBlock so that every character also reaches
            // ShowLinesFvMode.
            Read = ReadBlock;
						IsoNs.TotalCodeLine = Nlinea;
                IsoNs.ShowLinesFvMode.Init(IsoNs.NblockCompiler);
						// Resets the count so line numbers restart from zero after the counting
						// pass.
						Nlinea = 0;
				}

        /// <summary>
        /// Given by the Read Delegate
        /// Add buffer for ShowLinesFvMode
        /// </summary>
        /// <returns></returns>
				int ReadBlock() {
						TotalRead++;
						if (TotalRead == EventTokens){
								TotalRead = 0;
								IsoNs.SetPercento();
						}
						int a = Finput.Read();
                    // Every character is passed to ShowLinesFvMode together with the current block
                    // counter before it is returned.
                    IsoNs.ShowLinesFvMode.CkFvMode((Char)a, NumScanBlock);
						return a;
				}

				//Make parse only one block
				internal bool ScanBlock() {
						// Scan counts this down on each newline and returns when it reaches zero.
						// At the end of input Scan sets it to -1.
						NumScanBlock = IsoNs.NblockCompiler;
						IsoNs.PuntGcodeLinesBlock = 0;
						Scan();
						// -1 means the input ran out or an illegal token cleared the limit.
						// Loading is then complete and false tells the caller to stop.
						if (NumScanBlock == -1) {
							//Load complete so check
							IsoNs.CheckEventBlockLoad(_NlinaStartBlock,true);
							return false;
						}
						else return true;
				}
				int ReadF(){
						TotalRead++;
						if (TotalRead== EventTokens){
								TotalRead= 0;
								IsoNs.SetPercento();
						}
						return Finput.Read();
				}
		/// <summary>
		/// Read Gcode  from TxbGcode
		/// </summary>
		/// <param name="input"></param>
		public Scanner(String input, CodeIsoNs iso, Int64 Dim) {
				NumScanBlock = -1;
						IsoNs = iso;
          TotalTokens = Dim;
          // Here the progress interval is fixed at a fiftieth of Dim instead of using
          // NumEventForBlock.
          EventTokens = TotalTokens / 50;
						TotalRead = 0;
						m_result = new List<Object>();
				if (!IsoNs.UseFileTokens) result = new MemResult(this);
						     else result = new FileResult(this);
						
        CompFromMem= new CpFromMem(input, this);
						Peek = CompFromMem.Peek;
						Read = CompFromMem.Read;
						Nlinea = 0;
						Scan();
						IsoNs.TotalCodeLine = Nlinea;
						result.Close();
		}

		public IList<Object> Tokens {
        get {
            return this.m_result;
        }
    }

        #region Changes For Parse 
        private char IsLogical(char Ch) {
            for (int a = 0; a < Logical.Length; a++)
                if (Logical[a] == Ch) return Ch;
            return '\0';
        }
        private bool IsValidVar(char Ch,bool Use) {
            string a="";
            if (Use) a = FineVar1;//change from cnc version N12 we avoid "[]"
            else a=FineVar;
            for (int j = 0; j < a.Length; j++) 
                if (a[j] == Ch) return false;
            return true;
        }
        private bool IsNumber(char ch) {
            if (!ParseNormal) return false;
            return char.IsNumber(ch);
        }
        private bool IsIntNumber(string testo) {
            System.Text.RegularExpressions.Regex regex = 
            new System.Text.RegularExpressions.Regex(@"^[0-9]*$");
            return regex.IsMatch(testo);
        }

        #endregion

        void Scan() {
			// FlagG means the previous token was '$' or '@'. The next characters are then read as
			// one word up to a terminator.
			bool FlagG =false;
			bool FlagEndLine = false;
			_NlinaStartBlock = Nlinea;
			while (Peek() != -1) {
				char ch = (char)Peek();
				if (FlagG) {
					System.Text.StringBuilder vr = new System.Text.StringBuilder();
                    char a = ch; bool Use;//Change from cnc version N12 we avoid "[]"
                    // A leading '[' switches to the terminator set without brackets, so "$[10]"
                    // yields "$" followed by "[10]".
                    if (a=='[') Use=true; else Use=false;
					while (IsValidVar(ch, Use)) {
						// A ';' ends the word, and a ";" token is added right after the word.
						if (ch==';') {
                            FlagEndLine = true;
                            Read();
                            break;
                        }
						// A lone '\r' counts a line but adds no EOB. In "\r\n" the '\n' ends the
						// word and is left for the whitespace branch.
						if (ch == '\r') {//Change from cnc version N12
							Read();
							ch = (char)Peek();
							if (ch != '\n') Nlinea++;
						} else {
							vr.Append(ch);
							Read();
							if (Peek()==-1) {
								break;}
                            ch = (char)Peek();
						}
					}

					// Words are uppercased. An empty word adds nothing, but the "$" or "@" token
					// before it stays.
					if (vr.ToString()!="") result.Add(vr.ToString().ToUpper());
                    if (FlagEndLine) {
                        FlagEndLine = false;
                        result.Add(";");
                    }
					FlagG = false; continue;
				}else
				if (Char.IsWhiteSpace(ch)) {
					Read();
					// Only '\n' ends a block; all other whitespace is dropped.
					if (ch == '\n') {
						result.Add("EOB");
						if (IsoNs.ActivatesBlockLoadEvent) IsoNs.SetGcodeBlock(this.Tokens);
						Nlinea++;
                        // In block mode, reaching zero stops the scan right after this EOB, so the
                        // next ScanBlock resumes on the following line.
                        if (NumScanBlock != -1) {
                            NumScanBlock--;
                            if (NumScanBlock == 0) {
                                IsoNs.CheckEventBlockLoad(_NlinaStartBlock,false);
                                IsoNs.ShowLinesFvMode.ChangeBuffer();
                                return;
                            }
                        }
                  }
                  continue;
        }
				if (Char.IsLetter(ch) || ch == '_') {
					System.Text.StringBuilder vr = new System.Text.StringBuilder();
          while (Char.IsLetter(ch) || ch == '_' || IsNumber(ch)) {
            vr.Append(ch);
            Read();
                        if (Peek() == -1) { break; }
                        ch = (char)Peek();
                    }
                    ParseNormal = false;
                    //Manage definition for variable
                    string DefName = IsoNs.GetDefine(vr.ToString().ToUpper());
                    if (DefName == "") {
                        result.Add(vr.ToString().ToUpper());
                        if (vr.ToString().ToUpper() == "GOTO" || vr.ToString().ToUpper() == "GOSUB") ParseNormal = true;
                    } else {
                        if (!IsIntNumber(DefName))//is a variable
                            result.Add("$");//add variable placeholder
                        result.Add(DefName);
                    }
					continue;
				}
				if (IsLogical(ch)>'\0') {System.Text.StringBuilder vr = new System.Text.StringBuilder();
					// Runs are merged greedily, so "a==b" gives "A", "==", "B".
					while (IsLogical(ch)>'\0'){
						vr.Append(ch);
						Read();
						if (Peek()==-1){break;}
						ch=(char)Peek();
					}
					result.Add(vr.ToString());
					continue;
				}
				// The string contents are added as a StringBuilder object, not a string. An
				// unterminated string ends at the end of input.
				if (ch=='\"'){
                    System.Text.StringBuilder vr = new System.Text.StringBuilder();
					Read();
					// This break leaves the main loop when the quote is the last character.
					if (Peek()==-1) break;
					ch=(char) Peek();
					while (ch!='\"') {
						vr.Append(ch);
						Read();
						if (Peek()==-1){break;}
						ch=(char)Peek();
					}
					Read();
					result.Add(vr);//string
					continue;
				}
				if (Char.IsDigit(ch) || ch == '.') {
					System.Text.StringBuilder vr = new System.Text.StringBuilder();
					while (Char.IsDigit(ch) || ch == '.') {
						vr.Append(ch);
						Read();
						if (Peek()==-1){break;}
						ch=(char)Peek();
					}

					// Digits and dots are kept as text without validation, so "1.2.3" is one
					// token.
					result.Add(vr.ToString());
					continue;
				}
                // Single-character tokens are added partly as strings and partly as chars, so
                // readers of the token list must accept both types.
                switch (ch) {
                    case ':':
                        Read();
                        result.Add(":");
                        break;
                    case ',':
                        Read();
                        result.Add(",");
                        break;
                    case '^':
                        Read();
                        result.Add('^');
                        break;
                    case '~':
                        Read();
                        result.Add('~');
                        break;
                    case '[':
                        Read();
                        result.Add('[');
                        break;
                    case ']':
                        Read();
                        result.Add(']');
                        break;
                    case '+':
                        Read();
                        result.Add('+');
                        break;
                    case '!':
                        Read();
                        result.Add('!');
                        break;
                    case '$':
                        Read();
                        result.Add("$");//variable
                        FlagG = true;//check can be a number or real and continue as a word
                        break;
                    case '(':
                        Read();
                        result.Add('(');
                        break;
                    case ')':
                        Read();
                        result.Add(')');
                        break;
                    case '-':
                        Read();
                        result.Add('-');
                        break;
                    case '@':
                        Read();
                        result.Add("@");
                        ParseNormal = false;
                        FlagG = true;//check can be a number or real and continue as a word
                        break;
                    case '*':
                        Read();
                        result.Add('*');
                        break;
                    case '/':
                        Read();//Skip any comment
                        ch = (char)Peek();
                        // A "//" comment is skipped up to the newline but not past it, so the line
                        // still produces its EOB.
                        if (ch == '/') {
                            while (Peek() != '\n') {
                                Read();
                                if (Peek() == -1) break;
                            }
                            continue;
                        } else { 
						result.Add('/');
                        continue;}
                    case '=':	
                        Read();	
                        result.Add('=');	
                        break;
                    case ';':
                        Read();
                        result.Add(";");
                        break;
                    // The bad character is consumed and reported with a one-based line number.
                    // Setting NumScanBlock to -1 removes the block limit, so this Scan call
                    // continues to the end of input.
                    default:
								Read();//CNC5 Errore in esecuzione
								IsoNs.AddError(Nlinea+1,"ILLEGAL TOKEN",ch.ToString());
								NumScanBlock = -1;
								break;
                }
			}
			// Marks the input as exhausted; ScanBlock checks this to detect completion.
			NumScanBlock = -1;
    }
	}
	/// <summary>
	/// Store tokens in memory
	/// </summary>
	class MemResult : Itokens {
		Scanner MyScanner;
		#region Itokens implementation
		public MemResult(Scanner ms) {
			MyScanner = ms;
		}
		/// <summary>
		/// Add new token to memory resutl
		/// </summary>
		/// <param name="val"></param>
		public void Add(object val) {
			// Tokens are stored exactly as given, including char and StringBuilder values.
			MyScanner.m_result.Add(val);
			MyScanner.TotalBlock++;
		}
		/// <summary>
		/// No need to make something
		/// </summary>
		public void Close() {}
		#endregion
	}
	/// <summary>
	/// Store tokens in a file
	/// </summary>
	class FileResult : Itokens {
		Scanner MyScanner;
		#region Itokens implementation
		/// <summary>
		/// Create a file "_tokens.tmp"
		/// </summary>
		/// <param name="ms"></param>
		public FileResult(Scanner ms) {
			MyScanner = ms;
			//Create file
			MyScanner.Ftokens = File.CreateText("_tokens.tmp");
			MyScanner.Ftokens.Close();
			//Append
			MyScanner.Ftokens = File.AppendText("_tokens.tmp");
		}
		/// <summary>
		/// Add new token to a file
		/// </summary>
		/// <param name="val"></param>
		public void Add(object val) {
			// Each token is written as its ToString text on its own line.
			MyScanner.Ftokens.WriteLine(val.ToString());
			MyScanner.TotalBlock++;
		}
		/// <summary>
		/// Close file
		/// </summary>
		public void Close() {
			MyScanner.Ftokens.Close();
		}
		#endregion
	}
}
