/*
 * Holds one axis's positioning state: position, limits, maximum speed and movement flags. Its
 * offset reads as zero unless the CPU has offsets enabled and not suspended.
 */
namespace GalmeNex
{
	#region  Class Posiz

	internal class Posiz
	{
		internal int Quota;
		internal int LimiteN;
		internal int LimiteP;
		private int m_Vmax;
		internal bool Move = false;
		internal bool Absolute = true;
		internal int FineMov = 0;
		internal int TempFineMov = 0;
		private int m_Offset = 0;
		private Master MyMaster;

		#region  Proprieta'

		public int Vmax
		{
			set { 
                m_Vmax = value; 
            }
			get { return m_Vmax; }
		}

		public int Offset
		{
			set

			{ m_Offset = value; }
			// The stored offset is kept while masked, so it returns once AbilitaOffset is true and
			// SospendiOffsetInterno is false.
			get {
                    if ( MyMaster.GetLink.MyCpu.AbilitaOffset 
                        && !MyMaster.GetLink.MyCpu.SospendiOffsetInterno)
                            return m_Offset;
                    else
                            return 0;
            }
		}

		#endregion

		#region Init. Classe

		public Posiz(Master Ms)
		{
			MyMaster = Ms;
		}

		#endregion
	}

	#endregion
}
