/*
 * Pairs a "Set" button with a numeric spinner on a form and writes the spinner's value into one
 * slot of the VarIsoNs array reached through MyGest. The constructor creates both child controls
 * and adds them, together with this control, to MyForm. The spinner sits just right of the button,
 * so each property that moves or resizes the button also repositions the spinner. The value is
 * written when the button is clicked, or on every spinner change while IAutoSet is true. The
 * target index comes from ITag, which has the form "@index"; an index of zero or less means
 * nothing is written.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace IsoNsLib
{
    /// <summary>
    /// The control adds itself to MyForm but draws nothing of its own; the button and spinner are
    /// the visible parts.
    /// </summary>
    public class CombineInput : System.Windows.Forms.Control
    {
        NsForm MyForm;
        Button MyButton;
        System.Windows.Forms.NumericUpDown MyNumeric;

        /// <summary>
        /// These fields cache the values last assigned through the matching I-properties, and the
        /// getters return them.
        /// </summary>
        string m_Name, m_Tag;
        int m_Left, m_Top, m_DimFont, m_Width;
        bool m_AutoSet;
        GestIsoNsLib MyGest;

        /// <summary>
        /// ILeft runs before IDimFont, so the spinner is first placed beside the button at its
        /// default width and then moved again once IDimFont resizes the button.
        /// </summary>
        public CombineInput(NsForm My,string InputName, GestIsoNsLib MyG)         
        {
           MyForm = My;
           MyGest = MyG;

           MyButton = new Button();
           MyNumeric = new System.Windows.Forms.NumericUpDown();

           MyButton.Text = "Set";
           MyButton.Cursor = Cursors.Hand;
           MyNumeric.Cursor = Cursors.Hand;

           this.ILeft = 0;
           this.ITop = 0;
           this.IName = InputName;
           this.IDimFont = 16;
           this.ITag = "@-1";

           
           MyButton.Click += new System.EventHandler(this.MyButton_Click);
           MyNumeric.ValueChanged += new System.EventHandler(this.MyNumeric_ValueChanged);

            
          MyForm.Controls.Add(MyButton);
          MyForm.Controls.Add(MyNumeric);
          MyForm.Controls.Add(this);

        }

        /// <summary>
        /// This also fires when ISetValue changes the spinner from code, so with auto-set on a
        /// programmatic change is written to the target as well.
        /// </summary>
        void MyNumeric_ValueChanged(object sender, EventArgs e)
        {
            if (this.IAutoSet) SetValDest();
        }
        void SetValDest()
        {
            // Strips the leading marker character, so the default "@-1" parses to -1 and the
            // method returns early; a tag that is not a marker followed by an integer makes
            // int.Parse throw.
            int DestAddr = int.Parse(this.ITag.Remove(0, 1));

            if (DestAddr <= 0) return;

            double ValSet = (double)MyNumeric.Value;

            MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs[DestAddr] = ValSet;

        }
        void MyButton_Click(object sender, EventArgs e)
        {
            SetValDest();
        }

        /// <summary>
        /// Values outside the spinner's Minimum..Maximum make NumericUpDown throw; the catch
        /// swallows that and the old value stays.
        /// </summary>
        public double ISetValue
        {
            set
            {
                try
                {
                    MyNumeric.Value = (decimal)value;
                   
                }
                catch { }
            }
        }

        public bool IAutoSet
        {
            get { return m_AutoSet; }
            set { m_AutoSet = value;  }
        }


        public HorizontalAlignment ITextAlign
        {
            get { return MyNumeric.TextAlign; }
            set { MyNumeric.TextAlign = value;   }
        }
        public Color IBackColor
        {
            get { return MyNumeric.BackColor; }
            set { MyButton.BackColor = value; MyNumeric.BackColor = value; }
        }
        public bool IEnabled
        {
            get { return MyNumeric.Enabled; }
            set { MyButton.Enabled = value; MyNumeric.Enabled = value; }
        }
        public Color IForeColor
        {
            get { return MyNumeric.ForeColor; }
            set { MyButton.ForeColor = value; MyNumeric.ForeColor = value; }
        }
        public bool IVisible
        {
            get { return MyNumeric.Visible; }
            set { MyButton.Visible = value; MyNumeric.Visible = value; }
        }


        /// <summary>
        /// With the default size 16 the button becomes 16 * 4 = 64 pixels wide, as tall as the
        /// spinner, and the spinner's left edge moves to the button's left edge plus 64.
        /// </summary>
        public int IDimFont
        {
            get { return m_DimFont; }
            set 
            {
                m_DimFont = value;

                float Dim = value;
                FontStyle style = MyNumeric.Font.Style;

                MyNumeric.Font = new Font("Microsoft Sans Serif", Dim, style, GraphicsUnit.Point, ((byte)(0)));
                MyButton.Font = new Font("Microsoft Sans Serif", Dim, style, GraphicsUnit.Point, ((byte)(0)));

                float BhW = MyNumeric.Font.Size;
                BhW *= 4;
                MyButton.Width = (int)BhW;
                MyButton.Height = MyNumeric.Height;

                MyNumeric.Left = MyButton.Left + MyButton.Width;

            }
        }

        public int INdecimal
        {
            get { return MyNumeric.DecimalPlaces; }
            set 
            {
                // Values are clamped to 0..10 before assignment, so -3 becomes 0 and 15 becomes
                // 10.
                if (value < 0) value = 0;
                if (value > 10) value = 10;
                try
                {
                    MyNumeric.DecimalPlaces = value;
                }
                catch { }
            }

        }

        public double IMin
        {
            get { return (double)MyNumeric.Minimum; }
            set
            {
                // A minimum at or above the current maximum is ignored. To move a 0..100 range to
                // 200..300, set IMax to 300 first; setting IMin to 200 first would be dropped.
                if (value >= (double)MyNumeric.Maximum) return;
                try
                {
                    MyNumeric.Minimum = (decimal)value;
                }
                catch { }
            }
        }
        public double IMax
        {
            get { return (double)MyNumeric.Maximum; }
            set
            {
                // A maximum at or below the current minimum is ignored, which mirrors the check in
                // IMin.
                if (value <= (double)MyNumeric.Minimum) return;
                try
                {
                    MyNumeric.Maximum = (decimal)value;
                }
                catch { }
            }
        }
        public double IIncrement
        {
            get { return (double)MyNumeric.Increment; }
            set
            {
               
                try
                {
                    MyNumeric.Increment = (decimal)value;
                }
                catch { }
            }
        }


        /// <summary>
        /// Only the spinner is resized; the button's width comes from IDimFont alone.
        /// </summary>
        public int IWidth
        {
            get { return m_Width; }
            set
            {
                m_Width = value;
                MyNumeric.Width = value;
            }
        }

        public int ITop
        {
            get { return m_Top; }
            set
            {
                m_Top = value;
                MyButton.Top = value;
                MyNumeric.Top = value;
            }
        }

        public int ILeft
        {
            get { return m_Left; }
            set
            {
                m_Left = value;
                MyButton.Left = value;
                // The spinner follows the button's current width, so a later IDimFont change moves
                // it again.
                MyNumeric.Left = MyButton.Left + MyButton.Width;
            }
        }
        public string ITag
        {
            get { return m_Tag; }
            set
            {
                // The value is stored without any check; its format is only parsed when SetValDest
                // runs.
                m_Tag = value;
                
            }
        }

        public string IName
        {
            get { return m_Name; }
            set { m_Name = value;
                  // Each child name gets its own prefix, so a given input name yields two distinct
                  // child control names.
                  MyNumeric.Name = "_NumUpDown_" + value;
                  MyButton.Name = "_btn_" + value;

            }
        }


    }
}
