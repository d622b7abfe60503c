/*
 * Exposes the master's saved-variable store: the saved values, the permanent-variable path, and
 * saving or loading the variables by file name.
 */
using System;
using System.Collections.Generic;

namespace MelleTia
{
	public class SaveVarCs
	{
		private IsoNs MyIsoNs;
		public SaveVarCs(IsoNs Is)
		{ MyIsoNs = Is;}

		public IList<double> VarSave
		{get{return MyIsoNs.MyMaster.MySaveVar.VarSave;}}
		public String PatVarPerm
		{get{return MyIsoNs.MyMaster.MySaveVar.PatVarPerm;}}
		public void SaveFile(String Nome)
		{
			MyIsoNs.MyMaster.MySaveVar.SaveVar(Nome);
		}
		public Boolean LoadFile(String Nome)
		{
			return(MyIsoNs.MyMaster.MySaveVar.LoadVar(Nome));
		}
	}
}
