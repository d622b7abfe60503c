/*
 * Looks up and accesses ISO program variables by name or by address, where a variable's address is
 * its index in the compiler's VarDeclare list. Names are uppercased before comparison, so lookups
 * ignore case as long as the list holds uppercase names. The read and write methods turn any
 * exception into a false result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelleTia
{
	public class VariabiliCs
	{
		private IsoNs MyIsoNs;

		public VariabiliCs(IsoNs Is)
		{MyIsoNs = Is;}

		public Int32 GetAddrVar(String Name)
		{
			// With no compiled declarations, -1 is returned, the same as for an unknown name.
			if(MyIsoNs.NewComp.VarDeclare == null)
				return -1;

			// A null Name throws here, unlike in the Write and Read overloads, which catch it.
			Name = Name.ToUpper();
			for(Int32 k = 0;k < MyIsoNs.NewComp.VarDeclare.Count; k++)
				if(MyIsoNs.NewComp.VarDeclare[k] == Name)
					return k;
			return -1;
		}
		public String GetNomerVar(Int32 Addr)
		{
			if(MyIsoNs.NewComp.VarDeclare == null)
				return null;
				
			if(Addr < 0 || Addr >= MyIsoNs.NewComp.VarDeclare.Count)
				return null;
			return (MyIsoNs.NewComp.VarDeclare[Addr]);
		}
		public IList<String> AllVarIso
		{get{return MyIsoNs.NewComp.VarDeclare;}}

		public Boolean WriteVarIsoNs(String Name, Double Val)
		{
			try
			{
				Name = Name.ToUpper();
				// A null VarDeclare throws here, and the catch turns that into false.
				for(Int32 k = 0;k < MyIsoNs.NewComp.VarDeclare.Count; k++)
				{
					if(MyIsoNs.NewComp.VarDeclare[k] == Name)
					{
						MyIsoNs.MyMaster.GetCommand.WriteVarIso(k, Val);
						return true;
					}
				}
			}
			catch
			{return false;}
			return false;
		}
		public Boolean WriteVarIsoNs(Int32 Addr, Double Val)
		{
			// The address is passed on unchecked; any exception from WriteVarIso becomes false.
			try
			{MyIsoNs.MyMaster.GetCommand.WriteVarIso(Addr, Val);}
			catch
			{return false;}
			return true;			
		}
		public Boolean ReadVarIsoNs(String Name, out Double Val)
		{
			try
			{
				Name = Name.ToUpper();
				// Set before the loop so an unknown name returns false with Val at 0.
				Val = 0;
				for(Int32 k = 0;k < MyIsoNs.NewComp.VarDeclare.Count; k++)
				{
					if(MyIsoNs.NewComp.VarDeclare[k] == Name)
					{
						Val = MyIsoNs.MyMaster.GetCommand.ReadVarIso(k);
						return true;
					}
				}
			}
			catch
			{
				Val = 0;
				return false;
			}
			return false;
		}
		public Boolean ReadVarIsoNs(Int32 Addr, out Double Val)
		{
			try
			{Val = MyIsoNs.MyMaster.GetCommand.ReadVarIso(Addr);}
			catch
			{
				Val = 0;
				return false;
			}
			return true;	
		}
	}
}
