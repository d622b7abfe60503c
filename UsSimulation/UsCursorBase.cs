/*
 * Holds the state shared by the tool cursors: the last axis positions and the tool settings, which
 * are read from and written back to the per-CNC environment store through UsStyles. The
 * constructor sizes the position buffer from the configured axis count and then loads the stored
 * settings through the property setters, so their clamps and side effects also run at startup.
 * SetAxesValues keeps a copy of the positions before passing them to the subclass. A subclass can
 * then replay _LastAxesPos when its objects are added to the viewport or resized.
 */
using System;
using StyleProp;

namespace UsSimulation
{
    /// <summary>
    /// Parte comune dei cursori RealTool e Pointer: ultima posizione degli assi e impostazioni salvate nell'ambiente
    /// </summary>
    public abstract class UsCursorBase : IUsCursor
    {
        protected Simulation3D MySimulation3D;
        /// <summary>
        /// One slot per configured axis, filled by SetAxesValues and replayed by subclasses after
        /// AddInViewPort or a size change.
        /// </summary>
        protected readonly double[] _LastAxesPos;
        private string _ToolType;
        private int _IndexBladeAxis = -1;
        private double _OffsetBlade;
        private double _PreviewToolDiameter;
        private double _PreviewToolLength;

        protected UsCursorBase(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
            // Created before GetEnvironement, whose setters end in ShowToolSize calls that
            // subclasses use to reposition from this array.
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
                // Values above 360 wrap to 0 rather than being reduced modulo 360: 400 becomes 0,
                // and negative values are kept as given.
                if (value > 360) value = 0;
                _OffsetBlade = value;
                // Written with NewProvider, so GetEnvironement parses it back with the same number
                // format.
                UsStyles.Instance.MyUsEnvironment.SetValue("OffsetBlade", value.ToString(MySimulation3D.MyIsoUs.NewProvider), MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        public int IndexBladeAxis
        {
            get { return _IndexBladeAxis; }
            set
            {
                // Only the upper bound is clamped: with 4 axes, 7 becomes 3, while the stored
                // default -1 passes through. The value is pushed to UsDraw.RtcPAxisA before it is
                // saved.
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
                // Zero or negative sizes are ignored and the previous value stays. Unlike the
                // other settings, the size is not written back to the environment here.
                if (value <= 0) return;
                _PreviewToolDiameter = value;
                ShowToolSize();
            }
        }

        public double PreviewToolLength
        {
            get { return _PreviewToolLength; }
            set
            {
                if (value <= 0) return;
                _PreviewToolLength = value;
                ShowToolSize();
            }
        }

        public abstract void AddInViewPort();

        public abstract void Close();

        /// <summary>Ridisegna il cursore con il diametro e la lunghezza correnti</summary>
        protected abstract void ShowToolSize();

        /// <summary>Sposta gli oggetti del cursore nel viewport (se ci sono)</summary>
        protected abstract void ShowAxesValues(double[] Values);

        public void SetAxesValues(double[] Values)
        {
            // Copies only the overlap: 6 values on a 4-axis machine fill 4 slots, and a shorter
            // array leaves the remaining slots at their earlier values. The subclass still
            // receives the full array.
            Array.Copy(Values, _LastAxesPos, Math.Min(Values.Length, _LastAxesPos.Length));
            ShowAxesValues(Values);
        }

        public void SetManualAxesValues(double[] Values)
        {
            // Manual positions take the same path as live ones, so they also become the last
            // stored position.
            SetAxesValues(Values);
        }

        /// <summary>Il primo parametro del G103 e la lunghezza utensile</summary>
        public void G103GetPar(double[] _Par)
        {
            // _Par must have at least one element; a zero or negative length is dropped by the
            // setter.
            PreviewToolLength = _Par[0];
        }

        private void GetEnvironement()
        {
            // Each setting falls back to a default string when it is absent. Assigning through the
            // properties rather than the fields runs their clamps, and the IndexBladeAxis,
            // ToolType and OffsetBlade setters write the values straight back to the store.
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
