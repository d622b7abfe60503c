/*
 * Holds one IFDEF switch: the name IfDef looks up and the integer value it compares.
 */
namespace Compiler.Code
{
    public class SwitchDef
    {
        public SwitchDef(string _NameDef, int _ValueDef)
        {
            NameDef = _NameDef;
            ValueDef = _ValueDef;
        }

        public string NameDef { get; set; }
        public int ValueDef { get; set; }
    }
}
