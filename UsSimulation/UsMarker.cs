/*
 * Highlights a selected program line with pipes along its segments and billboard texts, all added
 * directly to the viewport. Each pipe's requested thickness is kept in a parallel list. After
 * NewMarkerDimension derives a scale from the camera distance, SetDimensions resizes the pipes so
 * their apparent width stays the same. RemoveLineMarker takes every marker out of the viewport and
 * empties all three lists together.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace UsSimulation
{
    /// <summary>
    /// Evidenziazione della linea scelta (informazioni di linea): tubi sopra i segmenti e testo, di spessore costante a video
    /// </summary>
    public class UsMarker
    {
        private Simulation3D MySimulation3D;
        private List<PipeVisual3D> _LineMarkers = new List<PipeVisual3D>();
        /// <summary>
        /// Parallel to _LineMarkers: entry i is the unscaled thickness of pipe i.
        /// </summary>
        private List<double> _LineThickness = new List<double>();
        private List<BillboardTextVisual3D> _TextMarkers = new List<BillboardTextVisual3D>();
        private double _Scale = 1;

        public UsMarker(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }

        internal void AddLineMarker(double _X1, double _Y1, double _Z1, double _X2, double _Y2, double _Z2, double _Thickness, double _Len)
        {
            if (_Len <= 0) return;      // elemento di lunghezza nulla
            PipeVisual3D _Pipe = new PipeVisual3D
            {
                Point1 = new Point3D(_X1, _Y1, _Z1),
                Point2 = new Point3D(_X2, _Y2, _Z2),
                Diameter = _Thickness * _Scale,
                Material = MySimulation3D.MarkerShowLineColor,
                BackMaterial = MySimulation3D.MarkerShowLineColor
            };
            AttachedProperties.SetName(_Pipe, "_MARKER_");
            _LineMarkers.Add(_Pipe);
            // Added together with the pipe so both lists keep the same length and indices.
            _LineThickness.Add(_Thickness);
            MySimulation3D.MyViewport3D.Children.Add(_Pipe);
        }

        internal void AddTextMarker(double _X, double _Y, double _Z, string _Text)
        {
            BillboardTextVisual3D _Txt = new BillboardTextVisual3D { Position = new Point3D(_X, _Y, _Z), Text = _Text, Material = MySimulation3D.MarkerShowLineColor };
            AttachedProperties.SetName(_Txt, "_MARKER_TXT");
            _TextMarkers.Add(_Txt);
            MySimulation3D.MyViewport3D.Children.Add(_Txt);
        }

        internal void RemoveLineMarker()
        {
            foreach (PipeVisual3D _Pipe in _LineMarkers) MySimulation3D.MyViewport3D.Children.Remove(_Pipe);
            foreach (BillboardTextVisual3D _Txt in _TextMarkers) MySimulation3D.MyViewport3D.Children.Remove(_Txt);
            _LineMarkers.Clear();
            _LineThickness.Clear();
            _TextMarkers.Clear();
        }

        /// <summary>True se una linea e evidenziata</summary>
        internal bool CheckShowedElement()
        {
            return _LineMarkers.Count > 0;
        }

        /// <summary>Nuova scala dalla distanza della camera (la camera e cambiata)</summary>
        internal void NewMarkerDimension()
        {
            // The scale is the length of the camera look vector divided by 1000: a length of 500
            // halves the thickness. This only updates the factor; SetDimensions applies it to
            // existing pipes, new pipes get it on creation, and text markers are not scaled.
            _Scale = MySimulation3D.MyViewport3D.Camera.LookDirection.Length / 1000.0;
        }

        /// <summary>Applica la scala ai marker presenti</summary>
        internal void SetDimensions()
        {
            for (int i = 0; i < _LineMarkers.Count; i++) _LineMarkers[i].Diameter = _LineThickness[i] * _Scale;
        }
    }
}
