/*
 * Holds one toolbar's style settings and image file names. Unset values are marked with null
 * brushes, a -1000 thickness or a zero font size, and the style code applies a setting only when
 * it differs from its mark.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

using UsWork;

namespace UsWork
{
public class UsToolBarCs
    {
    private IsoUs               MyIsoUs;
    public string[]             _ButtonImage;
    public UsUtilityCs.AddInToolBar UsToolBar;
    public Grid                 UsToolBarGrid;
    public System.Windows.Media.Brush    ButtonBackGroundColor;
    public System.Windows.Media.Brush    ButtonBorderColor;
    public System.Windows.Media.Brush    LabelColor;
    public Thickness            ButtonBorderThickness;
    public Thickness            ButtonMargin;
    public double               LabelFontSize;

    public UsToolBarCs(IsoUs _MyIsoUs)
        {
        MyIsoUs = _MyIsoUs;
        ButtonBackGroundColor = null;
        ButtonBorderColor = null;

        // Ten image slots, one per button index; a null slot keeps the button's existing image.
        _ButtonImage = new string[10];
        for (int i = 0; i < _ButtonImage.Length; i++)
            _ButtonImage[i] = null; 

        LabelColor = null;
        // -1000 marks "not configured"; readers test only the Left value.
        ButtonBorderThickness = new Thickness(-1000, -1000, -1000, -1000);
        ButtonMargin = new Thickness(-1000, -1000, -1000, -1000);
        LabelFontSize = 0;
        }

    /// <summary>
    /// Builds an absolute path under the CustomImages folder, for example base + "\CustomImages\" +
    /// "ok.png".
    /// </summary>
    public string ButtonImage(int _Index)
        {
        return MyIsoUs.GetPathIsoUs + "\\CustomImages\\" + _ButtonImage[_Index];
        }
    }
}
