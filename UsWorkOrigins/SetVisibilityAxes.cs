namespace UsWorkOrigins
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Adatta una griglia della finestra al numero di assi configurati: gli elementi di nome "..._Axis_n"
	/// con n oltre il numero di assi sono nascosti, quelli di un asse gemellato (gantry, AxesGantry[n] != n)
	/// sono disabilitati perche' seguono il loro asse master.
	/// </summary>
	public class SetVisibilityAxes
	{
		private int NumberOfAxes;
		private int[] AxesGantry;

		// Constructor
		public SetVisibilityAxes(Grid _Grid, int _NumberOfAxes, int[] _AxesGantry)
		{
			NumberOfAxes = _NumberOfAxes;
			AxesGantry = _AxesGantry;
			SetAxes(_Grid);
		}

		// Walk the logical tree
		private void SetAxes(DependencyObject _Obj)
		{
			FrameworkElement _Element = _Obj as FrameworkElement;
			if (_Element != null)
			{
				int _Index = GetAxisIndex(_Element.Name);
				// A name without a numeric suffix gives -1 and is left alone. With 3 axes,
				// "Lbl_Axis_3" is collapsed. AxesGantry needs an entry for every index below
				// NumberOfAxes.
				if (_Index >= NumberOfAxes) _Element.Visibility = Visibility.Collapsed;
				else if (_Index >= 0 && AxesGantry[_Index] != _Index) _Element.IsEnabled = false;
			}
			// Children of collapsed or disabled elements are still visited.
			foreach (object _Child in LogicalTreeHelper.GetChildren(_Obj))
			{
				DependencyObject _ChildObj = _Child as DependencyObject;
				if (_ChildObj != null) SetAxes(_ChildObj);
			}
		}

		// Index n of the name "..._Axis_n", -1 otherwise
		private int GetAxisIndex(string _Name)
		{
			int _Pos = _Name.LastIndexOf("_Axis_");
			if (_Pos < 0) return -1;
			int _Index;
			// A suffix such as "2a" is not a number and gives -1.
			if (!int.TryParse(_Name.Substring(_Pos + "_Axis_".Length), out _Index)) return -1;
			return _Index;
		}
	}
}
