namespace GalmeNex
{
	/// <summary>
	/// Pairs a command code with its line number; both are fixed at construction.
	/// </summary>
	public class G100
	{
		private int m_Cmd;      // indica il tipo di comando
		private int m_Nlinea;   // il numero linea

		public G100(int cmd,int nlinea)
		{
			m_Cmd=cmd;
			m_Nlinea=nlinea;
		}


		public int Cmd
		{
			get{return m_Cmd;}
		}

		public int Nlinea
		{
			get{return m_Nlinea;}
		}

	}
}
