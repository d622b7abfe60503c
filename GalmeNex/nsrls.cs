using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace GalmeNex
{
	internal class NsRls
	{

		#region Public Function

		/// <summary>
		/// Prendo l'elenco delle matematiche iniziale 
		/// Definisco delle soglia di spostamento minima 
		/// in base alla soglia scarto tutti i punti che sono troppo
		/// vicini, salvo le modifiche in una variabile di appoggio
		/// Se nelle variabili di appoggio ci sono abbastanza punti mi segno il blocco ovvero il pezzo di curva con tutti quei punti corti: 
		/// Da dove parte e dove finisce, poi passo al prossimo punto e se ce ne sono altri corti continuo ad aggiungerli alla variabile di appoggio.
		/// Poi se il punto appartiene ad un blocco devo fare in modo che il risultato finale non e' le spezzata ma una linea retta dalla partenza alla fine,
		/// e dalla partenza alla fine devo partire usando gli angoli come punti di controllo o ________\ oppure come |%### ovvero 
		/// ogni angolo deve rimanere dov'e' primo o secondo punto, in mezzo eventualmente metto un punto in modo che la curva sia il piu continua possibile.
		/// Se il punto non appartiene ad un blocco va aggiunto direttamente al nuovo elenco di matematiche.
		/// </summary>
		internal IList<Axisc> Rls()
		{
			// When the feature is off, or the list has fewer than two entries, the input list
			// itself is returned, not a copy.
			if (!Frls.UseRls)
				return MyMaster.GetLink.MyCpu.VarCpu[0].LhK;

			if(MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count<2)
				return MyMaster.GetLink.MyCpu.VarCpu[0].LhK;

			double TotLen = 0.0;
			IList<Axisc> LhKTemp = new List<Axisc>();
			IList<Axisc> LhkTempMemory = new List<Axisc>();
			int Ayi = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
			int Ayj = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
			int Ayk = MyMaster.GetLink.MyCpu.GetAsseZ;

			double OldEcx = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[Ayi];
			double OldEcy = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[Ayj];
			double OldEcz = 0.0;
			if (Ayk != -1)
				OldEcz = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[Ayk];
			double Ecx,Ecy,Ecz,Len;
			// This is the limit for one short segment. When MinLen is 0 it is taken per entry as
			// Vel / ResQuote instead.
			double lenR = Frls.MinLen;
			int OldCodeG= MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.m_CodeG;
			for (int i = 0; i < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; i++)
			{
				if (Frls.MinLen == 0.0)
				{
					lenR = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].Vel;
					lenR = lenR / MyMaster.GetLink.MyCpu.ResQuote;
				}

				Ecx= MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].AxisCounter[Ayi];
				Ecy= MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].AxisCounter[Ayj];
				Ecz = 0.0;
				if (Ayk != -1)
					Ecz = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].AxisCounter[Ayk];

				MyMaster.GetLink.MyCpu.SetLastAng(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);

				// Only entries with m_CodeG 1 can be merged. A code-1 entry whose neighbours both
				// have a code above 1 is kept as it is.
				if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].m_CodeG == 1)//Lavoro solo con le rapide
				{
					if (i == 0)
					{
						// Reading i + 1 is in range here because Count is at least 2.
						if (OldCodeG > 1 && MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i + 1].m_CodeG > 1)
						{
							LhKTemp.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
							continue;
						}
					}
					else
					{
						if (i == MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count - 1 && MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i - 1].m_CodeG > 1)
						{
							LhKTemp.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
							break;
						}
						else if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i - 1].m_CodeG > 1 && MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i + 1].m_CodeG > 1)
						{
							LhKTemp.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
							continue;
						}
					}

					Len = MyMaster.GetLink.MyCpu.GetLenTratto(Ecx, Ecy, Ecz, OldEcx, OldEcy, OldEcz);


					// Short segments collect in LhkTempMemory, and once their summed length
					// reaches MinLen they become one point. The Old coordinates advance on both
					// paths, so Len is always measured from the previous entry.
					if (Len < lenR)
					{
						LhkTempMemory.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
						TotLen += Len;
						if (TotLen >= Frls.MinLen)
						{
							AddTemp(ref LhkTempMemory, ref LhKTemp, OldEcx, OldEcy);
							LhkTempMemory.Clear();
							TotLen = 0.0;
						}

						OldEcx = Ecx;
						OldEcy = Ecy;
						OldEcz = Ecz;
						continue;
					}
				}

				OldEcx = Ecx;
				OldEcy = Ecy;
				OldEcz = Ecz;


				// Any pending run is written out before the current entry, so the output keeps the
				// input order.
				if (LhkTempMemory.Count > 0)
				{
					AddTemp(ref LhkTempMemory, ref LhKTemp, OldEcx, OldEcy);
					LhkTempMemory.Clear();
					TotLen = 0.0;
				}

				LhKTemp.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
				
			}
			// A single leftover entry is added unchanged, because AddTemp adds nothing for a run
			// of one.
			if (LhkTempMemory.Count == 1)
				LhKTemp.Add(LhkTempMemory[0]);
			else if (LhkTempMemory.Count > 0)
			{
				AddTemp(ref LhkTempMemory, ref LhKTemp, OldEcx, OldEcy);
				LhkTempMemory.Clear();
				TotLen = 0.0;
			}
			return LhKTemp;

		}

		/// <summary>
		/// Replaces a run with one code-1 point that takes the run's last coordinates, line number
		/// and speed. A run of one adds nothing, and callers clear the run afterwards.
		/// </summary>
		private void AddTemp(ref IList<Axisc> Temp, ref IList<Axisc> Final, double Oldx, double Oldy)
		{
			if (Temp.Count == 1)
				return;
			Axisc Tmp = new Axisc();
			Tmp.AxisCounter = new double[MyMaster.GetLoadConfig.Nassi];
			Temp[Temp.Count - 1].AxisCounter.CopyTo(Tmp.AxisCounter, 0);
			Tmp.m_CodeG = 1;
			Tmp.Nlinea = Temp[Temp.Count - 1].Nlinea;
			Tmp.Vel = Temp[Temp.Count - 1].Vel;
			Tmp.RealVel = Tmp.Vel;
			Final.Add(Tmp);
			MyMaster.GetLink.MyCpu.NewAngTang(ref Final, Final.Count - 1, Oldx, Oldy);
		}

		#endregion

		#region Variabili P&T

		internal Srls Frls;

        #endregion

		#region Variabili Private

		Master MyMaster;

		#endregion

		#region Struct

		public struct Srls
		{
			public double MinLen;
			public bool UseRls;
		}


		#endregion

		#region Inizializzazione Classe

		internal NsRls(Master My)
		{
			// MinLen starts at 0.5 and UseRls at false, so Rls passes the list through until the
			// feature is enabled.
			MyMaster = My;
			Frls.MinLen = 0.5;
		}

		#endregion

	}
}
