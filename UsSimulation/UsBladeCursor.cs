/*
 * Shows a tool model, loaded from an OBJ file, in the simulation's 3D viewport and moves it to
 * follow axis values. The constructor sizes the stored position to the configured axis count and
 * loads settings from the environment store, and each property setter it goes through writes its
 * value straight back. AddInViewPort must run first: it reads the model and chains scale, blade
 * rotation, a fixed flip and translation. Until it does, SetAxesValues does nothing. The scale
 * object is shared, so diameter and length changes reach the drawn model at once.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using StyleProp;

namespace UsSimulation
{
    public class UsBladeCursor : IUsCursor
    {
        #region Variables

        /// <summary>
        /// These are the tool model's own length and diameter. Preview sizes are divided by them to
        /// get scale factors.
        /// </summary>
        public const double LEN_DEF_TOOL = 145;
        public const double DIAMETER_DEF_TOOL = 22;

        private readonly ScaleTransform3D _Scale = new ScaleTransform3D();
        /// <summary>
        /// Holds one entry per configured axis, all 0 until SetAxesValues copies values in.
        /// </summary>
        private readonly double[] _LastAxesPos;


        private Simulation3D MySimulation3D;

        private RotateTransform3D rotate_PivotA;
        private RotateTransform3D rotate_PivotB;

        private Model3DGroup MyModel;
        private ModelVisual3D MyVisual;

        private AxisAngleRotation3D _PivotA;
        private AxisAngleRotation3D _PivotB;

        private TranslateTransform3D _XYZPos;

        private string _ToolType = null;

        private int _IndexBladeAxis = 0;

        private double _OffsetAnglePivotA = 0;
        private double _OffsetAnglePivotB = 0;

        private double _PreviewToolDiameter = 0;
        private double _PreviewToolLength = 0;

        private double _OffsetBlade = 0;
        #endregion

        #region Propertys

        public double OffsetAnglePivotA
        {
            get { return _OffsetAnglePivotA; }
            set
            {
                // Only values above 360 reset, and they reset to 0: 370 becomes 0, not 10. 360 and
                // negative angles are kept.
                if (value > 360)
                    value = 0;
                _OffsetAnglePivotA = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("OffsetAnglePivotA", value.ToString(MySimulation3D.MyIsoUs.NewProvider),MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public double OffsetAnglePivotB
        {
            get { return _OffsetAnglePivotB; }
            set
            {
                if (value > 360)
                    value = 0;
                _OffsetAnglePivotB = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("OffsetAnglePivotB", value.ToString(MySimulation3D.MyIsoUs.NewProvider),MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public double PreviewToolLength
        {
            get { return _PreviewToolLength; }
            set
            {
                _PreviewToolLength = value;
                // Only the Y scale follows length: 120 gives 120 / 145 ≈ 0.83. The drawn tool
                // stretches at once, but the Z lift applied in AddInViewPort is not redone.
                _Scale.ScaleY = value / LEN_DEF_TOOL;
            }
        }

        public double OffsetBlade
        {
            get { return _OffsetBlade; }
            set
            {
                if (value > 360) value = 0; //360° value fault 
                _OffsetBlade = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("OffsetBlade",value.ToString(MySimulation3D.MyIsoUs.NewProvider),MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }
        #endregion

        public UsBladeCursor(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            _LastAxesPos = new double[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            GetEnvironement();

        }

        #region Functions

        private void GetEnvironement()
        {
            // Settings are read in this order and assigned through the property setters, so each
            // is clamped or checked and then written back. The pivot offsets are not read here and
            // start at 0.
            var obj = UsStyles.Instance.MyUsEnvironment.GetValue("IndexBladeAxis", "-1",MySimulation3D.MyIsoUs.GetIndexCnC);
            IndexBladeAxis = Int32.Parse(obj);

            obj = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolDiameter", "5",MySimulation3D.MyIsoUs.GetIndexCnC);
            // A stored diameter of 0 or less is ignored by the setter, which leaves the X and Z
            // scale at 1.
            PreviewToolDiameter = Double.Parse(obj,MySimulation3D.MyIsoUs.NewProvider);

            obj = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewToolLength", "120",MySimulation3D.MyIsoUs.GetIndexCnC);
            PreviewToolLength = Double.Parse(obj,MySimulation3D.MyIsoUs.NewProvider);


            ToolType = UsStyles.Instance.MyUsEnvironment.GetValue("ToolType", "Tool1.obj",MySimulation3D.MyIsoUs.GetIndexCnC);

            obj = UsStyles.Instance.MyUsEnvironment.GetValue("OffsetBlade", "180",MySimulation3D.MyIsoUs.GetIndexCnC);
            OffsetBlade = Double.Parse(obj,MySimulation3D.MyIsoUs.NewProvider);
        }

        public int IndexAxisC { get; set; } = 0;

        public int IndexAxisA { get; set; } = 0;

        public void G103GetPar(double[] _Par)
        {

        }

        public void Close()
        {

        }

        public int IndexBladeAxis
        {
            get { return _IndexBladeAxis; }
            set
            {
                // Only the upper end is clamped: with 4 axes a value of 7 becomes 3. A value of
                // -1, which SetAxesValues treats as no blade axis, passes through unchanged.
                if(value >= MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes)
                {
                    value = MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes - 1;
                }
                MySimulation3D.UsDraw.RtcPAxisA = value;
                _IndexBladeAxis = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("IndexBladeAxis",value.ToString(), MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public string ToolType
        {
            get { return _ToolType; }
            set
            {
                _ToolType = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("ToolType", value,MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public void SetManualAxesValues(double[] Values)
        {
            SetAxesValues(Values);
        }

        public void SetAxesValues(double[] Values)
        {
            double myA = 0;

            // This does nothing until AddInViewPort has loaded the model and built the
            // translation, and a failed load keeps it that way.
            if (_XYZPos == null)
                return;

            // The blade angle is the chosen axis value plus the pivot A offset, or just the offset
            // when the index is -1.
            if (_IndexBladeAxis != -1)
                myA = Values[_IndexBladeAxis] + OffsetAnglePivotA;
            else
                myA = OffsetAnglePivotA;

            this._XYZPos.OffsetX = Values[0];
            this._XYZPos.OffsetY = Values[1];
            if (MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes > 2)
                this._XYZPos.OffsetZ = Values[2];
            // Example: an axis value of 30, a pivot A offset of 0 and an OffsetBlade of 180 give a
            // pivot A angle of 210.
            this._PivotA.Angle = myA + OffsetBlade;

            // CopyTo throws if Values is longer than the configured axis count. A shorter array
            // leaves the later stored entries unchanged.
            Values.CopyTo(_LastAxesPos, 0);
        }

        public void AddInViewPort()
        {
            // On a missing file or a read failure, a localized message box is shown and nothing is
            // added to the viewport.
            var MyOBJ = MySimulation3D.MyIsoUs.GetPathIsoUs + "\\UsSimulationParts\\Tools\\" + ToolType;
            if (!File.Exists(MyOBJ))
            {
                var fileNotFound = Locale.Instance["@_FILE NOT FOUND"];
                var error = Locale.Instance["@_ERROR"];
                MessageBox.Show(fileNotFound + "\n" + MyOBJ, error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var myObjReader = new ObjReader();
            try
            {
                MyModel = myObjReader.Read(MyOBJ);
            }
            catch
            {
                var error = Locale.Instance["@_ERROR"];
                MessageBox.Show(error + "\n" + MyOBJ, error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Every top-level child of the loaded group must be a GeometryModel3D or the cast
            // throws. Each one gets a gray material.
            for (var i = 0; i < MyModel.Children.Count; i++)
                ((GeometryModel3D)MyModel.Children[i]).Material = Materials.Gray;

            MyVisual = new ModelVisual3D { Content = MyModel };
            MySimulation3D.MyViewport3D.Children.Add(MyVisual);

            // Transform3DGroup applies its children in order: scale the tool, turn it about Y for
            // the blade angle, flip it 180° about X, then move it to the axis position.
            var group = new Transform3DGroup();
            group.Children.Add(_Scale);

            OffsetAnglePivotA = 0;
            rotate_PivotA = new RotateTransform3D
            {
                CenterX = 0,
                CenterY = 0,
                CenterZ = 0,
            };

            _PivotA = new AxisAngleRotation3D
            {
                Axis = new Vector3D(0, 1, 0),
                Angle = OffsetBlade,
            };

            rotate_PivotA.Rotation = _PivotA;
            group.Children.Add(rotate_PivotA);


            rotate_PivotB = new RotateTransform3D
            {
                CenterX = 0,
                CenterY = 0,
                CenterZ = 0,
            };

            _PivotB = new AxisAngleRotation3D
            {
                Axis = new Vector3D(1, 0, 0),
                Angle = 180,
            };

            rotate_PivotB.Rotation = _PivotB;
            group.Children.Add(rotate_PivotB);

            // With fewer than three axes, Z starts at 0. The tool is then lifted by
            // PreviewToolLength, so a position of (10, 20, 5) with length 120 starts at (10, 20,
            // 125).
            if (_LastAxesPos.Length < 3)
                _XYZPos = new TranslateTransform3D(_LastAxesPos[0], _LastAxesPos[1], 0 + PreviewToolLength);
            else
                _XYZPos = new TranslateTransform3D(_LastAxesPos[0], _LastAxesPos[1], _LastAxesPos[2] + PreviewToolLength);

            group.Children.Add(_XYZPos);
            MyModel.Transform = group;
        }

        public double PreviewToolDiameter
        {
            get { return _PreviewToolDiameter; }
            set
            {
                // Zero or negative diameters are ignored. A diameter of 5 gives ScaleX = ScaleZ =
                // 5 / 22 ≈ 0.23.
                if (value <= 0) return;
                _PreviewToolDiameter = value;
                _Scale.ScaleX = value / DIAMETER_DEF_TOOL;
                _Scale.ScaleZ = value / DIAMETER_DEF_TOOL;
            }
        }
        #endregion
    }
}
