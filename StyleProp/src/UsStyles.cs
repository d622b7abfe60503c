using System;

namespace StyleProp
{
    /// <summary>
    /// Punto unico di accesso: stili (PanelStyle) e ambiente per CNC (UsEnvironment).
    /// Nessun campo di tipo WPF: MyUsEnvironment si usa anche senza WPF.
    /// </summary>
    public sealed class UsStyles
    {
        private static UsStyles _Instance;
        private static readonly object _Lock = new object();

        private object _MyPanelStyle;
        public UsEnvironment MyUsEnvironment;

        private UsStyles()
        {
            MyUsEnvironment = new UsEnvironment();
        }

        /// <summary>
        /// Temi caricati alla prima richiesta (campo object: UsStyles si carica anche senza WPF)
        /// </summary>
        public PanelStyle MyPanelStyle
        {
            get
            {
                lock (_Lock)
                {
                    if (_MyPanelStyle == null) _MyPanelStyle = new PanelStyle();
                    return (PanelStyle)_MyPanelStyle;
                }
            }
        }

        public static UsStyles Instance
        {
            get
            {
                lock (_Lock)
                {
                    if (_Instance == null) _Instance = new UsStyles();
                    return _Instance;
                }
            }
        }

        /// <summary>
        /// Cartella di installazione (dove gira l'exe, come Application.StartupPath)
        /// </summary>
        internal static string GetPathIsoUs
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
