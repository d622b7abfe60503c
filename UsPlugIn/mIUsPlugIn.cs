using System.Windows.Controls;

namespace UsPlugIn
{
    /// <summary>
    /// Interfaccia che ogni Plug In (classe GestUs... della DLL elencata in UsPlugIn.cfg) implementa.
    /// See Also: UsPlugInForm (crea l'istanza e chiama Load, Executes per Autorun), UsPlugInManager (ShowPlugIn, PlugInClose)
    /// </summary>
    public interface IUsPlugIn
    {
        /// <param name="MyManager">Plug In Manager che carica il Plug In</param>
        /// <param name="Tile">Pulsante del Plug In (null se Button="false")</param>
        /// <param name="MyLabel">Etichetta del pulsante</param>
        void Load(UsPlugInManager MyManager, Button Tile, Label MyLabel);
        /// <summary>
        /// Called by the form after Load for Autorun plug-ins, and by UsPlugInManager.ShowPlugIn on
        /// request.
        /// </summary>
        void Executes();
        /// <summary>
        /// PlugInClose and CloseAllPlugIn can both reach the same instance, so this may run more
        /// than once.
        /// </summary>
        void Close();
    }
}
