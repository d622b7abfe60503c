using System;
using System.Collections.Generic;
using GalmeNex;

namespace UsWork
{
	/// <summary>
	/// Origins and offsets each have 256 slots. Setter methods return 0 on success, 1 for a slot
	/// outside 0-255 and 2 for a bad axis or array length. Readers return null instead, and the
	/// index properties throw.
	/// </summary>
	public class UsOffsetAndOriginsCs
	{
		private IsoUs MyIsoUs;
		public UsOffsetAndOriginsCs(IsoUs _MyIsoUs)
		{
			MyIsoUs = _MyIsoUs;
		}

		/// <summary>
		/// Metodo per leggere l'origine corrente
		/// </summary>
		/// <returns>Ritorna l'origine corrente</returns>
		public double[] GetCurrentOriginSetted()
		{
			// The result length follows UsConfig.NumberOfAxes, one entry per axis.
			double[] Value = new double[MyIsoUs.UsConfig.NumberOfAxes];
			// Each axis may point at a different origin slot. With PuntZeroPezzo = {3, 0}, axis 0
			// reads AxisZeri[3].Count[0] and axis 1 reads AxisZeri[0].Count[1].
			for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)Value[i] = MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AxisZeri[MyIsoUs.MyMaster.GetLink.MyCpu.PuntZeroPezzo[i]].Count[i];
			return Value;
		}


		/// <summary>
		/// Restituisce gli offset attualmente settati
		/// </summary>
		/// <returns>Ritorna gli offset attualmente Settati</returns>
		public double[] GetCurrentOffsetSetted()
		{
			double[] Value = new double[MyIsoUs.UsConfig.NumberOfAxes];
			for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				// Unlike origins, offsets use one shared slot, PuntOffset, for every axis.
				Value[i]=MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AxisOffset[MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].PuntOffset].Count[i];
				// When an extension exists, its total replaces the CPU value for that axis rather
				// than adding to it.
				if(MyIsoUs.MyMaster.MyExtension!=null)Value[i]= MyIsoUs.MyMaster.MyExtension.GetTotalOffset(i);
			}
			
			return Value;
		}


		/// <summary>
		/// Metodo per sapere se la funzione origini è attiva
		/// </summary>
		public bool IsOrigins
		{
			get
			{
				// Suspension wins, so stored non-zero origins still report false.
				if (OriginsSuspend) return false;
				for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)
				{
					// Returns true on the first axis whose selected origin is non-zero. All zeros,
					// or no axes configured, give false.
					if (MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AxisZeri[MyIsoUs.MyMaster.GetLink.MyCpu.PuntZeroPezzo[i]].Count[i] != 0) return true;
				}
				return false;

			}
		}

		/// <summary>
		/// Metodo per avere tutti i file di origine delle utente
		/// </summary>
		/// <returns>Valori delle origini trovate</returns>
		public IList<FileZeri> GetAllOriginsByFile
		{
			get
			{
				return MyIsoUs.MyMaster.GetLink.MyCpu.GetFileZeri;
			}
		}


		/// <summary>
		/// Metodo G43 da tabella
		/// </summary>
		/// <param name="Kmode">Modo per l'attivazione della compensazione [0-3]</param>
		/// <param name="Axis">Asse da compensare [0-?]</param>
		/// <param name="Direction">Direzione della compensazione 0(true)-1(false)</param>
		/// <returns></returns>
		public bool IsoG43FromTable(int Kmode, int Axis, bool Direction)
		{
			// The table form is the length form with a ToolLen of 0.
			return IsoG43FromLen(0, Kmode, Axis, Direction);
		}

		/// <summary>
		/// Metodo G43 da tabella
		/// </summary>
		/// <param name="ToolLen">Lunghezza basetta da sommare alla tabella</param>
		/// <param name="Kmode">Modo per l'attivazione della compensazione [0-3]</param>
		/// <param name="Axis">Asse da compensare [0-?]</param>
		/// <param name="Direction">Direzione della compensazione 0(true)-1(false)</param>
		/// <returns></returns>
		public bool IsoG43FromLen(double ToolLen, int Kmode, int Axis, bool  Direction)
		{
			if (Axis < 0 || Axis > MyIsoUs.UsConfig.NumberOfAxes) return false;
			// Running blocks G43 even when paused, unlike simulation. Any refusal returns false
			// without sending CommandG43.
			if (MyIsoUs.UsCnCStatusWord.IsStatusRun) return false;
			MyIsoUs.MyMaster.GetCommand.CommandG43(ToolLen, Kmode,Axis, Direction);
			return true;
		}

		/// <summary>
		/// Metodo per eseguire il comando iso G44
		/// </summary>
		/// <param name="G44Ext">Valore di offset</param>
		/// <returns></returns>
		public bool IsoG44(int G44Ext)
		{
			// The same running rule as G43 applies. G44Ext is passed on without a range check.
			if (MyIsoUs.UsCnCStatusWord.IsStatusRun) return  false;
			MyIsoUs.MyMaster.GetCommand.CommandG44(G44Ext);
			return true;
		}


		/// <summary>
		/// Proprietà per poter sapere lo stato della compensazione relativa alla G43
		/// </summary>
		public bool IsoG43State
		{
			get
			{
				return MyIsoUs.MyMaster.GetLink.MyCpu.AttivaCorrG43;
			}
		}

		


		/// <summary>
		/// Metodo per sapere se la funzione Offset è attiva
		/// </summary>
		/// <returns></returns>
		public bool IsOffset
		{
			get
			{
                // Suspension wins here too. HeadOffsetSuspend is not consulted.
                if (OffsetSuspend) return false;
				for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)
				{
					if (MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].AxisOffset[MyIsoUs.MyMaster.GetLink.MyCpu.VarCpu[0].PuntOffset].Count[i] != 0) return true;
					// Either source counts: a non-zero CPU slot or a non-zero extension total
					// makes offsets active.
					if (MyIsoUs.MyMaster.MyExtension != null)
					{
						if (MyIsoUs.MyMaster.MyExtension.GetTotalOffset(i) != 0) return true;
					}
				}
				return false;

			}
		}

		/// <summary>
		/// Funzione per abilitare la respons delle origini
		/// </summary>
		public bool OriginsSuspend
		{
			get
			{
                // Read by IsOrigins, where true makes it report false regardless of stored values.
                return MyIsoUs.MyIsoNs.ZeroPezzo.SospendiZero;
			}
			set
			{
				MyIsoUs.MyIsoNs.ZeroPezzo.SospendiZero = value;
			}
		}




		/// <summary>
		/// Funzione per abilitare l'offset 
		/// </summary>
		public bool OffsetSuspend
		{
			get
			{
				// Read by IsOffset in the same way as OriginsSuspend.
				return MyIsoUs.MyIsoNs.ZeroPezzo.SospendiOffset;
			}
			set
			{
                MyIsoUs.MyIsoNs.ZeroPezzo.SospendiOffset = value;
			}
		}



        /// <summary>
        /// Funzione per abilitare l'offset Testa
        /// </summary>
        public bool HeadOffsetSuspend
        {
            get
            {
                return MyIsoUs.MyIsoNs.ZeroPezzo.SospendiOffsetTesta;
            }
            set
            {
                MyIsoUs.MyIsoNs.ZeroPezzo.SospendiOffsetTesta = value;
            }
        }




		/// <summary>
        /// Metodo per settare manualmente un offset su di un asse alla posizione di valore corrente passato per parametro
		/// </summary>
		/// <param name="OffsetValue">Valore Offset</param>
		/// <param name="OffsetIndex">Indice da settare [0-255]</param>
		/// <param name="AxisIndex">Asse da settare [0-max Config Assi]</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxisOffsetToPosition(double OffsetValue, int OffsetIndex, int AxisIndex)
		{
			// The slot is checked before the axis, so when both are bad the result is 1.
			if (OffsetIndex < 0 || OffsetIndex > 255) return 1;  //"OffsetIndex out of range"
			if (AxisIndex < 0 || AxisIndex > MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi) return 2; //"AxisIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.SetOffsetSingleAxisToPosition(OffsetValue, OffsetIndex, AxisIndex);
			return 0;
		}

		/// <summary>
		/// Metodo per settare l'origine alla posizione di valore corrente corrente passato per parametro
		/// </summary>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <param name="OriginValue">Valore Origine</param>
		/// <param name="AxisIndex">Asse da settare [0-max Config Assi]</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxisOriginToPosition(double OriginValue, int OriginIndex, int AxisIndex)
		{
			if (OriginIndex < 0 || OriginIndex > 255) return 1;  //"OriginIndex out of range"
			if (AxisIndex < 0 || AxisIndex > MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi) return 2; //"AxisIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.SetZeroSingleAxisToPosition(OriginValue, OriginIndex, AxisIndex);
			return 0;
		}

		public void ActivateOriginFile()
		{
			IList<FileZeri> _Read = GetAllOriginsByFile;
		}

		/// <summary>
		/// Metodo per settare l'origine alla posizione di valore corrente correnti
		/// </summary>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <param name="AxisIndex">Asse da settare [0-max Config Assi]</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxisOriginToCurrentPosition(int OriginIndex, int AxisIndex)
		{
			if (OriginIndex < 0 || OriginIndex > 255) return 1;  //"OriginIndex out of range"
			if (AxisIndex < 0 || AxisIndex > MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi) return 2; //"AxisIndex out of range"
            MyIsoUs.MyIsoNs.ZeroPezzo.SetZeroSingleAxisActualPosition(OriginIndex, AxisIndex);
			return 0;
		}


		/// <summary>
		/// Metodo per settare l'offset alla posizione di valore corrente corrente
		/// </summary>
		/// <param name="OffsetIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <param name="AxisIndex">Asse da settare [0-max Config Assi]</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxisOffsetToCurrentPosition(int OffsetIndex, int AxisIndex)
		{
			if (OffsetIndex < 0 || OffsetIndex > 255) return 1;  //"OffsetIndex out of range"
			if (AxisIndex < 0 || AxisIndex > MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi ) return 2; //"AxisIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.SetOffsetSingleAxisActualPosition(OffsetIndex, AxisIndex);
			return 0;
		}

		/// <summary>
        /// Metodo per settare le origini di tutti gli assi alla posizione di valore corrente corrente
		/// </summary>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxesOriginsToCurrentPosition(int OriginIndex)
		{
			if (OriginIndex < 0 || OriginIndex > 255) return 1;  //"OriginIndex out of range"
			// With no axis argument, 1 is the only error this can return.
			MyIsoUs.MyIsoNs.ZeroPezzo.SetActualPosition(OriginIndex);
			return 0;
		}


		/// <summary>
		/// Metodo per settare l'offset di tutti gli assi alla posizione di valore corrente corrente
		/// </summary>
		/// <param name="OffsetIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxesOffsetToCurrentPosition(int OffsetIndex)
		{
			if (OffsetIndex < 0 || OffsetIndex > 255) return 1;  //"OffsetIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.SetOffsetActualPosition(OffsetIndex);
			return 0;
		}


		/// <summary>
        /// Metodo per settare le origini di tutti gli asse alla posizione di valore corrente passato per parametro
		/// </summary>
		/// <param name="OriginsValue">Valores delle origini</param>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxesOriginToPosition(double[] OriginsValue, int OriginIndex)
		{
			if (OriginIndex < 0 || OriginIndex > 255) return 1;  //"OriginIndex out of range"
			// The length must equal Nassi exactly, so 2 here reports a length mismatch. A null
			// array throws rather than returning a code.
			if (OriginsValue.Length != MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi) return 2; //"AxisIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.SetToPosition(OriginsValue,OriginIndex);
			return 0;
		}


		/// <summary>
		/// Metodo per settare l'offset di tutti gli assi alla posizione di valore corrente corrente
		/// </summary>
		/// <param name="OffsetValue">Valori degli offset</param>
		/// <param name="OffsetIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Lo 0 se tutto è andato a buon fine o un codice errore associato alla funzione</returns>
		public int SetAxesOffsetToPosition(double[] OffsetValue, int OffsetIndex)
		{
			if (OffsetIndex < 0 || OffsetIndex > 255) return 1;  //"OffsetIndex out of range"
			if (OffsetValue.Length != MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi) return 2; //"AxisIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.SetOffsetToPosition(OffsetValue, OffsetIndex);
			return 0;
		}



		/// <summary>
		/// Metodo per abbassare l'attivazione dell'origine
		/// </summary>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns></returns>
		public int AxesOriginDisable(int OriginIndex)
		{
			if (OriginIndex < 0 || OriginIndex > 255) return 1;  //"OriginIndex out of range"
			// Only a bad slot is rejected; there is no axis check.
			MyIsoUs.MyIsoNs.ZeroPezzo.Disable(OriginIndex);
			return 0;
		}


		/// <summary>
		/// Metodo per abbassare l'attivazione dell'offset
		/// </summary>
		/// <param name="OffsetIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns></returns>
		public int AxesOffsetDisable(int OffsetIndex)
		{
			if (OffsetIndex < 0 || OffsetIndex > 255) return 1;  //"OffsetIndex out of range"
			MyIsoUs.MyIsoNs.ZeroPezzo.OffsetDisable(OffsetIndex);
			return 0;
		}



		/// <summary>
		/// Leggere il valori di un indice di origine
		/// </summary>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Valori del Origine richiesto</returns>
		public double[] GetOriginsFromUsFile(int OriginIndex)
		{
			// An out-of-range slot gives null, not an error code, so callers must check before
			// indexing.
			if (OriginIndex < 0 || OriginIndex > 255) return null;  
			return MyIsoUs.MyIsoNs.ZeroPezzo.GetZeriByFile(OriginIndex);
		}


		/// <summary>
		/// Leggere valori origini attuali della macchina
		/// </summary>
		/// <param name="OriginIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Valori delle origini attuali</returns>
		public double[] GetCurrentOrigins(int OriginIndex)
		{
			if (OriginIndex < 0 || OriginIndex > 255) return null;
			return MyIsoUs.MyIsoNs.ZeroPezzo.GetZeroPosition(OriginIndex);
		}


		/// <summary>
		/// Leggere valori di un'indice di Offsett
		/// </summary>
		/// <param name="OffsetIndex">Indice da settare [0-255] corrsipondenti a G54.1 P1-G54.1 P256</param>
		/// <returns>Valori di un'indice di Offsett</returns>
		public double[] GetCurrentOffset(int OffsetIndex)
		{
			if (OffsetIndex < 0 || OffsetIndex > 255) return null; 
			return MyIsoUs.MyIsoNs.ZeroPezzo.GetOffsetPosition(OffsetIndex);
		}


		/// <summary>
        /// Gestione indice per ogni asse
		/// </summary>
		public int[] SingleAxisIndexOrigin
		{
			get
			{
				// Returns a fresh array, so changing it has no effect until it is assigned back
				// through the setter.
				int[] ret = new int[MyIsoUs.UsConfig.NumberOfAxes]; 
				for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++) ret[i] = MyIsoUs.MyMaster.GetLink.MyCpu.PuntZeroPezzo[i];
				return ret;
			}
			set
			{
				for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)
				{
					// Writes axis by axis, so a throw part way leaves earlier axes already
					// changed. An array shorter than NumberOfAxes throws IndexOutOfRangeException
					// part way in the same manner.
					if (value[i] >= MyIsoUs.UsConfig.NumberOfAxes) throw new Exception("Error Axis Number");
					MyIsoUs.MyMaster.GetLink.MyCpu.PuntZeroPezzo[i] = value[i];
				}
			}
		}

        /// <summary>
        /// Rappresenta l'indice attuale selezionato dell'origine
        /// </summary>
		public int IndexOrigin
		{
			get
			{
				return MyIsoUs.MyIsoNs.MyMaster.GetLink.MyCpu.IndexZero;
			}
			set
			{
				// Throws rather than returning a code like the setter methods. The selected origin
				// slot is kept on the CPU link.
				if (value < 0 || value > 255) throw new Exception("Origin Index out of range");
				MyIsoUs.MyIsoNs.MyMaster.GetLink.MyCpu.IndexZero = value;
			}
		}

        /// <summary>
        /// Rappresenta l'indice attuale selezionato dell'Offset
        /// </summary>
        public int IndexOffset
        {
            get
            {
                return MyIsoUs.MyIsoNs.ZeroPezzo.IndexOffset;
            }
            set
            {
                // The offset slot is kept on ZeroPezzo, unlike IndexOrigin, which is on the CPU
                // link.
                if (value < 0 || value > 255) throw new Exception("Offset Index out of range");
                MyIsoUs.MyIsoNs.ZeroPezzo.IndexOffset = value;
            }
        }

    }
}
