/*
 * Marks interpolation points where the tangential axis turns fast compared with the planar path.
 * VarTang acts only when its flag is set, a tangential axis is configured and there are at least
 * two points. VarElemInterp then sets ForceG65 on each point whose next segment exceeds the
 * VelTang ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace GalmeNex
{
    internal class NsVarTang
    {
		#region  Variabili Private

		Master MyMaster;

		#endregion

		#region P&T

		internal Svartang Fvartang;

		#endregion

		#region  Struct

		public struct Svartang
		{
			public double VelTang;
			public bool VarTang;
		}

		#endregion

		#region  Inizializzazione Classe

		internal NsVarTang(Master My)
		{
			Fvartang.VelTang = 0.0;
			Fvartang.VarTang = false;
			MyMaster = My;
		}

		#endregion


		#region Function

		internal void VarTang()
		{

			if (!Fvartang.VarTang || MyMaster.GetLink.MyCpu.AxisTang == -1)
				return;
		    if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count < 2)
				return;
			// The list is changed in place and reassigned. Only the first point of each flagged
			// pair is marked, so the last point is never flagged.
			MyMaster.GetLink.MyCpu.VarCpu[0].LhK = VarElemInterp(MyMaster.GetLink.MyCpu.VarCpu[0].LhK);

		}

		private IList<Axisc> VarElemInterp(IList<Axisc> Tmp)
		{
		    int Axi = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
		    int Axj = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
			
			double Ecxi, Ecyi, Ecxf, Ecyf, Lent, NowVel, vt,Oldvt;
			int Axk = MyMaster.GetLink.MyCpu.AxisTang;
			for (int i = 0; i < Tmp.Count - 1; i++)
			{
			    Ecxi = Tmp[i].AxisCounter[Axi];
			    Ecyi = Tmp[i].AxisCounter[Axj];
				Oldvt = Tmp[i].AxisCounter[Axk];
			    Ecxf = Tmp[i + 1].AxisCounter[Axi];
			    Ecyf = Tmp[i + 1].AxisCounter[Axj];
				vt = Tmp[i + 1].AxisCounter[Axk];

			    double deltax = Math.Abs(Ecxf - Ecxi);
			    double deltay = Math.Abs(Ecyf - Ecyi);
				double deltav = Math.Abs(vt - Oldvt);
				Lent = Math.Sqrt(deltax * deltax + deltay * deltay);
				// This is the tangential change per unit of planar length. A 3,4 planar move
				// (length 5) with a tangential change of 10 gives 2. A zero-length segment gives
				// Infinity, which always flags, or NaN if the tangential axis also stays put,
				// which never flags.
				NowVel = deltav / Lent;
				if(NowVel >= Fvartang.VelTang)
					Tmp[i].ForceG65 = true;
			}
			return Tmp;
		}

		#endregion
	}
}
