/*
 * Shows the command list held by GestUsCmd (_SettedCmd) in a DataGrid bound directly to that list,
 * and lets the user edit, add, remove, reorder and save its entries. The constructor sets the
 * window up in a fixed order: tooltips and title first, then the style bindings are collected and
 * applied, then the button images load, and the grid is filled last. For some columns, starting an
 * edit opens a ComboWin popup of fixed choices or a file dialog. When an edit ends, the typed text
 * is written back into the matching list entry. Saving copies the chosen images locally, then asks
 * GestUsCmd to save and the command window to reload.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UsCmd
{
	/// <summary>
	/// Interaction logic for CmdConfigWindow.xaml
	/// </summary>
	public partial class CmdConfigWindow : Window
	{
		/// <summary>
		/// Owner of the command list, paths and styles; every edit here changes its _SettedCmd in
		/// place.
		/// </summary>
		GestUsCmd MyCmd;
		
		/// <summary>
		/// SetBinding fills this list and SetAllStyleBinding reads it, so SetBinding must run
		/// first.
		/// </summary>
		private System.Collections.Generic.List<StyleProp.AutomaticSetBinding> MyObjBind = new System.Collections.Generic.List<StyleProp.AutomaticSetBinding>();

		/// <summary>
		/// The brushes are kept as fields and receive their images in SetStyle.
		/// </summary>
		ImageBrush _BtnExit = new ImageBrush();
		ImageBrush _BtnSave = new ImageBrush();
		ImageBrush _BtnAdd = new ImageBrush();
		ImageBrush _BtnRemove = new ImageBrush();
		ImageBrush _BtnUp = new ImageBrush();
		ImageBrush _BtnDown = new ImageBrush();
		/// <summary>
		/// The popup handlers treat a non-null value as an open popup: a second edit attempt closes
		/// it instead of opening another.
		/// </summary>
		internal ComboWin MyComboWin = null;
		/// <summary>
		/// BtnPar_Click opens a parameter window only while this is null.
		/// </summary>
		internal CmdParManager MyParManager = null;

		
		public CmdConfigWindow(GestUsCmd _MyCmd)
		{
			MyCmd = _MyCmd;
			// Must come before the other steps, because they use the named controls created from
			// the XAML.
			InitializeComponent();
			SetToolTip();
			Translate();
			SetBinding();
			SetAllStyleBinding(MyObjBind);
			InitStyle();
			AddCmds();
		}
		
		
		private void BtnRemove_Click(object sender, RoutedEventArgs e) {
			RemoveCmd();
		}
		
		private void BtnAdd_Click(object sender, RoutedEventArgs e) {
			AddCmd();
		}

		private void BtnDown_Click(object sender, RoutedEventArgs e) {
			MoveCmd(false);
		}

		private void BtnUp_Click(object sender, RoutedEventArgs e) {
			MoveCmd(true);
		}

		private void BtnSave_Click(object sender, RoutedEventArgs e) {
			_SaveCfg();
		}

		private void BtnPar_Click(object sender, RoutedEventArgs e) {
			if(MyParManager != null) return;
			// Passes the current row index, which is -1 when no row is selected.
			MyParManager = new CmdParManager(MyCmd, MyDataGrid.SelectedIndex);
			MyParManager.Owner = this;
			MyParManager.Show();
		}
		
		private void _DataGrid_PreparingCellForEdit(object sender,  DataGridPreparingCellForEditEventArgs e) {
			// Dispatches on the column's display position. Columns 0 and 2 have no popup and take
			// typed text; column 8 opens a file dialog instead of a popup.
			switch(e.Column.DisplayIndex) {
				case 1:
					_InputCmdName(e);
					break;
				case 3:
					_InputModeRun(e);
					break;
				case 4:
					_InputExtDI(e);
					break;
				case 5:
					_OutputExtDI(e);
					break;
				case 6:
					_InputToolBar(e);
					break;
				case 8:
					_InputImage();
					break;
			}
		}
		
		private void _DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
			// Nothing is written back when no row is selected.
			if(MyDataGrid.SelectedIndex < 0) return;
			// The cast expects every edited column to use a TextBox editor.
			TextBox TB = (TextBox) e.EditingElement;
			switch(e.Column.DisplayIndex) {
				case 0:
					MyCmd._SettedCmd[MyDataGrid.SelectedIndex].Title = TB.Text;
					break;
				case 1:
					// An empty entry keeps the previous name, and the cell text is reset to the
					// stored value so the grid shows what was kept.
					if(TB.Text != "") MyCmd._SettedCmd[MyDataGrid.SelectedIndex].CmdBinName = TB.Text;
					TB.Text = MyCmd._SettedCmd[MyDataGrid.SelectedIndex].CmdBinName;
					break;
				case 2:
					MyCmd._SettedCmd[MyDataGrid.SelectedIndex].Help = TB.Text;
					break;
				case 3:
					MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ModeRun = TB.Text;
					break;
				case 4:
					MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ExtInput = TB.Text;
					break;
				case 5:
					MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ExtOutput = TB.Text;
					break;
				case 6:
					int _ToolBar;
					// Text that fails to parse leaves the old value. The result is then clamped to
					// -1..14, matching the 16 toolbar choices: "20" becomes 14 and "-5" becomes
					// -1.
					if(int.TryParse(TB.Text, out _ToolBar)) MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ToolBar = _ToolBar;
					if(MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ToolBar < -1) MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ToolBar = -1;
					if(MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ToolBar > 14) MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ToolBar = 14;
					break;
			}
		}

		private void CfgWin_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Clearing the reference in the command window lets it open a new configuration window
			// later.
			MyCmd.CmdWin.MyConfig = null;
			if(MyCmd.ActiveOutput) MyCmd.StartTimerOutput();
		}
		
		private void BtnExit_Click(object sender, RoutedEventArgs e) {
			Close();
		}

		private void _SaveCfg() {
			string _Start = StyleProp.Locale.Instance["@_US CMD OVERWRITE CONFIGURATION"];
			string _Warn = StyleProp.Locale.Instance["@_WARNING"];
			MessageBoxResult _Dialog = MessageBox.Show(_Start, _Warn, MessageBoxButton.YesNo, MessageBoxImage.Warning);
			if(_Dialog == MessageBoxResult.No) return;
			// Images are copied before SaveCfg so that ImagePath holds the local file names when
			// the configuration is written.
			_CopyImages();
			MyCmd.SaveCfg();
			MyCmd.CmdWin.InitCfg();
		}

		private void _CopyImages() {
			for(int c = 0; c < MyCmd._SettedCmd.Count; c++) {
				// Entries without an image are skipped; GetDirectoryName returns null for a root
				// path, which is skipped too.
				if(MyCmd._SettedCmd[c].FullImagePath == "") continue;
				string _Path = Path.GetDirectoryName(MyCmd._SettedCmd[c].FullImagePath);
				if(_Path == null) continue;
				string _FileName = Path.GetFileName(MyCmd._SettedCmd[c].FullImagePath);
				// For example, C:\pics\a.png gives _ImagesLocalFolder\a.png.
				string _Dest = MyCmd._ImagesLocalFolder + "\\" + _FileName;
				// An existing file of the same name is not replaced; the entry just points at it.
				if(File.Exists(_Dest)) {
					MyCmd._SettedCmd[c].ImagePath = _FileName;
					continue;
				}
				File.Copy(MyCmd._SettedCmd[c].FullImagePath, _Dest , true);
				MyCmd._SettedCmd[c].ImagePath = _FileName;
			}
		}
		
		private void _InputImage() {
			Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();
			OFD.DefaultExt = "*.png";
			OFD.FileName = "*.png";
			OFD.Filter = "Image (*.png)|*.png";
			OFD.Title = Title;

			// Cancelling the dialog clears both image paths, which removes the entry's image.
			if(OFD.ShowDialog() == true) {
				MyCmd._SettedCmd[MyDataGrid.SelectedIndex].FullImagePath = OFD.FileName;
				RefreshList();
			} else {
				MyCmd._SettedCmd[MyDataGrid.SelectedIndex].FullImagePath = "";
				MyCmd._SettedCmd[MyDataGrid.SelectedIndex].ImagePath = "";
				RefreshList();
			}
		}
		
		private void _InputToolBar(DataGridPreparingCellForEditEventArgs e) {
			if(MyComboWin != null) {
				MyComboWin.Close();
				e.EditingEventArgs.Handled = false;
			} else {
				string[] _Items = new string[16];
				// The array index is shifted by one, so _Items[0] is "-1" and _Items[15] is "14".
				for(int i = -1; i < 15; i++) _Items[i+1] = i.ToString(); 
				MyComboWin = new ComboWin(this, _GetTargetPoint(e), e.EditingElement.ActualWidth, e.Row, (TextBox)e.EditingElement, _Items);
				MyComboWin.Owner = this;
				MyComboWin.Show();
			}
		}

		private void _InputExtDI(DataGridPreparingCellForEditEventArgs e) {
			if(MyComboWin != null) {
				MyComboWin.Close();
				e.EditingEventArgs.Handled = false;
			} else {
				// 37 choices: DISABLED, INPUT 1 to INPUT 32, then WHCF 1 to WHCF 4.
				string[] _Items = new string[1+32+4];
				_Items[0]= "DISABLED";
				for(int i = 1; i < 33; i++) _Items[i]= "INPUT " + i.ToString(); 
				_Items[33]= "WHCF 1";
				_Items[34]= "WHCF 2";
				_Items[35]= "WHCF 3";
				_Items[36]= "WHCF 4";
				MyComboWin = new ComboWin(this, _GetTargetPoint(e), e.EditingElement.ActualWidth, e.Row, (TextBox)e.EditingElement, _Items);
				MyComboWin.Owner = this;
				MyComboWin.Show();
			}
		}

		private void _OutputExtDI(DataGridPreparingCellForEditEventArgs e) {
			if(MyComboWin != null) {
				MyComboWin.Close();
				e.EditingEventArgs.Handled = false;
			} else {
				// 33 choices: DISABLED, then OUTPUT 1 to OUTPUT 32.
				string[] _Items = new string[32+1];
				_Items[0] = "DISABLED";
				for(int i = 1; i < 33; i++) _Items[i]= "OUTPUT " + i.ToString(); 
				MyComboWin = new ComboWin(this, _GetTargetPoint(e), e.EditingElement.ActualWidth, e.Row, (TextBox)e.EditingElement, _Items);
				MyComboWin.Owner = this;
				MyComboWin.Show();
			}
		}
		
		private void _InputModeRun(DataGridPreparingCellForEditEventArgs e) {
			if(MyComboWin != null) {
				MyComboWin.Close();
				e.EditingEventArgs.Handled = false;
			} else {
				string[] _Items = new string[5];
				_Items[0]= "RUN";
				_Items[1]= "SCRIPT";
				_Items[2]= "NOCKRUN";
				_Items[3]= "NOCKSCRIPT";
				_Items[4]= "TASK2";
				
				MyComboWin = new ComboWin(this, _GetTargetPoint(e), e.EditingElement.ActualWidth, e.Row, (TextBox)e.EditingElement, _Items);
				MyComboWin.Owner = this;
				MyComboWin.Show();
			}
		}

		private Point _GetTargetPoint(DataGridPreparingCellForEditEventArgs e) {
			// PointToScreen returns device pixels, and TransformFromDevice turns them into
			// device-independent units. This lets the popup appear at the cell's top-left corner
			// on scaled displays.
			Point screenPoint = e.EditingElement.PointToScreen(new Point(0, 0));
			PresentationSource source = PresentationSource.FromVisual(this);
			return source.CompositionTarget.TransformFromDevice.Transform(screenPoint);

		}
		
		private void _InputCmdName(DataGridPreparingCellForEditEventArgs e) {
			if(MyComboWin != null) {
				MyComboWin.Close();
				e.EditingEventArgs.Handled = false;
			} else {
				// The choices are the *.usb files in _PathCmdBin, upper-cased and without
				// extension. When there are none, no popup opens and the cell stays in plain text
				// editing.
				string[] _Lista = Directory.GetFiles(MyCmd._PathCmdBin, "*.usb");
				if(_Lista.Length == 0) return;
				for(int i = 0; i < _Lista.Length; i++) {
					_Lista[i] = System.IO.Path.GetFileNameWithoutExtension(_Lista[i]).ToUpper();
				}
				MyComboWin = new ComboWin(this, _GetTargetPoint(e), e.EditingElement.ActualWidth, e.Row, (TextBox)e.EditingElement, _Lista);
				MyComboWin.Owner = this;
				MyComboWin.Show();
			}
		}
		
		private void RemoveCmd() {
			if(MyDataGrid.SelectedIndex < 0) return;
			string _Start = StyleProp.Locale.Instance["@_REMOVE CMD FROM LIST"];
			_Start += "\n" + MyCmd._SettedCmd[MyDataGrid.SelectedIndex].Title;
			string _Warn = StyleProp.Locale.Instance["@_WARNING"];
			MessageBoxResult _Dialog = MessageBox.Show(_Start, _Warn, MessageBoxButton.YesNo, MessageBoxImage.Question);
			if(_Dialog == MessageBoxResult.No) return;
			MyCmd._SettedCmd.RemoveAt(MyDataGrid.SelectedIndex);
			RefreshList();
		}
		
		private void AddCmd() {
			// The index passed is that of the current last entry, taken before the add (-1 for an
			// empty list).
			CmdCfg _Cfg = new CmdCfg(MyCmd, MyCmd._SettedCmd.Count-1);
			MyCmd._SettedCmd.Add(_Cfg);
			RefreshList();
			// Selects the new last row and scrolls it into view.
			MyDataGrid.SelectedIndex = MyCmd._SettedCmd.Count - 1;
			MyDataGrid.ScrollIntoView(MyCmd._SettedCmd[MyDataGrid.SelectedIndex]);
		}

		private void MoveCmd(bool _Direction) {
			if(MyDataGrid.SelectedIndex < 0) return;
			int _Dest;
			if(_Direction) {
				// Moving up stops at the first row and moving down stops at the last, so _Dest is
				// always a valid neighbour.
				if(MyDataGrid.SelectedIndex < 1) return;
				_Dest = MyDataGrid.SelectedIndex - 1;
			} else {
				if(MyDataGrid.SelectedIndex == MyCmd._SettedCmd.Count-1) return;
				_Dest = MyDataGrid.SelectedIndex + 1;
			}
			MoveUpDown(MyDataGrid.SelectedIndex, _Dest);
		}
		
		private void MoveUpDown(int _Source, int _Dest) {
			// Swaps two adjacent entries by taking out the neighbour and inserting it at the
			// source index. With A,B,C and B moving up (1 to 0): removing A gives B,C, and
			// inserting A at 1 gives B,A,C. Moving B down (1 to 2): removing C gives A,B, and
			// inserting C at 1 gives A,C,B.
			CmdCfg _Cfg = MyCmd._SettedCmd[_Dest];
			MyCmd._SettedCmd.RemoveAt(_Dest);
			MyCmd._SettedCmd.Insert(_Source, _Cfg);
			RefreshList();
			// The selection follows the moved entry to its new index.
			MyDataGrid.SelectedIndex = _Dest;
		}

		private void RefreshList() {
			// ItemsSource must be null before Items.Clear, because WPF does not allow clearing
			// Items while a source is bound. Re-binding then rebuilds the rows from the list's
			// current contents.
			MyDataGrid.ItemsSource = null;
			MyDataGrid.Items.Clear();
			MyDataGrid.ItemsSource = MyCmd._SettedCmd;
		}		
		
		private void AddCmds() {
			_RefreshFullImagePath();
			AddCmdList();
		}

		private void _RefreshFullImagePath() {
			// Seeds FullImagePath from the stored ImagePath so that _CopyImages has a path to work
			// from.
			for(int c=0; c <  MyCmd._SettedCmd.Count; c++) MyCmd._SettedCmd[c].FullImagePath = MyCmd._SettedCmd[c].ImagePath;
		}
		
		private void AddCmdList() {
			//-------Set Binding DataGrid ecc--------------
			for(int i=0; i < MyDataGrid.Columns.Count; i++) MyDataGrid.Columns[i].Header = StyleProp.Locale.Instance[MyDataGrid.Columns[i].Header.ToString()]; 
			// The style name is read with default "UsGreen.xaml" at index 0, while InitStyle reads
			// it at the CNC index.
			string _DataGridStyle = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
			
			MyDataGrid.AutoGenerateColumns = false;
			MyDataGrid.Background = Brushes.Transparent;
			MyDataGrid.MinRowHeight = 35;
			MyDataGrid.CanUserReorderColumns = false;
			MyDataGrid.CanUserResizeColumns = false;
			MyDataGrid.CanUserSortColumns = false;
			MyDataGrid.CanUserAddRows = false;
			MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
			MyDataGrid.PreparingCellForEdit += _DataGrid_PreparingCellForEdit;
			MyDataGrid.CellEditEnding += _DataGrid_CellEditEnding;
			MyDataGrid.ItemsSource = MyCmd._SettedCmd;
			
			object _CellStyle = MyCmd.MyPanelStyle[_DataGridStyle]["UsDataGridCellStyle"];
			object _HeaderStyle = MyCmd.MyPanelStyle[_DataGridStyle]["UsGridViewHeaderStyle"];
			MyDataGrid.CellStyle = (Style)_CellStyle;
			MyDataGrid.FontSize = 12;
			// Only the first Count-2 columns are cast to DataGridTextColumn and given the smaller
			// font.
			for(int i=0; i< MyDataGrid.Columns.Count-2;i++) {
				DataGridTextColumn _DC =  (DataGridTextColumn)MyDataGrid.Columns[i];
				_DC.FontSize = 12;
			}
			MyDataGrid.ColumnHeaderStyle = (Style)_HeaderStyle;
			
		}
		
		
		private void SetStyle(string NameStyle) {
			// Stores the style name for the current CNC index, then sets the grid and button
			// styles on MyCmdObj. Elements bound in SetAllStyleBinding pick these styles up.
			StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyCmd.MyManager.MyIsoUs.GetIndexCnC);
				
			object _Stl = MyCmd.MyPanelStyle[NameStyle]["MainGridStyle"];
			MyCmd.MyCmdObj.UsGridStyle = (Style)_Stl;
			_Stl = MyCmd.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
			MyCmd.MyCmdObj.UsButtonCommandsStyle = (Style)_Stl;
				
			// Each button image file is named by a Label's content in the style dictionary and
			// loaded from UsStyles\Images under the current directory. Any failure is rethrown as
			// one exception carrying the inner message.
			try {
				object _Obj = null;
				Label _Lb;
				_Obj = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericExit"];
				_Lb = (Label) _Obj;
				_BtnExit.ImageSource = new BitmapImage(new System.Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lb.Content.ToString(), UriKind.Absolute));
				BtnExit.Background = _BtnExit;
				
				_Obj = MyCmd.MyPanelStyle[NameStyle]["ButtonSaveGcode"];
				_Lb = (Label) _Obj;
				_BtnSave.ImageSource = new BitmapImage(new System.Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lb.Content.ToString(), UriKind.Absolute));
				BtnSave.Background = _BtnSave;

				_Obj = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericMoveUp"];
				_Lb = (Label) _Obj;
				_BtnUp.ImageSource = new BitmapImage(new System.Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lb.Content.ToString(), UriKind.Absolute));
				BtnUp.Background = _BtnUp;
				
				_Obj = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericMoveDown"];
				_Lb = (Label) _Obj;
				_BtnDown.ImageSource = new BitmapImage(new System.Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lb.Content.ToString(), UriKind.Absolute));
				BtnDown.Background = _BtnDown;

				_Obj = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericAdd"];
				_Lb = (Label) _Obj;
				_BtnAdd.ImageSource = new BitmapImage(new System.Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lb.Content.ToString(), UriKind.Absolute));
				BtnAdd.Background = _BtnAdd;

				_Obj = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericRemove"];
				_Lb = (Label) _Obj;
				_BtnRemove.ImageSource = new BitmapImage(new System.Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _Lb.Content.ToString(), UriKind.Absolute));
				BtnRemove.Background = _BtnRemove;
			} catch (Exception ex) {
				throw new Exception("UsCmd Image Load Error: " + ex.Message);
			}
				
		}
		
		private void InitStyle() {
			SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyCmd.MyManager.MyIsoUs.GetIndexCnC));
		}

		private void SetAllStyleBinding(System.Collections.Generic.List<StyleProp.AutomaticSetBinding> MyList) {
			Binding _Bind;
			for(int i=0; i < MyList.Count; i++) {
				// Binds each collected element's Style to the MyCmdObj property named by
				// BindingName, so changing that property restyles the element.
				_Bind =  new Binding(MyList[i].BindingName);
				_Bind.Source = MyCmd.MyCmdObj;
				FrameworkElement _El = MyList[i].GetObjType as FrameworkElement;
				_El.SetBinding(FrameworkElement.StyleProperty, _Bind);
			}
		}
		
		private void SetBinding() {
			StyleProp.GetAllBinding MyWin = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
			// Both calls append to the same MyObjBind list, covering the elements of MyGrid and
			// MyGrid1.
			MyWin = new StyleProp.GetAllBinding(MyGrid1, MyObjBind);
		}
		
		private void Translate() {
			Title = StyleProp.Locale.Instance["@_US CMD CONFIG"];
		}
		
		private void SetToolTip() {
			BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
			BtnSave.ToolTip = StyleProp.Locale.Instance["@_SAVE CMD CONFIGURATION"];
			BtnUp.ToolTip = StyleProp.Locale.Instance["@_CMD MOVE UP"];
			BtnDown.ToolTip = StyleProp.Locale.Instance["@_CMD MOVE DOWN"];
			BtnAdd.ToolTip = StyleProp.Locale.Instance["@_CMD ADD"];
			BtnRemove.ToolTip = StyleProp.Locale.Instance["@_CMD REMOVE"];
		}
		
	} //Exit Class
} //Exit NameSpace
