using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
// Le informazioni generali relative a un assembly sono controllate dal seguente 
// set di attributi. Per apportare modifiche alle informazioni relative a un assembly,
// cambia il valore degli attributi.
[assembly: AssemblyTitle("UsExtendedState")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Tallavo")]
[assembly: AssemblyProduct("UsExtendedState")]
[assembly: AssemblyCopyright("Copyright 2012 Tallavo. All rights reserved.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
// L'impostazione di ComVisible su false consente di rendere i tipi in questo assembly invisibili 
// ai componenti COM. Se è necessario accedere a un tipo in questo assembly da 
// COM, impostare su true l'attributo ComVisible relativo a tale tipo.
[assembly: ComVisible(false)]
//Se il progetto viene esposto a COM, il GUID che segue sarà relativo all'ID della libreria dei tipi
[assembly: Guid("fce4948a-f3f3-45ff-911e-f13f2269973b")]
// Le informazioni sulla versione di un assembly sono costituite dai seguenti quattro valori:
//
//      Versione principale
//      Versione secondaria 
//      Numero di build
//      Revisione
//
[assembly: AssemblyVersion("1.0.0.100")]
[assembly: AssemblyFileVersion("1.0.0.100")]
[assembly: NeutralResourcesLanguageAttribute("it-IT")]
