/*
 * Shows a multi-line error string as a list in a window styled from its owner UsToolTableWindow.
 * The constructor stores the text and owner, builds the XAML, collects the grid's bindable
 * elements into MyObjBind and binds their styles to the owner's MyCmdObj. It then loads the exit
 * image and tooltip and splits the text into list items. MyWin must be set first, since SetStyle
 * and SetAllStyleBinding both read it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StyleProp;

namespace UsToolTableManager
{
	/// <summary>
	/// LogTools.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class LogTools : Window 
	{
		UsToolTableWindow MyWin = null;

		public string error;
		string[] value;

		public LogTools(UsToolTableWindow _MyWin, string str)
		{
			this.error = str;
			this.MyWin = _MyWin;
			InitializeComponent();
			SetBinding();
			SetAllStyleBinding(MyObjBind);
			SetStyle();
			SetToolTip();
			
			
			// Splits on '\n' only, so "a\nb" gives two items and a trailing newline adds an empty
			// last item.
			value = error.Split('\n');

			MyErrorList.ItemsSource = value;
		}

		List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
		System.Windows.Media.ImageBrush _BtnExit = new System.Windows.Media.ImageBrush();

		
		private void BtnExit_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		internal void SetStyle()
		{
			string StyleName = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
			// The Content of this style entry is an image file name, resolved under
			// UsStyles\Images in the current directory.
			var LG_Label = MyWin.MyPanelStyle[StyleName]["ButtonGenericExit"] as Label;
			_BtnExit.ImageSource = new 
				BitmapImage(new
							Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + LG_Label.Content.ToString(), UriKind.Absolute));
			btnExit.Background = _BtnExit;

			MyErrorList.Foreground = LbForegraund.Foreground;
		}

		private void SetBinding()
		{
			// The GetAllBinding instance is not kept; MyObjBind is passed to it and is read
			// afterwards by SetAllStyleBinding.
			GetAllBinding a = new GetAllBinding(this.MainGrid, MyObjBind);
		}

		private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
		{
			System.Windows.Data.Binding MyBinding = null;

			for (int i = 0; i < MyList.Count; i++)
			{
				MyBinding = new Binding(MyList[i].BindingName);
				MyBinding.Source = this.MyWin.MyCmdObj;
				var get = MyList[i].GetObjType as System.Windows.FrameworkElement;
				get.DataContext = this.MyWin.MyCmdObj;

				get.SetBinding(Label.StyleProperty, MyBinding);
			}
		}

		void SetToolTip()
		{
			this.btnExit.ToolTip = Locale.Instance["@_EXIT"];
		}
	}
}
