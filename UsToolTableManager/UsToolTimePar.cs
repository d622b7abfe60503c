/*
 * Groups a tool index, a name and a two-element string array, also exposed through read-only
 * AllTimeData.
 */
namespace UsToolTableManager
{
    public class UsToolTimePar
    {
        public int ToolIndex { get; set; }
        public string Name { get; set; }       
        public string[] AllTimeData
        {
            get { return this._AllTimeData; }
        }
        public string[] _AllTimeData = new string[2];
    }
}
