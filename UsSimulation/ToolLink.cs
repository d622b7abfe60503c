/*
 * Plain holder for a tool's table, types and blade offset; the constructor sets Table to -1, both
 * strings to empty and the offset to zero.
 */
namespace UsSimulation
{
    public class ToolLink
    {
        public ToolLink()
        {
            Table = -1;
            ToolType = "";
            CursorType = "";
            OffsetBlade = 0 ;
        }
        public int Table { get; set; }
        public string ToolType { get; set; }
        public string CursorType { get; set; }
        public double OffsetBlade { get; set; }


    }
}
