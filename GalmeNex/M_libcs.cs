/*
 * Executes the NsLib instruction group of the virtual CPU. NsLib reads a sub-code byte from the
 * program stream and dispatches to a handler, which reads its own operands with FetchByte,
 * FetchInt32 and GetString and forwards them to MyMaster.MyIsoNsLib. These calls build and update
 * a form with labels, buttons and inputs, or show a message box. Each handler must consume exactly
 * its operands in order, since the program counter moves with every fetch. Numeric operands follow
 * a flag byte: 1 means the Int32 indexes VarIsoNs, any other value means it is a literal. A failed
 * UI call sets RunTimeError to ERROR_PROP.
 */
using System;
using System.Threading;

namespace GalmeNex
{
    public class NsLibCs
    {
        #region "Variabili"

        private Master MyMaster;
        private Vcpu MyCpu;
        /// <summary>
        /// Program counter to resume from while a message box is waiting; captured only when no
        /// dialog is pending.
        /// </summary>
        private int SavePc;
        /// <summary>
        /// Tracks whether a message box is open, so CloseAll knows whether to close it.
        /// </summary>
        private bool m_MessageIsShow =false;
        /// <summary>
        /// Set when sub-code 2 shows the form and cleared when it is closed; sub-code 7 and
        /// CloseAll close the form only when it is set.
        /// </summary>
        private bool m_FormIsShow = false;

        #endregion

        #region "Funzioni Base"

        /// <summary>
        /// Binds the handlers to one Master and to the Vcpu whose byte stream they read.
        /// </summary>
        public NsLibCs(Master My, Vcpu cpu)
        {
            MyMaster = My;
            MyCpu = cpu;
        }

        /// <summary>
        /// Sub-codes not listed are ignored without reading any operands.
        /// </summary>
        internal void NsLib()
        {
            switch (MyCpu.FetchByte)
            {
                case 1:
                    Message();
                    break;
                case 2:
                    MyMaster.MyIsoNsLib.ShowForm();
                    FormIsShow = true;
                    break;
                case 3:
                    FormProp();
                    break;
                case 17:
                    Hmessage();
                    break;
                case 4:
                    FormText();
                    break;
                case 5:
                    AddLabel();
                    break;
                case 6:
                    LabelProp();
                    break;
                case 7:
                    if (FormIsShow)
                    {
                        MyMaster.MyIsoNsLib.CloseForm();
                        FormIsShow = false;
                    }
                    break;
                case 8:
                    LabelText();
                    break;
                case 9:
                    LabelPrint();
                    break;
                case 10:
                    AddButton();
                    break;
                case 11:
                    ButtonProp();
                    break;
                case 12:
                    ButtonText();
                    break;
                case 13:
                    ButtonPrint();
                    break;
                case 14:
                    AddInput();
                    break;
                case 15:
                    InputProp();
                    break;
                case 16:
                    InputSetValue();
                    break;
            }
        }

        /// <summary>
        /// Closes any open message box and form. Closing the box also resets NsLibDialog to -1, so
        /// the next Message starts a fresh dialog.
        /// </summary>
        internal void CloseAll()
        {
            if (MessageIsShow)
            {
                MyMaster.MyIsoNsLib.MessageBoxClose();
                MessageIsShow = false;
                MyMaster.NsLibDialog = -1;
            }
            if (FormIsShow)
            {
                MyMaster.MyIsoNsLib.CloseForm();
                FormIsShow = false;
            }
        }

        /// <summary>
        /// Reads a NUL-terminated string, one byte per character. A backslash escapes the next
        /// byte: backslash followed by N becomes a newline, and any other escaped byte is kept as
        /// itself, so a doubled backslash yields one backslash.
        /// </summary>
        private string GetString()
        {
            string Stringa = "";
            char Chr;
            bool Slash = false;

            while (true)
            {
                Chr = (char)MyCpu.FetchByte;
                if (Chr == '\0')
                {
                    break;
                }
                if (Chr == '\\' && !Slash)
                {
                    Slash = true;
                }
                else
                {
                    if (Slash)
                    {
                        Slash = false;
                        if (Chr == 'N')
                        {
                            Stringa += "\n";
                            continue;
                        }
                    }
                    Stringa += Chr;
                }
            }
            return Stringa;
        }
        #endregion
        #region Set Get


        public bool MessageIsShow
        {
            get { return m_MessageIsShow; }
            set { m_MessageIsShow = value; }
        }

        public bool FormIsShow
        {
            get { return m_FormIsShow; }
            set { m_FormIsShow = value; }
        }
        #endregion
        #region "LabelProp,ButtonProp,InputSetValue,InputProp"

        /// <summary>
        /// Reads the property value (a variable truncated to int, or a literal), then the label
        /// reference and the property name, in that order.
        /// </summary>
        private void LabelProp()
        {
            byte b = MyCpu.FetchByte;
            int VProp;
            if (b == 1)
            {
                int i = MyCpu.FetchInt32;
                VProp = (int)MyCpu.VarCpu[0].VarIsoNs[i];
            }
            else
                VProp = MyCpu.FetchInt32;
            string Reference = GetString();
            string Property = GetString();
            
            if (!MyMaster.MyIsoNsLib.LabelProp(Reference, Property, VProp))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        /// <summary>
        /// For SOURCE and DEST with a variable operand, the variable index is passed instead of its
        /// value, and the flag b goes along so the callee can tell which it got.
        /// </summary>
        private void ButtonProp()
        {
            byte b = MyCpu.FetchByte;
            int VProp;
            int TmpI=0;
            if (b == 1)
            {
                TmpI = MyCpu.FetchInt32;
                VProp = (int)MyCpu.VarCpu[0].VarIsoNs[TmpI];
            }
            else
                VProp = MyCpu.FetchInt32;
            string Reference = GetString();
            string Property = GetString();
            if(Property=="SOURCE" || Property=="DEST")
            {
                if (b == 1)
                    VProp = TmpI;
            }
            if (!MyMaster.MyIsoNsLib.ButtonProp(Reference, Property, VProp, b))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        /// <summary>
        /// Both branches read a raw Int32; the flag b is passed on so MyIsoNsLib can treat the
        /// value as a variable index or a literal.
        /// </summary>
        private void InputSetValue()
        {
            byte b = MyCpu.FetchByte;
            int Value;
            if (b == 1)
                Value = MyCpu.FetchInt32;
            else
                Value = MyCpu.FetchInt32;
            string Reference = GetString();
            if (!MyMaster.MyIsoNsLib.InputSetValue(Reference, Value, b))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        /// <summary>
        /// As in ButtonProp, DEST, MIN, MAX and INCREMENT receive the variable index rather than
        /// its value when the operand is a variable.
        /// </summary>
        private void InputProp()
        {
            byte b = MyCpu.FetchByte;
            int VProp;
            int TmpI = 0;
            if (b == 1)
            {
                TmpI = MyCpu.FetchInt32;
                VProp = (int)MyCpu.VarCpu[0].VarIsoNs[TmpI];
            }
            else
                VProp = MyCpu.FetchInt32;
            string Reference = GetString();
            string Property = GetString();
            if (Property == "DEST" || Property=="MIN" || Property=="MAX" || Property=="INCREMENT")
            {
                if (b == 1)
                    VProp = TmpI;
            }
            if (!MyMaster.MyIsoNsLib.InputProp(Reference, Property, VProp, b))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        private void LabelText()
        {
            string Reference = GetString();
            string Text = GetString();
            if (!MyMaster.MyIsoNsLib.LabelText(Reference, Text))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        private void ButtonText()
        {
            string Reference = GetString();
            string Text = GetString();
            if (!MyMaster.MyIsoNsLib.ButtonText(Reference, Text))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }
        #endregion
        #region "LabelPrint,ButtonPrint"

        /// <summary>
        /// Reads a flagged value operand: a variable is returned as its full double value, a
        /// literal as the Int32.
        /// </summary>
        private double GetValuePrint()
        {
            byte b = MyCpu.FetchByte;
            double Value;
            if (b == 1)
            {
                int i = MyCpu.FetchInt32;
                Value = MyCpu.VarCpu[0].VarIsoNs[i];
            }
            else
                Value = MyCpu.FetchInt32;
            return Value;
        }

        private void LabelPrint()
        {
            double Value = GetValuePrint();
            string Reference = GetString();
            string Format = GetString();
            if (!MyMaster.MyIsoNsLib.LabelPrint(Reference, Format, Value))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        private void ButtonPrint()
        {
            double Value = GetValuePrint();
            string Reference = GetString();
            string Format = GetString();
            if (!MyMaster.MyIsoNsLib.ButtonPrint(Reference, Format, Value))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }
        #endregion
        #region "FormProp,Hmessage"

        private void FormProp()
        {
            byte b = MyCpu.FetchByte;
            int VProp;
            if (b == 1)
            {
                int i = MyCpu.FetchInt32;
                VProp = (int)MyCpu.VarCpu[0].VarIsoNs[i];
            }
            else
                VProp = MyCpu.FetchInt32;
            string Property = GetString();

            if (!MyMaster.MyIsoNsLib.FormProp(Property, VProp))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        /// <summary>
        /// Writes a short message to the memory area at StringHmessage as a length byte, the Op
        /// byte, then one byte per character. All operands are read first, so the program counter
        /// stays aligned even when the message is dropped because no address is set or TypeRun is
        /// above 0.
        /// </summary>
        private void Hmessage()
        {
            byte b = MyCpu.FetchByte;
            int Op;
            if (b == 1)
            {
                int i = MyCpu.FetchInt32;
                Op = (int)MyCpu.VarCpu[0].VarIsoNs[i];
            }
            else
                Op = MyCpu.FetchInt32;
            string Msg = GetString();
            if (MyCpu.MyFixed.StringHmessage == 0 || MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun>0) return;

            byte[] buff = new byte[Msg.Length + 2];
            buff[0] = (byte)Msg.Length;
            buff[1] = (byte)Op;
            // Each character came from one byte in GetString, so it fits back into a byte.
            for (int j = 0; j < Msg.Length; j++) buff[j + 2] = Convert.ToByte(Msg[j]);
            MyMaster.GetLink.GetVeryLink.WriteCharMemory(MyCpu.MyFixed.StringHmessage, buff.Length, buff);
        }

        private void AddLabel()
        {
            string Name = GetString();
            if (!MyMaster.MyIsoNsLib.AddLabel(Name))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        private void AddButton()
        {
            string Name = GetString();
            if (!MyMaster.MyIsoNsLib.AddButton(Name))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        private void AddInput()
        {
            string Name = GetString();
            if (!MyMaster.MyIsoNsLib.AddInput(Name))
                MyCpu.RunTimeError = Vcpu.ERROR_PROP;
        }

        private void FormText()
        {
            string Text = GetString();
            MyMaster.MyIsoNsLib.FormText(Text);
        }
        #endregion

        #region "Message"

        /// <summary>
        /// Runs a blocking message box across repeated executions of the same instruction, driven
        /// by MyMaster.NsLibDialog. A value of -1 means no dialog, -2 means a box is shown and
        /// waiting, and 0 or more is the pressed button.
        /// </summary>
        private void Message()
        {
            // On a fresh dialog, remember the position two bytes before the current one as the
            // place to resume.
            if(MyMaster.NsLibDialog==-1)
                SavePc = MyCpu.VarCpu[0].ProgramCounter - 2;

            // While waiting, pause 10 ms and step back the same two bytes, so the instruction runs
            // again without reading its operands.
            if (MyMaster.NsLibDialog == -2)
            {
                Thread.Sleep(10);
                MyCpu.VarCpu[0].ProgramCounter -=2;
                return;
            }

            byte b = MyCpu.FetchByte;
            byte Level, Buttons;
            if (b == 1)
            {
                int i = MyCpu.FetchInt32;
                Level = (byte)MyCpu.VarCpu[0].VarIsoNs[i];
            }
            else
                Level = (byte)MyCpu.FetchInt32;

            b = MyCpu.FetchByte;
            if (b == 1)
            {
                int i = MyCpu.FetchInt32;
                Buttons = (byte)MyCpu.VarCpu[0].VarIsoNs[i];
            }
            else
                Buttons = (byte)MyCpu.FetchInt32;

            string Title = GetString();
            string Prompt = GetString();

            // A button result goes to LastButtonLibMessage and the state returns to -1. The
            // program counter stays after the operands, so execution moves on.
            if (MyMaster.NsLibDialog >= 0)
            {
                MyMaster.LastButtonLibMessage = MyMaster.NsLibDialog;
                MyMaster.NsLibDialog = -1;
                return;
            }

            // First pass: show the box, enter the waiting state and rewind to SavePc so the
            // instruction repeats.
            MyMaster.MyIsoNsLib.MessageBox(Title, Prompt, Level, Buttons);
            MessageIsShow = true;
            MyMaster.NsLibDialog = -2;
            MyCpu.VarCpu[0].ProgramCounter = SavePc;
        }
        #endregion
    }
}
