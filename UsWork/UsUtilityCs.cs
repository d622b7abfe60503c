/*
 * Reads toolbar styling from an XML file in the IsoUs base folder, creating a default file and the
 * CustomImages folder if either is missing. The file fills three UsToolBarCs objects. PutInToolBar
 * maps a global position to one of those toolbars and hands the element to that toolbar's
 * AddInToolBar delegate, which must be assigned first. SetElementParameters applies a toolbar's
 * stored style to a Button. CheckIsNumeric filters typed characters for numeric text boxes.
 * _CheckToolBarConfig must run before images are resolved, because it sets the CustomImages path
 * that _GetImage uses.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UsWork
{
public class UsUtilityCs
    {
    /// <summary>
    /// Shared by _CreateToolBarConfig and _CheckToolBarConfig; each call replaces it with a new
    /// document.
    /// </summary>
    private XmlDocument             _XmlTool;
    private XmlNode                 _RootNode;
    private string                  _CustomImages;
    private IsoUs                   MyIsoUs;
    /// <summary>
    /// Indexes 0, 1 and 2 match the XML elements ToolBar_1, ToolBar_2 and ToolBar_3.
    /// </summary>
    public  UsToolBarCs[]           UsToolBars = new UsToolBarCs[3];

    public UsUtilityCs(IsoUs _MyIsoUs)
        {
        MyIsoUs = _MyIsoUs;
        for (int i = 0; i < UsToolBars.Length; i++)
            UsToolBars[i] = new UsToolBarCs(MyIsoUs);
        }
 
    /// <summary>
    /// Positions 0–3 go to toolbar 0, 4–8 to toolbar 1 and 9–14 to toolbar 2. For example, position
    /// 11 becomes toolbar 2, slot 2.
    /// </summary>
    public Boolean PutInToolBar(int ToolPosition, UIElement Element)
        {
        if (ToolPosition < 0 || ToolPosition > 14)
            {
            return false;
            }
        int     i = 0;
        int     Position = 0;

        if (ToolPosition < 4)
            {
            i = 0;
            Position = ToolPosition;
            }

        if (ToolPosition > 3 && ToolPosition < 9)
            {
            i = 1;
            Position = ToolPosition - 4;
            }

        if (ToolPosition > 8)
            {   
            i = 2;
            Position = ToolPosition - 9;
            }

        // The delegate's bool result is ignored, so true means only that the position was in
        // range.
        UsToolBars[i].UsToolBar(UsToolBars[i].UsToolBarGrid, Element, Position);

        return true;
        }

    public UIElement SetElementParameters(UIElement _Element, int _ToolBarIndex, int _ElementIndex)
        {
        // Detaches the element from a parent whose exact type is Grid, so it can be placed again;
        // parents of other types are left alone.
        DependencyObject    Myself = VisualTreeHelper.GetParent(_Element);
        if (Myself != null)
            {
            Type    MySelf_TypeObject = Myself.GetType();
            if (MySelf_TypeObject == typeof(System.Windows.Controls.Grid))
                {
                System.Windows.Controls.Grid    Grid1 = (System.Windows.Controls.Grid)Myself;
                Grid1.Children.Remove(_Element);
                }
            }

        Type        Element_TypeObject = _Element.GetType();

        // Only an element whose exact type is Button is styled; every other element is returned
        // unchanged.
        if (Element_TypeObject == typeof(Button))
            {
            Button  Button1 = (Button)_Element;
            if (UsToolBars[_ToolBarIndex].ButtonBackGroundColor != null)
                    Button1.Background = UsToolBars[_ToolBarIndex].ButtonBackGroundColor;

            if (UsToolBars[_ToolBarIndex].ButtonBorderColor != null)
                    Button1.BorderBrush = UsToolBars[_ToolBarIndex].ButtonBorderColor;

            Type    Content_TypeObject = Button1.Content.GetType();
            if (Content_TypeObject == typeof(Grid))
                {
                Grid    Grid1 = (Grid)Button1.Content;
                // Expects an image in child 0 and a label in child 1; any other layout skips image
                // and label styling.
                if (Grid1.Children.Count == 2)
                    {
                    if (UsToolBars[_ToolBarIndex]._ButtonImage[_ElementIndex] != null)
                        {
                        Type    GridChild1 = Grid1.Children[0].GetType();
                        if (GridChild1 == typeof(Image))
                            {
                            // Replaces the existing Image with a new one at row 0, column 0,
                            // loading the configured file from CustomImages.
                            Grid1.Children.RemoveAt(0);
                            Image   Image1 = new Image();
                            Image1.Source = new BitmapImage(new Uri(UsToolBars[_ToolBarIndex].ButtonImage(_ElementIndex), UriKind.Absolute));
                            Grid.SetColumn(Image1, 0);
                            Grid.SetRow(Image1, 0);
                            Grid1.Children.Insert(0, Image1);
                            }
                        }
                    Type    GridChild2 = Grid1.Children[1].GetType();
                    if (GridChild2 == typeof(Label))
                        {
                        System.Windows.Controls.Label   Label1 = (System.Windows.Controls.Label)Grid1.Children[1];
                        if (UsToolBars[_ToolBarIndex].LabelColor != null)
                                Label1.Foreground = UsToolBars[_ToolBarIndex].LabelColor;

                        if (UsToolBars[_ToolBarIndex].LabelFontSize > 0)
                                Label1.FontSize = UsToolBars[_ToolBarIndex].LabelFontSize;
                        }
                    }
                }

            // Border thickness and margin are applied only when Left is not the -1000 mark.
            if (UsToolBars[_ToolBarIndex].ButtonBorderThickness.Left != -1000)
                    Button1.BorderThickness = UsToolBars[_ToolBarIndex].ButtonBorderThickness;

            if (UsToolBars[_ToolBarIndex].ButtonMargin.Left != -1000)
                    Button1.Margin = UsToolBars[_ToolBarIndex].ButtonMargin;
            }

        return _Element;
        }

    internal void _CheckToolBarConfig()
        {
        _CustomImages = MyIsoUs.GetPathIsoUs + "\\CustomImages";

        if (Directory.Exists(_CustomImages) == false)
                Directory.CreateDirectory(_CustomImages);

        string    File1 = MyIsoUs.GetPathIsoUs + "\\UsToolBarConfig.xml";

        if (File.Exists(File1) == false)
                _CreateToolBarConfig(File1);

        _XmlTool = new XmlDocument();
        // A null resolver stops external resources such as DTDs from being fetched during Load.
        _XmlTool.XmlResolver = null;
        _XmlTool.Load(File1);

        XmlNode     Root1 = _XmlTool.SelectSingleNode("UsToolBar");
        XmlNode     ToolBar1 = Root1.SelectSingleNode("ToolBar_1");
        _GetData(ToolBar1, 0);
        ToolBar1 = Root1.SelectSingleNode("ToolBar_2");
        _GetData(ToolBar1, 1);
        ToolBar1 = Root1.SelectSingleNode("ToolBar_3");
        _GetData(ToolBar1, 2);
        }

    private void _GetData(XmlNode _Node, int _Index)
        {
        // Expects all six attributes to be present; an empty value falls back to the "not
        // configured" mark.
        string      ButtonBackGroundColor = _Node.Attributes.GetNamedItem("ButtonBackGroundColor").Value.ToString();
        string      ButtonBorderColor     = _Node.Attributes.GetNamedItem("ButtonBorderColor").Value.ToString();
        string      LabelColor            = _Node.Attributes.GetNamedItem("LabelColor").Value.ToString();
        string      ButtonBorderThickness = _Node.Attributes.GetNamedItem("ButtonBorderThickness").Value.ToString();
        string      ButtonMargin          = _Node.Attributes.GetNamedItem("ButtonMargin").Value.ToString();
        string      LabelFontSize         = _Node.Attributes.GetNamedItem("LabelFontSize").Value.ToString();
        UsToolBars[_Index].ButtonBackGroundColor = _ConvertColor(ButtonBackGroundColor);
        UsToolBars[_Index].ButtonBorderColor = _ConvertColor(ButtonBorderColor);
        UsToolBars[_Index].LabelColor = _ConvertColor(LabelColor);
        UsToolBars[_Index].ButtonBorderThickness = _ConvertThickness(ButtonBorderThickness);
        UsToolBars[_Index].ButtonMargin = _ConvertThickness(ButtonMargin);
        try
            {
            // An empty value leaves the existing size, zero from the constructor, and text that
            // cannot be parsed resets it to zero.
            if (LabelFontSize != "")
                    UsToolBars[_Index].LabelFontSize = Double.Parse(LabelFontSize);
            }
        catch
            {
            UsToolBars[_Index].LabelFontSize = 0;
            }

        XmlNodeList     NodeImage = _Node.SelectNodes("ButtonImage");
        // The i-th ButtonImage element fills slot i; the default file writes ten, matching the ten
        // slots.
        for (int i = 0; i < NodeImage.Count; i++)
            {
            string  Image = _GetImage(NodeImage[i].Attributes.GetNamedItem("Value").Value.ToString());
            UsToolBars[_Index]._ButtonImage[i] = Image;
            }
        }

    private string _GetImage(string _Image) 
        {
        // Returns the name only if it is non-empty and the file exists in CustomImages; otherwise
        // null, so the button keeps its image.
        if (_Image == "")
          return null;

        if (!File.Exists(_CustomImages + "\\" + _Image))
          return null;

        return _Image;
        }

    private Thickness _ConvertThickness(string _Thickness)
        {
        // Needs exactly four integers. For example, "2,4,2,4" gives Thickness(2,4,2,4), while ""
        // (one part) or "1,x,1,1" gives the -1000 mark.
        string[]    Parts = _Thickness.Split(new char[] { ',' });
        int[]       Values = new int[4];
        if (Parts.Length != 4)
            return new Thickness(-1000, -1000, -1000, -1000);

        for (int i = 0; i < 4; i++)
            try 
                { Values[i] = Int32.Parse(Parts[i]); } 
            catch 
                { return new Thickness(-1000, -1000, -1000, -1000); }

        return new Thickness(Values[0], Values[1], Values[2], Values[3]);
        }

    private System.Windows.Media.Brush _ConvertColor(string _Color)
        {
        if (_Color == null)
            return null;
        if (_Color == "")
            return null;
        try
            {
            // Accepts any string ColorConverter understands, such as "Red" or "#FF0000"; an
            // invalid string throws and yields null.
            System.Windows.Media.Color  Colore = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(_Color);
            return new SolidColorBrush(Colore);
            }
        catch
            {
            return null;
            }
        }

    private void _CreateToolBarConfig(string _Path)
        {
        _XmlTool = new XmlDocument();
        // _CreateToolBar appends to _RootNode, so the root must exist before it is called.
        _RootNode = _XmlTool.CreateElement("UsToolBar");
        _XmlTool.AppendChild(_RootNode);

        _CreateToolBar("ToolBar_1");
        _CreateToolBar("ToolBar_2");
        _CreateToolBar("ToolBar_3");

        _XmlTool.Save(_Path);
        }

    private void _CreateToolBar(string _Name)
        {
        XmlElement  Child = _XmlTool.CreateElement(_Name);
        _RootNode.AppendChild(Child);

        Child.SetAttribute("ButtonBackGroundColor", "");
        Child.SetAttribute("ButtonBorderColor", "");
        Child.SetAttribute("ButtonBorderThickness", "");
        Child.SetAttribute("ButtonMargin", "");

        Child.SetAttribute("LabelColor", "");
        Child.SetAttribute("LabelFontSize", "");

        _RootNode.AppendChild(Child);

        // Writes ten empty ButtonImage elements so the file lines up with the ten image slots.
        for (int i = 0; i < 10; i++)
            {
            XmlElement      ChildNode1 = _XmlTool.CreateElement("ButtonImage");
            ChildNode1.SetAttribute("Value", "");
            Child.AppendChild(ChildNode1);
            }
        }

    public void CheckIsNumeric(System.Windows.Input.TextCompositionEventArgs e, string _Text, bool _DecimalPoint, bool _NegativeValue)
        {
        // Maps the bool to a decimal limit: false allows 0 decimals, true allows 20.
        if (_DecimalPoint == false)
            CheckIsNumeric(e, _Text, 0, _NegativeValue);
        else
            CheckIsNumeric(e, _Text, 20, _NegativeValue);
        }

    /// <summary>
    /// Setting e.Handled to true rejects the typed text; leaving it false lets it through.
    /// </summary>
    public void CheckIsNumeric(System.Windows.Input.TextCompositionEventArgs e, string _Text, int _NrDecimal, bool _NegativeValue)
        {
        if (e.Text == "-")
            {
            // When negatives are not allowed, Handled stays true even on the early returns below,
            // so the minus is always rejected.
            if (_NegativeValue == false) e.Handled = true;
            if (_Text == "") return;
            if (_Text.Contains('-'))
                {
                e.Handled = true;
                }
            else
                {
                System.Windows.Controls.TextBox    OriginalTextBox = (System.Windows.Controls.TextBox)e.OriginalSource;
                // A single minus is accepted only with the caret at index 0, so it can only lead
                // the number.
                if (OriginalTextBox.CaretIndex == 0) return;
                e.Handled = true;
                }
            }
        else if (e.Text == ".")
            {
            // A point is rejected when no decimals are allowed or one is already present.
            if (_NrDecimal <= 0) e.Handled = true;
            if (_Text.Contains(".")) e.Handled = true;
            }
        else
            {
            int v;
            // Non-digit text is rejected, but the decimal check below still runs.
            if (!int.TryParse(e.Text, out v))
                e.Handled = true;

            int Index = _Text.IndexOf('.');
            if (Index == -1)
                return;

            // Counts the digits after the point. For example, in "12.34" the point is at index 2,
            // so DecPart is 2; with a limit of 2, a digit typed with the caret after the point is
            // rejected, while one typed before it is allowed.
            int DecPart = _Text.Length - Index - 1;
            System.Windows.Controls.TextBox SourceTextBox = (System.Windows.Controls.TextBox)e.Source;
            if (DecPart >= _NrDecimal && SourceTextBox.CaretIndex > Index)
                e.Handled = true;
            }
        }
    /// <summary>
    /// Called by PutInToolBar with the toolbar's grid, the element and the slot within that
    /// toolbar.
    /// </summary>
    public delegate bool AddInToolBar(Grid ToolGrid, UIElement Element, int Position);

    }
}
