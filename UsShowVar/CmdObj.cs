/*
 * Holds eight WPF styles as properties that bindings can watch. Each setter stores the new Style
 * in its backing field and then raises PropertyChanged with the property's name, so bound elements
 * read the style again. Setters do not compare with the old value, so assigning the same style
 * still raises the event. The empty constructor leaves every style null until something assigns
 * it.
 */
using System.ComponentModel;
using System.Windows;

namespace UsShowVar
	{
	public class CmdObj : INotifyPropertyChanged
		{
		public CmdObj()
			{
			}
		public Style UsTextBox
			{
			get { return _UsTextBox; }
			set
				{
				this._UsTextBox = value;
				// The name passed must match the property name exactly; with a mismatch the event
				// is still raised, but bindings on this property do not refresh.
				OnPropertyChanged("UsTextBox");
				}
			}
		public Style UsButtonCommandsStyle
			{
			get { return _UsButtonCommandsStyle; }
			set
				{
				this._UsButtonCommandsStyle = value;
				OnPropertyChanged("UsButtonCommandsStyle");
				}
			}
		public Style UsLabelStyle
			{
			get { return _UsLabelStyle; }
			set
				{
				this._UsLabelStyle = value;
				OnPropertyChanged("UsLabelStyle");
				}
			}
		public Style UsLabelCommandStyle
			{
			get { return _UsLabelCommandStyle; }
			set
				{
				this._UsLabelCommandStyle = value;
				OnPropertyChanged("UsLabelCommandStyle");
				}
			}
		public Style UsPlugInButtonStyle
			{
			get { return _UsPlugInButtonStyle; }
			set
				{
				this._UsPlugInButtonStyle = value;
				OnPropertyChanged("UsPlugInButtonStyle");
				}
			}
		public Style UsBorderNameAxesStyle
			{
			get { return _UsBorderNameAxesStyle; }
			set
				{
				this._UsBorderNameAxesStyle = value;
				OnPropertyChanged("UsBorderNameAxesStyle");
				}
			}
		public Style UsLabelNameAxesStyle
			{
			get { return _UsLabelNameAxesStyle; }
			set
				{
				this._UsLabelNameAxesStyle = value;
				OnPropertyChanged("UsLabelNameAxesStyle");
				}
			}
		public Style UsGridStyle
			{
			get { return _UsGridStyle; }
			set
				{
				this._UsGridStyle = value;
				OnPropertyChanged("UsGridStyle");
				}
			}


		Style _UsGridStyle;
		Style _UsBorderNameAxesStyle;
		Style _UsLabelNameAxesStyle;
		Style _UsPlugInButtonStyle;
		Style _UsLabelStyle;
		Style _UsButtonCommandsStyle;
		Style _UsLabelCommandStyle;
		Style _UsTextBox;
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
			{
			// With no subscribers the event is null, and invoking it would throw a
			// NullReferenceException.
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
