using System.Reflection;
using System.Resources;
using System.Windows;
using System.Runtime.InteropServices;


// Informazioni generali relative a un assembly vengono controllate dal seguente
// set di attributi. Modificare i valori di questi attributi per modificare le informazioni
// associate a un assembly.
[assembly: AssemblyTitle("UsSpindleManager")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("RenbeTra")]
[assembly: AssemblyProduct("UsSpindleManager")]
[assembly: AssemblyCopyright("Copyright ©  2019")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// L'impostazione di ComVisible su false rende i tipi in questo assembly invisibili
// ai componenti COM.  Se è necessario accedere a un tipo in questo assembly da
// COM, impostare su true l'attributo ComVisible per tale tipo.
[assembly: ComVisible(false)]


[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //У файлов тем нет словаря ресурсов (они находятся в папке Themes)
    ResourceDictionaryLocation.None //Как и у файла generic.xaml
)]
