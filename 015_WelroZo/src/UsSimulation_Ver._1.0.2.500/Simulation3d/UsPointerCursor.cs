using System;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using StyleProp;

namespace UsSimulation
{
    /// <summary>
    /// Cursore Pointer: una freccia verticale con la punta sulla posizione XYZ degli assi
    /// </summary>
    public class UsPointerCursor : IUsCursor
    {
        private Simulation3D MySimulation3D;
        private readonly double[] _LastAxesPos;
        private ArrowVisual3D _Arrow;
        private string _ToolType;
        private int _IndexBladeAxis = -1;
        private double _OffsetBlade;
        private double _PreviewToolDiameter;
        private double _PointerLength;

        public UsPointerCursor(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            _LastAxesPos = new double[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            GetEnvironement();
        }

        public string ToolType
        {
            get { return _ToolType; }
            set
            {
                _ToolType = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("ToolType", value, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public double OffsetBlade
        {
            get { return _OffsetBlade; }
            set
            {
                if (value > 360) value = 0;
                _OffsetBlade = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("OffsetBlade", value.ToString(MySimulation3D.MyIsoUs.NewProvider), MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public int IndexBladeAxis
        {
            get { return _IndexBladeAxis; }
            set
            {
                if (value >= MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes) value = MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes - 1;
                MySimulation3D.UsDraw.RtcPAxisA = value;
                _IndexBladeAxis = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("IndexBladeAxis", value.ToString(), MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public double PreviewToolDiameter
        {
            get { return _PreviewToolDiameter; }
            set
            {
                if (value <= 0) return;
                _PreviewToolDiameter = value;
                if (_Arrow != null) _Arrow.Diameter = value;
            }
        }

        public void AddInViewPort()
        {
            _Arrow = new ArrowVisual3D { Diameter = PreviewToolDiameter, Material = Materials.Red };
            AttachedProperties.SetName(_Arrow, "Tool");
            MySimulation3D.MyViewport3D.Children.Add(_Arrow);
            SetAxesValues(_LastAxesPos);
        }

        public void Close()
        {
            if (_Arrow != null) MySimulation3D.MyViewport3D.Children.Remove(_Arrow);
            _Arrow = null;
        }

        public void SetAxesValues(double[] Values)
        {
            Array.Copy(Values, _LastAxesPos, Math.Min(Values.Length, _LastAxesPos.Length));
            if (_Arrow == null) return;
            Point3D _Tip = new Point3D(Values[0], Values[1], Values.Length > 2 ? Values[2] : 0);
            _Arrow.Point1 = _Tip + new Vector3D(0, 0, _PointerLength);
            _Arrow.Point2 = _Tip;
        }

        public void SetManualAxesValues(double[] Values)
        {
            SetAxesValues(Values);
        }

        /// <summary>Il primo parametro del G103 e la lunghezza utensile</summary>
        public void G103GetPar(double[] _Par)
        {
            if (_Par[0] > 0) _PointerLength = _Par[0];
            SetAxesValues(_LastAxesPos);
        }

        private void GetEnvironement()
        {
            string _Val = UsStyles.Instance.MyUsEnvironment.GetValue("IndexBladeAxis", "-1", MySimulation3D.MyIsoUs.GetIndexCnC);
            IndexBladeAxis = int.Parse(_Val);
            _Val = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolDiameter", "5", MySimulation3D.MyIsoUs.GetIndexCnC);
            PreviewToolDiameter = double.Parse(_Val, MySimulation3D.MyIsoUs.NewProvider);
            _Val = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolLength", "120", MySimulation3D.MyIsoUs.GetIndexCnC);
            _PointerLength = double.Parse(_Val, MySimulation3D.MyIsoUs.NewProvider);
            ToolType = UsStyles.Instance.MyUsEnvironment.GetValue("ToolType", "Tool1.obj", MySimulation3D.MyIsoUs.GetIndexCnC);
            _Val = UsStyles.Instance.MyUsEnvironment.GetValue("OffsetBlade", "180", MySimulation3D.MyIsoUs.GetIndexCnC);
            OffsetBlade = double.Parse(_Val, MySimulation3D.MyIsoUs.NewProvider);
        }
    }
}
