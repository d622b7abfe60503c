/*
 * Loads a message table from IsNsMsg.lng in the application startup folder and uses it to
 * translate user-interface text by context. LoadMsg walks the file line by line. Each #_CONTEXT_
 * line hands the following lines to SetContext, which collects quoted original/translation pairs
 * up to #_END_CONTEXT_ and reports where it stopped, so scanning resumes after that point.
 * GetMessage and GetParzMessage search the first context with the requested name. SetTranslate
 * applies GetMessage to a form's caption, and through SetTranslateControl to every nested control
 * and DataGridView column header.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

//Il namespace contiene le classi funzionali necessarie a IsoNs
namespace MelleTia
{
    /// <summary>
    /// BaseLanguage for User interface
    /// </summary>
    public class LanguageCs
    {
        /// <summary>
        /// Each entry holds one context block's parallel Original and Translate lists, in file
        /// order.
        /// </summary>
        private List<SetContext> MyContext = new List<SetContext>();

        /// <summary>
        /// Costruttore
        /// </summary>
        public LanguageCs()
        {
            if (!System.IO.File.Exists(Application.StartupPath + "\\IsNsMsg.lng")) return;
            LoadMsg();
        }

        /// <summary>
        /// Imposta Messaggio in lingua
        /// </summary>
        /// <param name="MyForm">Form grafica</param>
        /// <param name="Context">Context di macro traduzione </param>
        public void SetTranslate(Form MyForm, string Context)
        {
            // The caption is translated here because SetTranslateControl only walks the form's
            // child controls, not the form itself.
            MyForm.Text = GetMessage(Context, MyForm.Text);
            new SetTranslateControl(MyForm, this, Context);
        }
        
        /// <summary>
        /// Get message translate
        /// </summary>
        /// <param name="Context">Macro Context</param>
        /// <param name="Message">Message</param>
        /// <returns>Return translate message</returns>
        public string GetMessage(string Context,string Message)
        {
            for (int i = 0;i < MyContext.Count;i++)
            {
                if (Context == MyContext[i].Context)
                {
                    for (int j = 0; j < MyContext[i].Original.Count; j++)
                    {
                        if (MyContext[i].Original[j] == Message)
                            return MyContext[i].Translate[j];
                    }
                    // Only the first block with this name is searched, so a later block with the
                    // same name is never reached. An unmatched message comes back unchanged.
                    return Message;
                }
            }
            return Message;
        }

        /// <summary>
        /// Sostituzuone parziale
        /// </summary>
        /// <param name="Context"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public string GetParzMessage(string Context, string Message)
        {
            for (int i = 0; i < MyContext.Count; i++)
            {
                if (Context == MyContext[i].Context)
                {
                    for (int j = 0; j < MyContext[i].Original.Count; j++)
                    {
                        // Matching is by substring. The first original contained in Message wins,
                        // Replace swaps every occurrence of it, and no further originals are
                        // tried.
                        if (Message.Contains(MyContext[i].Original[j]))
                        {
                            Message = Message.Replace(MyContext[i].Original[j], MyContext[i].Translate[j]);
                            return Message;
                        }
                    }
                    return Message;
                }
            }
            return Message;
        }

        private void LoadMsg()
        {
            string[] AllMsg = File.ReadAllLines(Application.StartupPath + "\\IsNsMsg.lng");

            for (int i = 0; i < AllMsg.Length; )
            {
                string Line = AllMsg[i++];
                if (Line.Contains("#_CONTEXT_"))
                {
                  // The context name is the second space-separated token: "#_CONTEXT_ Main" gives
                  // "Main". i already points past the marker, so SetContext starts at the first
                  // entry.
                  SetContext MyContext = new SetContext(Line.Split(' ')[1], AllMsg, i);
                  // Resumes scanning after the block's end marker, so entry lines are not
                  // rescanned for context markers.
                  i = MyContext.Ptr;
                  this.MyContext.Add(MyContext);
                  if (i == AllMsg.Length) break;
                }
            }
        }
    }

    class SetContext
    {
        private int m_Ptr;
        private string m_context;
        internal List<string> Translate = new List<string>();
        internal List<string> Original = new List<string>();

        public SetContext(string Context, string[] AllMsg,int Ptr)
        {
            m_context = Context;
            // Reading continues until a line exactly equal to #_END_CONTEXT_, so the file must
            // close every block before it ends.
            while (true)
            {
                string Line = AllMsg[Ptr++];
                if (Line == "#_END_CONTEXT_")
                {
                    // Ptr has already been advanced past the marker, so m_Ptr is the index of the
                    // line after it.
                    m_Ptr = Ptr;
                    break;
                }
                else
                {
                    // Each entry needs at least four quote-delimited parts. For the line "Apri"
                    // "Open", Split gives ["", "Apri", " ", "Open", ""], so Word[1] is the
                    // original and Word[3] is the translation.
                    string[] Word = Line.Split('"');
                    // A literal backslash-n in the file becomes a real line break, so multi-line
                    // control texts can match.
                    Word[1] = Word[1].Replace("\\n", "\n");
                    Word[3] = Word[3].Replace("\\n", "\n");
                    Original.Add(Word[1]);
                    Translate.Add(Word[3]);
                }
            }
        }

        internal string Context
        {
            get { return m_context; }
        }

        internal int Ptr
        {
            get { return m_Ptr; }
        }
    }
    class SetTranslateControl
    {
        internal SetTranslateControl(Control TObj, LanguageCs MyInterface,string Context)
        {
            Control MyOb;
            for (int i = 0; i < TObj.Controls.Count; i++)
            {
                MyOb = TObj.Controls[i];
                MyOb.Text = MyInterface.GetMessage(Context, MyOb.Text);
                // This is an exact type comparison. A class derived from DataGridView gets its
                // Text translated but not its column headers.
                if (MyOb.GetType() == typeof(DataGridView))
                {
                    DataGridView Da = MyOb as DataGridView;
                    for (int j = 0; j < Da.Columns.Count; j++)
                        Da.Columns[j].HeaderText = MyInterface.GetMessage(Context, Da.Columns[j].HeaderText);
                }
                // Recursion translates every descendant, depth first, using the same context.
                if (MyOb.Controls.Count > 0)
                {
                    new SetTranslateControl(MyOb, MyInterface, Context);
                }

            }

        }
    }
}
