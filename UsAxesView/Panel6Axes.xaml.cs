/*
 * Builds the six-axes page the same way: XAML first, then GridPanel and the AutomaticSetBinding
 * list go to GetAllBinding, then the shared UsPanelAxes configures BtnVisType.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using UsWork;
using System.Windows.Data;
using StyleProp;

#endregion

namespace UsAxesView
{
  public partial class Panel6Axes : Page
  {
    private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
    private UsPanelAxes UsPanel;

    public Panel6Axes(UsPanelAxes m_UsPanel)
    {
      UsPanel = m_UsPanel;
      // Must precede SetBinding and SetEventAndConfig, which read GridPanel and BtnVisType, both
      // assigned only during XAML loading.
      InitializeComponent(); //Config XAML
      
      //Set Binding
      SetBinding();

      //Set Event and Config
      SetEventAndConfig();
    }

    private void SetEventAndConfig()
    {
      UsPanel.SetBtnVisType(BtnVisType);
    }

    private void SetBinding()
    {
      new GetAllBinding(GridPanel, MyObjBind);
    }

    /// <summary>
    /// Returns the list instance itself, not a copy.
    /// </summary>
    public List<AutomaticSetBinding> SetStyleBinding
    {
      get
      {
        return MyObjBind;
      }
    }

  }
}
