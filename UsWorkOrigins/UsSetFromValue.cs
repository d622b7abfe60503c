/*
 * Lets the operator type a value per axis and apply it as that axis's origin in the selected
 * origin set. The value is used either directly or, with SetPreset checked, as a preset, so that
 * the current demand position reads as the typed value. Each From_Axis_n button is labelled,
 * hooked and given a tooltip at construction, and a click reads the matching Txt_From_Axis_n box.
 * InitVar passes the grid, axis count and gantry settings to SetVisibilityAxes.
 */
namespace UsWorkOrigins

{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using StyleProp;
	public class UsSetFromValue
	{
		private UsWorkOriginsWindow WorkWindow;

		// Constructor
		public UsSetFromValue(UsWorkOriginsWindow _WorkWindow)
		{
			WorkWindow = _WorkWindow;
			Translate();
			SetToolTip();
		}

		// Click set from value
		private void _Btn_Click(object sender, RoutedEventArgs e)
		{

			// Get the index axes
			Button Btn = (Button)sender;
			// Only the last character is read, so From_Axis_4 maps to axis 4 and to text box
			// Txt_From_Axis_4.
			string SSS = Btn.Name.Substring(Btn.Name.Length - 1);
			int Index = int.Parse(SSS);

			// Get the origin txt box
			TextBox TxtBox = GetTextBox(Index);

			// Get the value
			double LocalValue = 0;

			// With no matching text box the click does nothing.
			if (TxtBox == null) return;
			// Set the local value
			try
			{
				// Parsed with the controller's number format provider; any exception in the block
				// is swallowed, and because _ResetOld runs only after a successful parse,
				// unparsable text leaves the origins unchanged.
				LocalValue = Double.Parse(TxtBox.Text,
					WorkWindow.MyGestUsWork.MyManager.MyIsoUs.NewProvider);

				// Set the preset
				if (WorkWindow.SetPreset.IsChecked == true)
				{
					// Set the calculated value
					double ActPos = WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsAxesValue.ReadDemandPosition(Index);

					// Evaluate if tool length
					if (WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsToolInfo.IsToolLengthActivated)
					{
						if (Index == WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsToolInfo.GetIndexAxisLengthEnabled)
						{
							// Preset example: demand position 100 and typed 30 give an origin of
							// 70; on the tool-length axis with tool length 20 the result is 100 -
							// 30 - 20 = 50.
							LocalValue = ActPos - LocalValue - WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsToolInfo.GetToolLengthSet;
						}
						else LocalValue = ActPos - LocalValue;
					}
					else LocalValue = ActPos - LocalValue;
				}
				// Reset origins olds
				WorkWindow._ResetOld();

				// Set the from value
				WorkWindow.SetAxisOriginFromValue(LocalValue, WorkWindow.IndexOrigins, Index);

			}
			catch { }
		}


		// Get the axes text box
		private TextBox GetTextBox(int _Index)
		{
			// Returns null when the grid has no box for that index.
			FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridFromValue, "Txt_From_Axis_" + _Index.ToString());
			if (Obj != null)
			{
				TextBox TxtBox = (TextBox)Obj;
				return TxtBox;
			}
			else return null;
		}
		internal void InitVar()
		{
			SetVisibilityAxes Axes = new SetVisibilityAxes(WorkWindow.GridFromValue,
			   WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes,
			   WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesGantry);

		}

		// Set the localiser
		private void Translate()
		{
			WorkWindow.ItemFromValue.Header = Locale.Instance["@_FROM VALUE"];
			for (int i = 0; i < WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridFromValue, "From_Axis_" + i.ToString());
				if (Obj != null)
				{
					Button But = (Button)Obj;
					But.Content = WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
					But.Click += _Btn_Click;
				}
			}


		}

		// Set the tool tip
		private void SetToolTip()
		{
			string loc = Locale.Instance["@_SET FROM VALUE"];

			for (int i = 0; i < WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++)
			{
				FrameworkElement Obj = WorkWindow.GetObjAxis(WorkWindow.GridFromValue, "From_Axis_" + i.ToString());
				if (Obj != null)
				{
					Button But = (Button)Obj;
					But.ToolTip = loc + " " + WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
				}
			}
		}

	}
}
