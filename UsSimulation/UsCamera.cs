/*
 * Sets up the 3D viewport of the simulation it receives: builds either a perspective or an
 * orthographic camera, sets inspect-style mouse rotation, adds one ambient and one directional
 * light, and hooks the viewport's mouse, keyboard and camera events to handlers on the simulation.
 * Also restores the camera pose around a redraw, resets it to a fixed view, and saves the chosen
 * camera type for the current CNC index. SetCamera and SetViewPort3D add lights and handlers each
 * time they run, so repeated calls stack them.
 */
using HelixToolkit.Wpf.SharpDX;
using StyleProp;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using SharpDX;


namespace UsSimulation
{
    internal class UsCamera
    {
        private Simulation3D MySimulation3D;

        public UsCamera(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }

        #region "- - - - - - - - - Funzioni - - - - - - - - -"

        /// <summary>
        /// Any value other than exactly "PerspectiveCamera", null included, gives the orthographic
        /// camera. The effects manager is set before the camera, and lights are added last.
        /// </summary>
        internal void SetCamera()
        {
            MySimulation3D.MyViewport3D.EffectsManager = new DefaultEffectsManager();
            if (CameraType == "PerspectiveCamera") _SetPerspectiveCamera();
            else _SetOrthographicCamera();

            MySimulation3D.MyViewport3D.CameraRotationMode = CameraRotationMode.Turnball;
            // Attivo la possibilità di girare con il mouse
            MySimulation3D.MyViewport3D.CameraMode = CameraMode.Inspect;

            AddLights();
        }

        private void _SetOrthographicCamera()
        {
            // Placed at (0,5,5) looking along (0,-5,-5), so it views the origin from 45 degrees
            // above the Y-Z plane with Y up; Width 20 is the span of the scene shown across the
            // view.
            HelixToolkit.Wpf.SharpDX.OrthographicCamera MyCamera = new HelixToolkit.Wpf.SharpDX.OrthographicCamera
            {
                Width = 20,
                Position = new Point3D(0, 5, 5),
                LookDirection = new Vector3D(0, -5, -5),
                UpDirection = new Vector3D(0, 1, 0)
            };

            // A negative near plane keeps geometry behind the camera position visible, which an
            // orthographic view allows, and an infinite far plane clips nothing beyond.
            MyCamera.NearPlaneDistance = -10000;
            MyCamera.FarPlaneDistance = double.PositiveInfinity;

            MySimulation3D.MyViewport3D.Camera = MyCamera;
        }


        private void _SetPerspectiveCamera()
        {
            // Same pose as the orthographic camera; the near plane must stay positive for a
            // perspective projection, here 1, with the far plane at 5000000.
            HelixToolkit.Wpf.SharpDX.PerspectiveCamera MyCamera = new HelixToolkit.Wpf.SharpDX.PerspectiveCamera();
            MyCamera.Position = new Point3D(0, 5, 5);
            MyCamera.LookDirection = new Vector3D(0, -5, -5);
            MyCamera.UpDirection = new Vector3D(0, 1, 0);

            MyCamera.NearPlaneDistance = 1;
            MyCamera.FarPlaneDistance = 5000000;

            MySimulation3D.MyViewport3D.Camera = MyCamera;
        }


        /// <summary>
        /// Each call adds a new dim-gray ambient light and a white directional light shining along
        /// (-1,-1,-1); nothing removes earlier ones.
        /// </summary>
        internal void AddLights()
        {
            HelixToolkit.Wpf.SharpDX.AmbientLight3D MyAmbientLight3D = new HelixToolkit.Wpf.SharpDX.AmbientLight3D { Color = Colors.DimGray };
            MySimulation3D.MyViewport3D.Items.Add(MyAmbientLight3D);

            HelixToolkit.Wpf.SharpDX.DirectionalLight3D MyDirectionalLight3D = new HelixToolkit.Wpf.SharpDX.DirectionalLight3D();
            MyDirectionalLight3D.Color = Colors.White;
            MyDirectionalLight3D.Direction = new Vector3D(-1, -1, -1);
            MySimulation3D.MyViewport3D.Items.Add(MyDirectionalLight3D);

        }

        internal void RefreshCamera()
        {
            try
            {
                // The pose is copied before the redraw and written back after it, so the user's
                // current view survives the redraw. If the redraw throws, the catch skips the
                // restore.
                Point3D MyCameraPosition = MySimulation3D.MyViewport3D.Camera.Position;
                Vector3D MyCameraUpDirection = MySimulation3D.MyViewport3D.Camera.UpDirection;
                Vector3D MyCameraLookDirection = MySimulation3D.MyViewport3D.Camera.LookDirection;
                MySimulation3D.UsDraw.RedrawActualList();
                MySimulation3D.MyViewport3D.Camera.Position = MyCameraPosition;
                MySimulation3D.MyViewport3D.Camera.UpDirection = MyCameraUpDirection;
                MySimulation3D.MyViewport3D.Camera.LookDirection = MyCameraLookDirection;
            }
            catch { }
        }

        internal void SetViewPort3D()
        {
            MySimulation3D.MyViewport3D.PreviewMouseDown += MySimulation3D.MyViewport3D_MouseDown;
            MySimulation3D.MyViewport3D.MouseMove += MySimulation3D.MyViewport3D_MouseMove;
            MySimulation3D.MyViewport3D.MouseUp += MySimulation3D.MyViewport3D_MouseUp;

            // AxesName must hold at least two names; the Z label is set only when a third exists.
            MySimulation3D.MyViewport3D.CoordinateSystemLabelX = MySimulation3D.MyIsoUs.UsConfig.AxesName[0];
            MySimulation3D.MyViewport3D.CoordinateSystemLabelY = MySimulation3D.MyIsoUs.UsConfig.AxesName[1];
            if (MySimulation3D.MyIsoUs.UsConfig.AxesName.Length > 2)
                MySimulation3D.MyViewport3D.CoordinateSystemLabelZ = MySimulation3D.MyIsoUs.UsConfig.AxesName[2];

            MySimulation3D.MyViewport3D.MouseDoubleClick += MySimulation3D.MyViewport3D_MouseDoubleClick;
            MySimulation3D.MyViewport3D.CameraChanged += MySimulation3D.MyViewport3D_CameraChanged;
            MySimulation3D.MyViewport3D.PreviewKeyDown += MySimulation3D.MyViewport3D_PreviewKeyDown;
            MySimulation3D.MyViewport3D.PreviewKeyUp += MySimulation3D.MyViewport3D_PreviewKeyUp;
        }

        /// <summary>
        /// Changes only up, look direction and position of the existing camera, not its type,
        /// placing it at (0,0,20) looking toward negative Z with Y up.
        /// </summary>
        internal void ResetCamera()
        {
            MySimulation3D.MyViewport3D.Camera.UpDirection = new Vector3D(0, 1, 0);
            MySimulation3D.MyViewport3D.Camera.LookDirection = new Vector3D(0, 0, -31);
            MySimulation3D.MyViewport3D.Camera.Position = new Point3D(0, 0, 20);
        }


        #endregion "- - - - - - - - - Funzioni - - - - - - - - -"

        #region "- - - - - - - - - Variabili private - - - - - - - - -"

        private string _CameraType;

        #endregion "- - - - - - - - - Variabili private - - - - - - - - -"

        #region "- - - - - - - - - Properties - - - - - - - - -"

        internal string CameraType
        {
            get { return _CameraType; }
            // Setting the type only stores and persists it; SetCamera must run again for the
            // viewport to switch camera.
            set
            {
                _CameraType = value;
                UsStyles.Instance.MyUsEnvironment.SetValue("CameraType", value, MySimulation3D.MyIsoUs.GetIndexCnC);
            }
        }

        #endregion "- - - - - - - - - Properties - - - - - - - - -"

    }

}
