/*
 * Gives each axis a reset button on the reset-origins tab that writes zero into that axis's origin
 * in the window's currently selected origin set. The constructor localises the tab header, labels
 * each existing Reset_Axis_n button with its axis name, hooks its click and then sets tooltips.
 * InitVar is called separately to hand the grid to SetVisibilityAxes.
 */
namespace UsWorkOrigins

{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using StyleProp;


	public class UsResetValue
	{
		private UsWorkOriginsWindow WorkWindow;

		// Constructor
		public UsResetValue(UsWorkOriginsWindow _WorkWindow)
		{
			WorkWindow = _WorkWindow;
			Translate();
			SetToolTip();
		}

		// Click reset origins
		private void _Btn_Click(object sender, RoutedEventArgs e)
		{

			// Get the index axes
			Button Btn = (Button)sender;
			// The axis index comes from the last character of the button name, so Reset_Axis_2
			// gives 2; only one digit is read.
			string SSS = Btn.Name.Substring(Btn.Name.Length - 1);
			int Index = int.Parse(SSS);

			// Get the value
			double LocalValue = 0;

			// Set the from value
			WorkWindow.SetAxisOriginFromValue(LocalValue, WorkWindow.IndexOrigins, Index);
		}


		internal void InitVar()
		{
			// The object is not stored; only its construction is needed here.
			SetVisibilityAxes Axes = new SetVisibilityAxes(WorkWindow.GridResetOrigins,
			   WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes,
			   WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesGantry);
		}

		// Set the tool tip
		private void SetToolTip()
		{
			string loc = Locale.Instance["@_RESET ORIGINS"];
			for (int i = 0; i < WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridResetOrigins, "Reset_Axis_" + i.ToString());
				// A button missing from the grid is skipped, so a grid with fewer buttons than
				// configured axes is tolerated.
				if (Obj != null)
				{
					Button But = (Button)Obj;
					But.ToolTip = loc + " " + WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
				}
			}
		}

		// Set the access to localizer
		private void Translate()
		{
			WorkWindow.ItemResetOrigins.Header = Locale.Instance["@_RESET ORIGINS"];
			for (int i = 0; i < WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridResetOrigins, "Reset_Axis_" + i.ToString());
				if (Obj != null)
				{
					Button But = (Button)Obj;
					But.Content = WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
					But.Click += _Btn_Click;
				}
			}
		}


	}
}
