// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting(.Xshd), written from the calls and the XAML of the
// G-code editor (UsGcodeEditor); not the real library. A definition keeps the name and the named colours of an .xshd file;
// the TextBox view does not colour the text.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    [TypeConverter(typeof(HighlightingDefinitionTypeConverter))]
    public interface IHighlightingDefinition
    {
        IEnumerable<HighlightingColor> NamedHighlightingColors { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public abstract class HighlightingBrush
    {
    }

    public sealed class SimpleHighlightingBrush : HighlightingBrush
    {
        readonly SolidColorBrush _Brush;
        public SimpleHighlightingBrush(Color color) { _Brush = new SolidColorBrush(color); }
    }

    public class HighlightingColor
    {
        public string Name { get; set; }
        public HighlightingBrush Foreground { get; set; }
    }

    internal sealed class HighlightingDefinition : IHighlightingDefinition
    {
        public string Name { get; set; }
        public List<HighlightingColor> Colors { get; } = new List<HighlightingColor>();
        public IEnumerable<HighlightingColor> NamedHighlightingColors { get { return Colors; } }
    }

    /// <summary>The definitions known by name (those loaded through it).</summary>
    public sealed class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        readonly Dictionary<string, IHighlightingDefinition> _Definitions = new Dictionary<string, IHighlightingDefinition>();

        /// <summary>
        /// The manager starts empty in this stub and knows only definitions loaded through it,
        /// while AvalonEdit's manager comes with its built-in definitions already registered.
        /// </summary>
        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
        {
            IHighlightingDefinition definition;
            return name != null && _Definitions.TryGetValue(name, out definition) ? definition : null;
        }

        internal void Register(string name, IHighlightingDefinition definition)
        {
            if (!string.IsNullOrEmpty(name)) _Definitions[name] = definition;
        }
    }

    /// <summary>XAML SyntaxHighlighting="Name": the definition of that name, null while none is loaded.</summary>
    public sealed class HighlightingDefinitionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            return name != null ? HighlightingManager.Instance.GetDefinition(name) : base.ConvertFrom(context, culture, value);
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>Reads an .xshd: SyntaxDefinition name and its Color elements (name, foreground).</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            // This reads only the definition's name and its Color elements, and registers the
            // result when the resolver is the manager. AvalonEdit's loader also reads the rule
            // sets and leaves registering to the caller.
            XmlDocument xshd = new XmlDocument();
            xshd.Load(reader);
            HighlightingDefinition definition = new HighlightingDefinition { Name = xshd.DocumentElement.GetAttribute("name") };
            foreach (XmlNode node in xshd.GetElementsByTagName("Color", xshd.DocumentElement.NamespaceURI))
            {
                XmlElement element = (XmlElement)node;
                HighlightingColor color = new HighlightingColor { Name = element.GetAttribute("name") };
                string foreground = element.GetAttribute("foreground");
                if (foreground != "") color.Foreground = new SimpleHighlightingBrush((Color)ColorConverter.ConvertFromString(foreground));
                definition.Colors.Add(color);
            }
            (resolver as HighlightingManager)?.Register(definition.Name, definition);
            return definition;
        }
    }
}
