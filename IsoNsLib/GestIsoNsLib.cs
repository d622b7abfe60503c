/*
 * Implements IIsoNsLib as one entry point that forwards each call to the helper object for its
 * kind of element: message box, form, label, button or input. Activate must run first. It stores
 * the Master, captures the caller's SynchronizationContext and creates the helpers, passing each
 * of them this object. Helpers read MyMaster and mContext back through that reference. The class
 * also provides small shared helpers that clamp integers and map small integer codes to font
 * styles, alignments and booleans.
 */
using System.Xml.Serialization;
using System.Threading;
using GalmeNex;

namespace IsoNsLib
{
    public class GestIsoNsLib : GalmeNex.IIsoNsLib
    {
        /// <summary>
        /// Helpers post their control changes to this context, which is captured in Activate. It is
        /// null if Activate runs on a thread with no current context.
        /// </summary>
        internal SynchronizationContext mContext;
        internal Master MyMaster;

        //-------------NS
        public NsMessageBoxCs MyNsMessageBox;
        /// <summary>
        /// Unlike the other helpers, the colour helper is created when this object is constructed,
        /// so it exists even before Activate.
        /// </summary>
        public NsColor MyNsColor = new NsColor();
        public NsFormCs MyNsForm;
        public NsLabelCs MyNsLabel;
        public NsButtonCs MyNsButton;
        public NsInputCs MyNsInput;

        /// <summary>
        /// Every forwarding method below depends on the helpers created here, so a call made before
        /// Activate finds a null helper field.
        /// </summary>
        public void Activate(Master Ms)
        {
            MyMaster = Ms;

            mContext = SynchronizationContext.Current;
            MyNsMessageBox = new NsMessageBoxCs(this);
            MyNsForm = new NsFormCs(this);
            MyNsLabel = new NsLabelCs(this);
            MyNsButton = new NsButtonCs(this);
            MyNsInput = new NsInputCs(this);
        }

        //----- Message Box
        public void MessageBox(string MText,string Caption,int Btn,int Icn)
        {
            // The int codes for buttons and icon are passed through unchanged; any mapping is left
            // to the message box helper.
            MyNsMessageBox.MessageBox(MText, Caption, Btn,Icn);
        }
        public void MessageBoxClose()
        { 
            MyNsMessageBox.MessageBoxClose();
        }

        //------------ Form
        public void ShowForm()
        {
            // Showing and closing the window are both handled by the form helper, which also owns
            // the created controls.
            MyNsForm.ShowForm();
        }
        public void CloseForm() 
        {
            MyNsForm.CloseForm();
        }
        public bool FormProp(string Prop, int PropValue) 
        {
            // The return value reports whether the form helper accepted the property name and
            // value.
            return MyNsForm.FormProp(Prop, PropValue);
        }

        public void FormText(string Caption) 
        {
            MyNsForm.FormText(Caption);
        }
        //--------------Label
        public bool LabelProp(string LabelName, string Prop, int PropValue) 
        {
            // Label operations look the label up by name in the form helper; the bool reports the
            // result of each request.
            return MyNsLabel.LabelProp(LabelName, Prop, PropValue);
        }
        public bool AddLabel(string LabelName) 
        {
            return MyNsLabel.AddLabel(LabelName);
        }
        public bool LabelText(string LabelName, string TextLabel) 
        {
            return MyNsLabel.LabelText(LabelName, TextLabel);
        }

        public bool LabelPrint(string LabelName, string FormatValue, double Value) 
        {
            return MyNsLabel.LabelPrint(LabelName, FormatValue, Value); ;
        }
        //-------------- Button
        public bool AddButton(string ButtonName)
        {
            return MyNsButton.AddButton(ButtonName);
        }
        public bool ButtonProp(string ButtonName,string Prop,int PropValue,int IsVar)
        {
            // IsVar tells the button helper whether PropValue is a variable index or a literal,
            // which matters for the DEST and SOURCE properties.
            return MyNsButton.ButtonProp(ButtonName, Prop, PropValue, IsVar);
        }

        public bool ButtonText(string ButtonName, string TextButton) 
        {
            return MyNsButton.ButtonText(ButtonName, TextButton);
        }

        public bool ButtonPrint(string ButtonName, string FormatValue, double Value) 
        {
            return MyNsButton.ButtonPrint(ButtonName, FormatValue, Value);
        }
        //------------ Input/Combo
        public bool AddInput(string InputName)
        { 
            // Inputs are added and set by name, in the same way as labels and buttons.
            return MyNsInput.AddInput(InputName);
        }
        public bool InputProp(string InputName, string Prop, int PropValue, int IsVar) 
        {
            return MyNsInput.InputProp(InputName, Prop, PropValue, IsVar);
        }
        public bool InputSetValue(string InputName, int PropValue, int IsVar) 
        {
            // Here IsVar again selects between a literal and a value read from a variable.
            return MyNsInput.InputSetValue(InputName, PropValue, IsVar);
        }
        //-----------General functions
        internal int LimValue(int Min, int Max, int Value)
        {
            // The value is clamped to Min..Max; LimValue(10, 10000, 5) gives 10. If Min is greater
            // than Max, the second test wins and the result is Max.
            if (Value < Min) Value = Min;
            if (Value > Max) Value = Max;

            return Value;
        }
        internal bool ConvToBool(int Value)
        {
            // Only strictly positive values count as true, so 0 and every negative value give
            // false.
            if (Value > 0) return true;
            return false;
        }
        internal System.Drawing.FontStyle Style(int Wh)
        {
            // Out-of-range codes are clamped first, so 7 becomes 3 (bold italic) and -2 becomes 0
            // (regular).
            Wh = LimValue(0, 3, Wh);

            System.Drawing.FontStyle MyStyle = System.Drawing.FontStyle.Regular;

            switch (Wh)
            {
                case 0:
                    MyStyle = System.Drawing.FontStyle.Regular;
                    break;
                case 1:
                    MyStyle = System.Drawing.FontStyle.Italic;
                    break;
                case 2:
                    MyStyle = System.Drawing.FontStyle.Bold;
                    break;
                case 3:
                    MyStyle = System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Bold;
                    break;

            }



            return MyStyle;
        }
        internal System.Drawing.ContentAlignment Align(int Wh)
        {
            // Codes are clamped to 0..8. Codes 0-2 are the middle row, 3-5 the top row and 6-8 the
            // bottom row, each in left, center, right order. A code of 12 therefore gives
            // BottomRight.
            Wh = LimValue(0, 8, Wh);

            System.Drawing.ContentAlignment MyAligns = System.Drawing.ContentAlignment.MiddleCenter;

            switch (Wh)
            {
                case 0:
                    MyAligns = System.Drawing.ContentAlignment.MiddleLeft;
                    break;
                case 1:
                    MyAligns = System.Drawing.ContentAlignment.MiddleCenter;
                    break;
                case 2:
                    MyAligns = System.Drawing.ContentAlignment.MiddleRight;
                    break;
                case 3:
                    MyAligns = System.Drawing.ContentAlignment.TopLeft;
                    break;
                case 4:
                    MyAligns = System.Drawing.ContentAlignment.TopCenter;
                    break;
                case 5:
                    MyAligns = System.Drawing.ContentAlignment.TopRight;
                    break;
                case 6:
                    MyAligns = System.Drawing.ContentAlignment.BottomLeft;
                    break;
                case 7:
                    MyAligns = System.Drawing.ContentAlignment.BottomCenter;
                    break;
                case 8:
                    MyAligns = System.Drawing.ContentAlignment.BottomRight;
                    break;
            }
       

            return MyAligns;
        }

    }
}
