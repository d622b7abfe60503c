namespace UsWork
{
    /// <summary>
    /// Classe per la lettura della memoria della CnC
    /// </summary>
    public class UsCnCMemoryCs
    {
        IsoUs MyIsoUs;
        public UsCnCMemoryCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Legge Len valori a 32 bit dalla memoria della CnC a partire da Address
        /// </summary>
        public int[] ReadArrayInt32Memory(int Address, int Len)
        {
            return MyIsoUs.MyMaster.GetLink.ReadInt32Memory(Address, Len);
        }
    }
}
