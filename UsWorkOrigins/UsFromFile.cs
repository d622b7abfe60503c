namespace UsWorkOrigins
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.IO;
	using StyleProp;
	using UsPassWord;
	using UsFileBrowser;
	using UsWork;


	/// <summary>
	/// Tab that copies the CPU's origins file to a file chosen in the file browser and copies a
	/// chosen file back over it.
	/// </summary>
	public class UsFromFiles
	{
		private UsWorkOriginsWindow WorkWindow;

		// Constructor
		public UsFromFiles(UsWorkOriginsWindow _WorkWindow)
		{
			WorkWindow = _WorkWindow;
			WorkWindow.PassWord.UsPassWordChanged
				+= new EventHandler<UsPassWordArgs>(PassWord_UsPassWordChanged);

			Translate();
			SetToolTip();
			GetPswLevel();
		}

		// Pass word changed
		private void PassWord_UsPassWordChanged(object sender, UsPassWordArgs e)
		{
			GetPswLevel();
		}

		// Click save
		private void BtnSave_Click(object sender, RoutedEventArgs e)
		{
			SaveOriginFile();
		}

		// Click load
		private void BtnLoad_Click(object sender, RoutedEventArgs e)
		{
			LoadOriginFile();
		}

		// Get the origins file path
		private string PathOrigins
		{
			get
			{
				// This is the live origins file of the CPU, not the folder WorkWindow.PathOrigins
				// where the browser starts.
				return (WorkWindow.MyGestUsWork.MyManager.MyIsoUs.MyMaster.GetLink.MyCpu.PathZeri);
			}
		}

		// Check if password Level enables the buttons
		private void GetPswLevel()
		{
			// Only level exactly 2 enables both buttons, and any other level disables them. This
			// runs again on every password change.
			if (WorkWindow.PassWord.PassWordLevelOk != 2)
			{
				WorkWindow.BtnLoad.IsEnabled = false;
				WorkWindow.BtnSave.IsEnabled = false;
				return;
			}
			WorkWindow.BtnLoad.IsEnabled = true;
			WorkWindow.BtnSave.IsEnabled = true;

		}

		// Set the localiser
		private void Translate()
		{
			WorkWindow.ItemFromFiles.Header = Locale.Instance["@_FROM FILES"];
		}


		// Save the origin file
		private void SaveOriginFile()
		{
			UsFileBrowser.MainWindow UsFile = new UsFileBrowser.MainWindow(
				WorkWindow.PathOrigins, true, "uswo",true);

			// Set the owner
			UsFile.Owner = (Window)WorkWindow.MyGestUsWork.MyManager.MyIsoUs.Tag;
			if (UsFile.ShowDialog() == true) _Save(UsFile.FileName);
		}
		// Exe the save
		void _Save(string _Path)
		{
			// The copy overwrites unconditionally, so this prompt is the only guard, and No leaves
			// the existing file in place.
			if (File.Exists(_Path) == true)
			{
				string MyText = Locale.Instance["@_OVERWRITE FILE"];
				string MyCaption = Locale.Instance["@_INFO"];
				MessageBoxResult Res = MessageBox.Show(MyText, MyCaption,
					MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
				if (Res == MessageBoxResult.No) return;
			}

			// Copy the file
			File.Copy(PathOrigins, _Path, true);
		}

		// load the origin file
		private void LoadOriginFile()
		{
			UsFileBrowser.MainWindow UsFile = new UsFileBrowser.MainWindow(
				WorkWindow.PathOrigins, false, "uswo", true);

			// Set the owner
			UsFile.Owner = (Window)WorkWindow.MyGestUsWork.MyManager.MyIsoUs.Tag;
			// A confirmed choice replaces the live origins file, activates it, then sets the shown
			// index to 0, which reloads the shown values. Copy errors propagate to the caller.
			if (UsFile.ShowDialog() == true) _Load(UsFile.FileName);
		}
		// Exe the load
		private void _Load(string _Path)
		{
			// Copy the file
			File.Copy(_Path, PathOrigins, true);

			// Activate the new origins 
			WorkWindow.MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.ActivateOriginFile();

			// Set the original 
			WorkWindow.IndexOrigins = 0;

		}

		//-----------Events button-----------
		internal void InitVar()
		{
			// Call this once, because each call adds another handler.
			WorkWindow.BtnLoad.Click += new RoutedEventHandler(BtnLoad_Click);
			WorkWindow.BtnSave.Click += new RoutedEventHandler(BtnSave_Click);
		}

		// Set the tool tip
		private void SetToolTip()
		{
			WorkWindow.BtnLoad.ToolTip = Locale.Instance["@_LOAD ORIGIN FILE"];
			WorkWindow.BtnSave.ToolTip = Locale.Instance["@_SAVE ORIGIN FILE"];
		}

	}
}
