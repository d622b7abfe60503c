/*
 * Window listing compiler errors under the editor. UpdateErrors turns each error record into a row
 * with a localized description and replaces the list contents; ShowWindowError records the screen
 * position of a grid and shows the window, and the Loaded handler then places the window directly
 * above that point. Double-clicking a row asks the editor to show its line, and closing clears the
 * editor's reference.
 */
namespace UsGcodeEditor
{
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class ShowErrors : Window
    {
        //Target point for set translation
        private Point _targetPoints;
        //Editor objetive
        private UsEditor MyEditor;
        private const int PERC_RID = 5;
        //Observable collections for return current elements
        private ObservableCollection<UsNotifyElement> NotifyCollections
        {
            get { return _NotifyCollections; }
        }
        private ObservableCollection<UsNotifyElement> _NotifyCollections = new ObservableCollection<UsNotifyElement>();

        public ShowErrors(UsEditor _MyEditor)
        {
            //Initialize variables
            MyEditor = _MyEditor;

            //Initialize window
            InitializeComponent();
            ErrorDescription.Header = StyleProp.Locale.Instance["@_DESCRIPTION"];
            ErrorLine.Header = StyleProp.Locale.Instance["@_LINE"];
        }

        internal void ShowWindowError(Grid _Te)
        {
            //Calc position
            Point Target = new Point(0, 0);
            // PointToScreen gives device pixels; the transform below converts them to
            // device-independent units so they can be used as Top and Left.
            Point RealPoint = _Te.PointToScreen(Target);
            PresentationSource source = PresentationSource.FromVisual(_Te);
            _targetPoints = source.CompositionTarget.TransformFromDevice.Transform(RealPoint);
            this.Show();
        }

        internal void UpdateErrors(UsWork.IsoUs.UsErrorCompiler[] _MyErr)
        {
            NotifyCollections.Clear();
            for (int i = 0;i < _MyErr.Length;i++)
            {
                UsNotifyElement MyUsEle = new UsNotifyElement();
                string Token;
                // The " --> token" suffix is added only when the error carries a non-empty token.
                if (_MyErr[i].Token != "")
                    Token = " --> " + _MyErr[i].Token;
                else
                    Token = "";
                // The description comes from the locale key "@_" plus the error type.
                MyUsEle.UsErrorDescription = StyleProp.Locale.Instance["@_" + _MyErr[i].ErrorType] + Token;
                MyUsEle.UsErrorLine = _MyErr[i].Nline;
                MyUsEle.Token = _MyErr[i].Token;
                NotifyCollections.Add(MyUsEle);
            }
            MyNotifyList.ItemsSource = NotifyCollections;
            MyNotifyList.ScrollIntoView(NotifyCollections);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MyEditor.MyShowErrors = null;
        }

        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MyEditor.MyGrid.ActualWidth;
            // Subtracting the window height puts its bottom edge on the grid's top edge, and its
            // width matches the editor grid.
            Top = _targetPoints.Y - (this.Height);
            Left = _targetPoints.X;
        }

        private void MyNotifyList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int SelectIndex = MyNotifyList.SelectedIndex;
            // SelectedIndex is -1 when no row is selected, so the double-click does nothing.
            if (SelectIndex < 0) return;
            UsNotifyElement MyResult = (UsNotifyElement) MyNotifyList.Items[SelectIndex];
            MyEditor.ShowGcodeLine(MyResult.UsErrorLine, MyResult.Token);
        }
    }

    public class UsNotifyElement
    {
        public int UsErrorLine { get; set; }
        public string UsErrorDescription { get; set; }
        /// <summary>
        /// Not shown in the list; it is kept so a double-click can pass the token to ShowGcodeLine.
        /// </summary>
        public string Token;
    }
}
