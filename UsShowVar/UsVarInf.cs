/*
 * Records one variable's name, address, description and user-generic flag, and starts it
 * unsuspended.
 */
using System;

namespace UsShowVar
	{
	public class UsVarInf
		{
		public UsVarInf(string _VarName, Int32 _AddrVar, string _VarDescr, bool _IsUserGeneric)
			{
			VarName = _VarName;
			AddrVar = _AddrVar;
			VarDescr = _VarDescr;
			IsSuspend = false;
			IsUserGeneric = _IsUserGeneric;
			}
		public bool IsSuspend { get; set; }
		public string VarName { get; set; }
		public string VarDescr { get; set; }
		public Int32 AddrVar { get; set; }
		/// <summary>
		/// The constructor does not set Value, so it starts at 0.0 until something assigns it.
		/// </summary>
		public double Value { get; set; }
		public bool IsUserGeneric { get; set; }
		}
	}
