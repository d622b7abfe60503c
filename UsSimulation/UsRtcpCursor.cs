using HelixToolkit.Wpf;
using StyleProp;
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using UsWork;

namespace UsSimulation
{
    /// <summary>
    /// Cursor with RTCP support
    /// Created 23/11/2019
    /// </summary>
    public class UsRtcpCursor : IUsCursor
    {
        //******************************************************************
        // Variable
        //******************************************************************
        #region Variable
        /// <summary>
        /// Pointer to an instance of the class Simulation3D
        /// </summary>
        private Simulation3D MySimulation3D;
        /// <summary>
        /// Array of axis values
        /// </summary>
        private double[] _LastAxesPos;
        /// <summary>
        /// The housing of the C axis
        /// </summary>
        private BoxVisual3D BoxCAxis;
        /// <summary>
        /// A/B axis housing
        /// </summary>
        private BoxVisual3D BoxAAxis;
        /// <summary>
        /// Transformations used to rotate the case along the A axis
        /// </summary>
        private RotateTransform3D RotatePivotA;
        /// <summary>
        /// Transformations used to rotate the tool
        /// </summary>
        private RotateTransform3D RotatePivotTool;
        /// <summary>
        /// Transformations used to rotate the case along the C axis.
        /// </summary>
        private RotateTransform3D RotatePivotC;
        /// <summary>
        /// Transformations used to rotate the case along the A axis and the C axis
        /// </summary>
        private RotateTransform3D RotatePivotA1;
        /// <summary>
        /// Transformations used to rotate the tool's position along the A axis and the C axis
        /// </summary>
        private RotateTransform3D RotatePivotTool1;

        /// <summary>
        /// Rotation along the A axis
        /// </summary>
        private AxisAngleRotation3D _PivotA;
        /// <summary>
        /// Rotation of the tool
        /// </summary>
        private AxisAngleRotation3D _PivotTool;
        /// <summary>
        /// Rotation along the C axis
        /// </summary>
        private AxisAngleRotation3D _PivotC;
        /// <summary>
        /// Rotation along the A axis
        /// </summary>
        private AxisAngleRotation3D _PivotA1;
        /// <summary>
        /// Rotation of the tool along the A axis
        /// </summary>
        private AxisAngleRotation3D _PivotTool1;
        /// <summary>
        /// Tool
        /// </summary>
        private PipeVisual3D Tool;
        /// <summary>
        /// Index of the C axis
        /// </summary>
        private int _IndexAxisC;
        /// <summary>
        /// Index of the A axis
        /// </summary>
        private int _IndexAxisA;
        #endregion
        //******************************************************************
        // Constructor
        //******************************************************************
        #region Constructor
        /// <summary>
        /// Cursor Constructor
        /// </summary>
        /// <param name="_MySimulation3D">Instance of the class Simulation3D</param>
        public UsRtcpCursor(Simulation3D _MySimulation3D)
        {
            // The simulator must be stored first, because the axis buffer is sized from its axis
            // count.
            MySimulation3D = _MySimulation3D;
            // One slot per configured axis, so SetAxesValues can only accept arrays of at most
            // this length.
            _LastAxesPos = new double[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            MySimulation3D.MyIsoUs.MachineParamatersUpdates += MyIsoUs_MachineParamatersUpdates;
            // Only the RTCP parameters are read here; housing sizes, tool length and diameter stay
            // zero until AddInViewPort calls _GetParameters.
            GetEnvironement();
            GetRtcpPar();
        }
        #endregion
        //******************************************************************
        // Event
        //******************************************************************
        #region Event
        /// <summary>
        /// вызывается когда параметры станка обновляются
        /// </summary>
        /// <param name="sender">вызываюший объект</param>
        /// <param name="e">аргументы события</param>
        private void MyIsoUs_MachineParamatersUpdates(object sender, BoolArgs e)
        {
            // Parameters are read first because _GetParameters derives the housing sizes from the
            // RTCP offsets.
            GetRtcpPar();
            // This also resets ToolLen to 45, so a length from G103GetPar is replaced on every
            // parameter update.
            _GetParameters();
            // Before AddInViewPort has built the visuals there is nothing to resize or redraw.
            if (BoxAAxis == null || Tool == null) return;
            _GetDimAxisA();
            // The last known positions are redrawn so the new offsets show without waiting for
            // motion.
            SetAxesValues(_LastAxesPos);
        }
        #endregion
        //******************************************************************
        // Property
        //******************************************************************
        #region Property
        /// <summary>
        /// Параметр станка - смещение C оси от оси вращения А по оси Y
        /// </summary>
        public double Rtcp_DeltaCY { get; set; }
        /// <summary>
        /// Параметр станка - смещение C оси от оси вращения А по оси X
        /// </summary>
        public double Rtcp_DeltaCX { get; set; }
        /// <summary>
        /// Параметр станка - смещение C оси от оси вращения А по оси Z
        /// </summary>
        public double Rtcp_DeltaCZ { get; set; }
       
        /// <summary>
        /// Линейный размер корпуса C координаты X
        /// </summary>
        public double AxisCsizeX { get; set; }
        /// <summary>
        /// Линейный размер корпуса C координаты Y
        /// </summary>
        public double AxisCsizeY { get; set; }
        /// <summary>
        /// Линейный размер корпуса C координаты Z
        /// </summary>
        public double AxisCsizeZ { get; set; }

        /// <summary>
        /// Линейный размер корпуса А координаты X
        /// </summary>
        public double AxisAsizeX { get; set; }
        /// <summary>
        /// Линейный размер корпуса А координаты Y
        /// </summary>
        public double AxisAsizeY { get; set; }
        /// <summary>
        /// Линейный размер корпуса А координаты Z
        /// </summary>
        public double AxisAsizeZ { get; set; }

        /// <summary>
        /// Длинна Инструмента
        /// </summary>
        public double ToolLen { get; set; }
        /// <summary>
        /// Интерфрейс RTCP
        /// </summary>
        public int RtcpMode { get; set; }
       
        /// <summary>
        /// Индекс оси C 
        /// </summary>
        public int IndexAxisC
        {
            get
            {
                return _IndexAxisC;
            }
            set
            {
                // An out-of-range index is stored as -1, which makes SetAxesValues draw nothing.
                if (value < 0 || value >= MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes)
                    value = -1;
                _IndexAxisC = value;
            }
        }
        /// <summary>
        /// Индекс оси A 
        /// </summary>
        public int IndexAxisA
        {
            get
            {
                return _IndexAxisA;
            }
            set
            {
                if (value < 0 || value >= MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes)
                    value = -1;
                _IndexAxisA = value;
            }
        }
        /// <summary>
        /// Состояние чтения параметров RTCP
        /// </summary>
        public string ToolType { get; set; }
        /// <summary>
        /// Смещение ножа 
        /// </summary>
        public double OffsetBlade
        {
            get
            {
                return 000.0;
            }
            set
            {
                // Only values above 360 are reset to 0; negative values are stored as given.
                if (value > 360.0)
                    value = 0;
                UsStyles.Instance.MyUsEnvironment.SetValue("OffsetBlade", value.ToString(MySimulation3D.MyIsoUs.NewProvider), 
                    MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        /// <summary>
        /// Ось для поворота ножа 
        /// </summary>
        public int IndexBladeAxis
        {
            get
            {
                return -1;
            }
            set
            {
                // Too large an index is clamped to the last axis; negative values pass unchanged.
                if (value >= MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes)
                    value = MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes - 1;
                MySimulation3D.UsDraw.RtcPAxisA = value;

                UsStyles.Instance.MyUsEnvironment.SetValue("IndexBladeAxis", value.ToString(), 
                    MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        /// <summary>
        /// Диаметр инструмента в симуляторе
        /// </summary>
        public double PreviewToolDiameter { get; set; }
        #endregion
        //******************************************************************
        // Event subscriber and unsubscribe
        //******************************************************************
        #region Event subscriber and unsubscribe
        /// <summary>
        /// Closing the cursor
        /// </summary>
        public void Close()
        {
            // Unsubscribing stops parameter updates from redrawing this cursor; the visuals stay
            // in the viewport.
            MySimulation3D.MyIsoUs.MachineParamatersUpdates -= MyIsoUs_MachineParamatersUpdates;
        }
        #endregion
        //******************************************************************
        // Public function
        //******************************************************************
        #region Public function
        /// <summary>
        /// Placement of support elements of the cursor in the simulator frame
        /// </summary>
        public void AddInViewPort()
        {
            // Sizes and diameter must be set before the visuals are created, since the creators
            // read them.
            _GetParameters();
            _PutCAxis();
            _PutAAxis();
            _PutTool();
            // Assumes MyAxesValues holds at least NumberOfAxes entries.
            for(int i = 0; i < _LastAxesPos.Length; i++)
                _LastAxesPos[i] = MySimulation3D.UsDraw.MyAxesValues[i];
            // The creators leave every rotation at angle 0, so this places the assembly at the
            // current machine position.
            SetAxesValues(_LastAxesPos);
        }
        /// <summary>
        /// Ручная установка данных об осях
        /// </summary>
        /// <param name="Values">Массив значений осей</param>
        public void SetManualAxesValues(double[] Values)
        {
            SetAxesValues(Values);
        }
        /// <summary>
        /// Setting the current motor position values
        /// </summary>
        /// <param name="Values">An array of axis values</param>
        public void SetAxesValues(double[] Values)
        {
            // Requires AddInViewPort to have run, since the boxes, tool and transforms are created
            // there. Values[0..2] are X, Y, Z, and Values must not be longer than NumberOfAxes or
            // CopyTo throws.
            if (IndexAxisA == -1 || _IndexAxisC == -1) return;
            // Kept so a parameter update can redraw the same position.
            Values.CopyTo(_LastAxesPos, 0);

            // The C housing sits DeltaCZ + ToolLen above the programmed point. With X=10, Y=20,
            // Z=0, DeltaCZ=100 and ToolLen=45, its centre is (10, 20, 145).
            BoxCAxis.Center = new Point3D(Values[0], Values[1], Values[2] + Rtcp_DeltaCZ + ToolLen);
            // C turns the housing about the programmed point itself.
            RotatePivotC.CenterX = Values[0];
            RotatePivotC.CenterY = Values[1];
            RotatePivotC.CenterZ = Values[2];
            _PivotC.Angle = Values[_IndexAxisC];

            // Because the A housing height equals DeltaCZ, a centre at half DeltaCZ makes it span
            // from Z+ToolLen up to the C pivot height Z+ToolLen+DeltaCZ.
            BoxAAxis.Center = new Point3D(Values[0] + Rtcp_DeltaCX, Values[1] + Rtcp_DeltaCY, 
                Values[2] + Rtcp_DeltaCZ / 2 + ToolLen);
            RotatePivotA.CenterX = Values[0];
            RotatePivotA.CenterY = Values[1];
            // A pivots at the top of the A housing, where it meets the C housing.
            RotatePivotA.CenterZ = Values[2] + Rtcp_DeltaCZ + ToolLen;
            _PivotA.Angle = Values[IndexAxisA];

            // The second transform in the group turns the A housing by the C angle about the
            // programmed point, so it follows the C housing.
            RotatePivotA1.CenterX = Values[0];
            RotatePivotA1.CenterY = Values[1];
            RotatePivotA1.CenterZ = Values[2];
            _PivotA1.Angle = Values[_IndexAxisC];

            double V1 = Values[0] + Rtcp_DeltaCX;
            double V2 = Values[1] + Rtcp_DeltaCY;
            // The pipe runs from ToolLen above Z down to Z, so its tip lies at the programmed Z,
            // shifted by DeltaCX/DeltaCY.
            double V3 = Values[2] + ToolLen;

            Tool.Point1 = new Point3D(V1, V2, V3);
            Tool.Point2 = new Point3D(V1, V2, V3 - ToolLen);
            // The tool uses the same two pivots and angles as the A housing so that both move as
            // one body.
            RotatePivotTool.CenterX = Values[0];
            RotatePivotTool.CenterY = Values[1];
            RotatePivotTool.CenterZ = Values[2] + Rtcp_DeltaCZ + ToolLen;
            _PivotTool.Angle = Values[IndexAxisA];

            RotatePivotTool1.CenterX = Values[0];
            RotatePivotTool1.CenterY = Values[1];
            RotatePivotTool1.CenterZ = Values[2];
            _PivotTool1.Angle = Values[_IndexAxisC];
        }
        /// <summary>
        /// Setting parameters sent by the G103 command in Table
        /// </summary>
        /// <param name="_Par">Parameter values; the first one is the tool length</param>
        public void G103GetPar(double[] _Par)
        {
            // Only the first element is used; an empty array throws.
            ToolLen = _Par[0];
        }
        #endregion
        //******************************************************************
        // Private function
        //******************************************************************
        #region Private function
        /// <summary>
        /// ?????? ?????????? ???? RTCP ? ???
        /// </summary>
        private void GetRtcpPar()
        {
            // ToolType serves as the read status, "OK" or "ERROR".
            ToolType = "OK";
            // With fewer than 5 axes nothing is read, and the previous values are kept.
            if(MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes < 5)
            {
                ToolType = "ERROR";
                return;
            }
            int Buf;
            // Reading stops at the first missing parameter. Values read before it are updated, and
            // later ones keep their old values.
            if (!MySimulation3D.MyIsoUs.UsMachineParameters.GetParameterValueByName("RTCP_DELTA_CZ", out Buf))
            {
                ToolType = "ERROR";
                return;
            }
            Rtcp_DeltaCZ = Buf;
            // Parameters are integers in thousandths, so 125000 becomes 125.0.
            Rtcp_DeltaCZ /= 1000.0;

            if (!MySimulation3D.MyIsoUs.UsMachineParameters.GetParameterValueByName("RTCP_DELTA_CY", out Buf))
            {
                ToolType = "ERROR";
                return;
            }
            Rtcp_DeltaCY = Buf;
            Rtcp_DeltaCY /= 1000.0;

            if (!MySimulation3D.MyIsoUs.UsMachineParameters.GetParameterValueByName("RTCP_DELTA_CX", out Buf))
            {
                ToolType = "ERROR";
                return;
            }
            Rtcp_DeltaCX = Buf;
            Rtcp_DeltaCX /= 1000.0;

            if (!MySimulation3D.MyIsoUs.UsMachineParameters.GetParameterValueByName("RTCP_MODE", out Buf))
            {
                ToolType = "ERROR";
                return;
            }
            // The mode only selects rotation axes when the visuals are created, so a later change
            // does not rebuild them.
            RtcpMode = Buf;

            if (!MySimulation3D.MyIsoUs.UsMachineParameters.GetParameterValueByName("RTCP_INDEXA", out Buf))
            {
                ToolType = "ERROR";
                return;
            }
            // The setter turns an out-of-range index into -1.
            IndexAxisA = Buf;

            if (!MySimulation3D.MyIsoUs.UsMachineParameters.GetParameterValueByName("RTCP_INDEXC", out Buf))
            {
                ToolType = "ERROR";
                return;
            }
            IndexAxisC = Buf;
        }
        /// <summary>
        /// Creating and placing a tool in the Viewport3D frame
        /// </summary>
        private void _PutTool()
        {
            Tool = new PipeVisual3D();
            DiffuseMaterial DM = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(255, 0, 0, 255)));
            Tool.Material = DM;
            Tool.BackMaterial = DM;
            // Set from PreviewToolDiameter, so _GetParameters must run before this.
            Tool.Diameter = PreviewToolDiameter;
            Tool.InnerDiameter = 0;
            MySimulation3D.MyViewport3D.Children.Add(Tool);

            Transform3DGroup TG = new Transform3DGroup();
            RotatePivotTool = new RotateTransform3D { CenterX = 0, CenterY = 0, CenterZ = 0 };
            // Mode 0 turns A about +X and C about -Z; any other mode turns A about -Y and C about
            // +Z. This must match _PutAAxis and _PutCAxis.
            if (RtcpMode == 0)
            {
                _PivotTool = new AxisAngleRotation3D { Axis = new Vector3D(1, 0, 0), Angle = 0 };
                _PivotTool1 = new AxisAngleRotation3D { Axis = new Vector3D(0, 0, -1), Angle = 0 };
            }
            else
            {
                _PivotTool = new AxisAngleRotation3D { Axis = new Vector3D(0, -1, 0), Angle = 0 };
                _PivotTool1 = new AxisAngleRotation3D { Axis = new Vector3D(0, 0, 1), Angle = 0 };
            }
            RotatePivotTool.Rotation = _PivotTool;
            // The A rotation is added before the C rotation, so A acts in the housing frame and C
            // then turns the whole assembly.
            TG.Children.Add(RotatePivotTool);
            RotatePivotTool1 = new RotateTransform3D { CenterX = 0, CenterY = 0, CenterZ = 0 };
            RotatePivotTool1.Rotation = _PivotTool1;
            TG.Children.Add(RotatePivotTool1);

            Tool.Transform = TG;
        }
        /// <summary>
        /// Creating the C axis housing and its placement in the Viewport3D frame
        /// </summary>
        private void _PutCAxis()
        {
            BoxCAxis = new BoxVisual3D();
            DiffuseMaterial DM = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(255, 128, 128, 128)));
            BoxCAxis.Material = DM;
            // For BoxVisual3D, Length is the X size, Width the Y size and Height the Z size.
            BoxCAxis.Width = AxisCsizeY;
            BoxCAxis.Height = AxisCsizeZ;
            BoxCAxis.Length = AxisCsizeX;
            MySimulation3D.MyViewport3D.Children.Add(BoxCAxis);

            Transform3DGroup TG = new Transform3DGroup();
            RotatePivotC = new RotateTransform3D { CenterX = 0, CenterY = 0, CenterZ = 0 };
            if (RtcpMode == 0)
                _PivotC = new AxisAngleRotation3D { Axis = new Vector3D(0, 0, -1), Angle = 0 };
            else
                _PivotC = new AxisAngleRotation3D { Axis = new Vector3D(0, 0, 1), Angle = 0 };

            RotatePivotC.Rotation = _PivotC;
            TG.Children.Add(RotatePivotC);

            BoxCAxis.Transform = TG;
        }
        /// <summary>
        /// Creating the A axis housing and its placement in the Viewport3D frame
        /// </summary>
        private void _PutAAxis()
        {
            BoxAAxis = new BoxVisual3D();
            DiffuseMaterial DM = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(255, 255, 0, 0)));
            BoxAAxis.Material = DM;
            _GetDimAxisA();
            MySimulation3D.MyViewport3D.Children.Add(BoxAAxis);

            Transform3DGroup TG = new Transform3DGroup();
            RotatePivotA = new RotateTransform3D { CenterX = 0, CenterY = 0, CenterZ = 0 };
            if (RtcpMode == 0)
            {
                _PivotA = new AxisAngleRotation3D { Axis = new Vector3D(1, 0, 0), Angle = 0 };
                _PivotA1 = new AxisAngleRotation3D { Axis = new Vector3D(0, 0, -1), Angle = 0 };
            }
            else
            {
                _PivotA = new AxisAngleRotation3D { Axis = new Vector3D(0, -1, 0), Angle = 0 };
                _PivotA1 = new AxisAngleRotation3D { Axis = new Vector3D(0, 0, 1), Angle = 0 };
            }

            RotatePivotA.Rotation = _PivotA;
            TG.Children.Add(RotatePivotA);

            RotatePivotA1 = new RotateTransform3D { CenterX = 0, CenterY = 0, CenterZ = 0 };
            RotatePivotA1.Rotation = _PivotA1;
            TG.Children.Add(RotatePivotA1);


            BoxAAxis.Transform = TG;
        }

        /// <summary>
        /// ?????? ? ????????? ??????? ??? A ?
        /// </summary>
        private void _GetDimAxisA()
        {
            
            // Called both when the box is created and after a parameter update, so the box follows
            // the new sizes.
            BoxAAxis.Width = AxisAsizeY;
            BoxAAxis.Height = AxisAsizeZ;
            BoxAAxis.Length = AxisAsizeX;
        }

        /// <summary>
        /// ?????? ? ????????? ?? ?? ????????
        /// </summary>
        private void _GetParameters()
        {
            // These are fixed values, not read from machine parameters.
            ToolLen = 45;
            PreviewToolDiameter = 5;
            AxisCsizeX = 50;
            AxisCsizeY = 50;
            AxisCsizeZ = 50;
            // A housing is widened once when the offset exceeds half its size. With DeltaCY=30 and
            // a size of 50, the Y size becomes 100.
            if (Math.Abs(Rtcp_DeltaCY) > AxisCsizeY / 2)
                AxisCsizeY *= 2;
            if (Math.Abs(Rtcp_DeltaCX) > AxisCsizeX / 2)
                AxisCsizeX *= 2;
            // The A housing height is DeltaCZ and its footprint is half the C housing, so with
            // DeltaCZ=0 the box is flat.
            AxisAsizeZ = Rtcp_DeltaCZ;
            AxisAsizeX = AxisCsizeX / 2;
            AxisAsizeY = AxisCsizeY / 2;

        }

        /// <summary>
        /// Getting environment variables
        /// </summary>
        private void GetEnvironement()
        {
        }
        #endregion
    }
}
