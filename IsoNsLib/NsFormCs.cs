/*
 * Keeps the current operator form of the LIB commands and applies each change to it as a delegate
 * passed to MyGest.mContext.Send. Commands that create or change the form first call CheckForm, so
 * a form that was closed and disposed is replaced by a new empty one. The finders walk its
 * Controls and return the first control of the wanted kind with that name, or null.
 */
using System.Windows.Forms;

namespace IsoNsLib
{
    public class NsFormCs
    {
        GestIsoNsLib MyGest;
        public NsForm MyNsForm;

        public NsFormCs(GestIsoNsLib MyG)
        {
            MyGest = MyG;
            MyNsForm = new NsForm();
        }

        // Il form chiuso (CLOSEFORM, bottone con *1) e' distrutto: il prossimo comando ne crea uno nuovo
        internal void CheckForm()
        {
            // The new form is created inside the Send call, on the same context as the other UI
            // changes.
            if (MyNsForm.IsDisposed) MyGest.mContext.Send(o => MyNsForm = new NsForm(), null);
        }

        //------------ Controlli
        internal void AddControl(Control MyCtrl)
        {
            CheckForm();
            MyGest.mContext.Send(o => MyNsForm.Controls.Add(MyCtrl), null);
        }
        internal Button IfButtonExists(string ButtonName)
        {
            foreach (Control MyCtrl in MyNsForm.Controls)
                if (MyCtrl is Button && MyCtrl.Name == ButtonName) return (Button)MyCtrl;
            return null;
        }
        internal Label IfLabelExists(string LabelName)
        {
            foreach (Control MyCtrl in MyNsForm.Controls)
                if (MyCtrl is Label && MyCtrl.Name == LabelName) return (Label)MyCtrl;
            return null;
        }
        internal CombineInput IfInputExists(string InputName)
        {
            foreach (Control MyCtrl in MyNsForm.Controls)
                if (MyCtrl is CombineInput && ((CombineInput)MyCtrl).IName == InputName) return (CombineInput)MyCtrl;
            return null;
        }

        //------------ Form
        internal void ShowForm()
        {
            CheckForm();
            MyGest.mContext.Send(o => MyNsForm.Show(), null);
        }
        internal void CloseForm()
        {
            // On a disposed form nothing happens and no new form is created.
            if (!MyNsForm.IsDisposed) MyGest.mContext.Send(o => MyNsForm.Close(), null);
        }
        internal void FormText(string Caption)
        {
            CheckForm();
            MyGest.mContext.Send(o => MyNsForm.Text = Caption, null);
        }
        /// <summary>
        /// Returns false only for an unknown property; a handled property returns true even when
        /// its value is ignored. WIDTH and HEIGHT go through LimValue with bounds 10 and 10000.
        /// </summary>
        internal bool FormProp(string Prop, int PropValue)
        {
            CheckForm();
            switch (Prop)
            {
                case "WIDTH":
                    PropValue = MyGest.LimValue(10, 10000, PropValue);
                    MyGest.mContext.Send(o => MyNsForm.Width = PropValue, null);
                    break;
                case "HEIGHT":
                    PropValue = MyGest.LimValue(10, 10000, PropValue);
                    MyGest.mContext.Send(o => MyNsForm.Height = PropValue, null);
                    break;
                case "LEFT":
                    // StartPosition becomes Manual so the given coordinate is not replaced by
                    // centring when the form is shown.
                    MyGest.mContext.Send(o => { MyNsForm.StartPosition = FormStartPosition.Manual; MyNsForm.Left = PropValue; }, null);
                    break;
                case "TOP":
                    MyGest.mContext.Send(o => { MyNsForm.StartPosition = FormStartPosition.Manual; MyNsForm.Top = PropValue; }, null);
                    break;
                case "BACKCOLOR":
                    // A negative index leaves the colour unchanged; an index above 15 throws in
                    // GetColor, the catch swallows it and true is still returned.
                    if (PropValue < 0) break;
                    try
                    {
                        MyGest.mContext.Send(o => MyNsForm.BackColor = MyGest.MyNsColor.GetColor(PropValue), null);
                    }
                    catch { }
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}
