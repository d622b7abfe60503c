/*
 * Holds an error address and a stop address, both starting at -1, plus a label reference.
 */
namespace Compiler.Code
{
    public class OnErrStpCs
    {
        public OnErrStpCs() { AddrError = -1; AddrStop = -1; }
        public int AddrError { get; set; }
        public int AddrStop  { get; set; }
        public string LabelRef { get; set; }
    }
}
