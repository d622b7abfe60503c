/*
 * Creates named WinForms labels and changes their text and properties for a caller that passes
 * string commands and integer values. Each operation looks the label up through MyGest.MyNsForm,
 * then applies the change inside a Send on MyGest.mContext, which runs the update synchronously on
 * that context before the method returns. A label that cannot be found counts as success (true).
 * Bad formats, unknown property names and caught exceptions return false. Range limits and the
 * lookups for alignment, font style and colour are delegated to MyGest.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace IsoNsLib
{
    public class NsLabelCs
    {
        private GestIsoNsLib MyGest;
        /// <summary>
        /// Number format with fixed "." decimal and "," group separators, so printed values do not
        /// depend on the machine's regional settings.
        /// </summary>
        private System.Globalization.NumberFormatInfo NewProvider;
        public NsLabelCs(GestIsoNsLib MyG)
        {
            MyGest = MyG;
            NewProvider = new System.Globalization.NumberFormatInfo();
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";
        }
        /// <summary>
        /// Returns false when a label with this name already exists or when adding it throws. The
        /// new label is auto-sized and shows nothing until LabelText or LabelPrint sets its text.
        /// </summary>
        internal bool AddLabel(string LabelName)
        {
            Label MyLbl;

            if (MyGest.MyNsForm.IfLabelExists(LabelName) != null)
                // Labe already exists
                return false;
            MyLbl = new Label();
            try
            {
                MyLbl.Name = LabelName;
                MyLbl.AutoSize = true;
                MyGest.MyNsForm.AddControl(MyLbl);
            }
            catch
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// "I" prints the value as an integer. "F" prints it unrounded, and "Fn" rounds it to n
        /// decimals. For example, "F2" with 3.14159 gives "3.14". "F" sets NumDec to -1 and "F0"
        /// leaves it at 0, and rounding only runs when NumDec &gt; 0, so both print the full value.
        /// </summary>
        internal bool LabelPrint(string LabelName, string FormatValue, double Value)
        {
            bool IsInt = false;
            int NumDec = 0;
            Label MyLbl;
            MyLbl = MyGest.MyNsForm.IfLabelExists(LabelName);
            if (MyLbl == null)
                // Labe not exist
                return true;
            int ValI = 0;
            if (string.IsNullOrEmpty(FormatValue))
                return false;
            if (FormatValue[0] != 'I' && FormatValue[0] != 'F')
                return false;
            if (FormatValue[0] == 'F')
            {
                if (FormatValue.Length == 1)
                    NumDec = -1;
                else
                {
                    string ToDecode = FormatValue.Substring(1);
                    try
                    {
                        // A non-numeric suffix such as "Fx" makes Parse throw, which returns
                        // false. Out-of-range counts are clamped rather than rejected, so "F25"
                        // rounds to 10 decimals and "F-3" prints unrounded.
                        NumDec = Int32.Parse(ToDecode);
                        if (NumDec < 0)
                            NumDec = 0;
                        if (NumDec > 10)
                            NumDec = 10;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            else
            {
                // The integer format takes no suffix, so "I2" is rejected.
                if (FormatValue.Length != 1)
                    return false;
                IsInt = true;
            }
            try
            {
                if (IsInt)
                    ValI = Convert.ToInt32(Value);
                this.MyGest.mContext.Send((o) =>
                {
                    if (IsInt)
                        MyLbl.Text = ValI.ToString();
                    else
                    {
                        if (NumDec > 0)
                            Value = Math.Round(Value, NumDec);
                        // NewProvider fixes "." as the decimal mark, so 1234.5 is written as
                        // "1234.5" even where the system uses a decimal comma.
                        MyLbl.Text = Value.ToString(NewProvider);
                    }
               }, null);
            }
            catch 
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets the text verbatim, with the same missing-label and failure results as LabelPrint.
        /// </summary>
        internal bool LabelText(string LabelName, string Labeltext)
        {
            Label MyLbl;
            MyLbl = MyGest.MyNsForm.IfLabelExists(LabelName);
            if (MyLbl == null)
                // Labe not exist
                return true;
            try
            {
                this.MyGest.mContext.Send((o) =>
                {
                    MyLbl.Text = Labeltext;
                }, null);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each private helper below applies one property for LabelProp. Stato is turned into a
        /// bool by MyGest.ConvToBool.
        /// </summary>
        void Visible(Label MyLbl, int Stato)
        {
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Visible = MyGest.ConvToBool(Stato);
            }, null);

        }
        void Enabled(Label MyLbl, int Stato)
        {
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Enabled = MyGest.ConvToBool(Stato);
            }, null);

        }
        void AutoSize(Label MyLbl, int Stato)
        {
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.AutoSize = MyGest.ConvToBool(Stato);
            }, null);

        }
        void Width(Label MyLbl, int Wh)
        {
            // The requested size is first passed through MyGest.LimValue with bounds 10 and 10000
            // before it is applied.
            Wh=MyGest.LimValue(10, 10000, Wh);
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Width = Wh;
            }, null);

        }
        void Height(Label MyLbl, int Wh)
        {
            Wh = MyGest.LimValue(10, 10000, Wh);
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Height = Wh;
            }, null);

        }
        /// <summary>
        /// Left and Top are not passed through LimValue, so negative or off-form positions are
        /// applied as given.
        /// </summary>
        void Left(Label MyLbl, int Wh)
        {
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Left = Wh;
            }, null);

        }
        void Top(Label MyLbl, int Wh)
        {
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Top = Wh;
            }, null);

        }
        void DimFont(Label MyLbl, int Wh)
        {
            Wh = MyGest.LimValue(6, 100, Wh);
            float Dim=Wh;
            // The current style is read before the new font is built, so bold or italic survive a
            // size change. The font family is always Microsoft Sans Serif.
            FontStyle Style = MyLbl.Font.Style;
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", Dim, Style, GraphicsUnit.Point, ((byte)(0)));
            }, null);

        }
        void Align(Label MyLbl, int Wh)
        {
            ContentAlignment Al;
            Al = MyGest.Align(Wh);
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.TextAlign = Al;
            }, null);

        }
        void Border(Label MyLbl, int Wh)
        {
            BorderStyle BorderS=BorderStyle.None;
            // After LimValue the switch maps 0 to None, 1 to FixedSingle and 2 to Fixed3D. The
            // initial None covers any value the switch does not match.
            Wh = MyGest.LimValue(0, 2, Wh);
            switch (Wh)
            {
                case 0:
                    BorderS = BorderStyle.None;
                    break;
                case 1:
                    BorderS = BorderStyle.FixedSingle;
                    break;
                case 2:
                    BorderS = BorderStyle.Fixed3D;
                    break;
            }
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.BorderStyle = BorderS;
            }, null);

        }
        void Style(Label MyLbl, int Wh)
        {
            FontStyle Styles;
            // The current size is kept while the style is replaced, so DimFont and Style each
            // preserve the other's setting.
            float Dim = MyLbl.Font.Size;
            Styles = MyGest.Style(Wh);
            this.MyGest.mContext.Send((o) =>
            {
                MyLbl.Font = new Font("Microsoft Sans Serif", Dim, Styles, GraphicsUnit.Point, ((byte)(0)));
            }, null);

        }
        void BackColor(Label MyLbl, int Wh)
        {
            // Negative colour codes leave the colour unchanged. Any exception from the colour
            // lookup or the update is swallowed, so LabelProp still returns true.
            if (Wh < 0)
                return;
            try
            {
                this.MyGest.mContext.Send((o) =>
                {
                    MyLbl.BackColor = MyGest.MyNsColor.GetColor(Wh);
                }, null);

            }
            catch 
            {
            }

        }
        void ForeColor(Label MyLbl, int Wh)
        {
            if (Wh < 0)
                return;
            try
            {
                this.MyGest.mContext.Send((o) =>
                {
                    MyLbl.ForeColor= MyGest.MyNsColor.GetColor(Wh);
                }, null);

            }
            catch 
            {
            }

        }
        /// <summary>
        /// Property names are matched exactly, in upper case, and an unknown name returns false.
        /// Only the colour helpers catch exceptions, so failures in the other helpers propagate out
        /// of this method.
        /// </summary>
        internal bool LabelProp(string LabelName, string Prop, int PropValue)
        {
            Label MyLbl;

            MyLbl = MyGest.MyNsForm.IfLabelExists(LabelName);
            if (MyLbl == null)
                // Labe not exist
                return true;

            switch (Prop)
            {
                case "VISIBLE":
                    Visible(MyLbl, PropValue);
                    break;
                case "WIDTH":
                    Width(MyLbl, PropValue);
                    break;
                case "HEIGHT":
                    Height(MyLbl, PropValue);
                    break;
                case "LEFT":
                    Left(MyLbl, PropValue);
                    break;
                case "TOP":
                    Top(MyLbl, PropValue);
                    break;
                case "DIMFONT":
                    DimFont(MyLbl, PropValue);
                    break;
                case "BACKCOLOR":
                    BackColor(MyLbl, PropValue);
                    break;
                case "FORECOLOR":
                    ForeColor(MyLbl, PropValue);
                    break;
                case "STYLE":
                    Style(MyLbl, PropValue);
                    break;
                case "AUTOSIZE":
                    AutoSize(MyLbl, PropValue);
                    break;
                case "ALIGN":
                    Align(MyLbl, PropValue);
                    break;
                case "ENABLED":
                    Enabled(MyLbl, PropValue);
                    break;
                case "BORDER":
                    Border(MyLbl, PropValue);
                    break;
                default:
                    return false;
            }
            return true;
        }

    }
}
