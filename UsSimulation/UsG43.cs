namespace UsSimulation
{
   /// <summary>
   /// Holds one G43/G44 length correction. All values are fixed by the constructor except
   /// AxisIndex, which stays publicly settable.
   /// </summary>
   public class UsG43
    {
        public UsG43(bool _Activated, bool _Suspension, double _ToolLen, int _AxisIndex, bool _Direction)
        {
            Activated = _Activated;
            Suspension = _Suspension;
            ToolLen = _ToolLen;
            AxisIndex = _AxisIndex;
            Direction = _Direction;
        }

        public bool Direction
        {
            get;
            private set;
        }

        public bool Activated
        {
            get;
            private set;
        }

        /// <summary>
        /// if True G43 else G44
        /// </summary>
        public bool Suspension
        {
            get;
            private set;
        }

        private double _Len;
        public double ToolLen
        {
            get {
                // Direction false returns the stored length and true returns it negated: 50 with
                // Direction true gives -50. UsG45 uses the opposite sign.
                if (!Direction) return _Len;
                else return -_Len;
            }
            private set { _Len = value; }
        }

        /// <summary>
        /// Indica l'asse sul quale applicare la correzione.
        /// E' il numero dell'asse cosi come viene convertito dal cnc
        /// non è detto che corrisponda all'array degli assi.
        /// Per esempio se il software usa il 6° asse come A questo sarà 
        /// identificato con 6.
        /// fare attenzione se il cnc ha degli assi potenziali che non sono mappati.
        /// </summary>
        public int AxisIndex
        {
            get;
            set;
        }

    }
}
