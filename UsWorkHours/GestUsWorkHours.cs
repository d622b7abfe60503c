/*
 * Counts machine run time for one CNC index and keeps the total, in minutes, as a single integer
 * in a log file under the IsoUs path. Load wires the tile click, makes sure the folder and file
 * exist, and arms a 10-second timer that runs only while RunStopChanged reports true. Every 30
 * ticks the timer adds 5 to the stored total through writeHours. readHours, writeHours and
 * resetHours each rebuild the same file name and open and close the file on every call, so the
 * file is the only state they share. ShowWindow opens a single UsWorkHoursWindow, which reads and
 * resets the total through this class.
 */
using System;
using System.IO;
using UsPlugIn;
using System.Windows.Controls;
using UsWork;
using System.Windows.Threading;

namespace UsWorkHours
{
    public class GestUsWorkHours : IUsPlugIn
    {
        internal UsPlugInManager MyManager;
        internal UsWorkHoursWindow WorkHoursWin = null;
        internal string _PathWorkHoursLog;
        DispatcherTimer _timer = new DispatcherTimer();
        internal Button TileButton;

        /// <summary>
        /// contaTs counts 10-second ticks up to 6, so one wrap is a minute; contaTm counts those
        /// minutes up to 5. Neither is cleared when the machine stops, so a partial count carries
        /// into the next run.
        /// </summary>
        int contaTs = 0;
        int contaTm = 0;

        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)
        {
            MyManager = _MyManager;
            // Tile setup and the label colours happen only when a tile is given; the folder check,
            // the timer and the run/stop subscription happen in every case.
            if (Tile != null)
            {
                TileButton = Tile;
                Tile.Click += Tile_Click;
                Tile.Background = System.Windows.Media.Brushes.White;
                MyLabel.Foreground = System.Windows.Media.Brushes.Red;
            }
            this.CheckFolder();
            // 10000 ms, so six ticks make a minute. The timer starts disabled and is switched only
            // by MyIsoUs_RunStopChanged.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 10000);
            _timer.IsEnabled = false;
            _timer.Tick += _timer_Tick;
            MyManager.MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
        }

        private void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            if (!e.Value) _timer.IsEnabled = false;
            else _timer.IsEnabled = true;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // The timer is paused while the counters and the file are updated and is enabled again
            // at the end.
            _timer.IsEnabled = false;

            contaTs++;
            // Example: on the 30th tick contaTs wraps for the fifth time, contaTm reaches 5, and
            // writeHours(5) adds five minutes to the file total.
            if (contaTs == 6)
            {
                contaTs = 0;
                contaTm++;
                if (contaTm == 5)
                {
                    writeHours(contaTm);
                    contaTm = 0;
                }
            }

            _timer.IsEnabled = true;
        }
        /// <summary>
        /// Overwrites the whole file with val, since append is false. Any exception yields false
        /// instead of propagating.
        /// </summary>
        public bool resetHours(int val)
        {
            System.IO.StreamWriter writer = null;
            bool result = true;
            try
            {
                string filename = MyManager.MyIsoUs.GetPathIsoUs + System.IO.Path.DirectorySeparatorChar + "_UsPlugInData" + System.IO.Path.DirectorySeparatorChar + "_UsWorkHours" + System.IO.Path.DirectorySeparatorChar + "WorkHours_" + MyManager.MyIsoUs.GetIndexCnC.ToString() + ".log";

                writer = new System.IO.StreamWriter(filename, false);
                writer.Write(val.ToString());

            }
            catch
            {
                result = false;
            }
            finally
            {
                // Close the StreamWriter object
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the total from the first line. A missing, empty or non-numeric file gives 0,
        /// because every exception is caught.
        /// </summary>
        public int readHours()
        {
            StreamReader reader = null;
            int retVal = 0;
            try
            {
                string filename = MyManager.MyIsoUs.GetPathIsoUs + System.IO.Path.DirectorySeparatorChar + "_UsPlugInData" + System.IO.Path.DirectorySeparatorChar + "_UsWorkHours" + System.IO.Path.DirectorySeparatorChar + "WorkHours_" + MyManager.MyIsoUs.GetIndexCnC.ToString() + ".log";
                reader = new StreamReader(filename, false);
                string line = reader.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    retVal = System.Convert.ToInt32(line);
                }
                else
                {
                    retVal = 0;
                }


            }
            catch
            {
                retVal = 0;
            }
            finally
            {
                //Close the reader.
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Read-modify-write that adds val to the stored total. If reading or parsing throws, the
        /// writer is never opened, so the file keeps its old content and false is returned.
        /// </summary>
        public bool writeHours(int val)
        {
            System.IO.StreamWriter writer = null;
            System.IO.StreamReader reader = null;
            bool result = true;
            int aggiorno;
            try
            {
                string filename = MyManager.MyIsoUs.GetPathIsoUs + System.IO.Path.DirectorySeparatorChar + "_UsPlugInData" + System.IO.Path.DirectorySeparatorChar + "_UsWorkHours" + System.IO.Path.DirectorySeparatorChar + "WorkHours_" + MyManager.MyIsoUs.GetIndexCnC.ToString() + ".log";
                reader = new StreamReader(filename, false);
                string line = reader.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    aggiorno = System.Convert.ToInt32(line);
                }
                else
                {
                    aggiorno = 0;
                }
                // The reader must be closed before the writer opens the same file for overwriting.
                reader.Close();


                writer = new System.IO.StreamWriter(filename, false);
                writer.Write((aggiorno + val).ToString());

            }
            catch
            {
                result = false;
            }
            finally
            {
                // Close the StreamWriter object
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return result;
        }
        public void CheckFolder()
        {
            // Builds the same folder and file name as the other methods, with backslash
            // separators. An empty file created here reads back as 0.
            string path = this.MyManager.MyIsoUs.GetPathIsoUs + @"\_UsPlugInData\_UsWorkHours";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = this.MyManager.MyIsoUs.GetPathIsoUs + @"\_UsPlugInData\_UsWorkHours\WorkHours_" + MyManager.MyIsoUs.GetIndexCnC.ToString() + ".log";

            if (!File.Exists(path))
                File.CreateText(path).Close();
        }
        bool DemoMode()
        {
            if (!MyManager.MyIsoUs.IsoUsModeRun)
                return true;
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Both branches return true, so ShowWindow is never stopped by this check.
        /// </summary>
        bool NoErrors()
        {
            // se non ci sono errori apro il plugIn

            if (DemoMode())
                return true;

            return true;
        }
        /// <summary>
        /// Only one window exists at a time. WorkHoursWin is cleared by the window's Closing
        /// handler, which lets a later click open a new one.
        /// </summary>
        void ShowWindow()
        {
            // se il plugIn è già aperto esco
            if (WorkHoursWin != null) return;
            // se non ci sono errori apro il plugIn
            if (!NoErrors())
                return;
            WorkHoursWin = new UsWorkHoursWindow(this);
            // The cast throws if MyIsoUs.Tag is not a Window.
            WorkHoursWin.Owner = (System.Windows.Window)MyManager.MyIsoUs.Tag;
            WorkHoursWin.Show();

        }
        void Tile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowWindow();
        }

        /// <summary>
        /// Removing a new delegate works because delegates compare by target and method. The
        /// unsubscribe and the timer stop run only while a window is open.
        /// </summary>
        public void Close()
        {
            if (WorkHoursWin != null)
            {
                MyManager.MyIsoUs.RunStopChanged -= new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
                _timer.IsEnabled = false;
                WorkHoursWin.Close();
            }
        }

        public void Executes()
        {
            ShowWindow();
        }
    }
}
