// Stand-in for HelixToolkit.Wpf, written from this project's callers (UsSimulation); not the real library.
// HelixViewport3D: a plain control hosting a WPF Viewport3D; it keeps the camera and the gestures it is given.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

namespace HelixToolkit.Wpf
{
    public class HelixViewport3D : ContentControl
    {
        public static readonly RoutedEvent CameraChangedEvent = EventManager.RegisterRoutedEvent(
            "CameraChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HelixViewport3D));

        private ProjectionCamera _Camera;

        public HelixViewport3D()
        {
            Viewport = new Viewport3D();
            Content = Viewport;
            Camera = new PerspectiveCamera(new Point3D(0, 0, 100), new Vector3D(0, 0, -100), new Vector3D(0, 1, 0), 45);
        }

        public Viewport3D Viewport { get; private set; }

        public Visual3DCollection Children
        {
            get { return Viewport.Children; }
        }

        public ProjectionCamera Camera
        {
            get { return _Camera; }
            set
            {
                if (_Camera != null) _Camera.Changed -= Camera_Changed;
                _Camera = value;
                Viewport.Camera = value;
                if (_Camera != null) _Camera.Changed += Camera_Changed;
                RaiseEvent(new RoutedEventArgs(CameraChangedEvent, this));
            }
        }

        public event RoutedEventHandler CameraChanged
        {
            add { AddHandler(CameraChangedEvent, value); }
            remove { RemoveHandler(CameraChangedEvent, value); }
        }

        /// <summary>
        /// These gestures and the coordinate-system settings are only stored here: this stub has no
        /// camera controller or overlay, so mouse input neither pans nor rotates and no axes are
        /// drawn, unlike HelixToolkit's viewport.
        /// </summary>
        public MouseGesture PanGesture { get; set; }
        public MouseGesture RotateGesture { get; set; }
        public bool ShowCoordinateSystem { get; set; }
        public string CoordinateSystemLabelX { get; set; }
        public string CoordinateSystemLabelY { get; set; }
        public string CoordinateSystemLabelZ { get; set; }

        private void Camera_Changed(object sender, System.EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CameraChangedEvent, this));
        }
    }
}
