namespace UsWorkOrigins

{ /*! \brief This is the interface plugInUs for the work origins management.
 *
 *  Check the event Click for the Tile Button and the
 *  method Close and Executes implementation.
 */

	using System;
	using UsPlugIn;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using UsWork;

	/// <summary>
	/// Plugin with at most one work origins window, opened from the tile or from Executes and
	/// closed when a Run starts.
	/// </summary>
	public class GestUsWorkOrigins : IUsPlugIn
	{
		internal UsWorkOriginsWindow WorkWin=null;
		internal UsPlugInManager MyManager;
		internal Button TileButton;

		/// <summary>
		/// Load of the plugin called by plugin manager
		/// </summary>
		/// <param name="_MyManager"></param>
		/// <param name="Tile"></param>
		/// <param name="MyLabel"></param>
		public void Load(UsPlugInManager _MyManager, Button Tile,
		                 Label MyLabel)
		{
			MyManager = _MyManager;
			TileButton = Tile;
			Tile.Click += new RoutedEventHandler(Tile_Click);

			//------------Green inside and white label
			Tile.Background = Brushes.Green;
			MyLabel.Foreground = Brushes.White;

			//------------Closing window when pressed start button or over

			MyManager.MyIsoUs.RunStopChangedWithType +=
				new EventHandler<TypeRunArgs>(MyIsoUs_RunStopChangedWithType);

		}

		//------------Control if Cnc Run started--------------
		void MyIsoUs_RunStopChangedWithType(object sender, TypeRunArgs e)
		{
			//--------Run mode
			if (e.TypeRun != TypeRun.Run) return;
			//-------Disabling button
			TileButton.IsEnabled = !e.Value;

			//--------If run is started closing windows
			if (e.Value == false) return;
			// Only Run transitions get here. The tile stays disabled while the run lasts, and a
			// start also closes the open window.
			if (WorkWin != null) WorkWin.Close();
		}

		private void ShowWindow()
		{
			// A window is already open, so nothing more opens.
			if (WorkWin != null) return;

			//-------If Cnc status is IsStatusRun show warning and return
			if (MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun == true)
			{
				// Opening is refused while the CNC status word reports run.
				MessageBox.Show("@_CNC IN RUN", "@_WARNING", MessageBoxButton.OK,
				                MessageBoxImage.Exclamation);
				return;
			}

			//-------Action
			WorkWin = new UsWorkOriginsWindow(this);
			// MyIsoUs.Tag must hold a Window, or this cast throws.
			WorkWin.Owner = (Window)MyManager.MyIsoUs.Tag;
			WorkWin.Show();
		}

		// Click from the tile 
		private void Tile_Click(object sender, RoutedEventArgs e)
		{
			ShowWindow();
		}

		/// <summary>
		/// Close of this plug in
		/// </summary>
		public void Close()
		{
			if (WorkWin != null) WorkWin.Close();
		}

		/// <summary>
		/// Call from set in cycle start  or M command
		/// execute a plugin
		/// </summary>
		public void Executes()
		{
			ShowWindow();
		}

	}
}
