/*
 * Creates buttons on the managed form and applies property changes to them by name. Every UI
 * change goes through the captured SynchronizationContext's Send. Each button's Tag holds three
 * ';'-separated fields. The first is "@dest", the variable index to write. The second is "$index"
 * to copy another variable or "#number" to write a literal. The third is "*1" or "*0", which says
 * whether a click also closes the form. SetDest, SetSource and SetCloseForm each rewrite one field
 * and keep the other two. The click handler parses the tag and writes to the VarIsoNs array.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace IsoNsLib
{
    public class NsButtonCs
    {
        GestIsoNsLib MyGest;
        /// <summary>
        /// Fixes '.' as the decimal separator so ButtonPrint output does not depend on the
        /// machine's culture settings.
        /// </summary>
        System.Globalization.NumberFormatInfo NewProvider = new System.Globalization.NumberFormatInfo();

        public NsButtonCs(GestIsoNsLib MyG)
        {
            MyGest = MyG;
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";
        }
        internal bool AddButton(string ButtonName)
        {
            // Names must be unique; an existing button with the same name makes this return false
            // without creating anything.
            if (MyGest.MyNsForm.IfButtonExists(ButtonName) != null) return false;
            Button MyBtn = new Button();

            try
            {
                MyBtn.Name = ButtonName;
                MyBtn.AutoSize = false;

                // The default tag has destination -1, so clicking does nothing until DEST is set,
                // and "*0" means a click does not close the form.
                string MyTag = "@-1" + ";" + "$-1" +";"+ "*0";
                MyBtn.Tag = MyTag;

                MyBtn.Cursor = Cursors.Hand;



                MyBtn.Click += new EventHandler(this.MyBtn_Click);
  
                MyGest.MyNsForm.AddControl(MyBtn);
  
            }
            catch { return false; }


            return true;
        }

        void MyBtn_Click(object sender, EventArgs e)
        {
            string[] Separ = new string[] { ";" };
            // The tag is expected to hold exactly three fields; the setters below always rebuild
            // it in that shape.
            string[] Tags = ((Button)sender).Tag.ToString().Split(Separ, StringSplitOptions.None);

            // Example: with the tag "@5;$3;*1", this is 5; the copy step reads VarIsoNs[3], writes
            // it to VarIsoNs[5] and then closes the form.
            int AddrVarDest = int.Parse(Tags[0].Remove(0, 1));

            if (AddrVarDest > 0)
            {
                bool IsVar = false;
                // Any marker other than '$' is read as a literal. For "#7" the text "7" is parsed
                // and 7.0 is written.
                if (Tags[1][0] == '$') IsVar = true;

                string AddrOrVal = Tags[1].Remove(0, 1);
                double Val;

                if (IsVar)
                {
                    Val = MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs[int.Parse(AddrOrVal)];
                }
                else
                {
                    Val = double.Parse(AddrOrVal);
                }

                MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs[AddrVarDest] = Val;

            }


            // This check runs even when no destination is set, so a button can close the form
            // without writing anything.
            if (Tags[2] == "*1") MyGest.MyNsForm.MyNsForm.Close();

        }

        void Visible(Button MyBtn, int Stato)
        {
            // Send runs the assignment synchronously on the captured context's thread and returns
            // when it is done; every setter below relies on this.
            MyGest.mContext.Send(o => MyBtn.Visible = MyGest.ConvToBool(Stato), null);
        }
        void Width(Button MyBtn, int Wh)
        {
            // Width and Height are clamped to 10..10000 pixels, while Left and Top below are
            // applied unclamped.
            Wh = MyGest.LimValue(10, 10000, Wh);
            MyGest.mContext.Send(o => MyBtn.Width = Wh, null);
        }
        void Height(Button MyBtn, int Wh)
        {
            Wh = MyGest.LimValue(10, 10000, Wh);
            MyGest.mContext.Send(o => MyBtn.Height = Wh, null);
        }
        void Left(Button MyBtn, int Wh)
        {
            MyGest.mContext.Send(o => MyBtn.Left = Wh, null);
            
        }
        void Top(Button MyBtn, int Wh)
        {
            MyGest.mContext.Send(o => MyBtn.Top = Wh, null);
        }
        void DimFont(Button MyBtn, int Wh)
        {
            // The size is clamped to 6..100 points and the current style is kept; Style below does
            // the reverse, keeping the size and replacing the style.
            Wh = MyGest.LimValue(6, 100, Wh);
            float Dim = Wh;
            System.Drawing.FontStyle Style = MyBtn.Font.Style;

            MyGest.mContext.Send(o => MyBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", Dim, Style, System.Drawing.GraphicsUnit.Point, ((byte)(0))), null);

        }
        void Style(Button MyBtn, int Wh)
        {
            System.Drawing.FontStyle Styles = MyGest.Style(Wh);

            float Dim = MyBtn.Font.Size;

            MyGest.mContext.Send(o => MyBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", Dim, Styles, System.Drawing.GraphicsUnit.Point, ((byte)(0))), null);
        }
        void BackColor(Button MyBtn, int Wh)
        {
            // Negative colour codes are ignored. Any exception raised while the colour is looked
            // up or applied inside Send is swallowed.
            if (Wh < 0) return;

            try
            {
                MyGest.mContext.Send(o => MyBtn.BackColor = MyGest.MyNsColor.GetColor(Wh), null);
            }
            catch { }
        }
        void ForeColor(Button MyBtn, int Wh)
        {
            if (Wh < 0) return;

            try
            {
                MyGest.mContext.Send(o => MyBtn.ForeColor = MyGest.MyNsColor.GetColor(Wh), null);
            }
            catch { }
        }
        void Align(Button MyBtn, int Wh)
        {
            System.Drawing.ContentAlignment Al = MyGest.Align(Wh);
            MyGest.mContext.Send(o => MyBtn.TextAlign = Al, null);
        }
        void Enabled(Button MyBtn, int Stato)
        {
            MyGest.mContext.Send(o => MyBtn.Enabled = MyGest.ConvToBool(Stato), null);
        }
        bool SetDest(Button MyBtn, int AddrVarDest)
        {
            string StrVal;
            string[] Separ = new string[] { ";" };
            string[] Tags = MyBtn.Tag.ToString().Split(Separ, StringSplitOptions.None);

            // An index at or past the end of VarIsoNs is rejected, and the tag is left unchanged.
            if (AddrVarDest >= MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs.Length) return false;

            // A zero or negative address is stored as "@-1", which turns off the click write.
            if (AddrVarDest <= 0)
            {
                StrVal = "@-1";
            }
            else
            {
                StrVal = "@" + AddrVarDest.ToString();
            }

            // Only the destination field is replaced; the source and close fields are copied back
            // from the old tag.
            StrVal = StrVal + ";" + Tags[1] + ";" + Tags[2];

            MyGest.mContext.Send(o => MyBtn.Tag = StrVal, null);


            return true;
        }
        bool SetSource(Button MyBtn, int AddrVarSource, int IsVar)
        {
            string Val;
            string[] Separ = new string[] { ";" };
            string[] Tags = MyBtn.Tag.ToString().Split(Separ, StringSplitOptions.None);

           
            // Only IsVar == 1 selects variable mode, where the index must lie inside VarIsoNs. Any
            // other IsVar stores the number as a literal, with no range check.
            if (IsVar == 1)
            {
                if (AddrVarSource < 0) return false;

                if (AddrVarSource >= MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs.Length) return false;

                Val = "$" + AddrVarSource.ToString();
            }
            else
            {
                Val = "#" +  AddrVarSource.ToString();
            }

            Val = Tags[0] + ";" + Val + ";" + Tags[2];

            MyGest.mContext.Send(o => MyBtn.Tag = Val, null);


            return true;
        }
       
        void SetCloseForm(Button MyBtn, int PropValue)
        {
            string[] Separ = new string[] { ";" };
            string[] Tags = MyBtn.Tag.ToString().Split(Separ, StringSplitOptions.None);

            // Clamped to 0 or 1, so any positive value turns closing on and zero or negative turns
            // it off.
            PropValue = MyGest.LimValue(0, 1, PropValue);

            string Val = Tags[0] + ";" + Tags[1] + ";*" + PropValue.ToString();

            MyGest.mContext.Send(o => MyBtn.Tag = Val, null);

        }
      
        //--------------------------functions
        internal bool ButtonText(string ButtonName, string ButtonText)
        {
            // A button name that does not exist returns true without doing anything, the same as
            // ButtonProp and ButtonPrint.
            Button MyBtn = MyGest.MyNsForm.IfButtonExists(ButtonName);
            if (MyBtn == null) return true;

            try
            {
               
                MyGest.mContext.Send(o => MyBtn.Text = ButtonText, null);

            }
            catch { return false; }

            return true;
        }

        internal bool ButtonPrint(string ButtonName, string FormatValue, double Value)
        {
            bool IsInt = false;
            int NumDec = 0;
            Button MyBtn = MyGest.MyNsForm.IfButtonExists(ButtonName);
            if (MyBtn == null) return true;

            int ValI = 0;

            // Accepted formats are "I" for a rounded integer, "F" for the full value, and "F"
            // followed by a digit count such as "F2".
            if ((FormatValue[0] != 'I') && (FormatValue[0] != 'F')) return false;

            if (FormatValue[0] == 'F')
            {
                if (FormatValue.Length == 1)
                {
                    // -1 marks the bare "F" form: no rounding is applied and the double is printed
                    // as is.
                    NumDec = -1;
                }
                else
                {
                    string val = FormatValue.Substring(1);
                    try
                    {
                        NumDec = int.Parse(val);
                        if (NumDec < 0) NumDec = 0;
                        // A digit count above 10 is capped, so "F15" rounds to 10 places.
                        if (NumDec > 10) NumDec = 10;
                    }
                    catch { return false; }
                }

            }
            else
            { 
                if (FormatValue.Length != 1) return false;
                IsInt = true;
            }


            try
            {
                // Convert.ToInt32 rounds halves to even, so 2.5 prints as "2" and 3.5 as "4".
                if (IsInt) ValI = Convert.ToInt32(Value);
                MyGest.mContext.Send
                    (o =>
                    {
                        if (IsInt) 
                        {
                            MyBtn.Text = ValI.ToString();
                            return;
                        }

                        // With "F2" the value 3.14159 is rounded to 3.14 and printed as "3.14"
                        // using the fixed '.' separator.
                        if (NumDec > 0)
                        {
                            Value = Math.Round(Value, NumDec);
                        }
                    
                        MyBtn.Text = Value.ToString(NewProvider);

                      }
                    
                    , null);




            }
            catch { return false; }


            return true;
        }
        
        internal bool ButtonProp(string ButtonName, string Prop, int PropValue, int IsVar)
        {
            Button MyBtn = MyGest.MyNsForm.IfButtonExists(ButtonName);
            if (MyBtn == null) return true;

            // Property names must match these upper-case strings exactly; any other name returns
            // false.
            switch (Prop)
            {
                case "VISIBLE":
                    Visible(MyBtn, PropValue);
                    break;
                case "WIDTH":
                    Width(MyBtn, PropValue);
                    break;
                case "HEIGHT":
                    Height(MyBtn, PropValue);
                    break;
                case "LEFT":
                    Left(MyBtn, PropValue);
                    break;
                case "TOP":
                    Top(MyBtn, PropValue);
                    break;
                case "DIMFONT":
                    DimFont(MyBtn, PropValue);
                    break;
                case "BACKCOLOR":
                    BackColor(MyBtn, PropValue);
                    break;
                case "FORECOLOR":
                    ForeColor(MyBtn, PropValue);
                    break;
                case "STYLE":
                    Style(MyBtn, PropValue);
                    break;
                case "ALIGN":
                    Align(MyBtn, PropValue);
                    break;
                case "ENABLED":
                    Enabled(MyBtn, PropValue);
                    break;
                case "DEST":
                    // DEST requires a nonzero IsVar, because the destination is always a variable
                    // index.
                    if (IsVar == 0) return false;
                    return SetDest(MyBtn, PropValue);
                case "SOURCE":
                    return SetSource(MyBtn, PropValue,IsVar);  
                case "CLOSEFORM":
                    SetCloseForm(MyBtn, PropValue);
                    break;
                   
                default:
                    return false;
            }

            return true;
        }

    }
}
