using System;
using System.Collections.Generic;
using System.IO;
using GalmeNex;

namespace MelleTia
{
    /// <summary>
    /// Nuovi parametri macchina
    /// </summary>
    public class ParamCs
    {
        private IsoNs MyIsoNs;
        /// <summary>
        /// Array parametri macchina
        /// </summary>
        public System.Collections.Generic.List<ParametriMacchina> MyPar;

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="Is">Instanza di IsoNs</param>
        public ParamCs(IsoNs Is)
        {
            MyIsoNs = Is;
        }


        /// <summary>
        /// Re-Download parametri macchina
        /// </summary>
        public void DownLoadPara()
        {
            // This must run before Gruppi, WritePara or SaveCfg, which read MyPar without a null
            // check.
            MyPar = MyIsoNs.MyMaster.GetLoadConfig.GetParMac;
        }

        /// <summary>
        /// Get Nomi gruppi parametri
        /// </summary>
        public string[] Gruppi
        {
            get{
                // Returns null when there are no parameters; otherwise it lists the distinct
                // groups in order of first appearance.
                string[] GruppiTemp = null;
                for (int i = 0; i < MyPar.Count; i++)
                {
                    GruppiTemp = TestGruppo(MyPar[i].Gruppo,GruppiTemp);
                }
                return GruppiTemp;
            }
        }

        /// <summary>
        /// Adds Nome only if it is absent, for example {"A"} plus "B" gives {"A","B"}, while
        /// {"A","B"} plus "A" is returned as is.
        /// </summary>
        private string[] TestGruppo(string Nome,string[] Gruppi){
            if (Gruppi == null) {Gruppi = new string[1]; Gruppi[0] = Nome; return Gruppi;}
            for (int i = 0; i < Gruppi.Length; i++)
            {
                if (Nome == Gruppi[i]) return Gruppi;
            }
            string[] Temp = new string[Gruppi.Length + 1];
            Gruppi.CopyTo(Temp, 0);
            Temp[Temp.Length - 1] = Nome;
            return Temp;
        }

        /// <summary>
        /// Get Numero totale parametri
        /// </summary>
        public int Npar
        {
            get { 
                  if (MyPar == null) return 0;
                  return MyPar.Count; 
            }
        }

        /// <summary>
        /// Write Parametro, per forzare la scrittura nouovo valore , aggionare con UpdatePara()
        /// </summary>
        /// <param name="Index">Indice parametro</param>
        /// <param name="Value">Nuovo valore</param>
        /// <param name="WriteCn">Scrittura contemporanea anche in CN</param>
        /// <returns>True se scritto corretto</returns>
        public bool WritePara(int Index,int Value, bool WriteCn)
        {
            // An out-of-range index returns false instead of throwing.
            if (Index < 0 || Index >= MyPar.Count) return false;
            MyPar[Index].Valore = Value;
            // AddressCn -1 marks a parameter that is only kept locally and is never sent to the
            // CN. What is sent is the value after GetValue's transform.
            if (WriteCn && MyPar[Index].AddressCn !=-1)
                MyIsoNs.MyMaster.GetCommand.WriteSinglePara(MyPar[Index].AddressCn, this.GetValue(Index));
            return true;
        }

        /// <summary>
        /// Wtite Parametro per Nome
        /// </summary>
        /// <param name="Name">Nome del parametro</param>
        /// <param name="Value">Nuovo valore</param>
        /// <param name="WriteCn">Scrittura contemporanea anche in CN</param>
        /// <returns>True se scritto correttamente</returns>
        public bool WritePara(string Name, int Value,bool WriteCn)
        {
            // Only the first exact, case-sensitive name match is written.
            for (int i = 0; i < MyPar.Count; i++)
            {
                if (MyPar[i].Nome == Name)
                {
                    MyPar[i].Valore = Value;
                    if (WriteCn && MyPar[i].AddressCn != -1)
                        MyIsoNs.MyMaster.GetCommand.WriteSinglePara(MyPar[i].AddressCn, this.GetValue(i));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Formattazione valore immediato
        /// </summary>
        public VisType SetVisuaQuoteReal
        {
            get
            {
                // -1 means the setting is not available: it reads as DISABLE and the setter leaves
                // it at -1.
                if (MyIsoNs.MyMaster.GetLoadConfig.VisuaReal == -1) return VisType.DISABLE;
                if (MyIsoNs.MyMaster.GetLoadConfig.VisuaReal == 0) return VisType.DISABLE;
                if (MyIsoNs.MyMaster.GetLoadConfig.VisuaReal == 1) return VisType.REALQUOTE;
                if (MyIsoNs.MyMaster.GetLoadConfig.VisuaReal == 2) return VisType.ERRORSPACE;
                // Any other unknown value also reads as DISABLE.
                return VisType.DISABLE;
            }

            set
            {
                if (MyIsoNs.MyMaster.GetLoadConfig.VisuaReal == -1) return;
                if (value == VisType.DISABLE) MyIsoNs.MyMaster.GetLoadConfig.VisuaReal = 0;
                if (value == VisType.REALQUOTE) MyIsoNs.MyMaster.GetLoadConfig.VisuaReal = 1;
                if (value == VisType.ERRORSPACE) MyIsoNs.MyMaster.GetLoadConfig.VisuaReal = 2;
            }
        }

        private int GetValue(int Index)
        {
            int Value = MyPar[Index].Valore;
            // Transform 1 rescales only the value sent to the CN; MyPar keeps the raw Valore. For
            // example, Valore 6000, ResFeed 1000 and TauMicro 10 give 6000/1000*1000*10/60 = 1000.
            // The cast truncates toward zero.
            if (MyPar[Index].Transform == 1)
            {
                Value = (int)(((double)Value / (double)1000) * MyIsoNs.MyMaster.GetLink.MyCpu.ResFeed * 
                                        (double)MyIsoNs.MyMaster.GetLink.MyCpu.TauMicro / 60.0);
            }
            return Value;
        }

        private string PathCfg
        {
            get { return MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs + "\\" + MyIsoNs.MyMaster.GetLoadConfig.GetNameConfig; }
        }

        private string BackupCfgName
        {
            // Dots are dropped, so "IsoNs.cfg" gives "IsoNscfg.bak".
            get { return MyIsoNs.MyMaster.GetLoadConfig.GetNameConfig.Replace(".","") + ".bak"; }
        }

        /// <summary>
        /// Ripristina Backup parametri, true se trovato il file di backup ed eseguito operazione
        /// </summary>
        /// <returns>True se ripristinati parametri con successo</returns>
        public bool RipristinaBak()
        {
            // Without a backup file nothing is changed.
            if (!File.Exists(MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs + "\\" + BackupCfgName)) return false;
            // File.Replace moves the backup over the config, so the backup is used up. The config
            // is then reloaded and MyPar refreshed to match the restored file.
            File.Replace(MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs + "\\" + BackupCfgName, PathCfg, null);
            MyIsoNs.MyMaster.GetLoadConfig.LoadConfigura();
            DownLoadPara();
            return true;
        }

        /// <summary>
        /// Save dei parametri sul file di configurazione
        /// </summary>
        public void SaveCfg()
        {
            string Line, Line1,Temp;
            bool ApriPara = false;
            int i = 0;
            TextReader MyReader = File.OpenText(this.PathCfg);
            TextWriter MyWrite = File.CreateText(this.PathCfg + "tp");
            // Only the section of the current CN, MyMaster.IndexCn, is rewritten.
            Temp = "[USER_CN " + MyIsoNs.MyMaster.IndexCn.ToString() + "]";
            bool Trovato = false;
            while (true)
            {
                try
                {
                    Line = MyReader.ReadLine();
                    if (Line == null)
                    {
                        MyReader.Close();
                        MyWrite.Close();
                        // The previous config becomes the backup that RipristinaBak restores.
                        File.Replace(this.PathCfg + "tp", this.PathCfg, MyIsoNs.MyMaster.GetLoadConfig.GetPathIsoNs + "\\" + this.BackupCfgName);
                        File.Delete(this.PathCfg + "tp");
                        break;
                    }
                    else
                    {
                        if (!Trovato)
                        {
                            if (Line == Temp) Trovato = true;
                            MyWrite.WriteLine(Line);
                            continue;
                        }

                        // This is tested before writing so the "#ENDPARMAC" line is copied, not
                        // replaced.
                        if (Line == "#ENDPARMAC")
                        {
                            ApriPara = false;
                            Trovato = false;
                        }
                        if (!ApriPara)
                        {
                            MyWrite.WriteLine(Line);
                        }
                        else
                        {
                            // Lines between the markers are replaced by MyPar in list order as
                            // Nome,Descrizione,Gruppo,Valore,AddressCn,Transform. Valore is
                            // written raw, not transformed.
                            Line1 = MyPar[i].Nome + "," + MyPar[i].Descrizione + "," + MyPar[i].Gruppo + "," + MyPar[i].Valore.ToString() + "," + MyPar[i].AddressCn.ToString() + "," + MyPar[i].Transform.ToString();
                            MyWrite.WriteLine(Line1);
                            i++;
                        }
                        // This is set after the marker is copied, so rewriting starts on the next
                        // line.
                        if (Line == "#PARMAC") ApriPara = true;
                    }
                }
                catch
                {
                    MyReader.Close();
                    MyWrite.Close();
                    // The temporary file is removed, the config is left as it was and the
                    // exception is passed on.
                    File.Delete(this.PathCfg + "tp");
                    throw;
                }
            }
        }

        /// <summary>
        /// Update paramtri forzando invio a CN, es.: fuso non attivo
        /// </summary>
        public void UpdatePara()
        {
            MyIsoNs.MyMaster.GetCommand.UpdatePara();
        }

        /// <summary>
        /// Send All Parameter to CN
        /// </summary>
        public void SendAllPara()
        {
            MyIsoNs.MyMaster.GetCommand.WriteAllPara();
        }

        /// <summary>
        /// Get Parametro per Indice
        /// </summary>
        /// <param name="Index">Indice richiesto</param>
        /// <param name="Nome">Riturna Nome</param>
        /// <param name="Descr">Ritorna Descrizione</param>
        /// <param name="Gruppo">Ritorna gruppo</param>
        /// <param name="Value">Ritorna valore </param>
        /// <param name="Address">Ritorna E Address</param>
        /// <returns>True se il parametro viene trovato</returns>
        public bool GetPar(int Index,out string Nome,out string Descr,out string Gruppo,out int Value, out int Address)
        {
            // Outputs get defaults first so they are defined when false is returned.
            Nome="";
            Descr="";
            Gruppo="";
            Value=0;
            Address=0;
            if (MyPar == null) return false;
            if (Index < 0 || Index >= MyPar.Count) return false;
            Nome = MyPar[Index].Nome;
            Descr = MyPar[Index].Descrizione;
            Gruppo = MyPar[Index].Gruppo;
            Value = MyPar[Index].Valore;
            Address = MyPar[Index].AddressCn;
            return true;
        }

        /// <summary>
        /// Get Parametro per Nome
        /// </summary>
        /// <param name="Nome">Nome parametro richiesto</param>
        /// <param name="Index">Ritorna indice parametro</param>
        /// <param name="Descr">Ritorna descrizione</param>
        /// <param name="Gruppo">Ri torna gruppo</param>
        /// <param name="Value">Ritorna valore</param>
        /// <param name="Address">Ritorna E Address</param>
        /// <returns>True se trova il parametro</returns>
        public bool GetPar(string Nome, out int Index, out string Descr,out string Gruppo,out int Value, out int Address)
        {
            // Index stays -1 when the name is not found.
            Index = -1;
            Descr="";
            Gruppo="";
            Value=0;
            Address=0;
            if (MyPar == null) return false;
            for (int i = 0; i < MyPar.Count; i++)
            {
                if (Nome == MyPar[i].Nome)
                {
                    Index = i;
                    Descr = MyPar[Index].Descrizione;
                    Gruppo = MyPar[Index].Gruppo;
                    Value = MyPar[Index].Valore;
                    Address = MyPar[Index].AddressCn;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Visualiuzazione Asse Quote per indicazione visualizzazione valori immediati
        /// </summary>
        public enum VisType
        {
            /// <summary>
            /// Nessuna visualizzazione valori immediati
            /// </summary>
            DISABLE = 0,
            /// <summary>
            /// Valori immediati
            /// </summary>
            REALQUOTE = 1,
            /// <summary>
            /// Spazi di errore
            /// </summary>
            ERRORSPACE = 2
        }
    }


}
