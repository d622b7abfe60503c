using System.Text;

namespace GalmeNex
{
   public class G108ChangeUs{
      public int Master { get; set; }
      public int Slave { get; set; }
      public int[] Limits=new int[2];
      public int[] SecondLimits=new int[2];
   }
	/// <summary>
	/// VcpuGestIO manages the I/O for the isoNS engine, it is a component of Vcpu
	/// </summary>
   public class VcpuGestIO
   {
      Master MyMaster;
      Vcpu MyCpu;

      /// <summary>
      /// Both references are stored and used on every call; no method checks them for null.
      /// </summary>
      public VcpuGestIO ( Master master, Vcpu cpu ) {
         MyMaster = master;
         MyCpu = cpu;
      }

      /// <summary>
      /// Write On FPGA Ios
      /// </summary>
      /// <param name="Nout">Ios number</param>
      /// <param name="Val">Ios value 1 or 0 </param>
      public void SetResDigitalIO ( int Nout, double Val ) {
         if ( Nout < 0 || Nout >= 256 ) {
            MyCpu.RunTimeError = RunError.NumberIO;
            return;
         }
         // The cast truncates toward zero, so 0.9 writes 0 and -1.7 writes -1.
         int Value = ( int ) Val;
         MyCpu.MyCommand.SetResDigitalOutI ( Nout, Value );
      }

      /// <summary>
      /// Return the actual analog input 
      /// </summary>
      /// <param name="Ninput">Analog input number (0..7) </param>
      /// <returns></returns>
      public double ReadAnalogInput ( int Ninput ) {
         // check error ( Ninput )
         if ( Ninput < 0 || Ninput >= 8 ) // Max 7
         {
            MyCpu.RunTimeError = RunError.NumberAnalogInput;
            // A rejected index returns 0 with RunTimeError set, so callers must check RunTimeError
            // to tell it from a real 0 reading.
            return 0;
         }
         int val = MyCpu.MyCommand.ReadAnalog ( Ninput );
         return val;
      }

      /// <summary>
      /// Return the value of an encoder channel
      /// </summary>
      /// <param name="Ninput">Encoder channel (0..15)</param>
      /// <returns></returns>
      public double ReadChEncoder ( int Ninput ) {
         if ( Ninput < 0 || Ninput >= 16 )
         {
            MyCpu.RunTimeError = RunError.NumberEncoder;
            return 0;
         }
         int val = MyCpu.MyCommand.ReadEnc ( Ninput );
         return val;
      }

      /// <summary>
      /// Write an analog Output on FPGA
      /// </summary>
      /// <param name="Nout">Analog Output number (0..15)</param>
      /// <param name="Val">Val to write</param>
      public void WriteAnalogIO ( int Nout, double Val ) {
         if ( Nout < 0 || Nout >= 16 ) {
            MyCpu.RunTimeError = RunError.NumberAnalogOutput;
            return;
         }
         int Value = ( int ) Val;
         MyCpu.MyCommand.WriteAnalogOutI ( Nout, Value );
      }

      public double ReadDigitalOut ( int Nout ) {
         if ( Nout >= 256 || Nout < 0 ) {
            MyCpu.RunTimeError = RunError.NumberIO;
            return 0d;
         }
         // Each 32-bit word holds 32 I/O bits and words are 4 bytes apart. For example, Nout 37
         // reads the word at GetOutVrt + 4 and tests bit 5.
         int NumberVeryLink = Nout / 32;
         int RemainIO = Nout - ( NumberVeryLink * 32 );
         int Out = MyMaster.GetLink.GetVeryLink.ReadInt32 ( MyCpu.MyFixed.GetOutVrt + ( NumberVeryLink * 4 ) );
         int op = 1;
         op <<= RemainIO;
         // At bit 31, op is int.MinValue, and the mask test still gives 1 when that bit is set.
         if ( ( Out & op ) == op )
            return 1d;
         else
            return 0d;

      }
      public double ReadDigitalInput ( int Ninput ) {
         if ( Ninput >= 256 || Ninput < 0 ) {
            // This reports a different error code than ReadDigitalOut, although the 0..255 range
            // is the same.
            MyCpu.RunTimeError = RunError.WrongInputM60;
            return 0d;
         }
         // Same layout as the outputs, but based at GetIngVrt. For example, Ninput 64 reads
         // GetIngVrt + 8, bit 0.
         int NumberVeryLink = Ninput / 32;
         int RemainIO = Ninput - ( NumberVeryLink * 32 );
         int Out = MyMaster.GetLink.GetVeryLink.ReadInt32 ( MyCpu.MyFixed.GetIngVrt + ( NumberVeryLink * 4 ) );
		 int op = 1;
         op <<= RemainIO;
         if ( ( Out & op ) == op )
            return 1d;
         else
            return 0d;
      }
      /// <summary>
      /// Read the Theorical quota ISO command - MASTER
      /// </summary>
      /// <param name="Nasse">Logial axis number</param>
      /// <returns></returns>
      public double ReadQuotaTeor ( int Nasse ) {
         int Valor;
			double UnitLungo;
			
			if(!MyMaster.GetLink.IsDemoVersion){
            if ( MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == CpuType.S5Type ) {
               Valor = MyMaster.GetLink.MyCpu.MyUsTimeCalc.CalcPxInterp.ReadDemandPosition ( Nasse );
				}else{
               int FormulaMac = MyCpu.MyFixed.GetQuoteTeor + ( Nasse * 4 );
					Valor = MyMaster.GetLink.GetVeryLink.ReadInt32(FormulaMac);
				}
				// The raw counts are scaled to ISO units. For example, Valor 12500 with ResQuote
				// 1000 gives 12.5.
				UnitLungo=Valor;
				UnitLungo /= MyCpu.ResQuote;
			}else
				UnitLungo=MyCpu.MyGestIstr.GetCounterAxis(Nasse);
         return UnitLungo;
      }

      /// <summary>
      /// Read the Actual quota from FPGA in ISO UNIT
      /// </summary>
      /// <param name="Nasse">Logial axis number</param>
      /// <returns>Actual Position</returns>
      public double ReadQuotaReal ( int Nasse ) {
			
			// S5Type delegates before the gantry remap below, so the theoretical position of the
			// unmapped axis is returned.
			if ( MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == CpuType.S5Type )
				return this.ReadQuotaTeor(Nasse);
									
			// The logical axis is replaced by its gantry entry before the address is built. There
			// is no bounds check here, so an index outside AxisGantry throws.
			Nasse = MyMaster.GetLoadConfig.AxisGantry [ Nasse ];
         int Valor;
         double UnitLungo ;
         if ( !MyMaster.GetLink.IsDemoVersion ) {
            int Formula = MyCpu.MyFixed.GetQuoteReal + ( Nasse * 4 );
            Valor = MyMaster.GetLink.GetVeryLink.ReadInt32 (Formula);
            UnitLungo = Valor;
            UnitLungo /= MyCpu.ResQuote;
         } else
				UnitLungo=MyCpu.MyGestIstr.GetCounterAxis(Nasse);

         return UnitLungo;
      }

      /// <summary>
      /// Read a parM Macro (with link to VCNCServer )
      /// </summary>
      /// <param name="Npar">ParM Number</param>
      /// <returns>Value of ParM i Float</returns>
      public double ReadParM ( int Npar ) {

         // The upper bound comes from the loaded configuration, not a fixed size.
         if ( Npar < 0 || Npar >= MyMaster.GetLoadConfig.GetNvarM ) {
            MyCpu.RunTimeError = RunError.NumberParM;
            return 0;
         }
         int Valor;
         int Formula = MyCpu.MyFixed.GetAddrParM ( Npar );
         Valor = MyMaster.GetLink.GetVeryLink.ReadInt32 ( Formula );
         return Valor;
      }

      /// <summary>
      /// Set a parM macro (with link to VCNCServer)
      /// </summary>
      /// <param name="Npar">ParM Number</param>
      /// <param name="Val">Value of ParM in Float</param>
      public void SetParM ( int Npar, double Val ) {
         if ( Npar < 0 || Npar >= MyMaster.GetLoadConfig.GetNvarM ) {
            MyCpu.RunTimeError = RunError.NumberParM;
            return;
         }
         int Value = ( int ) Val;
         int Formula = MyCpu.MyFixed.GetAddrParM ( Npar );
         MyMaster.GetLink.GetVeryLink.WriteInt32 ( Formula, Value );
         return;

      }

      /// <summary>
      /// Set a Parameter macro
      /// </summary>
      /// <param name="Npar">ParMac number (0..255)</param>
      /// <param name="Val">ParMac value</param>
      public void SetParMac ( int Npar, double Val ) {
         if ( Npar < 0 || Npar >= 256 ) {
            MyCpu.RunTimeError = RunError.NumberParMac;
            return;
         }
         int Value = ( int ) Val;
         // The index becomes a byte offset after validation, 4 bytes per entry. For example, Npar
         // 10 gives GetParMac + 40.
         Npar *= 4;
         int Formula = MyCpu.MyFixed.GetParMac + Npar;
         MyMaster.GetLink.GetVeryLink.WriteInt32 ( Formula, Value );
      }

      /// <summary>
      /// Read a Parameter Macro
      /// </summary>
      /// <param name="Npar">ParMac number (0..255)</param>
      /// <returns>ParMac value</returns>
      public double ReadParMac ( int Npar ) {
         if ( Npar < 0 || Npar >= 256 ) {
            MyCpu.RunTimeError = RunError.NumberParMac;
            return 0d;
         }

         Npar *= 4;
         int Valor;
         int Formula = MyCpu.MyFixed.GetParMac + Npar;
         Valor = MyMaster.GetLink.GetVeryLink.ReadInt32 ( Formula );
         return Valor;
      }

      /// <summary>
      /// Set the value of a fixed var
      /// </summary>
      /// <param name="Nvar">Var Number (0..255)</param>
      /// <param name="Val">Var value</param>
      public void SetVarFixed ( int Nvar, double Val ) {
         if ( Nvar < 0 || Nvar >= 256 ) {
            MyCpu.RunTimeError = RunError.NumberFixedPar;
            return;
         }
         int Value = ( int ) Val;
         // Converts the index to a 4-byte-stride offset. For example, Nvar 255 gives GetAddrFixed
         // + 1020.
         Nvar *= 4;
         int Formula = MyCpu.MyFixed.GetAddrFixed + Nvar;
         MyMaster.GetLink.GetVeryLink.WriteInt32 ( Formula, Value );
      }

      public void SetVarUser ( int Nvar, double Val ) {
         // Only 30 user variables are accepted. The address comes from GetAbsoluteGeneric rather
         // than a fixed stride.
         if ( Nvar < 0 || Nvar >= 30 ) {
            MyCpu.RunTimeError = RunError.NumberVarUser;
            return;
         }
         int Value = ( int ) Val;
         MyMaster.GetLink.GetVeryLink.WriteInt32 ( MyCpu.MyCommand.GetAbsoluteGeneric ( Nvar ), Value );
      }
      public double ReadVarUser ( int Nvar ) {
         if ( Nvar < 0 || Nvar >= 30 ) {
            MyCpu.RunTimeError = RunError.NumberVarUser;
            return 0d;
         }
         int Val = MyMaster.GetLink.GetVeryLink.ReadInt32 ( MyCpu.MyCommand.GetAbsoluteGeneric ( Nvar ) );
         return Val;
      }
      /// <summary>
      /// Read a Fixed var
      /// </summary>
      /// <param name="Nvar">Var Nvar (0..255) </param>
      /// <returns>Fixed Var</returns>
      public double ReadVarFixed ( int Nvar ) {
         if ( Nvar < 0 || Nvar >= 256 ) {
            MyCpu.RunTimeError = RunError.NumberFixedPar;
            return 0d;
         }
         int Valor;
         int Formula = MyCpu.MyFixed.GetAddrFixed + ( Nvar * 4 );
         Valor = MyMaster.GetLink.GetVeryLink.ReadInt32 ( Formula );
         return Valor;
      }
   }
}
