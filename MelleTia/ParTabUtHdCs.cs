/*
 * Gives access to the tool-table and head parameters held by the loaded configuration, and to
 * which table and head the CPU has selected. The selection setters check bounds against the
 * configured table and head counts before writing to the CPU. GetParTab and GetParHd read from
 * whichever table or head the CPU currently has selected, so a selection must be set before they
 * are called. SaveParTabUt rewrites the IsoNs.cfg file, replacing the parameter lines of one CN
 * section with the values currently held in the configuration.
 */
using System;
namespace MelleTia
{
	public class ParTabUtHdCs
	{
		private IsoNs MyIsoNs;
		private System.Globalization.NumberFormatInfo NewProvider = new System.Globalization.NumberFormatInfo();

		public ParTabUtHdCs(IsoNs Is)
		{
			MyIsoNs = Is;
			NewProvider.NumberDecimalSeparator = ".";
			NewProvider.NumberGroupSeparator = ",";
		}

		public int SelectTabUt
		{
			get{return MyIsoNs.MyMaster.GetLink.MyCpu.SelectTab;}
			set{
			// Valid tables run from 0 to GetNtab-1; with GetNtab of 4, a value of 4 throws and 3
			// is accepted.
			if(value < 0 || value >= MyIsoNs.MyMaster.GetLoadConfig.GetNtab)
				throw(new System.Exception("Tool Table Number not available"));
				MyIsoNs.MyMaster.GetLink.MyCpu.SelectTab = value;
			}
		}
		public int SelectHd
		{
			get{return MyIsoNs.MyMaster.GetLink.MyCpu.SelectHd;}
			set{
			// Unlike the table selection, -1 is accepted here, and GetParHd treats -1 as no head
			// selected.
			if(value < -1 || value >= MyIsoNs.MyMaster.GetLoadConfig.GetNhead)
				throw(new System.Exception("Head Number not available"));
				MyIsoNs.MyMaster.GetLink.MyCpu.SelectHd = value;
			}
		}

		public void SaveParTabUt(int CnNumber)
		{
			// Only CN numbers 0 through 8 are accepted.
			if(CnNumber < 0 || CnNumber > 8)
				throw(new System.Exception("NO CN : "+CnNumber.ToString()));

			string Oldst, NewSt;
			Boolean ChangeTable = false;
			Int32 IndTable = 0;
			System.IO.TextReader tr1;
			System.IO.TextWriter tw;

			// Output goes to a file next to the config with "tp" appended, and replaces the
			// original only once the whole input has been copied.
			string PathFileOld = MyIsoNs.Config.NsConfig.GetPathIsoNs+"\\IsoNs.cfg";
			tr1 = System.IO.File.OpenText(PathFileOld);
			tw = System.IO.File.CreateText(PathFileOld+"tp");
			int CnIndex = CnNumber;
			// Section header that switches the copy into CN-specific handling; every line up to
			// and including it is copied unchanged.
			string CheckCn = "[USER_CN "+CnIndex.ToString()+"]";
			Boolean IsIntoCn = false;

			while(true)
			{
				try
				{
					Oldst = tr1.ReadLine();
					if(Oldst == null)
					{
						// Both streams are closed before File.Replace swaps the temporary file in.
						tr1.Close();
						tw.Close();
						System.IO.File.Replace(PathFileOld+"tp", PathFileOld, null);
						System.IO.File.Delete(PathFileOld+"tp");
						break;
					}
					
					if(!IsIntoCn)
					{
						if(Oldst == CheckCn)
							IsIntoCn = true;
						tw.WriteLine(Oldst);
						continue;
					}

					// #ENDTABUT ends both the replacement and the section, and is reset before the
					// write test so the marker line itself is copied; later lines are copied until
					// the header appears again.
					if(Oldst == "#ENDTABUT")
					{
						ChangeTable = false;
						IsIntoCn = false;
					}

					// Inside the section, lines are copied until #TABUT; each line after it is
					// replaced by one table's parameters taken in order through IndTable, so the
					// first line after #TABUT gets table 0, the next table 1.
					if(!ChangeTable)
						tw.WriteLine(Oldst);
					else
					{
						NewSt = "";
						double[] Arr = MyIsoNs.MyMaster.GetLoadConfig.GetParTab(IndTable);
						string[] atr = new string[20];
						// Only the first 20 parameters of each table are written, formatted with
						// NewProvider so the decimal separator is "." whatever the current
						// culture.
						for(int k = 0;k < 20; k++)
							atr[k] = Arr[k].ToString(NewProvider);

						for(int k = 0;k < 20; k++)
							NewSt += ","+atr[k];
						// Drops the leading comma, e.g. values 1.5 and 2 build ",1.5,2", which
						// becomes "1.5,2".
						NewSt = NewSt.Remove(0,1);

						tw.WriteLine(NewSt);
						IndTable++;
					}

					// Tested after the write so the #TABUT line is copied and replacement starts
					// on the next line.
					if(Oldst == "#TABUT")
						ChangeTable = true;
				}
				catch
				{
					// On any failure the temporary file is deleted before the exception is
					// rethrown.
					tr1.Close();
					tw.Close();
					System.IO.File.Delete(PathFileOld+"tp");
					throw;
				}
			}
		}

		public void WriteParTab(double Val, int IndexTab, int IndexPar)
		{
			MyIsoNs.MyMaster.GetLoadConfig.WriteParTab(Val, IndexTab, IndexPar);
		}
		public void WriteParTHead(int IndexHead, int IndexPar, double Val)
		{
			// Both indexes are checked here before delegating to the configuration.
			if(IndexHead < 0 || IndexHead >= MyIsoNs.MyMaster.GetLoadConfig.GetNhead)
				throw(new System.Exception("Head not available"));
			if(IndexPar >= MyIsoNs.MyMaster.GetLoadConfig.TabellaTeste[IndexHead].TabHd.Length)
				throw(new System.Exception("Parameter not available"));
			MyIsoNs.MyMaster.GetLoadConfig.WriteParTHead(IndexHead, IndexPar, Val);
		}

		public double GetParTab(int Index)
		{
			// -1 means no table is selected.
			if(MyIsoNs.MyMaster.GetLink.MyCpu.SelectTab == -1)
				throw (new System.Exception("No table select"));

			double[] arr = MyIsoNs.MyMaster.GetLoadConfig.GetParTab(MyIsoNs.MyMaster.GetLink.MyCpu.SelectTab);
			if(Index >= arr.Length || Index < 0)
				throw (new System.Exception("Parameter not available"));
			return arr[Index];
		}
		public double GetParHd(int Index)
		{
			if(MyIsoNs.MyMaster.GetLink.MyCpu.SelectHd == -1)
				throw (new System.Exception("No Head select"));

			double[] arr = MyIsoNs.MyMaster.GetLoadConfig.GetParTHead(MyIsoNs.MyMaster.GetLink.MyCpu.SelectHd);
			if(Index >= arr.Length || Index < 0)
				throw (new System.Exception("Parameter not available"));
			return arr[Index];
		}
	}
}
