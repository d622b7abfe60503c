/*
 * Same flow as Panel2Axes: keep the UsPanelAxes, load the XAML, give GridPanel and MyObjBind to
 * StyleProp.GetAllBinding, then pass BtnVisType to UsPanel.SetBtnVisType.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace UsAxesView
{
    /// <summary>
    /// Lógica de interacción para Panel3Axes.xaml
    /// </summary>
    public partial class Panel3Axes : Page
    {
        private List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        private UsPanelAxes UsPanel;

        public Panel3Axes(UsPanelAxes m_UsPanel)
        {
            UsPanel = m_UsPanel;

            // SetBinding and SetEventAndConfig read XAML-built fields, so they must follow this
            // call.
            InitializeComponent();
            SetBinding();
            SetEventAndConfig();
        }

        private void SetEventAndConfig()
        {
            UsPanel.SetBtnVisType(BtnVisType);
        }
        private void SetBinding()
        {
            // The GetAllBinding object is not kept, so only the work its constructor does here has
            // any effect.
            StyleProp.GetAllBinding tmp = new StyleProp.GetAllBinding(GridPanel, MyObjBind);
        }

        public List<StyleProp.AutomaticSetBinding> SetStyleBinding
        {
            get
            {
                return MyObjBind;
            }
        }
    }
}
