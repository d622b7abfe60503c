/*
 * Window that shows the command buttons for one CNC index and restyles them from a named style
 * set. The constructor runs a fixed order: it sets tooltips and the title, collects the elements
 * to bind from MyGrid, binds their Style to MyCmd.MyCmdObj, fetches the style dictionaries and
 * applies the stored style. It then refreshes every command's enable state and subscribes to three
 * MyIsoUs events. The closing handler undoes those subscriptions, clears MyCmd.CmdWin and makes
 * MyCmd reload its folders and configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using UsCmd.Properties;
using StyleProp;
using UsWork;



namespace UsCmd
{
  /// <summary>
  /// Logica di interazione per uswindowcmd.xaml
  /// </summary>
  /// 
  public partial class UsWindowCmd : System.Windows.Window
  {

    private GestUsCmd MyCmd;
    private ImageBrush _BtnExit = new ImageBrush();
    private ImageBrush _BtnConfig = new ImageBrush();

    internal Image LedOn;
    internal Image LedOff;
    internal Style _ButtonStyle;

    internal List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();

    internal CmdConfigWindow MyConfig = null;


    /// <summary>
    /// SetBinding must run before SetAllStyleBinding because it is what fills MyObjBind.
    /// DynamicLoadStyles must run before InitStyle because SetStyle reads MyCmd.MyPanelStyle.
    /// </summary>
    public UsWindowCmd(GestUsCmd _MyCmd)
    {
      MyCmd = _MyCmd;

      this.InitializeComponent();
      this.SetToolTip();
      this.Translate();
      this.SetBinding();
      this.SetAllStyleBinding(MyObjBind);
      this.DynamicLoadStyles();
      this.InitStyle();
      this.UpdateAllButtonsStatus();
      MyCmd.MyManager.MyIsoUs.RunStopChanged += MyIsoUs_RunStopChanged;
      MyCmd.MyManager.MyIsoUs.PauseChanged += MyIsoUs_PauseChanged;
      MyCmd.MyManager.MyIsoUs.UsInterfaceViewChanged += MyIsoUs_UsInterfaceViewChanged;

    }

    /// <summary>
    /// The window is shown only when the event's index equals this window's CNC index. For any
    /// other index it is Hidden.
    /// </summary>
    void MyIsoUs_UsInterfaceViewChanged(object sender, int e)
    {
      if (MyCmd.MyManager.MyIsoUs.GetIndexCnC == e) this.Visibility = Visibility.Visible;
      else this.Visibility = Visibility.Hidden;
    }


    void MyIsoUs_PauseChanged(object sender, PauseArgs e)
    {
     this.UpdateAllButtonsStatus();
    }

    void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
    {
      this.UpdateAllButtonsStatus();

    }



    private void BtnExit_Click(object sender, RoutedEventArgs e)
    {
     this.Close();
    }

    /// <summary>
    /// While MyConfig is set, further clicks do nothing, so at most one config window is opened
    /// from here. An active output timer is stopped before that window opens.
    /// </summary>
    private void BtnConfig_Click(object sender, RoutedEventArgs e)
    {
      if (MyConfig != null) return;

      if (MyCmd.ActiveOutput) MyCmd.StopTimerOutput();
      MyConfig = new CmdConfigWindow(MyCmd);
      MyConfig.Owner = this;
      MyConfig.Show();

    }

    /// <summary>
    /// Detaching the handlers stops MyIsoUs from calling into a closed window. The later calls
    /// reload folders and configuration and re-enable MyCmd's events.
    /// </summary>
    private void CmdWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      MyCmd.MyManager.MyIsoUs.RunStopChanged -= MyIsoUs_RunStopChanged;
      MyCmd.MyManager.MyIsoUs.PauseChanged -= MyIsoUs_PauseChanged;
      MyCmd.MyManager.MyIsoUs.UsInterfaceViewChanged -= MyIsoUs_UsInterfaceViewChanged;
      MyCmd.CmdWin = null;
      MyCmd._CheckFolders();
      MyCmd.LoadCfg();
      MyCmd.EnableEvents();
      
    }

    internal void InitCfg()
    {
      this.AddButtons();
    }


    /// <summary>
    /// Places the buttons whose ToolBar is negative row by row, wrapping at the grid's column
    /// count. With 3 columns and 5 such buttons the cells are (0,0), (1,0), (2,0), (0,1), (1,1). An
    /// empty list returns before Clear, so the grid keeps its old children.
    /// </summary>
    internal void AddButtons()
    {
      if (MyCmd._SettedCmd.Count == 0) return;

      MyGrid1.Children.Clear();
      int MyCol = 0;
      int MyRow = 0;

      for (int i = 0; i < MyCmd._SettedCmd.Count; i++)
      {
        if (MyCmd._SettedCmd[i].ToolBar >= 0) continue;

        Grid.SetColumn(MyCmd._SettedCmd[i]._MyButton, MyCol);
        Grid.SetRow(MyCmd._SettedCmd[i]._MyButton, MyRow);
        // If Add throws, the error is ignored and the column still advances, leaving that cell
        // empty.
        try
        {
          MyGrid1.Children.Add(MyCmd._SettedCmd[i]._MyButton);
        }
        catch (System.Exception) { }

        MyGrid1.UpdateLayout();
        MyCol++;
        if (MyCol == MyGrid1.ColumnDefinitions.Count)
        {
          MyRow++;
          MyCol = 0;
        }
      }

    }


    /// <summary>
    /// Runs at construction and on every run/stop or pause change, so the buttons' enabled state
    /// follows the machine state.
    /// </summary>
    private void UpdateAllButtonsStatus()
    {
      for (int i = 0; i < MyCmd._SettedCmd.Count; i++) 
        MyCmd._SettedCmd[i].UpdateEnable();
    }



    /// <summary>
    /// The chosen name is stored for this CNC index and used as the key into MyPanelStyle. Setting
    /// the MyCmdObj properties restyles every element bound to them.
    /// </summary>
    private void SetStyle(string NameStyle)
    {

      UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyCmd.MyManager.MyIsoUs.GetIndexCnC);

      // NameStyle è la chiave di accesso al dizionario MyPanelStyle
      MyCmd.MyCmdObj.UsGridStyle = (Style)MyCmd.MyPanelStyle[NameStyle]["MainGridStyle"];
      MyCmd.MyCmdObj.UsButtonCommandsStyle = (Style)MyCmd.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];

      _ButtonStyle = (Style)MyCmd.MyPanelStyle[NameStyle]["PlugInButton"];


      MyCmd.MyCmdObj.UsLabelNameAxesStyle = (Style)MyCmd.MyPanelStyle[NameStyle]["LabelNameAxesStyle"];

      
      try
      {
        
      
      Label MyLbl;
      MyLbl = (Label)(MyCmd.MyPanelStyle[NameStyle]["ButtonGenericExit"]);
      // Image paths are built from label text. Content "exit.png" gives CurrentDirectory +
      // "\UsStyles\Images\exit.png".
      _BtnExit.ImageSource = new BitmapImage(new System.Uri(System.Environment.CurrentDirectory +
        @"\UsStyles\Images\" + MyLbl.Content.ToString(), System.UriKind.Absolute));


      BtnExit.Background = _BtnExit;

      MyLbl = (Label)(MyCmd.MyPanelStyle[NameStyle]["ButtonUtility"]);
      _BtnConfig.ImageSource = new BitmapImage(new System.Uri(System.Environment.CurrentDirectory
     + @"\UsStyles\Images\" + MyLbl.Content.ToString(), System.UriKind.Absolute));

      BtnConfig.Background = _BtnConfig;

      


      MyLbl = (Label)(MyCmd.MyPanelStyle[NameStyle]["LedOn"]);
      string LedImageOn = System.Environment.CurrentDirectory +  @"\UsStyles\Images\" + MyLbl.Content.ToString();

      MyLbl = (Label)(MyCmd.MyPanelStyle[NameStyle]["LedOff"]);
      string LedImageOff = System.Environment.CurrentDirectory + @"\UsStyles\Images\" + MyLbl.Content.ToString();

      LedOn = new Image();
      LedOff = new Image();
      // Errors loading the LED images are swallowed here, leaving those Images without a Source.
      // Errors loading the exit or config images are rethrown with the "UsFunctions Image Load
      // Error" prefix.
      try
      {
      LedOn.Source = new BitmapImage(new System.Uri(LedImageOn, System.UriKind.Absolute));
      LedOff.Source = new BitmapImage(new System.Uri(LedImageOff, System.UriKind.Absolute));
      }
      catch (System.Exception) { }

      }


        catch (Exception Errore)
      { throw new Exception("UsFunctions Image Load Error: " + Errore.Message); }

    }



    /// <summary>
    /// Falls back to "UsGreen.xaml" when no style is stored for this CNC index.
    /// </summary>
    private void InitStyle()
    {
      SetStyle (UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 
        MyCmd.MyManager.MyIsoUs.GetIndexCnC));
    }

    private void DynamicLoadStyles()
    {
      UsStyles MyStyle = UsStyles.Instance;
      MyCmd.MyPanelStyle = MyStyle.MyPanelStyle;
    }


    #region SetBindings

    /// <summary>
    /// Each element's Style is bound to the MyCmdObj property named by BindingName. Later
    /// assignments to that property, as in SetStyle, restyle the element.
    /// </summary>
    private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
    {
      for (int i = 0; i < MyList.Count; i++)
      {
        Binding MyBind = new Binding(MyList[i].BindingName);
        MyBind.Source = MyCmd.MyCmdObj;
        FrameworkElement MyObj = MyList[i].GetObjType as FrameworkElement;
        MyObj.SetBinding(FrameworkElement.StyleProperty, MyBind);  //settare stile
      }
    }


    private void SetBinding()
    {
      // MyObjBind is handed to GetAllBinding together with MyGrid. SetAllStyleBinding then reads
      // that same list.
      GetAllBinding MyGetBind = new GetAllBinding(MyGrid, MyObjBind);
    }


    // Cambia la lingua nel pannello
    private void Translate()
    {


      // The index is shown one-based: GetIndexCnC 0 gives "[1]".
      Title = Locale.Instance["@_US CMD MANAGER"] + " [" + (MyCmd.MyManager.MyIsoUs.GetIndexCnC + 1).ToString() + "]";
    }


    private void SetToolTip()
    {

      BtnExit.ToolTip = Locale.Instance["@_EXIT"];
      BtnConfig.ToolTip = Locale.Instance["@_US CMD CONFIG"];

    }





    #endregion

  }
}
