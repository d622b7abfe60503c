/*
 * A file-choice dialog whose list holds three kinds of string: ".." to go up, "[name]" for a
 * subfolder, and plain file names. IsFolder tells them apart by that shape. Picking a file copies
 * its name into the text box. A double click either moves the current folder and refills the list
 * or confirms the file. OK validates the typed name, adds the extension, checks that the file
 * exists when opening, and then sets FileName and DialogResult.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using StyleProp;

namespace UsFileBrowser
{
    /// <summary>
    /// Finestra di scelta file di IsoUs: elenca i file con l'estensione data nella cartella,
    /// restituisce in FileName il percorso completo del file scelto o digitato.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string UpFolder = "..";
        private readonly string _RootFolder;
        private string _Folder;
        private readonly bool _Save;
        private readonly string _Extension;
        private readonly bool _LockFolder;

        /// <summary>
        /// Folder: cartella iniziale; Save: true salva (nome nuovo ammesso), false apre (file esistente);
        /// Extension: estensione senza punto; LockFolder: true solo la cartella data, false anche le sottocartelle;
        /// Cnc: indice CNC (stile); FileName: nome proposto
        /// </summary>
        public MainWindow(string Folder, bool Save, string Extension, bool LockFolder, int Cnc = 0, string FileName = "")
        {
            InitializeComponent();
            _RootFolder = Folder;
            _Folder = Folder;
            _Save = Save;
            // A leading dot is dropped, so ".iso" and "iso" both give the pattern "*.iso".
            _Extension = Extension.TrimStart('.');
            _LockFolder = LockFolder;
            Title = Locale.Instance[Save ? "@_SAVE FILE" : "@_OPEN FILE"];
            BtnOk.Content = Locale.Instance["@_OK"];
            BtnCancel.Content = Locale.Instance["@_EXIT"];
            // The style file name comes from the "Style" key for the given CNC, defaulting to
            // "UsGreen.xaml", and is looked up among the loaded themes by file name without regard
            // to case.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", Cnc));
            // Only the name part is kept, so "C:\a\b.iso" proposes "b.iso"; the folder always
            // comes from Folder.
            if (!string.IsNullOrEmpty(FileName)) TextFileName.Text = Path.GetFileName(FileName);
            LoadFiles();
        }

        /// <summary>
        /// Percorso completo del file scelto
        /// </summary>
        public string FileName { get; private set; }

        private void SetStyle(string NameStyle)
        {
            ResourceDictionary _Dict = UsStyles.Instance.MyPanelStyle[NameStyle];
            MyGrid.Style = (Style)_Dict["MainGridStyle"];
            LabelFolder.Style = (Style)_Dict["LabelStyle"];
            TextFileName.Style = (Style)_Dict["TextBoxStyle"];
            BtnOk.Style = (Style)_Dict["ButtonCommandsStyle"];
            BtnCancel.Style = (Style)_Dict["ButtonCommandsStyle"];
        }

        private void LoadFiles()
        {
            ListFiles.Items.Clear();
            LabelFolder.Content = _Folder;
            // A folder that does not exist leaves the list empty, with the label still showing its
            // path.
            if (!Directory.Exists(_Folder)) return;
            if (!_LockFolder)
            {
                // Full paths are compared with trailing separators trimmed and case ignored, so
                // "C:\Prog\" and "c:\prog" both count as the root and get no ".." entry.
                if (!string.Equals(Path.GetFullPath(_Folder).TrimEnd('\\', '/'), Path.GetFullPath(_RootFolder).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                    ListFiles.Items.Add(UpFolder);
                foreach (string _Dir in Directory.GetDirectories(_Folder))
                    ListFiles.Items.Add("[" + Path.GetFileName(_Dir) + "]");
            }
            string[] _Files = Directory.GetFiles(_Folder, "*." + _Extension);
            // Files sort without regard to case and are listed after the folder entries.
            Array.Sort(_Files, StringComparer.OrdinalIgnoreCase);
            foreach (string _File in _Files)
                ListFiles.Items.Add(Path.GetFileName(_File));
        }

        private bool IsFolder(string Item)
        {
            return Item == UpFolder || (Item.StartsWith("[") && Item.EndsWith("]"));
        }

        private void ListFiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            string _Item = ListFiles.SelectedItem as string;
            // Folder entries never replace the typed name; only file entries do.
            if (_Item != null && !IsFolder(_Item)) TextFileName.Text = _Item;
        }

        private void ListFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string _Item = ListFiles.SelectedItem as string;
            if (_Item == null) return;
            if (_Item == UpFolder)
            {
                // Going up trims the separator first so the parent is correct, for example
                // "C:\Prog\Sub\" becomes "C:\Prog".
                _Folder = Path.GetDirectoryName(Path.GetFullPath(_Folder).TrimEnd('\\', '/'));
                LoadFiles();
            }
            else if (IsFolder(_Item))
            {
                // The brackets are stripped before combining, so "[Sub]" opens "<current
                // folder>\Sub".
                _Folder = Path.Combine(_Folder, _Item.Substring(1, _Item.Length - 2));
                LoadFiles();
            }
            else BtnOk_Click(sender, e);
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            string _Name = TextFileName.Text.Trim();
            // An empty name, or one with characters not allowed in a file name (path separators
            // among them), returns silently and the dialog stays open, so only names in the
            // current folder are accepted.
            if (_Name == "" || _Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return;
            // The extension is added only when it is missing, ignoring case: "part" becomes
            // "part.iso" while "PART.ISO" stays as it is.
            if (!_Name.EndsWith("." + _Extension, StringComparison.OrdinalIgnoreCase)) _Name += "." + _Extension;
            string _Path = Path.Combine(_Folder, _Name);
            // Only open mode requires the file to exist; save accepts both new and existing names.
            if (!_Save && !File.Exists(_Path))
            {
                MessageBox.Show(Locale.Instance["@_FILE NOT FOUND"], Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            FileName = _Path;
            // FileName is set before DialogResult, because setting DialogResult closes a window
            // shown with ShowDialog.
            DialogResult = true;
        }
    }
}
