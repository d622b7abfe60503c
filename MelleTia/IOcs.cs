using System;
using GalmeNex.Gest;

namespace MelleTia
{
    /// <summary>
    /// Pass-through to MyMaster.GetCommand for digital, analog, encoder, position and shared-memory
    /// access. MyIsoNs.MyMaster is created by IsoNs.SetCn, so every member throws
    /// NullReferenceException if called before it. No argument is checked here, so the accepted
    /// ranges are those of the command layer.
    /// </summary>
    public class IOcs
    {
        private IsoNs MyIsoNs;
        public IOcs(IsoNs Is)
        {
            MyIsoNs = Is;
        }

        //interface
        /// <summary>
        /// Ritorna singolo valore che utente puo' utilizzare come vuole
        /// </summary>
        /// <param name="Group">numero del gruppo digitale, di norma da 0 a 3</param>
        /// <returns>Valore del gruppo in input</returns>
        public int ReadGroupInputDig(int Group)
        {
            // Returns a whole group as one value. For a single input use ReadDigitalInput.
            return MyIsoNs.MyMaster.GetCommand.ReadGroupDigInput(Group);
        }
        //interface
        /// <summary>
        /// Ritorna singolo valore che utente puo' utilizzare come vuole
        /// </summary>
        /// <param name="Group">numero del gruppo digitale, di norma da 0 a 3</param>
        /// <returns>Valore del gruppo in input</returns>
        public int ReadGroupOutDig(int Group)
        {
            // Same group form as ReadGroupInputDig, read from the outputs.
            return MyIsoNs.MyMaster.GetCommand.ReadGroupDigIOut(Group);
        }
        //interface
        /// <summary>
        /// Effettua SET RES di singola uscita
        /// </summary>
        /// <param name="Nout">Numero uscita</param>
        /// <param name="Stato">Di norma deve sempre essere 0</param>
        public void SetResDigitalOut(int Nout, int Stato) 
        {
            // Nout and Stato go to the CN unchanged.
            MyIsoNs.MyMaster.GetCommand.SetResDigitalOut(Nout, Stato);
        }
        //interface
        /// <summary>
        /// Ritorna valore di analogico richiesto: Agg G (il valore consegnato da PLC si mette sull'analogico di posizione naxis dell'analog Output)
        /// </summary>
        /// <param name="Ninput">Se zero il CN non fa nulla</param>
        /// <param name="Valore">In genere con valore 100,100% e' la velocita massima (non svelocizzato)</param>
        public void WriteAnalogOut(int Nout, int Valore)
        {
            MyIsoNs.MyMaster.GetCommand.WriteAnalogOut(Nout, Valore);
        }
        //iterface
        /// <summary>
        /// Ritorna valore di analogico richiesto
        /// </summary>
        /// <param name="Ninput">Numeo canale analogico in input</param>
        /// <returns>Valore digitalizzato, simile a quota encoder</returns>
        public int ReadAnalogInput(int Ninput)
        {
            // The result is an int, not a scaled physical value.
            return MyIsoNs.MyMaster.GetCommand.ReadAnalog(Ninput);
        }

        //iterface
        /// <summary>
        /// Ritorna quota di encoder (tacche solitamente)
        /// </summary>
        /// <param name="Asse">Canale Encoder</param>
        /// <returns>Quota tacche convertita</returns>       
        public int ReadChEnc(int Canale)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadEnc(Canale);
        }

        //iterface
        /// <summary>
        /// Ritorna quota teorica (vuole in invio variabile quota)
        /// </summary>
        /// <param name="Asse">Asse</param>
        /// <returns>il valore letto in un double</returns>
        public double ReadQuotaTeor(int Asse)
        {
            // The position comes back as a double, unlike the int results of the other reads.
            return MyIsoNs.MyMaster.GetCommand.ReadQuotaTeor(Asse);
        }
        //iterface
        public double ReadQuotaReal(int Asse)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadQuotaReal(Asse);
        }

        //iterface
        /// <summary>
        /// Ritorna ingresso digitale in valore singolo
        /// </summary>
        /// <param name="Asse">Numero ingresso digitale</param>
        /// <returns>Valore (0/1)ingresso digitale input richiesto</returns>
        public int ReadDigitalInput(int Ninput)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadDigitalInput(Ninput);
        }
        //iterface
        /// <summary>
        /// Ritorna Output digitale sotto forma di valore singolo
        /// </summary>
        /// <param name="Asse">Numero Output dalla CNC</param>
        /// <returns>Valore digitale Output richiesto</returns>
        public int ReadDigitalOut(int Nout)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadDigitalOut(Nout);
        }
        //iterface
        /// <summary>
        /// Ritorna Output analogico sotto forma di valore singolo
        /// </summary>
        /// <param name="Asse">Numero Output dalla CNC</param>
        /// <returns>Valore digitale Output richiesto</returns>
        public int ReadAnalogOut(int Nout)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadAnalogOut(Nout);
        }

        //interface
        /// <summary>
        /// Legge dati dalla memoria condivisa del CN
        /// </summary>
        /// <param name="Addr">Indirizzo di memoria da 0 a LenghtCncMemory</param>
        /// <param name="Len">Lunghezza da leggere</param>
        /// <returns>tutti i dati richiesti</returns>
        public byte[] ReadByteCncMemory(int Addr, int Len)
        {
            // Addr and Len are passed unchanged. Here they count bytes. The Int32 and Int16
            // variants count in their own element size, as their parameter notes give.
            return MyIsoNs.MyMaster.GetCommand.ReadByteCncMemory(Addr, Len);
        }
        //interface
        /// <summary>
        /// Legge dati dalla memoria condivisa del CN
        /// </summary>
        /// <param name="Addr">Indirizzo di memoria da 0 a LenghtCncMemory(in Int32)</param>
        /// <param name="Len">Lunghezza da leggere</param>
        /// <returns>tutti i dati richiesti</returns>
        public int[] ReadInt32CncMemory(int Addr, int Len)
        {
            return MyIsoNs.MyMaster.GetCommand.ReadInt32CncMemory(Addr, Len);
        }
        //interface
        /// <summary>
        /// Legge dati dalla memoria condivisa del CN
        /// </summary>
        /// <param name="Addr">Indirizzo di memoria da 0 a LenghtCncMemory(in Int16)</param>
        /// <param name="Len">Lunghezza da leggere</param>
        /// <returns>tutti i dati richiesti</returns>
        public short[] ReadInt16CncMemory(int Addr, int Len) 
        {
            return MyIsoNs.MyMaster.GetCommand.ReadInt16CncMemory(Addr, Len);
        }

        //interface
        /// <summary>
        /// Scrive dati a partire da Addr di memoria condivisa del CN
        /// </summary>
        /// <param name="Addr">Indirizzo di memoria da 0 a LenghtCncMemory</param>
        /// <param name="Data">tutti i dati da inviare di lunghezza variabile</param>
        public void WriteByteCncMemory(int Addr, byte[] Data)
        {
            // The write starts at Addr and its length comes from Data alone. There is no separate
            // length argument.
            MyIsoNs.MyMaster.GetCommand.WriteByteCncMemory(Addr, Data);
        }
        //interface
        /// <summary>
        /// Scrive dati a partire da Addr di memoria condivisa del CN
        /// </summary>
        /// <param name="Addr">Indirizzo di memoria da 0 a LenghtCncMemory(in Int32)</param>
        /// <param name="Data">tutti i dati da inviare di lunghezza variabile</param>
        public void WriteInt32CncMemory(int Addr, int[] Data)
        {
            // Addr counts Int32 elements, as for ReadInt32CncMemory.
            MyIsoNs.MyMaster.GetCommand.WriteInt32CncMemory(Addr, Data);
        }
        //interface

        /// <summary>
        /// Scrive dati a partire da Addr di memoria condivisa del CN
        /// </summary>
        /// <param name="Addr">Indirizzo di memoria da 0 a LenghtCncMemory(in Int16)</param>
        /// <param name="Data">tutti i dati da inviare di lunghezza variabile</param>
        public void WriteInt16CncMemory(int Addr, short[] Data)
        {
            // Addr counts Int16 elements, as for ReadInt16CncMemory.
            MyIsoNs.MyMaster.GetCommand.WriteInt16CncMemory(Addr, Data);
        }
    }

 
}
