/*
 * Manages the CPU's workpiece zeros and offsets, selected by a slot index that every public member
 * taking one checks against 0 to 255. A zero or offset can be set from explicit values, from the
 * current theoretical axis positions read through ReadQuotaTeor, or one axis at a time by reading
 * the stored slot, changing one element and writing the whole array back. Zeros go through
 * AbilitaZeri, which applies them to the CPU and then saves them, while offsets go through
 * AbilitaOffset, which only applies them. The suspend flags and the active zero and offset indexes
 * are passed straight to the CPU, and changing the offset index also calls ResetQuote on the
 * master.
 */
using System;

namespace MelleTia
{
	public class ZeroPezzoCs
	{
		private IsoNs MyIsoNs;
		public ZeroPezzoCs(IsoNs Is)
		{ MyIsoNs = Is;}

		public Boolean SospendiZero
		{
			get{return(MyIsoNs.MyMaster.GetLink.MyCpu.SospendiZeri);}
			set{MyIsoNs.MyMaster.GetLink.MyCpu.SospendiZeri = value;}
		}
		public Boolean SospendiOffset
		{
			get{return(MyIsoNs.MyMaster.GetLink.MyCpu.SospendiOffset);}
			set{MyIsoNs.MyMaster.GetLink.MyCpu.SospendiOffset = value;}
		}
		public Boolean SospendiOffsetTesta
		{
			get{return(MyIsoNs.MyMaster.GetLink.MyCpu.SospendiOffsetTesta);}
			set{MyIsoNs.MyMaster.GetLink.MyCpu.SospendiOffsetTesta = value;}
		}

		public void SetZeroSingleAxisToPosition(Double Val, Int32 Index, Int32 Axis)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));

			if(Axis < 0 || Axis > MyIsoNs.MyMaster.GetLoadConfig.Nassi)
				throw (new System.Exception("Axis zero out of range"));
            
			// The whole stored zero array is read and written back with one element changed, e.g.
			// zeros {10, 20, 30} with Axis 1 and Val 5 become {10, 5, 30}.
			Double[] ArrZero = GetZeroPosition(Index);
			ArrZero[Axis] = Val;
			SetToPosition(ArrZero, Index);
		}
		public void SetOffsetSingleAxisToPosition(Double Val, Int32 Index, Int32 Axis)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index offset out of range"));

			if(Axis < 0 || Axis > MyIsoNs.MyMaster.GetLoadConfig.Nassi)
				throw (new System.Exception("Axis offset out of range"));

			// Same read-modify-write as for zeros, but the result is applied as an offset without
			// the save step.
			Double[] ArrOffset = GetOffsetPosition(Index);
			ArrOffset[Axis] = Val;
			SetOffsetToPosition(ArrOffset, Index);
		}
		public void SetZeroSingleAxisActualPosition(Int32 Index, Int32 Axis)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));

			if(Axis < 0 || Axis > MyIsoNs.MyMaster.GetLoadConfig.Nassi)
				throw (new System.Exception("Axis zero out of range"));

			// Theoretical positions are read for all Nassi axes, but only the chosen axis's value
			// replaces its element in the stored zero.
			Double[] TeorQuote = new Double[MyIsoNs.MyMaster.GetLoadConfig.Nassi];
			Double TeorVal;
			//Recuper gli ultimi valori teorici le quote pezzo/attrezzo vengono inviati al cn IsoNs con un evento quote_out
			for(Int32 k = 0;k < MyIsoNs.MyMaster.GetLoadConfig.Nassi; k++)
				TeorQuote[k] = MyIsoNs.MyMaster.GetCommand.ReadQuotaTeor(k);

			TeorVal = TeorQuote[Axis];

			Double[] ArrZero = GetZeroPosition(Index);
			// The other axes keep their stored zero values.
			ArrZero[Axis] = TeorVal;

			SetToPosition(ArrZero, Index);
		}
		public void SetOffsetSingleAxisActualPosition(Int32 Index, Int32 Axis)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index offset out of range"));

			if(Axis < 0 || Axis > MyIsoNs.MyMaster.GetLoadConfig.Nassi)
				throw (new System.Exception("Axis zero out of range"));

			Double[] TeorQuote = new Double[MyIsoNs.MyMaster.GetLoadConfig.Nassi];
			Double TeorVal;
			//Recuper gli ultimi valori teorici le quote pezzo/attrezzo vengono inviati al cn IsoNs con un evento quote_out
			for(Int32 k = 0;k < MyIsoNs.MyMaster.GetLoadConfig.Nassi; k++)
				TeorQuote[k] = MyIsoNs.MyMaster.GetCommand.ReadQuotaTeor(k);

			TeorVal = TeorQuote[Axis];

			Double[] ArrOffset = GetOffsetPosition(Index);
			// Only the chosen axis takes the current theoretical position; the other offset axes
			// are unchanged.
			ArrOffset[Axis] = TeorVal;

			SetOffsetToPosition(ArrOffset, Index);
		}
		public void SetActualPosition(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));

			Double[] TeorQuote = new Double[MyIsoNs.MyMaster.GetLoadConfig.Nassi];

			//Recuper gli ultimi valori teorici le quote pezzo/attrezzo vengono inviati al cn IsoNs con un evento quote_out
			for(Int32 k = 0;k < MyIsoNs.MyMaster.GetLoadConfig.Nassi; k++)
				TeorQuote[k] = MyIsoNs.MyMaster.GetCommand.ReadQuotaTeor(k);

			// Every axis of the zero takes the current theoretical position, and the zero is then
			// saved.
			AbilitaZeri(TeorQuote, Index);
		}
		public void SetOffsetActualPosition(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index offset out of range"));

			Double[] TeorQuote = new Double[MyIsoNs.MyMaster.GetLoadConfig.Nassi];

			//Recuper gli ultimi valori teorici le quote pezzo/attrezzo vengono inviati al cn IsoNs con un evento quote_out
			for(Int32 k = 0;k < MyIsoNs.MyMaster.GetLoadConfig.Nassi; k++)
				TeorQuote[k] = MyIsoNs.MyMaster.GetCommand.ReadQuotaTeor(k);

			// Every axis of the offset takes the current theoretical position; offsets are applied
			// without the save step that zeros get.
			AbilitaOffset(TeorQuote, Index);
		}
		/// <summary>
		/// The zero is applied first and then saved, with null passed as the values and only the
		/// index given.
		/// </summary>
		void AbilitaZeri(Double[] Val, Int32 Index)
		{
			MyIsoNs.MyMaster.GetLink.MyCpu.ZeroPezzo(Val, Index);
			MyIsoNs.MyMaster.GetLink.MyCpu.SaveZeri(null, Index);
		}
		void AbilitaOffset(Double[] Val, Int32 Index)
		{MyIsoNs.MyMaster.GetLink.MyCpu.SetOffsetPezzo(Val, Index);}
		/// <summary>
		/// Val goes to the CPU as is; its length is not compared with the axis count here.
		/// </summary>
		public void SetToPosition(Double[] Val, Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));
			AbilitaZeri(Val, Index);
		}
		public void SetOffsetToPosition(Double[] Val, Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index offset out of range"));
			AbilitaOffset(Val, Index);
		}
		public void Disable(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));

			// Only the index is checked; the CPU decides what disabling a slot does to the active
			// zero.
			MyIsoNs.MyMaster.GetLink.MyCpu.DisableZeroPezzo(Index);
		}
		public void OffsetDisable(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index offset out of range"));

			MyIsoNs.MyMaster.GetLink.MyCpu.DisableOffsetPezzo(Index);
		}
		/// <summary>
		/// Reads zeros through the CPU's GetZeriByFile, whereas GetZeroPosition reads the
		/// VarCpu[0].AxisZeri entry.
		/// </summary>
		public Double[] GetZeriByFile(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));

			return(MyIsoNs.MyMaster.GetLink.MyCpu.GetZeriByFile(Index));
		}
		public Double[] GetZeroPosition(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index zero out of range"));

			// Only VarCpu[0] is consulted for the stored zeros.
			return(MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].AxisZeri[Index].Count);
		}
		public Double[] GetOffsetPosition(Int32 Index)
		{
			if(Index < 0 || Index > 255)
				throw (new System.Exception("Index offset out of range"));

			return(MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].AxisOffset[Index].Count);
		}

		public Int32 IndexZero
		{
			// The zero index lives on the CPU itself, while the offset index is
			// VarCpu[0].PuntOffset.
			get{return(MyIsoNs.MyMaster.GetLink.MyCpu.IndexZero);}
			set{
					if(value < 0 || value > 255)
						throw (new System.Exception("Index zero out of range"));

					MyIsoNs.MyMaster.GetLink.MyCpu.IndexZero = value;}
		}
		public Int32 IndexOffset
		{
			get{return(MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].PuntOffset);}
			set{
					if(value < 0 || value > 255)
						throw (new System.Exception("Index offset out of range"));

					MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].PuntOffset = value;
					// Changing the offset index is followed by ResetQuote on the master; setting
					// IndexZero does not do this.
					MyIsoNs.MyMaster.ResetQuote();
				}
		}
	}
}
