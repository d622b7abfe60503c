using System;
using StyleProp;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UsConfig
{
    public class Utility
    {
        //controlla se il TextBox contiene dei valori numerici, false per abilitare anche il punto decimale false solo val negativi !
        public void CheckIsNumeric(TextCompositionEventArgs e, string _Text, bool _DecimalPoint, bool _NegativeValue)
        {
            // Without decimals no point is accepted. With decimals, up to 20 digits after the
            // point are allowed.
            if (_DecimalPoint == false) CheckIsNumeric(e, _Text, 0, _NegativeValue);    //Interi Senza Decimali
            else CheckIsNumeric(e, _Text, 20, _NegativeValue);  //Abilito la virgola con max 20 cifre
        }

        //controlla se il TextBox contiene dei valori numerici e potranno avere _NrDecimal valori decimali
        public void CheckIsNumeric(TextCompositionEventArgs e, string _Text, int _NrDecimal, bool _NegativeValue)
        {
            // A minus passes only as the first character of an empty text and only when negatives
            // are allowed. Every other minus is rejected.
            if (e.Text == "-")           //primo carattere dato è un carattere non numerico
            {
                if (_NegativeValue == false) e.Handled = true;

                if (_Text == "") return;    //segno come primo carattere

                e.Handled = true;
                return;
            }
            // The point is allowed once, and never when _NrDecimal is 0 or less.
            if (e.Text == ".")           //primo carattere dato è un carattere non numerico
            {
                if (_NrDecimal <= 0) e.Handled = true;      //mi evita il punto !

                if (_Text.Contains(".")) e.Handled = true;  //punto già inserito
                return;
            }

            //verifica se il valore è un intero !

            int num;
            // Anything that is not an integer is rejected here, but the decimal count check below
            // still runs.
            if (int.TryParse(e.Text, out num) == false) e.Handled = true;


            //controlla quanti decimali ci sono da parte di Text
            int intcol;

            int pos = _Text.IndexOf('.');
            if (pos == -1) return;         //stringa contenente solo caratteri

            // Counts the digits already after the point. For "12.345", pos is 2 and there are 3
            // decimals, so with 2 allowed a key typed after the point is refused and one typed
            // before it passes.
            intcol = _Text.Length - pos - 1;

            TextBox tb = (TextBox)e.Source;
            if (intcol >= _NrDecimal && tb.CaretIndex > pos)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Keeps input to identifier characters. Underscore always passes, and brackets and dollar
        /// pass only when _FlgVar is set.
        /// </summary>
        internal void CheckIsVar(TextCompositionEventArgs e, string _Text, bool _FlgVar)
        {

            if (e.Text == "_") return;   //_ è permessa

            if(_FlgVar)
            {
                if(e.Text == "[" || e.Text == "]" || e.Text == "$") return;   
            }

            //controllo se il valore non inserisce un carattere non lecito
            if (e.Text == " " || e.Text == "'" || e.Text == @"\" || e.Text == "^" || e.Text == "[" || e.Text == "]")
            {
                e.Handled = true;
                return;
            }

            //primo carattere non può essere di 0 .. 9 A .. z
            if ((int)e.Text[0] < 48)
            {
                e.Handled = true;
                return;
            }

            if ((int)e.Text[0] > 57 && (int)e.Text[0] < 65) //A
            {
                e.Handled = true;
                return;
            }

            if ((int)e.Text[0] > 122) e.Handled = true;
        }
    }
}
