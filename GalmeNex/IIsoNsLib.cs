/*
 * Declares calls for a message box and a form whose labels, buttons and inputs are first added and
 * then referred to by their name string.
 */
namespace GalmeNex
{
   public interface IIsoNsLib
   {
      void Activate(Master Ms);
      void MessageBox(string Text, string Caption, int Btn, int Icn);
      void MessageBoxClose();
      void ShowForm();
      void CloseForm();
      bool FormProp(string Prop, int PropValue);
      void FormText(string Caption);
      bool AddLabel(string LabelName);
      bool LabelProp(string LabelName, string Prop, int PropValue);
      bool LabelText(string LabelName, string TextLabel);
      /// <summary>
      /// LabelPrint and ButtonPrint each pair a format string with a single double value.
      /// </summary>
      bool LabelPrint(string LabelName, string FormatText, double Value);
      bool AddButton(string ButtonName);
      /// <summary>
      /// ButtonProp, InputProp and InputSetValue carry an extra int IsVar next to the int value.
      /// </summary>
      bool ButtonProp(string ButtonName, string Prop, int PropValue,int IsVar);
      bool ButtonText(string ButtonName, string TextButton);
      bool ButtonPrint(string ButtonName, string FormatText, double Value);
      bool AddInput(string InputName);
      bool InputProp(string InputName, string Prop, int PropValue, int IsVar);
      bool InputSetValue(string InputName, int PropValue, int IsVar);
  }
}
