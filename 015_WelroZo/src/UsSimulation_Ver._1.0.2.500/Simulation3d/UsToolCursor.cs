using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using StyleProp;

namespace UsSimulation
{
    /// <summary>
    /// Cursore RealTool: il modello .obj dell'utensile (UsSimulationParts\Tools\ToolType) che segue gli assi XYZ
    /// </summary>
    public class UsToolCursor : IUsCursor
    {
        public const double LEN_DEF_TOOL = 145;
        public const double DIAMETER_DEF_TOOL = 22;

        private Simulation3D MySimulation3D;
        private readonly ScaleTransform3D _Scale = new ScaleTransform3D();
        private readonly double[] _LastAxesPos;
        private ModelVisual3D MyVisual;
        private TranslateTransform3D _XYZPos;
        private string _ToolType;
        private int _IndexBladeAxis = -1;
        private double _OffsetBlade;
        private double _PreviewToolDiameter;
        private double _PreviewToolLength;

        public UsToolCursor(Simulation3D _MySimulation3D)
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
                _Scale.ScaleX = value / DIAMETER_DEF_TOOL;
                _Scale.ScaleZ = value / DIAMETER_DEF_TOOL;
            }
        }

        public double PreviewToolLength
        {
            get { return _PreviewToolLength; }
            set
            {
                if (value <= 0) return;
                _PreviewToolLength = value;
                _Scale.ScaleY = value / LEN_DEF_TOOL;
            }
        }

        public void AddInViewPort()
        {
            string _File = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Tools\\" + ToolType;
            if (!File.Exists(_File))
            {
                MessageBox.Show(Locale.Instance["@_FILE NOT FOUND"] + "\n" + _File, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            Model3DGroup _Model;
            try
            {
                _Model = new ObjReader().Read(_File);
            }
            catch
            {
                MessageBox.Show(Locale.Instance["@_ERROR"] + "\n" + _File, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            for (int i = 0; i < _Model.Children.Count; i++) ((GeometryModel3D)_Model.Children[i]).Material = Materials.Gray;

            Transform3DGroup _Group = new Transform3DGroup();
            _Group.Children.Add(_Scale);
            _Group.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 90)));   // modello lungo Y, punta in 0: in piedi su Z
            _XYZPos = new TranslateTransform3D();
            _Group.Children.Add(_XYZPos);
            _Model.Transform = _Group;
            MyVisual = new ModelVisual3D { Content = _Model };
            MySimulation3D.MyViewport3D.Children.Add(MyVisual);
            SetAxesValues(_LastAxesPos);
        }

        public void Close()
        {
            if (MyVisual != null) MySimulation3D.MyViewport3D.Children.Remove(MyVisual);
            MyVisual = null;
            _XYZPos = null;
        }

        public void SetAxesValues(double[] Values)
        {
            Array.Copy(Values, _LastAxesPos, Math.Min(Values.Length, _LastAxesPos.Length));
            if (_XYZPos == null) return;
            _XYZPos.OffsetX = Values[0];
            _XYZPos.OffsetY = Values[1];
            _XYZPos.OffsetZ = Values.Length > 2 ? Values[2] : 0;
        }

        public void SetManualAxesValues(double[] Values)
        {
            SetAxesValues(Values);
        }

        /// <summary>Il primo parametro del G103 e la lunghezza utensile</summary>
        public void G103GetPar(double[] _Par)
        {
            PreviewToolLength = _Par[0];
        }

        private void GetEnvironement()
        {
            string _Val = UsStyles.Instance.MyUsEnvironment.GetValue("IndexBladeAxis", "-1", MySimulation3D.MyIsoUs.GetIndexCnC);
            IndexBladeAxis = int.Parse(_Val);
            _Val = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolDiameter", "5", MySimulation3D.MyIsoUs.GetIndexCnC);
            PreviewToolDiameter = double.Parse(_Val, MySimulation3D.MyIsoUs.NewProvider);
            _Val = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolLength", "120", MySimulation3D.MyIsoUs.GetIndexCnC);
            PreviewToolLength = double.Parse(_Val, MySimulation3D.MyIsoUs.NewProvider);
            ToolType = UsStyles.Instance.MyUsEnvironment.GetValue("ToolType", "Tool1.obj", MySimulation3D.MyIsoUs.GetIndexCnC);
            _Val = UsStyles.Instance.MyUsEnvironment.GetValue("OffsetBlade", "180", MySimulation3D.MyIsoUs.GetIndexCnC);
            OffsetBlade = double.Parse(_Val, MySimulation3D.MyIsoUs.NewProvider);
        }
    }
}
