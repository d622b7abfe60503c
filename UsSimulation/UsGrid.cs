/*
 * Draws a reference grid on the Z=0 plane from the work plane dimensions of the simulation.
 * Dimensions are first ordered, narrowed for very large spans and given a step from 10 to 100; the
 * grid builder then lays lines, half-step ticks and text labels, and AddGrid puts the lines into
 * the viewport as one model while each label is added as its own item. Nothing is drawn when the
 * grid is switched off, and each call adds new items.
 */
using HelixToolkit.Wpf.SharpDX;
using System;
using SharpDX;

namespace UsSimulation
{
    internal class UsGrid
    {
        private Simulation3D MySimulation3D;

        public UsGrid(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }


        /// <summary>
        /// Step must be positive: _GetGridDimensions always yields 10 to 100.
        /// </summary>
        private LineGeometry3D _GenerateGrid(int _Xmin, int _Xmax, int _Ymin, int _Ymax, int _Step)
        {
            LineBuilder _myLines = new LineBuilder();
            double _Test = Math.Abs(_Xmax - _Xmin);

            //controllo se il numero è attendibile se no lo approssimo
            _Test = _Test / _Step;
            // Keeps the fractional part of span/step and widens the max by that fraction of a
            // step, truncated. With Xmin 0, Xmax 95, step 20: 95/20 = 4.75, fraction 0.75, Xmax
            // grows by 15 to 110; vertical lines fall at 0 to 100 and horizontal lines reach 110.
            _Test = _Test - (int)_Test;
            if (_Test != 0) _Xmax += (int)(_Step * _Test);

            _Test = Math.Abs(_Ymax - _Ymin);
            _Test = _Test / _Step;
            _Test = _Test - (int)_Test;
            if (_Test != 0) _Ymax += (int)(_Step * _Test);

            int _AssigValue = 0;
            int _Temp;

            // For each vertical line a tick of length 10 is drawn inward from both the bottom and
            // top edges at the half-step point, skipped when that point reaches the max.
            for (int i = _Xmin; i <= _Xmax; i += _Step)
            {
                _myLines.AddLine(new Vector3(i, _Ymin, 0), new Vector3(i, _Ymax, 0));
                _Temp = i + _Step / 2;
                if (_Temp < _Xmax)
                {
                    _myLines.AddLine(new Vector3(_Temp, _Ymin, 0), new Vector3(_Temp, _Ymin + 10, 0));
                    _myLines.AddLine(new Vector3(_Temp, _Ymax, 0), new Vector3(_Temp, _Ymax - 10, 0));
                }

                // Labels count from 0 by the step, so they show distance from the minimum, not the
                // coordinate: with Xmin -50 and step 20 the line at -50 reads "0" and the one at
                // -30 reads "20".
                _AddTextGrid(_AssigValue.ToString(), new Vector3(i + 5, _Ymin + 5, 0));
                _AssigValue += _Step;
            }

            _AssigValue = 0;

            for (int i = _Ymin; i <= _Ymax; i += _Step)
            {
                _myLines.AddLine(new Vector3(_Xmin, i, 0), new Vector3(_Xmax, i, 0));
                _Temp = i + _Step / 2;
                if (_Temp < _Ymax)
                {
                    _myLines.AddLine(new Vector3(_Xmin, _Temp, 0), new Vector3(_Xmin + 10, _Temp, 0));
                    _myLines.AddLine(new Vector3(_Xmax, _Temp, 0), new Vector3(_Xmax - 10, _Temp, 0));
                }
                // The zero label is skipped here because the X pass already wrote "0" near the
                // shared corner.
                if (_AssigValue > 0) _AddTextGrid(_AssigValue.ToString(), new Vector3(_Xmin - 5, i, 0));
                _AssigValue += _Step;
            }

            return _myLines.ToLineGeometry3D();
        }

        private void _AddTextGrid(string _Text, Vector3 _Origin)
        {
            BillboardTextVisual3D _MyTxt = new BillboardTextVisual3D
            {
                Text = _Text,
                Origin = _Origin,
                Name = UsObjectNames.TxtGrid,
                Scale = 0.5f
            };

            // Color channels are bytes 0 to 255 and Color4 wants 0 to 1, so each is divided by
            // 255; an alpha of 255 gives 1.
            double aa = MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.A;
            float myfa = (float)aa / 255.0f;
            _MyTxt.Foreground = new Color4((float)MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.R / 255.0f,
                (float)MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.G / 255.0f,
                (float)MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.B / 255.0f, myfa);

            aa = MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.A;
            myfa = (float)aa / 255.0f;

            _MyTxt.Background = new Color4((float)MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.R / 255.0f,
                (float)MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.G / 255.0f,
                (float)MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.B / 255.0f, myfa);

            // Labels go into the viewport as separate items, not into the line geometry.
            MySimulation3D.MyViewport3D.Items.Add(_MyTxt.GetText());
        }

    

        internal void AddGrid()
        {
            // se il cnc non ha definito una lavorazione non definisco nemmeno la griglia
            if (!MySimulation3D.UsDraw.ShowGrid) return;

            double _Xmin, _Xmax, _Ymin, _Ymax, _Step;
            _GetGridDimensions(out _Xmin, out _Xmax, out _Ymin, out _Ymax, out _Step);
            // Casting to int truncates fractional bounds and step, so a bound of 12.7 becomes 12.
            var _myFnlLineGeometry3D = _GenerateGrid((int)_Xmin, (int)_Xmax, (int)_Ymin, (int)_Ymax, (int)_Step);

            //Linee
            LineGeometryModel3D _Lines = new LineGeometryModel3D();
            _Lines.Geometry = _myFnlLineGeometry3D;
            _Lines.Thickness = MySimulation3D.UsDraw.DrawGridThickness;
            _Lines.Color = MySimulation3D.MyUsMaterialAndColors.DrawGridColor;
            _Lines.IsRendering = true; ;
            _Lines.Name = UsObjectNames.UsGrid;

            MySimulation3D.MyViewport3D.Items.Add(_Lines);

        }

        /// <summary>
        /// The step is chosen from the full spans, even when an axis is narrowed below.
        /// </summary>
        private void _GetGridDimensions(out double _Xmin, out double _Xmax, out double _Ymin, out double _Ymax, out double _Step)
        {
            int[] _Steps = new int[10];
            for (int i = 0; i < _Steps.Length; i++) _Steps[i] = i + 1;

            // Swaps the bounds when they are reversed or equal, so min never exceeds max.
            if (MySimulation3D.UsDraw.WorkPlaneDimensions.Xmax > MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin)
            {
                _Xmax = MySimulation3D.UsDraw.WorkPlaneDimensions.Xmax;
                _Xmin = MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin;
            }
            else
            {
                _Xmin = MySimulation3D.UsDraw.WorkPlaneDimensions.Xmax;
                _Xmax = MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin;
            }

            if (MySimulation3D.UsDraw.WorkPlaneDimensions.Ymax > MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin)
            {
                _Ymax = MySimulation3D.UsDraw.WorkPlaneDimensions.Ymax;
                _Ymin = MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin;
            }
            else
            {
                _Ymin = MySimulation3D.UsDraw.WorkPlaneDimensions.Ymax;
                _Ymax = MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin;
            }

            // Check envelope size
            double _centerX = MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin +
                (MySimulation3D.UsDraw.WorkPlaneDimensions.Xmax
                - MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin) / 2;

            double _centerY = MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin +
                (MySimulation3D.UsDraw.WorkPlaneDimensions.Ymax 
                - MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin) / 2;

            var _testX = Math.Abs(MySimulation3D.UsDraw.WorkPlaneDimensions.Xmax
                - MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin);

            var _testY = Math.Abs(MySimulation3D.UsDraw.WorkPlaneDimensions.Ymax
                - MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin);

            // A span over 30000 is replaced by a 3000-wide window centered on the work plane
            // midpoint.
            if (_testX > 30000)
            {
                _Xmin = _centerX - 1500;
                _Xmax = _centerX + 1500;
            }

            if (_testY > 30000)
            {
                _Ymin = _centerY - 1500;
                _Ymax = _centerY + 1500;
            }
            // End Check

            double _Test = Math.Abs(MySimulation3D.UsDraw.WorkPlaneDimensions.Xmax
                - MySimulation3D.UsDraw.WorkPlaneDimensions.Xmin);

            double _Test2 = Math.Abs(MySimulation3D.UsDraw.WorkPlaneDimensions.Ymax
                - MySimulation3D.UsDraw.WorkPlaneDimensions.Ymin);

            // The larger span over 600 gives an index: span 1200 gives 2, so the step is _Steps[2]
            // * 10 = 30.
            if (_Test > _Test2) _Step = _Test/ 60;
            else _Step = _Test2 / 60;

            _Step = _Step / 10;
            // Convert.ToInt32 rounds to nearest, halves to even: 2.5 gives 2. The clamp keeps the
            // index between 0 and 9, so any span from 5700 up gives step 100 and any span below
            // 900 gives 10.
            int _Min = Convert.ToInt32(_Step);

            if (_Min < 0) _Min = 0;
            if (_Min > 9) _Min = 9;

            _Step = _Steps[_Min] * 10;

        }
    }
}
