/*
 * Plain name and value pair used as one row of the marker grid.
 */
namespace UsRecovery
{
    public class MarkerCs
    {
        public string MarkerName { get; set; }
        public string MarkerValue { get; set; }
    }
}
