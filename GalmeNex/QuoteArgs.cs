/*
 * Event argument types that carry controller data to subscribers. QuoteArgs holds three per-axis
 * integer arrays (value, real value and error) with per-axis decimal and unit digit counts, and
 * turns any of them into display strings on demand through GetFormat. BoolArgs, ErrorArgs,
 * PauseArgs and HEArgs turn a nonzero int into true, and PauseArgs hides its code and line when
 * that flag is false. TxBlock derives a transfer percentage, and TimeScan bundles scan time
 * statistics.
 */
using System;
using System.IO;

namespace GalmeNex
{
	public class QuoteArgs : EventArgs
	{
		private int[] value;
		private int[] realvalue;
		private int mask;
		private int[] ndecimal;
		private int[] nunita;
		private int[] quotaerr;
		private bool visuazeri;

		/// <summary>
		/// Scratch strings shared by every GetFormat call; each branch resets them before building
		/// its padding.
		/// </summary>
		private string Temp1;
		private string Temp2;

		public QuoteArgs(int[] realvalue, int[] value, int mask, int[] ndecimal, int[] nunita, bool visuazeri, int[] qerr)
		{
			this.value = value;
			this.realvalue = realvalue;
			this.mask = mask;
			this.ndecimal = ndecimal;
			this.nunita = nunita;
			this.visuazeri = visuazeri;
            quotaerr = qerr;
		}
        public int[] SpaceError
        {
            get { return quotaerr; }
        }
        public int[] Value
		{
			get { return value; }
		}
		public int[] RealValue
		{
			get { return realvalue; }
		}
		public int Mask
		{
			get { return mask; }
		}
		/// <summary>
		/// Renders each integer as fixed-point text with ndecimal[axis] digits after the point, so
		/// ndecimal and nunita must be at least as long as the input array. Example: -12345 with 3
		/// decimals, 4 unit digits and zero padding becomes "12345", then "12.345", then
		/// "0012.345", and finally "-0012.345".
		/// </summary>
		private string[] GetFormat(int[] value)
		{
			string[] Ret = new string[value.Length];
			for(int axis = 0; axis < value.Length; axis++)
			{
				Ret[axis] = value[axis].ToString().TrimStart('-');
				if(Ret[axis].Length >= ndecimal[axis])
				{
					Temp1 = "";
					Ret[axis] = Ret[axis].Insert(Ret[axis].Length - ndecimal[axis], ".");
					// The pad count is nunita minus the digits before the point; the length minus
					// ndecimal also counts the point, hence the +1. It is zero or negative when
					// the integer part already fills the width.
					if(visuazeri)for(int count = 0; count < (nunita[axis] - (Ret[axis].Length - ndecimal[axis]) + 1); count++)Temp1 += "0";
					Ret[axis] = Temp1 + Ret[axis];
				}
				else
				{
					// With fewer digits than decimals, zeros go between the point and the digits,
					// e.g. 5 with 3 decimals gives ".005", or "00.005" with 2 unit digits and zero
					// padding.
					Temp1 = ".";
					Temp2 = "";
					for(int i = 0; i < ndecimal[axis] - Ret[axis].Length; i++)Temp1 += "0";
					if(visuazeri)
					{
						for(int i = 0; i < nunita[axis]; i++)Temp2 += "0";
						Ret[axis] = Temp2 + Temp1 + Ret[axis];
					}else Ret[axis] = Temp1 + Ret[axis];
				}
				// The sign is stripped before formatting and put back in front of any padding
				// zeros.
				if(value[axis] < 0)Ret[axis] = "-" + Ret[axis];

			}
			
			return Ret;
		}
		/// <summary>
		/// Each read rebuilds a new array of strings; nothing is cached.
		/// </summary>
		public string[] Format
		{
			get{return GetFormat(value);}
		}
		public string[] FormatRealValue
		{
			get{return GetFormat(realvalue);}
		}
        public string[] FormatSpaceErr
        {
            get { return GetFormat(quotaerr); }
        }
	}

	public class BoolArgs : EventArgs
	{
		private bool value;

		public BoolArgs(int value)
		{
			// Any nonzero value counts as true.
			if(value != 0)this.value = true; else this.value = false;
		}
		public bool Value
		{
			get{return value;}
		}
	}
	public class CloseComArgs : EventArgs
	{
		public CloseComArgs()
		{}
	}
	public class ErrorArgs : EventArgs
	{
		private bool value;

		public ErrorArgs(int value)
		{
			if(value != 0)this.value = true; else this.value = false;
		}
		public bool Value
		{
			get{return value;}
		}
	}

	public class PauseArgs : EventArgs
	{
		private bool value;
		private int codepause;
		private int linea;

		public PauseArgs(int value,int code, int linea)
		{
			if(value != 0)this.value = true; else this.value = false;
			this.codepause = code;
			this.linea = linea;
		}
		public bool Value
		{
			get{return value;}
		}
		/// <summary>
		/// Returns 0 instead of the stored code while the pause flag is false; Nlinea follows the
		/// same rule.
		/// </summary>
		public int CodePause
		{
			get
			{
				if(value == false)return 0;
					else return codepause;
			}
		}
		public int Nlinea
		{
			get
			{
				if(value == false)return 0;
					else return linea;
			}
		}
	}

    public class TimerScannerArgs : EventArgs
    {
        Exception se;

        public TimerScannerArgs(Exception se)
        {
            this.se = se;

        }
        public Exception ErrorException
        {
            get { return se; }
        }
    }

	public class HEArgs : EventArgs
    {
		private bool value;
		private int index;
		private string nomeaxis;

		public HEArgs(int value, int index, string nomeaxis)
		{
			if(value != 0)this.value = true; else this.value = false;
			this.index = index;
			this.nomeaxis = nomeaxis;
		}
		public bool Value
		{
			get{return value;}
		}
		public int IndexAxis
		{
			get{return index;}
		}
		public string NomeAxis
		{
			get{return nomeaxis;}
		}
	}

    public class TxBlock : EventArgs
    {
        int partial;
        int total;
        double a;
        double b;
        double time;

        public TxBlock(int total, int partial, double time)
        {
            this.partial = partial;
            this.total = total;
            this.time = time;

        }
        /// <summary>
        /// Truncates rather than rounds: 3 of 8 bytes gives 37.5, returned as 37. Fields a and b
        /// serve only as scratch for this computation.
        /// </summary>
        public int PercentTx
        {
            get 
            {
                a = partial;                 
                b = total;                
                a = (a/b)*100.0;
                return (int)a;
            }
        }
        public double TotalTimeMs
        {
            get { return time; }
        }
        public int PartialTx
        {
            get { return partial; }
        }
        public int TotalBytes
        {
            get { return total; }
        }
    }

    public class TimeScan
    {
        double m_MaxTime;
        double m_MinTime;
        double m_ActTime;
        double m_MediaTime;
        
        /// <summary>
        /// Arguments come in the order max, actual, mean, min, which differs from the field order.
        /// </summary>
        public TimeScan(double maxtime, double actime, double mediatime, double mintime)
        {
            m_MaxTime = maxtime;
            m_ActTime = actime;
            m_MediaTime = mediatime;
            m_MinTime = mintime;
        }
        public double MaxTime
        {
            get { return m_MaxTime; }
        }
        public double MinTime
        {
            get { return m_MinTime; }
        }
        public double AcTime
        {
            get { return m_ActTime; }
        }
        public double MediaTime
        {
            get { return m_MediaTime; }
        }
    }
}
