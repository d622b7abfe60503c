/*
 * Holds one mask's name and the ordered list of its variable definitions.
 */
using System.Collections.Generic;

namespace UsGcodeEditor
{
    public class EditNameMaskCs
    {
        public string MaskName
        {
            get;
            set;
        }

        public List<EditVarMaskCs> MaskVar = new List<EditVarMaskCs>();
    }
}
