/*
 * Page built the same way as Panel7Axes: the constructor loads the XAML, gives GridPanel and
 * MyObjBind to GetAllBinding, then has UsPanelAxes set up BtnVisType.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using StyleProp;


namespace UsAxesView
{
    public partial class Panel8Axes : Page
    {
        private UsPanelAxes UsPanel;
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        
        public Panel8Axes(UsPanelAxes m_UsPanel)
        {
            UsPanel = m_UsPanel;
            // Must come first, since the generated GridPanel and BtnVisType fields read by the
            // next two calls are filled in here.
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
            GetAllBinding AllBinding = new GetAllBinding(GridPanel, MyObjBind);
        }

        public List<AutomaticSetBinding> SetStyleBinding
        {
            // Callers get the field's own list instance, so they see whatever was added to
            // MyObjBind.
            get { return MyObjBind; }
        }
    }
}
