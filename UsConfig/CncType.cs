/*
 * Plain data record for a CNC type's name, connection flags and fixed address.
 */
namespace UsConfig
{
    public class CncType
    {
        public string Name { get; set; }
        public bool UseEthernet { get; set; }
        public bool UseMultiProcess { get; set; }
        public int AddressFixed { get; set; }
    }
}
