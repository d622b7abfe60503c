/*
 * Wraps a single camera-facing text label. Text, colours, position and scale live in fields and
 * are turned into a BillboardTextModel3D whose Geometry is replaced on every change. The model
 * object itself is created once in the constructor and kept, so a caller holding the result of
 * GetText sees later changes through that same instance. Each setter except Name and Visible
 * rebuilds the label, and GetText rebuilds once more before returning the model.
 */
using System;

namespace UsSimulation
{
    public class BillboardTextVisual3D
    {
        #region Declare variables
        private HelixToolkit.Wpf.SharpDX.BillboardTextModel3D _MyTextGeometry;
        private HelixToolkit.Wpf.SharpDX.BillboardText3D _MyText;
        private string _Text;
        private SharpDX.Color4 _Background;
        private SharpDX.Color4 _Foreground;
        private SharpDX.Vector3 _Origin;
        private Single _Scale;
        #endregion

        #region Constructors
        public BillboardTextVisual3D()
        {
            // This model is created here and never replaced. Label geometry is attached to it only
            // once a property is set or GetText runs.
            _MyTextGeometry = new HelixToolkit.Wpf.SharpDX.BillboardTextModel3D();
            Name = "BillboardTextVisual3D";
            _Text = "";
            _Origin = new SharpDX.Vector3(0, 0, 0);
            _Background = new SharpDX.Color4(255, 255, 255, 1);
            _Foreground = new SharpDX.Color4(255, 0, 0, 1);
            _Scale = 1f;
        }
        #endregion

        #region Properties
        public string Name { get; set; }
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
                _GenerateText();
            }
        }
        public SharpDX.Color4 Background
        {
            get
            {
                return _Background;
            }
            set
            {
                _Background = value;
                _GenerateText();
            }
        }
        public SharpDX.Color4 Foreground
        {
            get
            {
                return _Foreground;
            }
            set
            {
                _Foreground = value;
                _GenerateText();
            }
        }
        public SharpDX.Vector3 Origin
        {
            get
            {
                return _Origin;
            }
            set
            {
                _Origin = value;
                _GenerateText();
            }
        }
        public Single Scale
        {
            get
            {
                return _Scale;
            }
            set
            {
                _Scale = value;
                _GenerateText();
            }
        }
        public Boolean Visible
        {
            get
            {
                return _MyTextGeometry.Visible;
            }
            set
            {
                // False sets Hidden and true sets Visible, both on the same model that GetText
                // returns. The getter reads that model's Visible flag back.
                if (value == false)
                {
                    _MyTextGeometry.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    _MyTextGeometry.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        #endregion

        #region Methods
        // Generate
        private void _GenerateText()
        {
            // Each call makes a new BillboardText3D holding exactly one TextInfo, so the model
            // only ever shows one label. Older text is dropped rather than piled up.
            _MyText = new HelixToolkit.Wpf.SharpDX.BillboardText3D();
            HelixToolkit.Wpf.SharpDX.TextInfo txtInfo = new HelixToolkit.Wpf.SharpDX.TextInfo();
            txtInfo.Text = Text;
            txtInfo.Background = Background;
            txtInfo.Foreground = Foreground;
            txtInfo.Scale = Scale;
            txtInfo.Origin = Origin;
            _MyText.TextInfo.Add(txtInfo);
            _MyTextGeometry.Tag = new UsObjDefClass(this, Origin, false);
            _MyTextGeometry.Geometry = _MyText;
        }
        // Return Text
        public HelixToolkit.Wpf.SharpDX.BillboardTextModel3D GetText()
        {
            this._GenerateText();
            return _MyTextGeometry;
        }
        #endregion
    }
}
