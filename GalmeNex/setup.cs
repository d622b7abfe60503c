using System.Collections.Generic;

namespace GalmeNex
{
    /// <summary>
    /// Classe ParametriMacchina che rappresenta il singolo parametro macchina
    /// con informazioni per la costruzione di una maschera parametri completa
    /// </summary>
    public class ParametriMacchina
    {
        /// <summary>
        /// Valore minimo  del parametro macchina
        /// </summary>
        public int ValMin { get; set; }

        /// <summary>
        /// Valore massimo del parametro macchina
        /// </summary>
        public int ValMax { get; set; }

        /// <summary>
        /// Livello Password per editare il parametro
        /// </summary>
        public int PasswordLevel { get; set; }

        /// <summary>
        /// Created with the instance, so MyEnum is never null. It has no setter, so callers fill
        /// this same list instead of replacing it. The list accepts entries with duplicate
        /// EnumValue.
        /// </summary>
        private List<EnumCs> _MyEnum = new List<EnumCs>();

        /// <summary>
        /// Il parametro puo' assumere uno o piu' valori, in questa lista andranno indicati
        /// i valori che puo' assumere e la relativa descrizione
        /// </summary>
        public List<EnumCs> MyEnum { get { return _MyEnum; } }

        /// <summary>
        /// Nome del parametro macchina
        /// </summary>
        public string Nome { get; set; }

        /// <summary>
        /// Attuale trasformazione al parametro ( divisione, moltiplicazione, conversione ) etc
        /// </summary>
        public int Transform { get; set; }

        /// <summary>
        /// Raggruppamento per tipo
        /// </summary>
        public string Gruppo { get; set; }

        /// <summary>
        /// Breve descrizione del parametro
        /// </summary>
        public string Descrizione { get; set; }

        /// <summary>
        /// Valore del parametro macchina
        /// </summary>
        public int Valore { get; set; }

        /// <summary>
        /// Indirizzo della CN del parametro
        /// </summary>
        public int AddressCn { get; set; }

        /// <summary>
        /// Indice asse in caso di parametro asse
        /// </summary>
        public int IndexAxis { get; set; }

        /// <summary>
        /// Indice parametro nella famiglia
        /// </summary>
        public int ParFamily { get; set; }
    }

    /// <summary>
    /// Classe usata per la costruzione di valori enumerati e relativa descrizione
    /// </summary>
    public class EnumCs
    {
        /// <summary>
        /// Funzione di costruzione dei valori con : Descrizione Valore
        /// </summary>
        /// <param name="_Descr">Descrizione Valore</param>
        /// <param name="_Val">Valore Parametro Macchina</param>
        public EnumCs(string _Descr, int _Val)
        {
            // The description and the value are stored exactly as passed. A null or empty
            // description is accepted, and no check ties the value to ValMin or ValMax of any
            // parameter.
            EnumDescr = _Descr;
            EnumValue = _Val;            
        }
        /// <summary>
        /// Descrizione del valore enumerato
        /// </summary>
        public string EnumDescr { get; set; }

        /// <summary>
        /// Valore Enumerato
        /// </summary>
        public int EnumValue { get; set; }
    }
}
