using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace StyleProp
{
    /// <summary>
    /// Temi: un ResourceDictionary per ogni file di &lt;IsoUs&gt;\UsStyles\*.xaml, per nome file (es. "UsGreen.xaml").
    /// MyPanelStyle[NomeStile][ChiaveRisorsa] -> Style, Label (colori/font o nome immagine), ControlTemplate, Storyboard.
    /// </summary>
    public class PanelStyle : Dictionary<string, ResourceDictionary>
    {
        public PanelStyle() : base(StringComparer.OrdinalIgnoreCase)
        {
            string _PathStyles = Path.Combine(UsStyles.GetPathIsoUs, "UsStyles");
            if (!Directory.Exists(_PathStyles)) return;
            foreach (string _File in Directory.GetFiles(_PathStyles, "*.xaml"))
                this[Path.GetFileName(_File)] = LoadStyle(_File);
        }

        private static ResourceDictionary LoadStyle(string PathStyle)
        {
            using (FileStream _Stream = File.OpenRead(PathStyle))
            {
                ParserContext _Context = new ParserContext();
                _Context.BaseUri = new Uri(PathStyle, UriKind.Absolute);
                return (ResourceDictionary)XamlReader.Load(_Stream, _Context);
            }
        }
    }
}
