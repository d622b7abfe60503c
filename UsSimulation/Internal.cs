/*
 * Connects the simulation host to its drawing, styling and interaction helpers. InitIsoUs builds
 * those helpers, binds the interpreter's simulation callbacks to the drawer, loads colors and
 * materials from the environment store and applies the saved style; drawing and picking depend on
 * that having run first. During a scene, DrawLineG0, DrawLineG1 and DrawArcG2G3 turn each parsed
 * motion into segments on a shared LineBuilder, update the axis limits and can queue a line-number
 * label, which AddTextLinesNumber later attaches to the viewport. Picking methods map a screen or
 * 3D point to a drawn element and pass it to the highlight, editor and marker helpers, while the
 * Ck arrays hold per-layer checkbox state that reaches the command object only through the
 * explicit update methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Colors = System.Windows.Media.Colors;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using HitTestResult = HelixToolkit.Wpf.SharpDX.HitTestResult;
using TextInfo = HelixToolkit.Wpf.SharpDX.TextInfo;
using Vector3 = SharpDX.Vector3;
using System.Windows.Media.Animation;
using StyleProp;
using GalmeNex;
using UsWork;
using System.ComponentModel;

namespace UsSimulation
{
    internal class InternalUtility
    {
        /// <summary>
        /// Collects one TextInfo per labelled G-code line during a scene; it stays null until
        /// InitTextLinesNumber runs, and AddTextLinesNumber checks for that.
        /// </summary>
        private BillboardText3D _MyLinesNumber;
        /// <summary>
        /// Wrapper model that displays _MyLinesNumber; it is added to the viewport once per scene
        /// by AddTextLinesNumber instead of once per label.
        /// </summary>
        private BillboardTextModel3D _MyLinesNumberGeometry;
        private Simulation3D MySimulation3D;
        /// <summary>
        /// Left margins, visibilities and checked states of the layer checkboxes, one slot per
        /// index; the arrays are never allocated in this class, so they must be sized before the Ck
        /// methods are used.
        /// </summary>
        internal Thickness[] CkMargin;
        internal Visibility[] CkVis;
        internal bool[] CkIsChecked;
        /// <summary>
        /// Counts elements added through SimulationAddInToolBar; once it reaches 6 further
        /// additions are refused.
        /// </summary>
        private int _ToolBarPos = 0;
        /// <summary>
        /// Image brushes filled by SetStyle from the active style's image names; each is created
        /// once and only its ImageSource is replaced when the style changes.
        /// </summary>
        private ImageBrush _BtnZoomSimulation = new ImageBrush();
        private ImageBrush _BtnZoomIn = new ImageBrush();
        private ImageBrush _BtnZoomOut = new ImageBrush();
        private ImageBrush _BtnZoomToFit = new ImageBrush();
        private ImageBrush _BtnCursorSx = new ImageBrush();
        private ImageBrush _BtnCursorDx = new ImageBrush();
        private ImageBrush _BtnPipe = new ImageBrush();
        private ImageBrush _BtnUnLock = new ImageBrush();
        private ImageBrush _BtnLock = new ImageBrush();
        private ImageBrush _ImgPan = new ImageBrush();
        private ImageBrush _ImgShowOrigins = new ImageBrush();
        private ImageBrush _ImgRotate = new ImageBrush();
        private ImageBrush _ImgShowLine = new ImageBrush();
        private ImageBrush _ImgShowLineCursor = new ImageBrush();
        private ImageBrush _ImgMeasures = new ImageBrush();
        private ImageBrush _BtnConfig = new ImageBrush();
        /// <summary>
        /// LED images rebuilt as new Image instances on every SetStyle call.
        /// </summary>
        internal Image LedOn;
        internal Image LedOff;

        public InternalUtility(Simulation3D _MySimulation3D)
        {
            MySimulation3D = _MySimulation3D;
        }

        /// <summary>
        /// Returns a label anchor halfway between the line's start and end, raised 0.1 on Z so the
        /// text sits above the drawn path. Each half-distance is subtracted when the end is larger
        /// than the start and added otherwise, so both directions land on the midpoint. Example:
        /// start (0,0,0), end (10,4,0) gives Dx=10, Ddx=-5, X=5; Dy=4, Ddy=-2, Y=2; Z=0+0.1.
        /// </summary>
        private Vector3 _GetVect(UsGcodeLine _Line)
        {
            double Dx = Math.Abs(_Line.AxisX - _Line.StartX);
            double Dy = Math.Abs(_Line.AxisY - _Line.StartY);
            double Dz = Math.Abs(_Line.AxisZ - _Line.StartZ);
            double Ddx = Dx / 2;
            double Ddy = Dy / 2;
            double Ddz = Dz / 2;
            // The sign flip points the half-distance from the end back toward the start; with
            // start 10 and end 0, Ddx stays +5 and X becomes 0+5=5.
            if (_Line.AxisX > _Line.StartX) Ddx = -Ddx;
            if (_Line.AxisY > _Line.StartY) Ddy = -Ddy;
            if (_Line.AxisZ > _Line.StartZ) Ddz = -Ddz;
            Vector3 Vect = new Vector3();
            Vect.X = (float)_Line.AxisX + (float)Ddx;
            Vect.Y = (float)_Line.AxisY + (float)Ddy;
            Vect.Z = (float)_Line.AxisZ + (float)Ddz;
            Vect.Z += 0.1f;
            return Vect;
        }

        /// <summary>
        /// Starts a fresh label collection and wrapper for a new scene; it must run before any
        /// Draw* call with AddLineNumber true, since _AddTextLineNumber uses _MyLinesNumber without
        /// a null check.
        /// </summary>
        internal void InitTextLinesNumber()
        {
            _MyLinesNumber = new BillboardText3D();
            _MyLinesNumberGeometry = new BillboardTextModel3D();
        }

        /// <summary>
        /// Attaches all labels gathered in this scene as one model; nothing is added when no label
        /// was queued or line numbers are switched off.
        /// </summary>
        internal void AddTextLinesNumber()
        {
            if (_MyLinesNumber == null) return;
            if (_MyLinesNumber.TextInfo.Count == 0 || !MySimulation3D.UsDraw.ShowLineNumber) return;
            _MyLinesNumberGeometry.Geometry = _MyLinesNumber;
            MySimulation3D.MyViewport3D.Items.Add(_MyLinesNumberGeometry);
        }

        /// <summary>
        /// Queues one line-number label for the given motion in _MyLinesNumber without touching the
        /// viewport; AddTextLinesNumber adds the whole set later.
        /// </summary>
        private void _AddTextLineNumber(UsGcodeLine _Line)
        {
            Vector3 Vect;
            if (_Line.Points != null)
            {
                // Polylines with more than three points use their middle stored point, for example
                // index 4 of 9 points, so the label sits on the actual curve; shorter or missing
                // point lists fall back to the straight midpoint.
                if (_Line.Points.Length > 3)
                {
                    int Ndata = (_Line.Points.Length / 2);
                    Vect = _Line.Points[Ndata];
                    Vect.Z += 0.1f;
                }
                else
                {
                    Vect = _GetVect(_Line);
                }
            }
            else
            {
                Vect = _GetVect(_Line);
            }
            TextInfo Ti = new TextInfo();
            // Shows NLine plus one, so NLine 0 is labelled "1", matching the numbering used by
            // ApplyShowlineInfo for the editor.
            Ti.Text = (_Line.NLine + 1).ToString();
            Ti.Origin = Vect;
            Ti.Scale = 0.5f;
            // Color4 takes channels from 0 to 1, so each byte channel is divided by 255; an alpha
            // of 128 becomes about 0.502 and an alpha of 0 gives a fully transparent color.
            float al = MySimulation3D.MyUsMaterialAndColors.DrawLineNumberTextColor.A;
            float al2 = al / 255;
            Ti.Foreground = new Color4(MySimulation3D.MyUsMaterialAndColors.DrawLineNumberTextColor.R / 255f, MySimulation3D.MyUsMaterialAndColors.DrawLineNumberTextColor.G / 255f, MySimulation3D.MyUsMaterialAndColors.DrawLineNumberTextColor.B / 255f, al2);
            al = MySimulation3D.MyUsMaterialAndColors.DrawLineNumberBackTextColor.A;
            al2 = al / 255;
            Ti.Background = new Color4(MySimulation3D.MyUsMaterialAndColors.DrawLineNumberBackTextColor.R / 255f, MySimulation3D.MyUsMaterialAndColors.DrawLineNumberBackTextColor.G / 255f, MySimulation3D.MyUsMaterialAndColors.DrawLineNumberBackTextColor.B / 255f, al2);
            _MyLinesNumber.TextInfo.Add(Ti);
        }

        /// <summary>
        /// Label variant that builds a separate billboard visual per line, named as grid text and
        /// colored with the grid text colors, and adds it straight to the viewport instead of
        /// queuing it in _MyLinesNumber.
        /// </summary>
        private void _AddTextLineNumber_old(UsGcodeLine _Line)
        {
            Vector3 Vect;
            if (_Line.Points != null)
            {
                if (_Line.Points.Length > 3)
                {
                    int Ndata = (_Line.Points.Length / 2);
                    Vect = _Line.Points[Ndata];
                    Vect.Z += 0.1f;
                }
                else
                {
                    Vect = _GetVect(_Line);
                }
            }
            else
            {
                Vect = _GetVect(_Line);
            }
            BillboardTextVisual3D Txl = new BillboardTextVisual3D();
            Txl.Text = (_Line.NLine + 1).ToString();
            Txl.Origin = Vect;
            Txl.Name = UsObjectNames.TxtGrid;
            Txl.Scale = 0.5f;
            float al = MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.A;
            float al2 = al / 255;
            Txl.Foreground = new Color4(MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.R, MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.G, (float)MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor.B, al2);
            al = MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.A;
            al2 = al / 255;
            Txl.Background = new Color4(MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.R, MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.G, (float)MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor.B, al2);
            MySimulation3D.MyViewport3D.Items.Add(Txl.GetText());
        }

        /// <summary>
        /// Adds an arc's precomputed polyline to Lines and records it for the real-time marker;
        /// G2G3.Points must be non-null here, as it is read without a check.
        /// </summary>
        internal void DrawArcG2G3(UsG2G3 G2G3, ref LineBuilder Lines, bool AddLineNumber)
        {
            // Limits and current axes are updated only for arcs that are not rotated, and before
            // the G2/G3 visibility filter, so hidden arcs still count toward the dimensions. Every
            // point except the last is passed to SetDimensions with type 2, for both G2 and G3.
            if (!G2G3.IsRotate)
            {
                MySimulation3D.UsDraw.CurrentAxesValues[0] = G2G3.AxisX;
                MySimulation3D.UsDraw.CurrentAxesValues[1] = G2G3.AxisY;
                MySimulation3D.UsDraw.CurrentAxesValues[2] = G2G3.AxisZ;
                MySimulation3D.UsDraw.CurrentAxesValues[3] = G2G3.AxisA;
                for (int I = 0; I < G2G3.Points.Length - 1; I++)
                    MySimulation3D.UsDraw.SetDimensions(G2G3.Points[I].X, G2G3.Points[I].Y, G2G3.Points[I].Z, G2G3.NLine, 2, false);
                // Runs after the limit update so the dimensions use the points as computed, before
                // RotateSegments works on the arc.
                G2G3.RotateSegments();
            }
            // Sense 2 and 3 select the G2 or G3 visibility flag; a hidden kind adds no marker,
            // segments or label.
            if (!MySimulation3D.UsDraw.ShowG2 && G2G3.Sense == 2) return;
            if (!MySimulation3D.UsDraw.ShowG3 && G2G3.Sense == 3) return;
            MySimulation3D.UsDraw.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(G2G3.NLine, G2G3.Points, G2G3.Points.Length));
            // N stored points give N-1 consecutive segments; an arc with a single point adds none.
            for (int I = 0; I < G2G3.Points.Length - 1; I++)
                Lines.AddLine(new Vector3((float)G2G3.Points[I].X, (float)G2G3.Points[I].Y, (float)G2G3.Points[I].Z), new Vector3((float)G2G3.Points[I + 1].X, (float)G2G3.Points[I + 1].Y, (float)G2G3.Points[I + 1].Z));
            if (AddLineNumber) _AddTextLineNumber(G2G3);
        }

        /// <summary>
        /// Adds a G1 move to Lines, either as one start-to-end segment or as its stored polyline,
        /// and records the same geometry for the real-time marker.
        /// </summary>
        internal void DrawLineG1(UsG1 G1, ref LineBuilder Lines, bool AddCannedCycle, bool AddLineNumber)
        {
            // Limits are updated before the ShowG1 check, so hidden G1 moves still affect the
            // dimensions and rotation segments.
            _SetDimension(G1, AddCannedCycle, 1);
            if (!MySimulation3D.UsDraw.ShowG1) return;
            Vector3[] Points = new Vector3[2];
            Points[0] = new Vector3((float)G1.StartX, (float)G1.StartY, (float)G1.StartZ);
            // Without stored points the marker gets a two-point array built from start and end;
            // with points it gets the full polyline and its length.
            if (G1.Points == null)
            {
                Points[1] = new Vector3((float)G1.AxisX, (float)G1.AxisY, (float)G1.AxisZ);
                MySimulation3D.UsDraw.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(G1.NLine, Points, 2));
                Lines.AddLine(Points[0], Points[1]);
            }
            else
            {
                MySimulation3D.UsDraw.MySimulation3D.MyRealTimeMarker.AddInList(new CsRealMarker(G1.NLine, G1.Points, G1.Points.Length)); 
                for (int I = 0; I < G1.Points.Length - 1; I++)
                {

                    Lines.AddLine(new Vector3((float)G1.Points[I].X, (float)G1.Points[I].Y, (float)G1.Points[I].Z), new Vector3((float)G1.Points[I + 1].X, (float)G1.Points[I + 1].Y, (float)G1.Points[I + 1].Z));
                }
            }
            // The canned-cycle marker is placed at the end point of the move and only when the
            // caller requests it.
            if (AddCannedCycle) MySimulation3D.UsDraw.AddCannedCycle(G1.AxisX, G1.AxisY, G1.AxisZ);
            if (AddLineNumber) _AddTextLineNumber(G1);
        }

        /// <summary>
        /// Shared limit update for G0 and G1: stores the end position as the current X, Y, Z and A
        /// values, reports X, Y, Z with the motion type (0 for G0, 1 for G1) and canned-cycle flag,
        /// then builds the rotation segments for the line. Rotated lines skip all of it.
        /// </summary>
        private void _SetDimension(UsGcodeLine _Line,bool AddCannedCycle ,int _Type)
        {
            if (!_Line.IsRotate)
            {
                MySimulation3D.UsDraw.CurrentAxesValues[0] = _Line.AxisX;
                MySimulation3D.UsDraw.CurrentAxesValues[1] = _Line.AxisY;
                MySimulation3D.UsDraw.CurrentAxesValues[2] = _Line.AxisZ;
                MySimulation3D.UsDraw.CurrentAxesValues[3] = _Line.AxisA;
                // The limits are fed from CurrentAxesValues just written above, so those four
                // assignments must come first.
                MySimulation3D.UsDraw.SetDimensions(MySimulation3D.UsDraw.CurrentAxesValues[0], MySimulation3D.UsDraw.CurrentAxesValues[1],
                    MySimulation3D.UsDraw.CurrentAxesValues[2], _Line.NLine, _Type, AddCannedCycle);
                MySimulation3D.UsDraw.MySimulation3D.MyRotateSimulation.CreateRotationSegments(_Line.RotatePoints, _Line);
            }
        }

        /// <summary>
        /// Same flow as DrawLineG1 but under ShowG0 and with type 0; unlike DrawLineG1 it records
        /// nothing for the real-time marker.
        /// </summary>
        internal void DrawLineG0(UsG0 G0, ref LineBuilder Lines, bool AddCannedCycle, bool AddLineNumber)
        {
            _SetDimension(G0, AddCannedCycle, 0);
            if (!MySimulation3D.UsDraw.ShowG0) return;
            if (G0.Points == null)
            {
                Lines.AddLine(new Vector3((float)G0.StartX, (float)G0.StartY, (float)G0.StartZ), new Vector3((float)G0.AxisX, (float)G0.AxisY, (float)G0.AxisZ));
            }
            else
            {
                for (int I = 0; I < G0.Points.Length - 1; I++)
                {
                    
                    Lines.AddLine(new Vector3((float)G0.Points[I].X, (float)G0.Points[I].Y, (float)G0.Points[I].Z), new Vector3((float)G0.Points[I + 1].X, (float)G0.Points[I + 1].Y, (float)G0.Points[I + 1].Z));
                }
            }
            if (AddCannedCycle) MySimulation3D.UsDraw.AddCannedCycle(G0.AxisX, G0.AxisY, G0.AxisZ);
            if (AddLineNumber) _AddTextLineNumber(G0);
        }

        /// <summary>
        /// Copies the first three mechanical offset values into HeadOffsetRun as X, Y and Z. Any
        /// exception is swallowed, so a shorter array leaves the values already assigned in place
        /// and the rest unchanged.
        /// </summary>
        internal void GetMechOffs(AxesValueArg e)
        {
            try
            {
                double[] Axes = e.GetXYZMechanicalOffset();
                MySimulation3D.HeadOffsetRun.X = Axes[0];
                MySimulation3D.HeadOffsetRun.Y = Axes[1];
                MySimulation3D.HeadOffsetRun.Z = Axes[2];
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles a pick at a screen point: only the first hit is examined, and it must be a mesh
        /// whose Tag is exactly a UsObjDefClass. The wrapped visual's exact type then chooses what
        /// is shown; subclasses of the listed types match no branch.
        /// </summary>
        internal void ShowOriginMarker(Point _Position)
        {
            IList<HitTestResult> result = MySimulation3D.MyViewport3D.FindHits(_Position);
            if (result.Count > 0)
            {
                // An invalid first hit stops the lookup even if later hits are valid.
                if ((result[0].IsValid) == false) return;
                Type DType = result[0].ModelHit.GetType();
                if (DType == typeof(MeshGeometryModel3D))
                {
                    MeshGeometryModel3D Mg = result[0].ModelHit as MeshGeometryModel3D;
                    if (Mg.Tag == null) return;
                    UsObjDefClass UsObj = null;
                    if (Mg.Tag.GetType() == typeof(UsObjDefClass)) UsObj = Mg.Tag as UsObjDefClass;
                    if (UsObj == null) return;
                    if (UsObj.ObjClass.GetType() == typeof(SphereVisual3D))
                    {
                        SphereVisual3D Sv = UsObj.ObjClass as SphereVisual3D;
                        // Marker names carry '_'-separated parts, for example "A_B_C" yields three
                        // parts, and GetDataMarker receives the whole array; its exceptions are
                        // swallowed so a malformed name just shows nothing.
                        string[] Names = Sv.Name.Split('_');
                        if (Names == null) return;
                        try
                        {
                            MySimulation3D.MyHighLights.GetDataMarker(Names);
                        }
                        catch { }
                        return;
                    }
                    if (UsObj.ObjClass.GetType() == typeof(BoxVisual3D))
                    {
                        BoxVisual3D Bv = UsObj.ObjClass as BoxVisual3D;
                        string[] Names = Bv.Name.Split('_');
                        // Only the canned-cycle marker box responds; it shows its center X and Y
                        // as text through SetString with 10000 as the second argument.
                        if (Bv.Name != UsObjectNames.CannedMarker) return;
                        try
                        {
                            string Scannel = "X:" + Bv.Center.X.ToString();
                            Scannel = Scannel + " Y:" + Bv.Center.Y.ToString();
                            MySimulation3D.MyHighLights.SetString(Scannel, 10000);
                        }
                        catch { }
                        return;
                    }
                    if (UsObj.ObjClass.GetType() == typeof(CubeVisual3D))
                    {
                        CubeVisual3D Cv = UsObj.ObjClass as CubeVisual3D;
                        string[] Names = Cv.Name.Split('_');
                        if (Names == null) return;
                        try
                        {
                            MySimulation3D.MyHighLights.GetDataMarker(Names);
                        }
                        catch { }
                        return;
                    }
                    if (UsObj.ObjClass.GetType() == typeof(RectangleVisual3D))
                    {
                        RectangleVisual3D Rc = UsObj.ObjClass as RectangleVisual3D;
                        string[] Names = Rc.Name.Split('_');
                        try
                        {
                            MySimulation3D.MyHighLights.GetDataMarker(Names);
                        }
                        catch { }
                        return;
                    }

                    if (UsObj.ObjClass.GetType() == typeof(PipeVisual3D))
                    {
                        PipeVisual3D Pv = UsObj.ObjClass as PipeVisual3D;
                        // Only the zero-origins pipe responds, passing a one-element array holding
                        // that name; this call has no try, so its exceptions reach the caller.
                        if (Pv.Name != UsObjectNames.ZeroOrigins) return;
                        string[] Names = { UsObjectNames.ZeroOrigins };
                        MySimulation3D.MyHighLights.GetDataMarker(Names);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Places a plug-in element in column 0 at row Position of ToolGrid and returns false once
        /// six elements are in, leaving the grid unchanged.
        /// </summary>
        internal bool SimulationAddInToolBar(Grid ToolGrid, UIElement Element, int Position)
        {
            if (_ToolBarPos == 6) return false;
            Element = MySimulation3D.MyIsoUs.UsUtility.SetElementParameters(Element, 2, Position);

            // The first accepted element opens column 1 of MyGrid1 to a 0.1 star width so the
            // toolbar has room; later additions leave it as set.
            if (_ToolBarPos == 0)
                MySimulation3D.MyGrid1.ColumnDefinitions[1].Width = new GridLength(0.1, GridUnitType.Star);

            Grid.SetColumn(Element, 0);
            Grid.SetRow(Element, Position);
            ToolGrid.Children.Add(Element);
            // The counter grows only after a successful add, so a refused call does not count.
            _ToolBarPos++;
            ToolGrid.UpdateLayout();

            return true;
        }

        /// <summary>
        /// Rebuilds the layer checkbox backgrounds, one solid brush per layer in LayerParameters
        /// order, and replaces the whole brush array on the command object.
        /// </summary>
        internal void UpdateColor()
        {
            Brush[] Btns = new Brush[MySimulation3D.LayerParameters.Length];
            for (int I = 0; I < MySimulation3D.LayerParameters.Length; I++)
            {
                Btns[I] = new SolidColorBrush(MySimulation3D.LayerParameters[I].LayerColor);
            }
            MySimulation3D.MyCmdObj.CkBackground = Btns;
        }

        /// <summary>
        /// Reads a color stored as "R,G,B" or "R,G,B,A" in bytes 0 to 255. With Env null, DefColor
        /// is parsed directly; otherwise the stored value for Env in the current CNC index is used,
        /// with DefColor as default.
        /// </summary>
        internal Color GetColor(string Env, string DefColor)
        {
            byte R;
            byte G;
            byte B;
            byte A;
            string PrgCol;
            if (Env != null)
                PrgCol = UsStyles.Instance.MyUsEnvironment.GetValue(Env, DefColor, MySimulation3D.MyIsoUs.GetIndexCnC);
            else
                PrgCol = DefColor;
            string[] S = PrgCol.Split(',');
            // Alpha defaults to opaque; only a four-part string sets it, so "255,0,0" is opaque
            // red and "255,255,255,0" is transparent white. A five-part string keeps alpha 255.
            A = 255;
            try {
                R = byte.Parse(S[0]);
                G = byte.Parse(S[1]);
                B = byte.Parse(S[2]);
                if (S.Length == 4) A = byte.Parse(S[3]);
                return Color.FromArgb(A, R, G, B);
            } catch {
                return Colors.Gray;
            }
        }

        /// <summary>
        /// Writes each layer color back under its "DrawColorT" plus index key, then refreshes the
        /// checkbox brushes so the UI matches the stored values.
        /// </summary>
        internal void SaveTnColor()
        {
            for (int I = 0; I < MySimulation3D.LayerParameters.Length; I++)
                ConvertToRgb("DrawColorT" + I.ToString(), MySimulation3D.LayerParameters[I].LayerColor);
            UpdateColor();
        }

        /// <summary>
        /// Stores the color as "R,G,B,A", the same layout GetColor reads, so a saved color reads
        /// back unchanged.
        /// </summary>
        internal void ConvertToRgb(string _Env, Color Color)
        {

            string SRed = Color.R.ToString() + "," + Color.G.ToString() + "," + Color.B.ToString() + "," + Color.A.ToString();
            UsStyles.Instance.MyUsEnvironment.SetValue(_Env, SRed, MySimulation3D.MyIsoUs.GetIndexCnC);
        }

        /// <summary>
        /// Loads all draw colors, the 16 layer colors and the named materials from the environment
        /// store of the current CNC index, falling back to the defaults given here.
        /// </summary>
        internal void GetEnvironement()
        {
            // The default "0,1,2" is a marker value: SetStyle replaces a canvas color with exactly
            // R=0, G=1, B=2 by the active style's canvas color.
            MySimulation3D.MyUsMaterialAndColors.CanvasBackGroundColor = GetColor("CanvasBackGroundColor", "0,1,2");
            MySimulation3D.MyUsMaterialAndColors.DrawG0Color = GetColor("DrawG0Color", "190,190,190,255");
            MySimulation3D.MyUsMaterialAndColors.DrawG1Color = GetColor("DrawG1Color", "255,0,0,255");
            MySimulation3D.MyUsMaterialAndColors.DrawG2Color = GetColor("DrawG2Color", "0,0,255,255");
            MySimulation3D.MyUsMaterialAndColors.DrawG3Color = GetColor("DrawG3Color", "255,255,0,255");
            MySimulation3D.MyUsMaterialAndColors.DrawGridColor = GetColor("DrawGridColor", "128,128,128,255");
            MySimulation3D.MyUsMaterialAndColors.DrawGridTextColor = GetColor("DrawGridTextColor", "128,128,128,255");
            MySimulation3D.MyUsMaterialAndColors.DrawLineNumberTextColor = GetColor("DrawLineNumberTextColor", "128,128,128,255");
            MySimulation3D.MyUsMaterialAndColors.DrawLineNumberBackTextColor = GetColor("DrawLineNumberBackTextColor", "255,255,255,0");
            MySimulation3D.MyUsMaterialAndColors.DrawGridBackTextColor = GetColor("DrawGridBackTextColor", "255,255,255,0");
            MySimulation3D.MyUsMaterialAndColors.DrawInfoLineTextColor = GetColor("DrawInfoLineTextColor", "255,0,0,255");
            MySimulation3D.MyUsMaterialAndColors.DrawInfoLineBackTextColor = GetColor("DrawInfoLineBackTextColor", "255,255,255,255");
            MySimulation3D.MyUsMaterialAndColors.DrawMeasureLineColor = GetColor("DrawMeasureLineColor", "255,255,255,255");
            MySimulation3D.MyUsMaterialAndColors.DrawStartPointLineColor = GetColor("DrawStartPointLineColor", "0,255,0,255");
            MySimulation3D.MyUsMaterialAndColors.DrawOffsetColor = GetColor("DrawOffsetColor", "0,255,0,255");
            MySimulation3D.MyUsMaterialAndColors.MeshMaterial = UsStyles.Instance.MyUsEnvironment.GetValue("MeshMaterial", "Green", MySimulation3D.MyIsoUs.GetIndexCnC);
            
            // Sixteen layers are rebuilt on each call, replacing any earlier LayerParameters and
            // their visibility flags.
            MySimulation3D.LayerParameters = new LayerTcs[16];
            MySimulation3D.DefColorT = new string[16];
            
            // Every slot gets a grey default first; all sixteen are then set one by one.
            for (int I = 0; I < 16; I++) MySimulation3D.DefColorT[I] = "190,190,190,255";
            MySimulation3D.DefColorT[0] = "0,0,0,255";
            MySimulation3D.DefColorT[1] = "192,192,192,255";
            MySimulation3D.DefColorT[2] = "128,128,128,255";
            MySimulation3D.DefColorT[3] = "255,255,255,255";
            MySimulation3D.DefColorT[4] = "128,0,0,255";
            MySimulation3D.DefColorT[5] = "255,0,0,255";
            MySimulation3D.DefColorT[6] = "128,0,128,255";
            MySimulation3D.DefColorT[7] = "255,0,255,255";
            MySimulation3D.DefColorT[8] = "0,128,0,255";
            MySimulation3D.DefColorT[9] = "0,255,0,255";
            MySimulation3D.DefColorT[10] = "128,128,0,255";
            MySimulation3D.DefColorT[11] = "255,255,0,255";
            MySimulation3D.DefColorT[12] = "0,0,128,255";
            MySimulation3D.DefColorT[13] = "0,0,255,255";
            MySimulation3D.DefColorT[14] = "0,128,128,255";
            MySimulation3D.DefColorT[15] = "0,255,255,255";
            
            // Each layer starts visible, with its stored color or the palette default for its
            // index.
            for (int I = 0; I < MySimulation3D.LayerParameters.Length; I++)
                MySimulation3D.LayerParameters[I] = new LayerTcs(GetColor("DrawColorT" + I.ToString(), MySimulation3D.DefColorT[I]), true);
            // Writing the colors back at once stores the defaults for any layer key that was
            // missing.
            SaveTnColor();

            string Col;
            // Materials are stored by name, such as "Red" or "Green", and turned into material
            // objects by GetMaterial.
            Col = UsStyles.Instance.MyUsEnvironment.GetValue("PreviewPlanColor", "Red", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.DrawPlaneMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("MarkerAbsoluteOriginsMaterial", "Green", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.MarkerAbsoluteOriginsMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("MarkerWorkOriginsMaterial", "Blue", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.MarkerWorkOriginsMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("BallMeasureMaterial", "Blue", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.BallMeasureMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("ArrowDirectionMaterial", "Blue", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.ArrowDirectionMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("MarkerWorkOffsetMaterial", "Yellow", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.MarkerWorkOffsetMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("BoxMaterial", "Yellow", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.BoxMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("MarkerFileOriginsMaterial", "White", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.MarkerFileOriginsMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("MarkerHeadsOriginsMaterial", "Red", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.MarkerHeadsOriginsMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("MarkerShowLineMaterial", "Blue", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.MarkerShowLineMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("EdgeMaterial", "Blue", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.EdgeMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

            Col = UsStyles.Instance.MyUsEnvironment.GetValue("RotatePipeMaterial", "Yellow", MySimulation3D.MyIsoUs.GetIndexCnC);
            MySimulation3D.MyUsMaterialAndColors.RotatePipeMaterial = MySimulation3D.MyUsMaterialAndColors.GetMaterial(Col);

        }

        /// <summary>
        /// Gathers the parameters set for G103 and hands them to the cursor. Entries of ParzVar
        /// equal to Double.MinValue count as unset and are skipped; the rest, among the first Nassi
        /// entries, are packed in order into Vars.
        /// </summary>
        internal void PreviewG103()
        {
            int NVar = 0;
            double[] Vars;
            for (int I = 0; I < MySimulation3D.MyIsoUs.MyMaster.GetLoadConfig.Nassi; I++)
            {
                if (MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.ParzVar[I] != Double.MinValue) NVar++;
            }
            // With no set parameter the cursor is not called, and Vars is never allocated.
            if (NVar == 0) return;
            Vars = new double[NVar];
            Vars[0] = 45;
            NVar = 0;
            for (int I = 0; I < MySimulation3D.MyIsoUs.MyMaster.GetLoadConfig.Nassi; I++)
            {
                if (MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.ParzVar[I] != Double.MinValue) Vars[NVar++] = MySimulation3D.MyIsoUs.MyMaster.GetLink.MyCpu.ParzVar[I];
            }
            // A negative first parameter is raised to 0 before it reaches the cursor.
            if (Vars[0] < 0) Vars[0] = 0;
            MySimulation3D.MyCursor.G103GetPar(Vars);
        }

        /// <summary>
        /// Spaces the checkboxes 40 units apart from a left of 2 with a bottom of 2.4, so index 0
        /// gets left 2, index 1 left 42 and index 3 left 122; CkMargin must already be allocated.
        /// </summary>
        internal void SetDefaultMargin()
        {
            double Sx = 2;
            for (int I = 0; I < CkMargin.Length; I++)
            {
                CkMargin[I] = new Thickness(Sx, 0, 0, 2.4);
                Sx += 40;
            }
            _CkMarginUpdate();
        }

        /// <summary>
        /// Publishes the margins to the command object; SetDefaultMargin and SetCkMargin call this
        /// after each change.
        /// </summary>
        private void _CkMarginUpdate()
        {
            MySimulation3D.MyCmdObj.CkLeftMargin = CkMargin;
        }

        /// <summary>
        /// Replaces one checkbox margin and publishes the whole array; Index must lie inside
        /// CkMargin.
        /// </summary>
        internal void SetCkMargin(int Index, double Left, double Top, double Right, double Bottom)
        {
            CkMargin[Index] = new Thickness(Left, Top, Right, Bottom);
            _CkMarginUpdate();
        }

        /// <summary>
        /// Hides every layer checkbox and publishes the change right away.
        /// </summary>
        internal void HideAllCk()
        {
            for (int I = 0; I < CkVis.Length; I++)
            {
                CkVis[I] = Visibility.Hidden;
            }
            CkVisibilityUpdate();
        }

        /// <summary>
        /// Publishes CkVis; SetCkVisibility does not call this, so several visibility changes can
        /// be made first and published once.
        /// </summary>
        internal void CkVisibilityUpdate()
        {
            MySimulation3D.MyCmdObj.CkVisibility = CkVis;
        }

        /// <summary>
        /// Updates the checked flag and the matching layer's visibility, but does not publish;
        /// CkIsCheckedUpdate must follow for the UI to reflect it. Index must be valid for both
        /// CkIsChecked and LayerParameters.
        /// </summary>
        internal void SetCkCheked(bool Check, int Index)
        {
            CkIsChecked[Index] = Check;
            MySimulation3D.LayerParameters[Index].Visible = Check;
        }

        internal void CkIsCheckedUpdate()
        {
            MySimulation3D.MyCmdObj.CkIsChecked = CkIsChecked;
        }

        /// <summary>
        /// Changes one slot only; call CkVisibilityUpdate afterwards to show it.
        /// </summary>
        internal void SetCkVisibility(Visibility Vis, int Index)
        {
            CkVis[Index] = Vis;
        }

        /// <summary>
        /// Rounds with Math.Round's default midpoint-to-even rule, so 0.125 at two decimals becomes
        /// 0.12, then formats with the interpreter's number provider.
        /// </summary>
        internal string MyRound(double Value, int Ndecimal)
        {
            return Math.Round(Value, Ndecimal).ToString(MySimulation3D.MyIsoUs.NewProvider);
        }

        /// <summary>
        /// Shows line info only when no element is shown yet; if the lookup then selects one, the
        /// left and right step buttons become visible.
        /// </summary>
        internal void ShowLineInfoCursor(Vector3 Pd)
        {
            if (MySimulation3D.MyMarker.CheckShowedElement()) return;
            ShowLineInfo(Pd);

            if (MySimulation3D.MyMarker.CheckShowedElement())
            {
                MySimulation3D.BtnCursorDx.Visibility = Visibility.Visible;
                MySimulation3D.BtnCursorSx.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Acts only on G0, G1 and G2G3 entries of the drawn list, matched by exact type; any other
        /// element type is ignored. It scrolls the editor to the one-based line, raises the
        /// marker-line event and asks the highlighter for the matching detail.
        /// </summary>
        internal void ApplyShowlineInfo(int Element, Vector3 Pd)
        {
            Type Dt = (MySimulation3D.UsDraw.MyList[Element]).GetType();
            if (Dt == typeof(UsG0) || Dt == typeof(UsG1) || Dt == typeof(UsG2G3))
            {
                UsGcodeLine Ugl = MySimulation3D.UsDraw.MyList[Element] as UsGcodeLine;
                MySimulation3D.MyGcodeEditor.ShowGcodeLine(Ugl.NLine + 1, "");
                RaiseEventLineMarker(Ugl.NLine);
                // The casts through object reach the concrete motion types checked just above; G1
                // and G2G3 also receive the element index.
                if (Dt == typeof(UsG0)) MySimulation3D.MyHighLights.GetG0((UsG0)(object)Ugl, Pd);
                if (Dt == typeof(UsG1)) MySimulation3D.MyHighLights.GetG1((UsG1)(object)Ugl, Element, Pd);
                if (Dt == typeof(UsG2G3)) MySimulation3D.MyHighLights.GetG2G3((UsG2G3)(object)Ugl, Element, Pd);
            }
        }

        /// <summary>
        /// Reports a line change in one-based form, so NLine 0 is sent as 1.
        /// </summary>
        internal void RaiseEventLineMarker(int _Nline)
        {
            MySimulation3D.MyIsoUs.GoRequestMarkerLineChanged(_Nline + 1);
        }

        /// <summary>
        /// Finds the drawn element nearest the 3D point and shows its info; -1 means nothing was
        /// found and is still stored in ElementSelected.
        /// </summary>
        internal void ShowLineInfo(Vector3 Pd)
        {
            MySimulation3D.ElementSelected = MySimulation3D.MyGetElement.GetElement(Pd.X, Pd.Y, Pd.Z);
            if (MySimulation3D.ElementSelected == -1) return;
            ApplyShowlineInfo(MySimulation3D.ElementSelected, Pd);
        }

        /// <summary>
        /// Restores the limit labels to their localized captions.
        /// </summary>
        internal void ResetLabelLimits()
        {
            MySimulation3D.LblXmax.Content = StyleProp.Locale.Instance["@_XMAX"];
            MySimulation3D.LblXmin.Content = StyleProp.Locale.Instance["@_XMIN"];
            MySimulation3D.LblYmax.Content = StyleProp.Locale.Instance["@_YMAX"];
            MySimulation3D.LblYmin.Content = StyleProp.Locale.Instance["@_YMIN"];
            MySimulation3D.LblZmax.Content = StyleProp.Locale.Instance["@_ZMAX"];
            MySimulation3D.LblZmin.Content = StyleProp.Locale.Instance["@_ZMIN"];
        }

        /// <summary>
        /// Divides the incoming value by 1000 before handing it to the drawer, so 6000 arrives as
        /// 6.
        /// </summary>
        internal void SetToolDiameter(double Value)
        {
            Value = Value / 1000;
            MySimulation3D.UsDraw.ToolDiameter(Value);
        }

        /// <summary>
        /// One-time setup whose order matters: _SetDelegate must create UsDraw before the work
        /// plane and preview settings are written to it, and MyRealTimeMarker must exist before any
        /// Draw* call records markers.
        /// </summary>
        internal void InitIsoUs()
        {
            _SetDelegate();
            // Each segment point keeps one slot per configured axis.
            MySimulation3D.SegmentPointG0G1.AxisPoints = new int[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            MySimulation3D.SegmentPointG2G3.AxisPoints = new int[MySimulation3D.MyIsoUs.UsConfig.NumberOfAxes];
            MySimulation3D.UsDraw.WorkPlaneX = 0;
            MySimulation3D.UsDraw.WorkPlaneY = 1;
            // These four values are parsed without a fallback, so a malformed stored value throws
            // out of InitIsoUs.
            MySimulation3D.UsDraw.MaxSegmentsPreview = int.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("MaxSegmentsPreview", "100000", MySimulation3D.MyIsoUs.GetIndexCnC));
            MySimulation3D.ButtonZoomVisibility = bool.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("ButtonZoomVisibility", "true", MySimulation3D.MyIsoUs.GetIndexCnC));
            MySimulation3D.AllowsExtendVisibility = bool.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("AllowsButtonExtendVisibility", "true", MySimulation3D.MyIsoUs.GetIndexCnC));
            MySimulation3D.ButtonExtendVisibility = bool.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("ButtonExtendVisibility", "true", MySimulation3D.MyIsoUs.GetIndexCnC));
            // Unknown cursor type names fall back to RealTool.
            try
            {
                MySimulation3D.UsCursorType = (Simulation3D.UsCursorTypeDef)Enum.Parse(typeof(Simulation3D.UsCursorTypeDef), UsStyles.Instance.MyUsEnvironment.GetValue("UsCursorType", "RealTool", MySimulation3D.MyIsoUs.GetIndexCnC));
            }
            catch
            {
                MySimulation3D.UsCursorType = Simulation3D.UsCursorTypeDef.RealTool;
            }
            // Arc and lathe resolutions fall back to 8 and 0.05 on any parse failure; the lathe
            // value is parsed with the current culture.
            try
            {
                MySimulation3D.ArcResolution = Int32.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("UsArcResolution", "8", MySimulation3D.MyIsoUs.GetIndexCnC));
            }
            catch
            {
                MySimulation3D.ArcResolution = 8; 
            }

            try
            {
                MySimulation3D.LatheResolution = Double.Parse(UsStyles.Instance.MyUsEnvironment.GetValue("UsLatheResolution", "0.05", MySimulation3D.MyIsoUs.GetIndexCnC));
            }
            catch
            {
                MySimulation3D.LatheResolution = 0.05; 
            }
            
            
            MySimulation3D.MyUsCamera.SetViewPort3D();
            // Demand-value changes from the interpreter start reaching the host's handler from
            // here on.
            MySimulation3D.MyIsoUs.AxesDemandValueChanged += new EventHandler<UsWork.AxesValueArg>(MySimulation3D.MyIsoUs_AxesDemandValueChanged);
            MySimulation3D.MyRealTimeMarker = new UsRealTimeMarker(MySimulation3D);
            MySimulation3D.MyCursor.AddInViewPort();
            // Colors and materials load before the style is applied, because SetStyle checks the
            // loaded canvas color for its marker value.
            GetEnvironement();
            _InitStyle();
        }

        /// <summary>
        /// Creates the marker, drawer, element finder and highlighter, then wires the interpreter
        /// callbacks. The callbacks bind methods of this UsDraw instance, so a UsDraw created later
        /// would not receive them unless they were wired again.
        /// </summary>
        private void _SetDelegate()
        {
            MySimulation3D.MyMarker = new UsSimulation.UsMarker(MySimulation3D);
            MySimulation3D.UsDraw = new DrawCs(MySimulation3D);
            MySimulation3D.UsDraw.GetEnvironement();
            MySimulation3D.MyGetElement = new UsGetElement(MySimulation3D);
            MySimulation3D.MyHighLights = new UsHighLights(MySimulation3D, MySimulation3D.LblInfo);
            _SetGalmeNexDelegate();
        }

        /// <summary>
        /// Routes each simulation event of the interpreter to the drawer: motion commands to
        /// MoveTo, LineTo and ArcTo, start and end of the run to BeginScene and ShowList, and
        /// offsets, origins, head and work plane to their setters. Tool diameter goes through
        /// SetToolDiameter for its scaling.
        /// </summary>
        private void _SetGalmeNexDelegate()
        {
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationSetToolDiameter = SetToolDiameter;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationSetWorkPlane = MySimulation3D.UsDraw.WorkPlaneSet;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationSetZaxis = MySimulation3D.UsDraw.SetAxisZ;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationUpdateParameters = MySimulation3D.UsDraw.UpdateLimits;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationStartSimulation = MySimulation3D.UsDraw.BeginScene;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationEndSimulation = MySimulation3D.UsDraw.ShowList;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationSetHead = MySimulation3D.UsDraw.SelectHead;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.IsoG43 = MySimulation3D.UsDraw.IsoG43;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.IsoG45 = MySimulation3D.UsDraw.IsoG45;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationMoveG0 = MySimulation3D.UsDraw.MoveTo;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationMoveG1 = MySimulation3D.UsDraw.LineTo;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationMoveG2G3 = MySimulation3D.UsDraw.ArcTo;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationAddToolOffsetError = MySimulation3D.UsDraw.AddOffsetError;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationShowDrawToolOffset = MySimulation3D.UsDraw.DrawToolOffset;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationSetOffset = MySimulation3D.UsDraw.SetOffset;
            MySimulation3D.MyIsoUs.MyMaster.MyUsSimulation.SimulationSetOrigin = MySimulation3D.UsDraw.SetOrigin;

        }

        /// <summary>
        /// Applies the saved style, read from store index 0 rather than the CNC index, with
        /// "UsGreen.xaml" as default; nothing runs in the designer.
        /// </summary>
        private void _InitStyle()
        {
            if (DesignerProperties.GetIsInDesignMode(MySimulation3D)) return;
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }

        internal void SetToolTip()
        {
            MySimulation3D.CheckPan.ToolTip = StyleProp.Locale.Instance["@_PAN AREA"];
            MySimulation3D.CheckRotate.ToolTip = StyleProp.Locale.Instance["@_ROTATE AREA"];
            MySimulation3D.CheckShowOrigins.ToolTip = StyleProp.Locale.Instance["@_SHOW ORIGINS INFO"];
            MySimulation3D.CheckShowLine.ToolTip = StyleProp.Locale.Instance["@_SHOW LINES INFO"];
            MySimulation3D.BtnZoomToFit.ToolTip = StyleProp.Locale.Instance["@_DEFAULT ZOOM"];
            MySimulation3D.BtnConfig.ToolTip = StyleProp.Locale.Instance["@_PREVIEW CONFIG"];
            MySimulation3D.BtnZoomIn.ToolTip = StyleProp.Locale.Instance["@_ZOOM IN"];
            MySimulation3D.BtnZoomOut.ToolTip = StyleProp.Locale.Instance["@_ZOOM OUT"];
            MySimulation3D.BtnZoomSimulation.ToolTip = StyleProp.Locale.Instance["@_EXPAND SIMULATION WINDOW"];
            MySimulation3D.BtnCursorSx.ToolTip = StyleProp.Locale.Instance["@_SHOW MOVE LEFT"];
            MySimulation3D.BtnCursorDx.ToolTip = StyleProp.Locale.Instance["@_SHOW MOVE RIGHT"];
            MySimulation3D.CheckShowLineCursor.ToolTip = StyleProp.Locale.Instance["@_SHOW LINES CURSOR"];
            MySimulation3D.CheckMeasures.ToolTip = StyleProp.Locale.Instance["@_MEASURES"];
            MySimulation3D.BtnPipe.ToolTip = StyleProp.Locale.Instance["@_SHOW PIPE ON OFF"];
            MySimulation3D.BtnLockUnLock.ToolTip = StyleProp.Locale.Instance["@_LOCK UNLOCK"];
            MySimulation3D.BtnG0OnOff.ToolTip = StyleProp.Locale.Instance["@_G0 ONOFF"];
            MySimulation3D.BtnG1OnOff.ToolTip = StyleProp.Locale.Instance["@_G1 ONOFF"];
            MySimulation3D.BtnG2OnOff.ToolTip = StyleProp.Locale.Instance["@_G2 ONOFF"];
            MySimulation3D.BtnG3OnOff.ToolTip = StyleProp.Locale.Instance["@_G3 ONOFF"];
        }

        /// <summary>
        /// Keeps the lock state in the button's Tag and shows the matching image brush; if the lock
        /// image failed to load in SetStyle, the lock brush has no image.
        /// </summary>
        internal void LockUnLock(bool Value)
        {
            MySimulation3D.BtnLockUnLock.Tag = Value;
            if (Value)
                MySimulation3D.BtnLockUnLock.Background = _BtnLock;
            else
                MySimulation3D.BtnLockUnLock.Background = _BtnUnLock;
        }

        /// <summary>
        /// Saves the style name, then pulls each resource by key from that style's dictionary in
        /// MyPanelStyle and applies it. A missing style or key, or a resource of the wrong type,
        /// throws here, after the name has already been saved.
        /// </summary>
        internal void SetStyle(String _NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(MySimulation3D)) return;
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", _NameStyle, 0);

            if (MySimulation3D.MySettings != null) MySimulation3D.MySettings.SetStyle();
            object ancien = MySimulation3D.MyPanelStyle[_NameStyle]["MainGridStyle"];
            MySimulation3D.MyCmdObj.UsGridStyle = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["TextBoxStyle"];
            MySimulation3D.MyCmdObj.UsTextBox = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["LabelCommandsStyle"];
            MySimulation3D.MyCmdObj.UsLabelCommandsStyle = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["UsPreviewCheckBox"];
            MySimulation3D.MyCmdObj.UsPreviewCheckBox = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["LabelFlashStyle"];
            MySimulation3D.MyCmdObj.UsLabelFlashStyle = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["PlugInButton"];
            MySimulation3D.MyCmdObj.UsPlugInButtonStyle = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["LabelFlash"];
            MySimulation3D.LblXminAnimation = (Storyboard)ancien;
            // The LblXmin storyboard is the template; each other limit label below gets its own
            // clone retargeted to itself, so the six animations can run independently.
            Storyboard.SetTarget(MySimulation3D.LblXminAnimation, MySimulation3D.LblXmin);

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["LedOn"];
            Label Lon = (Label)ancien;
            // Image names come from the Content of labels in the style and are resolved under
            // UsStyles\Images in the current working directory.
            String ImagePath = (Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString();
            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["LedOff"];
            Lon = (Label)ancien;
            String ImagePath1 = (Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString();
            LedOn = new Image();
            LedOff = new Image();
            try
            {
                LedOn.Source = new BitmapImage(new Uri(ImagePath, UriKind.Absolute));
                LedOff.Source = new BitmapImage(new Uri(ImagePath1, UriKind.Absolute));
            }
            catch (Exception Ex)
            {
                // A failed LED image load is rethrown with its message prefixed, which stops the
                // rest of SetStyle.
                throw new Exception("Led Image Load Error: " + Ex.Message);
            }

            MySimulation3D.LblXmaxAnimation = MySimulation3D.LblXminAnimation.Clone();
            Storyboard.SetTarget(MySimulation3D.LblXmaxAnimation, MySimulation3D.LblXmax);
            MySimulation3D.LblYminAnimation = MySimulation3D.LblXminAnimation.Clone();
            Storyboard.SetTarget(MySimulation3D.LblYminAnimation, MySimulation3D.LblYmin);
            MySimulation3D.LblYmaxAnimation = MySimulation3D.LblXminAnimation.Clone();
            Storyboard.SetTarget(MySimulation3D.LblYmaxAnimation, MySimulation3D.LblYmax);
            MySimulation3D.LblZminAnimation = MySimulation3D.LblXminAnimation.Clone();
            Storyboard.SetTarget(MySimulation3D.LblZminAnimation, MySimulation3D.LblZmin);
            MySimulation3D.LblZmaxAnimation = MySimulation3D.LblXminAnimation.Clone();
            Storyboard.SetTarget(MySimulation3D.LblZmaxAnimation, MySimulation3D.LblZmax);

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["StretchyExpanderTemp"];
            MySimulation3D.MyExp.Template = (ControlTemplate)ancien;
            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["PreviewCanvasBackGroundColor"];
            Lon = (Label)ancien;
            MySimulation3D.MyUsMaterialAndColors.CanvasDefaultColor = Lon.Background;
            // Applies the style's canvas color only when the stored color is the 0,1,2 marker set
            // up in GetEnvironement; any other stored color is kept.
            if (MySimulation3D.MyUsMaterialAndColors.CanvasBackGroundColor.R == 0 &&
                MySimulation3D.MyUsMaterialAndColors.CanvasBackGroundColor.G == 1 &&
                MySimulation3D.MyUsMaterialAndColors.CanvasBackGroundColor.B == 2)
                MySimulation3D.MyUsMaterialAndColors.CanvasBackGroundColor = ((SolidColorBrush)Lon.Background).Color;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonCommandsStyle"];
            MySimulation3D.MyCmdObj.UsButtonCommandsStyle = (Style)ancien;

            ancien = MySimulation3D.MyPanelStyle[_NameStyle]["UsContextMenuStyle"];
            MySimulation3D.MyCmdObj.UsContextMenuStyle = (Style)ancien;

            // Any failure loading a toolbar image is rethrown with a prefix, stopping the rest of
            // the style update; the unlock, measures and lock images have their own softer
            // fallback below.
            try
            {
                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonZoomSim"];
                Lon = (Label)ancien;
                _BtnZoomSimulation.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + @Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnZoomSimulation.Background = _BtnZoomSimulation;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonZoomIn"];
                Lon = (Label) ancien;
                _BtnZoomIn.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnZoomIn.Background = _BtnZoomIn;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonPreviewConfig"];
                Lon = (Label)ancien;
                _BtnConfig.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnConfig.Background = _BtnConfig;
                
                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonZoomOut"];
                Lon = (Label) ancien;
                _BtnZoomOut.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnZoomOut.Background = _BtnZoomOut;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonZoomToFit"];
                Lon = (Label) ancien;
                _BtnZoomToFit.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnZoomToFit.Background = _BtnZoomToFit;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonSxPreview"];
                Lon = (Label) ancien;
                _BtnCursorSx.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnCursorSx.Background = _BtnCursorSx;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonDxPreview"];
                Lon = (Label) ancien;
                _BtnCursorDx.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnCursorDx.Background = _BtnCursorDx;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonUsPipe"];
                Lon = (Label) ancien;
                _BtnPipe.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnPipe.Background = _BtnPipe;

                // A failure in this group does not abort the style: the lock button falls back to
                // a plain AntiqueWhite background and the lock and measures images are cleared,
                // though an unlock image loaded before the failure stays in its brush.
                try
                {
                    ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonUnLockSim"];
                Lon = (Label) ancien;
                _BtnUnLock.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.BtnLockUnLock.Background = _BtnUnLock;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxMeasures"];
                Lon = (Label)ancien;
                _ImgMeasures.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgMeasures.Source = _ImgMeasures.ImageSource;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["ButtonLockSim"];
                Lon = (Label)ancien;
                _BtnLock.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                }
                catch
                {
                MySimulation3D.BtnLockUnLock.Background = Brushes.AntiqueWhite;
                _BtnLock.ImageSource = null;
                    MySimulation3D.ImgMeasures.Source = null;
                }

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxPanArea"];
                Lon = (Label)ancien;
                _ImgPan.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgPan.Source = _ImgPan.ImageSource;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxShowOrigins"];
                Lon = (Label)ancien;
                _ImgShowOrigins.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgShowOrigins.Source = _ImgShowOrigins.ImageSource;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxRotate"];
                Lon = (Label)ancien;
                _ImgRotate.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgRotate.Source = _ImgRotate.ImageSource;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxShowLineInfo"];
                Lon = (Label)ancien;
                _ImgShowLine.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgShowLine.Source = _ImgShowLine.ImageSource;

                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxShowLineCursor"];
                Lon = (Label)ancien;
                _ImgShowLineCursor.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgShowLineCursor.Source = _ImgShowLineCursor.ImageSource;
                ancien = MySimulation3D.MyPanelStyle[_NameStyle]["CheckBoxShowLineCursor"];
                Lon = (Label)ancien;
                _ImgShowLineCursor.ImageSource = new BitmapImage(new Uri((Environment.CurrentDirectory) + @"\UsStyles\Images\" + Lon.Content.ToString(), UriKind.Absolute));
                MySimulation3D.ImgShowLineCursor.Source = _ImgShowLineCursor.ImageSource;
            }
            catch (Exception Ex)
            {
                throw new Exception("Simulation Image Load Error: " + Ex.Message);
            }

            // Info and axis labels take the grid background and the foreground of LblDimensions,
            // so they follow the newly applied style.
            MySimulation3D.LblInfo.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblInfo.Opacity = 1;
            MySimulation3D.LblInfo.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.LblX.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblX.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.LblY.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblY.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.LblZ.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblZ.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.LblXValue.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblXValue.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.LblYValue.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblYValue.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.LblZValue.Background = MySimulation3D.MyGrid.Background;
            MySimulation3D.LblZValue.Foreground = MySimulation3D.LblDimensions.Foreground;
            MySimulation3D.BtnG0OnOff.FontSize = 9;
            MySimulation3D.BtnG1OnOff.FontSize = 9;
            MySimulation3D.BtnG2OnOff.FontSize = 9;
            MySimulation3D.BtnG3OnOff.FontSize = 9;
        }

        /// <summary>
        /// Fills the panel captions and context menu headers from the current locale; the second
        /// set of limit labels shares the same texts with a "[1]" suffix.
        /// </summary>
        internal void MainTranslate()
        {
            MySimulation3D.LblDimensions.Content = StyleProp.Locale.Instance["@_TOTAL DIMENSIONS"];
            MySimulation3D.LblG0Segments.Content = StyleProp.Locale.Instance["@_G0 SEGMENTS"];
            MySimulation3D.LblG1Segments.Content = StyleProp.Locale.Instance["@_G1 SEGMENTS"];
            MySimulation3D.LblG2Segments.Content = StyleProp.Locale.Instance["@_G2 SEGMENTS"];
            MySimulation3D.LblG3Segments.Content = StyleProp.Locale.Instance["@_G3 SEGMENTS"];
            MySimulation3D.LblTotalLen.Content = StyleProp.Locale.Instance["@_TOTAL LENGTH"];

            // The main limit labels reuse ResetLabelLimits, so both paths show the same captions.
            ResetLabelLimits();
            MySimulation3D.LblDimensions1.Content = StyleProp.Locale.Instance["@_TOTAL DIMENSIONS"] + "[1]";
            MySimulation3D.LblXmax1.Content = StyleProp.Locale.Instance["@_XMAX"] + "[1]";
            MySimulation3D.LblXmin1.Content = StyleProp.Locale.Instance["@_XMIN"] + "[1]";
            MySimulation3D.LblYmax1.Content = StyleProp.Locale.Instance["@_YMAX"] + "[1]";
            MySimulation3D.LblYmin1.Content = StyleProp.Locale.Instance["@_YMIN"] + "[1]";
            MySimulation3D.LblZmax1.Content = StyleProp.Locale.Instance["@_ZMAX"] + "[1]";
            MySimulation3D.LblZmin1.Content = StyleProp.Locale.Instance["@_ZMIN"] + "[1]";

            MySimulation3D.BtnShowMarker.Header = StyleProp.Locale.Instance["@_SHOW MARKER ORIGINS"];
            MySimulation3D.BtnShowZeroOrigins.Header = StyleProp.Locale.Instance["@_SHOW ZERO ORIGINS"];
            MySimulation3D.BtnShowFileOrigins.Header = StyleProp.Locale.Instance["@_SHOW FILE ORIGINS"];
            MySimulation3D.BtnShowWorkPlan.Header = StyleProp.Locale.Instance["@_SHOW WORK PLAN"];
            MySimulation3D.BtnShowAbsoluteOrigins.Header = StyleProp.Locale.Instance["@_SHOW ABSOLUTE ORIGINS"];
            MySimulation3D.BtnShowWorkOrigins.Header = StyleProp.Locale.Instance["@_SHOW WORK ORIGINS"];
            MySimulation3D.BtnShowHeadOrigins.Header = StyleProp.Locale.Instance["@_SHOW HEAD ORIGINS"];
            MySimulation3D.BtnShowWorkOffset.Header = StyleProp.Locale.Instance["@_SHOW WORK OFFSET"];
            MySimulation3D.BtnShowGrid.Header = StyleProp.Locale.Instance["@_SHOW GRID"];
            MySimulation3D.BtnShowEdges.Header = StyleProp.Locale.Instance["@_SHOW EDGE"];
            MySimulation3D.BtnShowStartPoint.Header = StyleProp.Locale.Instance["@_SHOW START POINT"];
            MySimulation3D.BtnShowPathDirection.Header = StyleProp.Locale.Instance["@_SHOW PATH DIRECTION"];
            MySimulation3D.BtnShowLineNumber.Header = StyleProp.Locale.Instance["@_SHOW LINE NUMBER"];
            MySimulation3D.BtnGeneralSettings.Header = StyleProp.Locale.Instance["@_PREVIEW SETTINGS"];
            MySimulation3D.BtnZoomVisibility.Header = StyleProp.Locale.Instance["@_BUTTON ZOOM VISIBILITY"];
            MySimulation3D.BtnExtendVisibility.Header = StyleProp.Locale.Instance["@_BUTTON EXTEND VISIBILITY"];
            MySimulation3D.BtnShowRealTimeMarker.Header = StyleProp.Locale.Instance["@_SHOW REAL TIME MARKER"];
        }
    }
}
