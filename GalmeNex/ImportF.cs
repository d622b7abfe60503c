/*
 * Holds a start address, a variable address, a program counter and an import file name, all set by
 * the internal constructor and exposed through read-only internal properties.
 */
namespace GalmeNex
{
	internal class ImportF
	{
		private int m_AddrStart;
		private int m_AddrVar;
		private int m_ProgramCounter;
		private string m_FileImport;

		internal ImportF(int addrstart,int addrvar,int programcounter,string fileimport)
		{
			m_AddrStart=addrstart;
			m_AddrVar=addrvar;
			m_ProgramCounter=programcounter;
			m_FileImport=fileimport;
		}

		internal string FileImport
		{
			get{return m_FileImport;}
		}

		internal int ProgramCounter
		{
			get{return m_ProgramCounter;}
		}


		internal int AddrStart
		{
			get{return m_AddrStart;}
		}

		internal int AddrVar
		{
			get{return m_AddrVar;}
		}
	}
}
