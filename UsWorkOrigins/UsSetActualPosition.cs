/*
 * Gives each axis a button on the actual-position tab that takes the axis's current position as
 * its origin in the selected origin set. Construction labels the Actual_Axis_n buttons with axis
 * names and hooks their clicks, then sets tooltips from the localised text plus the axis name.
 * InitVar passes the grid, axis count and gantry settings to SetVisibilityAxes.
 */
namespace UsWorkOrigins

{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using UsWork;
	using StyleProp;

	public class UsSetActualPosition
	{
		private UsWorkOriginsWindow WorkWindow;

		// Constructor
		public UsSetActualPosition(UsWorkOriginsWindow _WorkWindow)
		{
			WorkWindow = _WorkWindow;
			Translate();
			SetToolTip();
		}

		// Click set acual position
		private void _Btn_Click(object sender, RoutedEventArgs e)
		{

			// Get the index axes
			Button Btn = (Button)sender;
			// Only the final character of the name is parsed, so Actual_Axis_1 gives axis 1 and a
			// two-digit suffix would not be read whole.
			string SSS = Btn.Name.Substring(Btn.Name.Length - 1);
			int Index = int.Parse(SSS);

			// Reset actual origins
			WorkWindow._ResetOld();

			// Set the current position
			WorkWindow.SetAxisOriginToCurrentPosition(WorkWindow.IndexOrigins, Index);
		}

		// Initialize
		internal void InitVar()
		{
			SetVisibilityAxes Axes = new SetVisibilityAxes(WorkWindow.GridActualPosition,
			WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes,
			WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesGantry);
		}

		// Localizer
		private void Translate()
		{
			WorkWindow.ItemActualPos.Header = Locale.Instance["@_ACTUAL POSITION"];
			for (int i = 0; i < WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridActualPosition, "Actual_Axis_" + i.ToString());
				if (Obj != null)
				{
					Button But = (Button)Obj;
					But.Content = WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
					// The click handler is attached here and not in SetToolTip, so each button
					// gets one subscription per constructed instance.
					But.Click += _Btn_Click;
				}
			}
		}

		// Tool tip
		private void SetToolTip()
		{
			string loc = Locale.Instance["@_SET ACTUAL POSITION"];
			for (int i = 0; i < WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridActualPosition, "Actual_Axis_" + i.ToString());
				if (Obj != null)
				{
					Button But = (Button)Obj;
					// The tooltip is the localised text, a space, then the axis name at the same
					// index as the button.
					But.ToolTip = loc + " " + WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
				}
			}
		}


	}
}
