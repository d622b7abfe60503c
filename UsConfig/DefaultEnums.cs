/*
 * Plain data pairing a name with its list of enum entries.
 */
using System.Collections.Generic;

namespace UsConfig
{
    public class DefaultEnums
    {
        public string Name { get; set; }
        public List<EnumCs> ParEnums { get; set; }
    }
}
