/*
 * Reads and writes integer user parameters by address through the master's command interface.
 */
using System;

namespace MelleTia
{
	public class UserGenericCs
	{
		private IsoNs MyIsoNs;
		public UserGenericCs(IsoNs Is)
		{ MyIsoNs = Is;}

		public Int32 ReadParamUser(Int32 Addr)
		{return(MyIsoNs.MyMaster.GetCommand.ReadParamUser(Addr));}

		public void WriteParamUser(Int32 Addr, Int32 Value)
		{MyIsoNs.MyMaster.GetCommand.WriteParamUser(Addr, Value);}
	}
}
