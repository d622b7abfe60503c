/*
 * Exposes the 3D preview's settings to the controller CPU as numbered parameters. The constructor
 * registers PreviewReadPar and PreviewWritePar as delegates on the CPU, so the CPU reads
 * parameters 0–7 and writes 0–14 by number. Each number is routed to a private property that
 * converts between a double and the matching simulation setting. Writes to the parameters listed
 * in _NoRun are rejected unless the CPU runs in Simulation mode. Cursor models are indexed from
 * the .Obj files in the Tools folder at construction, and cursor changes are applied through the
 * simulation's Dispatcher, refreshing the camera only while the CPU is in Run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using UsSimulation;
using System.IO;
using System.Windows.Threading;
using static GalmeNex.Vcpu;
using UsWork;

namespace UsSimulation
{
 public class UsPreviewParams
    {

        Simulation3D MySimulation3D;
        /// <summary>
        /// Tool model file names indexed by cursor code, 100 slots filled by _LoadDefaultTools: a
        /// TOOLn file goes to slot 10+n, a BLADEn file to slot 50+n, and slots with no file stay
        /// null.
        /// </summary>
        string[] _ToolsNames;
        int[] _NoRun = new int[] { 0, 1, 2, 3 }; //Parametri che non possono essere modificato se non in simulazione da HardWare

        public UsPreviewParams(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            // From here on the CPU can call PreviewReadPar and PreviewWritePar, which route every
            // access through the private properties below.
            MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyPreviewReadPar = new DPreviewReadPar(PreviewReadPar);
            MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyPreviewWritePar = new DPreviewWritePar(PreviewWritePar);
            // Builds the table the cursor-type parameter uses; Directory.GetFiles throws if the
            // Tools folder does not exist, so construction fails in that case.
            _LoadDefaultTools();
        }

        double _OffsetBlade
        {
            get
            {
                return MySimulation3D.MyCursor.OffsetBlade;
            }
            set
            {
                // Angles outside 0–360 are not clamped to the nearest bound but reset to 0, so 400
                // and -5 both become 0.
                if (value < 0 || value > 360) value = 0;
                MySimulation3D.MyCursor.OffsetBlade = value;
                if (MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == UsWork.TypeRun.Run)
                {
                    // Dispatcher.Invoke is synchronous, so the CPU-side caller waits until the
                    // camera refresh has finished on the UI thread; outside Run only the cursor
                    // value is stored.
                    MySimulation3D.Dispatcher.Invoke((Action)(() =>
                    {
                        MySimulation3D.RefreshCamera();
                    }));
                }
            }
        }

        int _IndexAxesBlade
        {
            get
            {
                return MySimulation3D.MyCursor.IndexBladeAxis;
            }
            set
            {
                // An axis index outside 0..NumberOfAxes-1 becomes 0; with 5 axes, both 5 and -1
                // select axis 0.
                if (value < 0 || value >= MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes) value = 0;
                MySimulation3D.MyCursor.IndexBladeAxis = value;
                if (MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == UsWork.TypeRun.Run)
                {
                    MySimulation3D.Dispatcher.Invoke((Action)(() =>
            {
                MySimulation3D.RefreshCamera();
            }));
                }
            }
        }

        /// <summary>
        /// Codes: 0 pointer, 1 RTCP, 10–49 real tool, 50–98 blade; model codes are indices into
        /// _ToolsNames.
        /// </summary>
        int _CursorType //NON SETTATO PER OGGETTI
        {
            get
            {
                switch (MySimulation3D.UsCursorType)
                {
                    case Simulation3D.UsCursorTypeDef.Pointer:
                        return 0;
                    case Simulation3D.UsCursorTypeDef.RTCP:
                        return 1;
                    case Simulation3D.UsCursorTypeDef.RealTool:
                    case Simulation3D.UsCursorTypeDef.Blade:
                        // For model-based cursors the code is found by searching _ToolsNames for
                        // the current ToolType in upper case; no match reads back as -1.
                        for (int i = 0; i < _ToolsNames.Length; i++)
                        {
                            if (MySimulation3D.MyCursor.ToolType.ToUpper() == _ToolsNames[i]) return i;
                        }
                        break;
                }
                return -1;
            }
            set
            {
                string _Ctype = "";
                string _ToolType = "";
                if (value == 0) _Ctype = Simulation3D.UsCursorTypeDef.Pointer.ToString();
                if (value == 1) _Ctype = Simulation3D.UsCursorTypeDef.RTCP.ToString();
                // A code picks both the cursor kind and the model: with Tool3.Obj loaded, 13
                // selects RealTool with ToolType TOOL3.OBJ, and with Blade2.Obj loaded, 52 selects
                // Blade with BLADE2.OBJ.
                if (value >= 10 && value < 50)
                {
                    _Ctype = Simulation3D.UsCursorTypeDef.RealTool.ToString();
                    _ToolType = _ToolsNames[value];
                }
                if (value >= 50 && value < 99)
                {
                    _Ctype = Simulation3D.UsCursorTypeDef.Blade.ToString();
                    _ToolType = _ToolsNames[value];
                }

                // A null slot means no model file was loaded for that code, so the request is
                // ignored and the cursor stays as it was.
                if (_ToolType == null) return;

                // Codes of 99 or more fall outside both model ranges, leave _ToolType empty and
                // are ignored here too.
                if (_ToolType == "" && value > 9) return;
                if (MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun == UsWork.TypeRun.Run)
                {
                    MySimulation3D.Dispatcher.Invoke((Action)(() =>
                    {
                        MySimulation3D.UsCursorType = (Simulation3D.UsCursorTypeDef)Enum.Parse(typeof(Simulation3D.UsCursorTypeDef), _Ctype);
                        // Codes 0 and 1 leave _ToolType empty, so the previous model name is kept
                        // while the cursor kind changes.
                        if (_ToolType != "") MySimulation3D.MyCursor.ToolType = _ToolType;
                        MySimulation3D.RefreshCamera();
                    }));
                }
                else
                    MySimulation3D.Dispatcher.Invoke((Action)(() =>
                    {
                        MySimulation3D.UsCursorType = (Simulation3D.UsCursorTypeDef)Enum.Parse(typeof(Simulation3D.UsCursorTypeDef), _Ctype);
                        if (_ToolType != "") MySimulation3D.MyCursor.ToolType = _ToolType;
                    }));
            }
        }
        int _UseHeadOffset
        {
            get
            {
                if (MySimulation3D.UsDraw.UseHeadsOffset) return 1;
                else return 0;
            }
            set
            {
                // Anything other than 0 or 1 is treated as 0, so writing 2 turns head offsets off
                // rather than on.
                if (value < 0 || value > 1) value = 0;
                if (value == 0) MySimulation3D.UsDraw.UseHeadsOffset = false;
                else MySimulation3D.UsDraw.UseHeadsOffset = true;
            }

        }

        int _SimulationType
        {
            get
            {
                // Reads the drawing mode as codes 0–4 in the order Lines, Mesh, Lathe, CloseMesh,
                // LayerT; any other mode reads back as 0.
                switch (MySimulation3D.UsDraw.SimualationType)
                {
                    case DrawCs.UsSimulationType.Lines:
                        return 0;
                    case DrawCs.UsSimulationType.Mesh:
                        return 1;
                    case DrawCs.UsSimulationType.Lathe:
                        return 2;
                    case DrawCs.UsSimulationType.CloseMesh:
                        return 3;
                    case DrawCs.UsSimulationType.LayerT:
                        return 4;
                    default:
                        return 0;
                }
            }
            set
            {
                // Unknown codes fall back to Lines, so writing 7 and reading back gives 0.
                switch (value)
                {
                    case 0:
                        MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.Lines;
                        break;
                    case 1:
                        MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.Mesh;
                        break;
                    case 2:
                        MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.Lathe;
                        break;
                    case 3:
                        MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.CloseMesh;
                        break;
                    case 4:
                        MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.LayerT;
                        break;
                    default:
                        MySimulation3D.UsDraw.SimualationType = DrawCs.UsSimulationType.Lines;
                        break;
                }
            }

        }

        int _AxisZDirection
        {
            get
            {
                if (MySimulation3D.MyRotateSimulation.AxisZdirection) return 1;
                else return 0;
            }
            set
            {

                // Any positive value means true; zero and negative values mean false.
                if (value > 0) MySimulation3D.MyRotateSimulation.AxisZdirection = true;
                else MySimulation3D.MyRotateSimulation.AxisZdirection = false;
            }
        }

        int _Rotation
        {
            get
            {
                if (MySimulation3D.MyRotateSimulation.IsEnabled) return 1;
                else return 0;
            }
            set
            {

                // Same rule as the Z direction: positive enables rotation, zero or negative
                // disables it.
                if (value > 0) MySimulation3D.MyRotateSimulation.IsEnabled = true;
                else MySimulation3D.MyRotateSimulation.IsEnabled = false;

            }
        }

        double _ToolDiameter
        {
            get
            {
                return MySimulation3D.MyCursor.PreviewToolDiameter;
            }
            set
            {
                // Stored without range checks, so zero or negative diameters pass through
                // unchanged.
                MySimulation3D.MyCursor.PreviewToolDiameter = value;
            }
        }

        private void _LoadDefaultTools()
        {
            // Fixed 100 slots: a file whose number puts its slot past 99 raises inside _Puth and
            // is skipped by its catch.
            _ToolsNames = new string[100];
            string path = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Tools";
            string[] Files = Directory.GetFiles(path, "*.Obj");

            for (int i = 0; i < Files.Length; i++) _Puth(System.IO.Path.GetFileNameWithoutExtension(Files[i]));
            
            // Written after the scan, these fixed names occupy the slots of the pointer and RTCP
            // codes.
            _ToolsNames[0] = "POINTER1";
            _ToolsNames[1] = "RTCP";
        }

        private void _Puth(string _ToolName)
        {
            // Matching is done in upper case and the stored entry has .Obj appended and is
            // upper-cased, e.g. Tool3 gives slot 13 = TOOL3.OBJ.
            string _Tname = _ToolName.ToUpper();

            // Removing BLADE must leave only digits: Blade2 gives 2 and slot 52, while BladeX
            // fails int.Parse and the empty catch skips the file.
            if (_Tname.Contains("BLADE"))
            {
                _Tname = _Tname.Replace("BLADE", "");
                try { int val = int.Parse(_Tname); val += 50; _ToolsNames[val] = _ToolName + ".Obj"; _ToolsNames[val] = _ToolsNames[val].ToUpper(); } catch { }
            }

            // The TOOL test runs after the BLADE test on the text already stripped of BLADE.
            if (_Tname.Contains("TOOL"))
            {
                _Tname = _Tname.Replace("TOOL", "");
                try { int val = int.Parse(_Tname); val += 10; _ToolsNames[val] = _ToolName + ".Obj"; _ToolsNames[val] = _ToolsNames[val].ToUpper(); } catch { }
            }
        }

        /// <summary>
        /// Booleans read back as 0 or 1 and enums as their codes; any number outside 0–7, including
        /// the write-only box parameters 8–14, returns double.MinValue.
        /// </summary>
        public double PreviewReadPar(int _Npar)
        {
            switch (_Npar)
            {
                case 0:
                    return _Rotation;
                case 1:
                    return _AxisZDirection;
                case 2:
                    return _SimulationType;
                case 3:
                    return _UseHeadOffset;
                case 4:
                    return _CursorType;
                  case 5:
                      return _IndexAxesBlade;
                    case 6:
                    return _OffsetBlade;
                  case 7:
                    return _ToolDiameter;
                default:
                    return double.MinValue;
            }
        }

        public void PreviewWritePar(int _Npar, double _Value)
        {
            // Parameters in _NoRun are ignored without notice outside Simulation mode; all other
            // parameters are written in any mode.
            if (_CheckTypeRun(_Npar)) return;
            // Numbers not listed in the switch change nothing.
            switch (_Npar)
            {
                case 0:
                    // The cast truncates, so 1.9 becomes 1 and 0.5 becomes 0 (rotation off).
                    _Rotation = (int)_Value;
                    break;
                case 1:
                    _AxisZDirection = (int)_Value;
                    break;
                case 2:
                    _SimulationType = (int)_Value;
                    break;
                case 3:
                    _UseHeadOffset = (int)_Value;
                    break;
                case 4:
                    _CursorType = (int)_Value;
                    break;
                  case 5:
                    _IndexAxesBlade = (int)_Value;
                    break;
                   case 6:
                    _OffsetBlade = _Value;
                    break;
                   case 7:
                    _ToolDiameter = _Value;
                    break;
                    case 8:
                    // Parameters 8–13 set the origin and size of the box kept by the utility
                    // object, without range checks; 14 toggles its visibility.
                    MySimulation3D.MyUsUtility._BoxStartX=_Value;
                    break;
                    case 9:
                    MySimulation3D.MyUsUtility._BoxStartY=_Value;
                    break;
                     case 10:
                    MySimulation3D.MyUsUtility._BoxStartZ=_Value;
                    break;
                    case 11:
                    MySimulation3D.MyUsUtility._BoxSizeX=_Value;
                    break;
                     case 12:
                    MySimulation3D.MyUsUtility._BoxSizeY=_Value;
                    break;
                     case 13:
                    MySimulation3D.MyUsUtility._BoxSizeZ=_Value;
                    break;
                    case 14:
                    // Any positive value shows the box; zero or negative hides it.
                    if(_Value<=0) MySimulation3D.MyUsUtility._ShowMyBox=false;
                    else MySimulation3D.MyUsUtility._ShowMyBox=true;
                    break;
            }
        }

        /// <summary>
        /// Returns true, meaning the write must be skipped, when _Npar is in _NoRun and TypeRun is
        /// anything but Simulation; e.g. parameter 2 is refused during Run while parameter 5 is
        /// accepted.
        /// </summary>
        private bool _CheckTypeRun(int _Npar)
        {
            for (int i = 0; i < _NoRun.Length; i++)
            {
                if (_Npar == _NoRun[i] && MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun != UsWork.TypeRun.Simulation) return true;
            }
            return false;
        }
    }
}
