/*
 * Holds the WPF styles, a visibility array, parameter names and a run-list enable flag that the
 * command window's controls bind to. Each property raises PropertyChanged with its own name when
 * set, so any binding on that property picks up the new value. The window binds each element's
 * Style to one of these properties by name, then assigns styles here when a style set is chosen. A
 * control is restyled only when these properties are given new values after the bindings exist.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UsCmd
{
  /// <summary>
  /// Change-notifying holder for values that the window binds to. It does no work of its own beyond
  /// raising PropertyChanged.
  /// </summary>
  public class CmdObj : INotifyPropertyChanged
  {
    /// <summary>
    /// Backing fields for the Style properties below. The getters return them unchanged, and each
    /// one starts null until its setter runs.
    /// </summary>
    private Style _UsGridStyle;
    private Style _UsBorderNameAxesStyle;
    private Style _UsLabelNameAxesStyle;
    private Style _UsPlugInButtonStyle;
    private Style _UsLabelStyle;
    private Style _UsButtonCommandsStyle;
    private Style _UsLabelCommandStyle;
    private Style _UsTextBox;
    private Style _UsLabelCommandsStyle;
    /// <summary>
    /// Backing field for UsRunListEnable. It starts false until the setter runs.
    /// </summary>
    private bool _UsRunListEnable;

    /// <summary>
    /// Notification fires only when the whole array is replaced through GridVis. Writing one
    /// element of the array does not call the setter, so bindings are not told of that change.
    /// </summary>
    Visibility[] _GridVisibility;

    /// <summary>
    /// Same rule as the visibility array: changing an element in place raises no PropertyChanged,
    /// only assigning a new array does.
    /// </summary>
    string[] _ParametersName;


    public string[] ParametersName
    {
      get { return _ParametersName; }
      set
      {
        _ParametersName = value;
        OnPropertyChanged("ParametersName");
      }
    }




    public Visibility[] GridVis
    {
      get { return _GridVisibility; }
      set
      {
        _GridVisibility = value;
        OnPropertyChanged("GridVis");
      }
    }




    public bool UsRunListEnable
    {
      get { return _UsRunListEnable; }
      set
      {
        _UsRunListEnable = value;
        OnPropertyChanged("UsRunListEnable");
      }
    }


    public Style UsTextBox
    {
      get { return _UsTextBox; }
      set
      {
        _UsTextBox = value;
        OnPropertyChanged("UsTextBox");
      }
    }

    public Style UsLabelCommandsStyle
    {
      get { return _UsLabelCommandsStyle; }
      set
      {
        _UsLabelCommandsStyle = value;
        OnPropertyChanged("UsLabelCommandsStyle");
      }
    }

    public Style UsButtonCommandsStyle
    {
      get { return _UsButtonCommandsStyle; }
      set
      {
        _UsButtonCommandsStyle = value;
        OnPropertyChanged("UsButtonCommandsStyle");
      }
    }


    public Style UsLabelStyle
    {
      get { return _UsLabelStyle; }
      set
      {
        _UsLabelStyle = value;
        OnPropertyChanged("UsLabelStyle");
      }
    }


    public Style UsLabelCommandStyle
    {
      get { return _UsLabelCommandStyle; }
      set
      {
        _UsLabelCommandStyle = value;
        OnPropertyChanged("UsLabelCommandStyle");
      }
    }


    public Style UsPlugInButtonStyle
    {
      get { return _UsPlugInButtonStyle; }
      set
      {
        _UsPlugInButtonStyle = value;
        OnPropertyChanged("UsPlugInButtonStyle");
      }
    }

    public Style UsBorderNameAxesStyle
    {
      get { return _UsBorderNameAxesStyle; }
      set
      {
        _UsBorderNameAxesStyle = value;
        OnPropertyChanged("UsBorderNameAxesStyle");
      }
    }


    public Style UsLabelNameAxesStyle
    {
      get { return _UsLabelNameAxesStyle; }
      set
      {
        _UsLabelNameAxesStyle = value;
        OnPropertyChanged("UsLabelNameAxesStyle");
      }
    }

    //********* Generali ***************
    public Style UsGridStyle
    {
      get { return _UsGridStyle; }
      set
      {
        _UsGridStyle = value;
        OnPropertyChanged("UsGridStyle");
      }
    }



    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The name passed here must match the public property's name exactly. WPF matches bindings by
    /// that string, so a misspelt name leaves bound controls showing stale values.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      // With no subscribers the event is null and nothing is raised.
      if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

  }
}
