/*
 * MainEvent takes the UI events of the 3D simulation window and acts on the Simulation3D passed to
 * SetSimulationMain, which must be called before any other handler. Toggle handlers flip a
 * button's IsChecked, copy the new value into a drawing or simulation flag, and mark the
 * configuration menu as closed. Mouse moves hit-test the viewport and feed the coordinate labels,
 * line information or measurements. Mouse presses feed measurements and origin markers, and
 * _MousIsDown pauses hover hit-testing between press and release. Axis values from the machine are
 * scaled, offset, optionally turned into a rotation and then pushed to the cursor and the drawing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SharpDX;
using HelixToolkit.Wpf.SharpDX;

using UsWork;
using DrawCs;

namespace UsSimulation
{
    /// <summary>
    /// Descripción breve de MainEvent.
    /// </summary>
    internal class MainEvent
    {        
        /// <summary>
        /// Records whether BtnConfigClick last left the configuration context menu open; the menu
        /// item handlers set it back to false so the next BtnConfig click opens the menu again
        /// instead of trying to close it.
        /// </summary>
        Boolean _ContextMenu = false;
        /// <summary>
        /// Set by MyViewport3DMouseDown and cleared by MyViewport3DMouseUp; while true,
        /// PerformMouseMoveAction returns before hit-testing, so dragging does not update labels,
        /// line info or measure points.
        /// </summary>
        Boolean _MousIsDown = false; 

        #region Metodos de inicialización

        /// <summary>
        /// Funcion para pasar a los eventos los datos de la simulacion
        /// </summary>
        /// <param name="_MySimulation3D"></param>
        internal void SetSimulationMain(Simulation3D _MySimulation3D)
        {
            // Every handler except CheckPanChecked dereferences MySimulation3D without a null
            // check, so this call has to come first.
            MySimulation3D = _MySimulation3D;
        }


        Simulation3D MySimulation3D;

        

        #endregion


        #region Gestion de Expander
        internal void GridExpCollapsedExpanded(bool Value)
        {
            // False collapses the expander grid, and any other value makes it visible.
            if (Value == false)
                MySimulation3D.GridExp.Visibility = Visibility.Collapsed;
            else
                MySimulation3D.GridExp.Visibility = Visibility.Visible;
        }
        #endregion

        #region Gestion Zoom
        /// <summary>
        /// Toggles a full-viewport zoom, using ZoomGrid == null to mean "not zoomed". The first
        /// call saves three layout sizes and sets them to zero; the next call restores them and
        /// clears ZoomGrid, so calls alternate.
        /// </summary>
        internal void ZoomSimulation()
        {
            if (MySimulation3D.ZoomGrid == null)
            {
                // The three saved sizes are, in index order, the first column of GridZoom[0], the
                // first row of GridZoom[1] and the second column of MyGrid1. They must be read
                // before the zeroing below overwrites them.
                MySimulation3D.ZoomGrid = new GridLength[3];
                MySimulation3D.ZoomGrid[0] = MySimulation3D.GridZoom[0].ColumnDefinitions[0].Width;
                MySimulation3D.ZoomGrid[1] = MySimulation3D.GridZoom[1].RowDefinitions[0].Height;
                MySimulation3D.ZoomGrid[2] = MySimulation3D.MyGrid1.ColumnDefinitions[1].Width;
                MySimulation3D.GridZoom[0].ColumnDefinitions[0].Width = new GridLength(0);
                MySimulation3D.GridZoom[1].RowDefinitions[0].Height = new GridLength(0);
                MySimulation3D.MyGrid1.ColumnDefinitions[1].Width = new GridLength(0);
            }
            else
            {
                // Restores each size from the same index it was saved under.
                MySimulation3D.GridZoom[0].ColumnDefinitions[0].Width = MySimulation3D.ZoomGrid[0];
                MySimulation3D.GridZoom[1].RowDefinitions[0].Height = MySimulation3D.ZoomGrid[1];
                MySimulation3D.MyGrid1.ColumnDefinitions[1].Width = MySimulation3D.ZoomGrid[2];
                // Setting ZoomGrid back to null marks the unzoomed state, so the next call saves
                // and zeroes the sizes again.
                MySimulation3D.ZoomGrid = null;
            }
        }
        #endregion

        #region Eventos de los botones layers
        internal void TlayerManagement(CheckBox _Ck)
        {
            try
            {
                // The checkbox Tag carries the layer index as text; for example, Tag "2" flips
                // LayerParameters[2].Visible and passes the new value to ShowLayerT. If the Tag is
                // null or not an integer, parsing fails before any state changes, and the empty
                // catch swallows the exception.
                int test = int.Parse(_Ck.Tag.ToString());
                MySimulation3D.LayerParameters[test].Visible = !MySimulation3D.LayerParameters[test].Visible;
                MySimulation3D.UsDraw.MyTypeDraw.ShowLayerT(test, MySimulation3D.LayerParameters[test].Visible);
            }
            catch
            { }
        }
        #endregion

        #region Eventos del menu contextual

        internal void ShowRealTimeMarker()
        {
            // The button state is flipped even when no real-time marker exists; in that case
            // _ContextMenu is left unchanged.
            MySimulation3D.BtnShowRealTimeMarker.IsChecked = !MySimulation3D.BtnShowRealTimeMarker.IsChecked;
            if (MySimulation3D.MyRealTimeMarker != null)
            {
                MySimulation3D.MyRealTimeMarker.EnableMarkerRealTime = (bool)MySimulation3D.BtnShowRealTimeMarker.IsChecked;
                _ContextMenu = false;
            }
        }


        internal void BtnPipeMouseRightButtonDown()
        {
            // The diameter window opens only when PipeIndex returns a value and no such window is
            // already open, so MySetPipeDiameter also serves as a single-instance guard.
            if (MySimulation3D.MyRotateSimulation.PipeIndex() == null) return;
            if (MySimulation3D.MySetPipeDiameter != null) return;
            MySimulation3D.MySetPipeDiameter = new SetPipeDiameter(MySimulation3D);
            // The owner window is taken from MyIsoUs.Tag, which must hold a Window or the cast
            // throws.
            MySimulation3D.MySetPipeDiameter.Owner = (Window)MySimulation3D.MyIsoUs.Tag;
            MySimulation3D.MySetPipeDiameter.Show();
            
        }

        internal void PipeVisibility()
        {
            // Flips the pipe visibility flag directly; no button state is involved.
            MySimulation3D.MyRotateSimulation.PipeVisibility = !MySimulation3D.MyRotateSimulation.PipeVisibility;
        }

        #endregion

        #region Eventos de medidas

        internal void LockUnLock()
        {
            // BtnLockUnLock.Tag must hold a Boolean. ShiftPress is set to its inverse, which is
            // the same flag the Shift key handlers below drive.
            Boolean Valor = (Boolean)MySimulation3D.BtnLockUnLock.Tag;
            MySimulation3D.MyUsMeasures.ShiftPress = !Valor;           
        }

        internal void MyViewport3DPreviewKeyDown(KeyEventArgs e)
        {
            
                // Pressing either Shift key sets ShiftPress; the key-up handler clears it,
                // whatever the lock button set before.
                if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                    MySimulation3D.MyUsMeasures.ShiftPress = true;
            
        }

        internal void MyViewport3DPreviewKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                MySimulation3D.MyUsMeasures.ShiftPress = false;
        }

        internal void CameraChanged()
        {
            // Runs on every camera change so that marker and measurement sizes are recomputed for
            // the new view.
            MySimulation3D.MyMarker.NewMarkerDimension();
            MySimulation3D.MyMarker.SetDimensions();
            MySimulation3D.MyUsMeasures.SetZoomDimensions();
        }
        #endregion

        #region Check Events

        internal void CheckShowLineChecked()
        {
            // ShowLine, ShowLineCursor and Measures exclude one another: checking one of them
            // unchecks the other two.
            MySimulation3D.CheckShowLineCursor.IsChecked = false;
            MySimulation3D.CheckMeasures.IsChecked = false;
        }

        internal void CheckShowLineCursorChecked()
        {
            MySimulation3D.CheckShowLine.IsChecked = false;
            MySimulation3D.CheckMeasures.IsChecked = false;
        }

        internal void CheckMeasuresChecked()
        {
            // Entering measure mode also unchecks CheckShowOrigins, activates the measures, shows
            // the lock button and passes false to the utility's LockUnLock.
            MySimulation3D.CheckShowLine.IsChecked = false;
            MySimulation3D.CheckShowOrigins.IsChecked = false;
            MySimulation3D.CheckShowLineCursor.IsChecked = false;
            MySimulation3D.MyUsMeasures.MesuaresActivated = true;
            MySimulation3D.BtnLockUnLock.Visibility = Visibility.Visible;
            MySimulation3D.MyInternalUtility.LockUnLock(false);
        }

        internal void CheckMeasuresUnChecked()
        {
            // Leaving measure mode deactivates the measures and hides the lock button again.
            MySimulation3D.MyUsMeasures.MesuaresActivated = false;
            MySimulation3D.BtnLockUnLock.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Eventos de los botones del menu contextual

        internal void GeneralSettingsClick()
        {
            // MySettings doubles as a single-instance guard, so a second click does not open a
            // second settings window.
            if (MySimulation3D.MySettings == null)
            {
                MySimulation3D.MySettings = new GeneralSettingsWin(MySimulation3D);
                MySimulation3D.MySettings.Owner = (Window)MySimulation3D.MyIsoUs.Tag;
                MySimulation3D.MySettings.Show();
            }
            // Reset even when the window already existed, because picking a menu item closes the
            // configuration menu.
            _ContextMenu = false;
        }

        internal void BtnZoomVisibilityClick()
        {
            // Flips the button first and then copies its IsChecked into the flag, so the button
            // and the flag stay in step.
            MySimulation3D.BtnZoomVisibility.IsChecked = !MySimulation3D.BtnZoomVisibility.IsChecked;
            MySimulation3D.ButtonZoomVisibility = (bool)MySimulation3D.BtnZoomVisibility.IsChecked;
            _ContextMenu = false;
        }

        internal void BtnExtendVisibilityClick()
        {
            MySimulation3D.BtnExtendVisibility.IsChecked = !MySimulation3D.BtnExtendVisibility.IsChecked;
            MySimulation3D.ButtonExtendVisibility = (bool)MySimulation3D.BtnExtendVisibility.IsChecked;
            _ContextMenu = false;
        }

        internal void BtnShowEdgesClick()
        {
            MySimulation3D.BtnShowEdges.IsChecked = !MySimulation3D.BtnShowEdges.IsChecked;
            MySimulation3D.UsDraw.ShowEdges = (bool)MySimulation3D.BtnShowEdges.IsChecked;
            _ContextMenu = false;
        }

        
        internal void BtnShowStartPointClick()
        {
            MySimulation3D.BtnShowStartPoint.IsChecked = !MySimulation3D.BtnShowStartPoint.IsChecked;
            MySimulation3D.UsDraw.ShowStartPoint = (bool)MySimulation3D.BtnShowStartPoint.IsChecked;
            _ContextMenu = false;
        }

        internal void BtnShowPathDirectionClick()
        {
            MySimulation3D.BtnShowPathDirection.IsChecked = !MySimulation3D.BtnShowPathDirection.IsChecked;
            MySimulation3D.UsDraw.ShowPathDirection = (bool)MySimulation3D.BtnShowPathDirection.IsChecked;
            _ContextMenu = false;
        }

        internal void BtnShowLineNumberClick()
        {
            MySimulation3D.BtnShowLineNumber.IsChecked = !MySimulation3D.BtnShowLineNumber.IsChecked;
            MySimulation3D.UsDraw.ShowLineNumber = (bool)MySimulation3D.BtnShowLineNumber.IsChecked;
            _ContextMenu = false;
        }

        internal void BtnShowG0Click()
        {
            // The G0 to G3 toggles flip the drawing flags directly and touch neither a button nor
            // _ContextMenu.
            MySimulation3D.UsDraw.ShowG0 = !MySimulation3D.UsDraw.ShowG0;
        }

        internal void BtnShowG1Click()
        {
            MySimulation3D.UsDraw.ShowG1 = !MySimulation3D.UsDraw.ShowG1;
        }
        internal void BtnShowG2Click()
        {
            MySimulation3D.UsDraw.ShowG2 = !MySimulation3D.UsDraw.ShowG2;
        }
        internal void BtnShowG3Click()
        {
            MySimulation3D.UsDraw.ShowG3 = !MySimulation3D.UsDraw.ShowG3;
        }

        internal void BtnShowGridClick()
        {
            MySimulation3D.BtnShowGrid.IsChecked = !MySimulation3D.BtnShowGrid.IsChecked;
            MySimulation3D.UsDraw.ShowGrid = (bool)MySimulation3D.BtnShowGrid.IsChecked;
            _ContextMenu = false;
        }

        internal void BtnShowMarkerClick()
        {
            // BtnShowMarker has its own context menu, which is opened here; _ContextMenu is
            // cleared because the configuration menu is left.
            MySimulation3D.BtnShowMarker.ContextMenu.IsOpen = true;
            _ContextMenu = false;
        }


        internal void BtnConfigClick()
        {
            // The decision uses the remembered _ContextMenu, not the menu's live state. For
            // example, false opens the menu and stores true, so the next click closes it and
            // stores false.
            if (!_ContextMenu)
                MySimulation3D.BtnConfig.ContextMenu.IsOpen = true;
            else
                MySimulation3D.BtnConfig.ContextMenu.IsOpen = false;

            // Re-reads IsOpen so the flag matches what actually happened to the menu.
            _ContextMenu = MySimulation3D.BtnConfig.ContextMenu.IsOpen;
        }

        internal void BtnShowZeroOriginsClick()
        {
            // The origin toggles flip the button even when UsDraw is null; the drawing flag and
            // _ContextMenu are updated only when UsDraw exists.
            MySimulation3D.BtnShowZeroOrigins.IsChecked = !MySimulation3D.BtnShowZeroOrigins.IsChecked;

            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowZeroOrigins = (bool)MySimulation3D.BtnShowZeroOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        internal void BtnShowAbsoluteOriginsClick()
        {
            MySimulation3D.BtnShowAbsoluteOrigins.IsChecked = !MySimulation3D.BtnShowAbsoluteOrigins.IsChecked;

            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowAbsoluteOrigins = (bool)MySimulation3D.BtnShowAbsoluteOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        internal void BtnShowWorkOriginsClick()
        {
            MySimulation3D.BtnShowWorkOrigins.IsChecked = !MySimulation3D.BtnShowWorkOrigins.IsChecked;

            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowWorkOrigins = (bool)MySimulation3D.BtnShowWorkOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        internal void BtnShowHeadOriginsClick()
        {
            MySimulation3D.BtnShowHeadOrigins.IsChecked = !MySimulation3D.BtnShowHeadOrigins.IsChecked;

            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowHeadOrigins = (bool)MySimulation3D.BtnShowHeadOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        internal void BtnShowWorkOffsetClick()
        {
            MySimulation3D.BtnShowWorkOffset.IsChecked = !MySimulation3D.BtnShowWorkOffset.IsChecked;
            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowWorkOffset = (bool)MySimulation3D.BtnShowWorkOffset.IsChecked;
                _ContextMenu = false;
            }
        }

        internal void BtnShowFileOriginsClick()
        {
            MySimulation3D.BtnShowFileOrigins.IsChecked = !MySimulation3D.BtnShowFileOrigins.IsChecked;

            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowOriginsByFile = (bool)MySimulation3D.BtnShowFileOrigins.IsChecked;
                _ContextMenu = false;
            }
        }

        internal void BtnShowWorkPlanClick()
        {
            MySimulation3D.BtnShowWorkPlan.IsChecked = !MySimulation3D.BtnShowWorkPlan.IsChecked;

            if (MySimulation3D.UsDraw != null)
            {
                MySimulation3D.UsDraw.ShowWorkPlan = (bool)MySimulation3D.BtnShowWorkPlan.IsChecked;
                _ContextMenu = false;
            }
        }

        #endregion


        #region Funciones para gestion de la maquina

        /// <summary>
        /// Evento fromada desde UsIso para actualizar el codigo cuando se
        /// esta ejecutando un programa desde USWork
        /// </summary>
        /// <param name="e"></param>
        internal void MyIsoUsAxesDemandValueChanged(AxesValueArg e)
        {
            // GetMechOffs receives the raw event before the positions are converted.
            MySimulation3D.MyInternalUtility.GetMechOffs(e);
            double[] UsPosition = new double[e.RealValue.Length];

            // Each raw value is copied and divided by ResQuote; for example, a raw value of 12500
            // with a ResQuote of 1000 gives 12.5.
            for (int i = 0; i < e.RealValue.Length; i++)
            {
                UsPosition[i] = e.RealValue[i];
                UsPosition[i] /= MySimulation3D.UsDraw.ResQuote;
            }

            // The head offset is removed from X and Y in every case, and from Z only when there
            // are more than two axes, so at least two axis values are expected.
            UsPosition[0] -= MySimulation3D.HeadOffsetRun.X;
            UsPosition[1] -= MySimulation3D.HeadOffsetRun.Y;
            if (UsPosition.Length > 2) UsPosition[2] -= MySimulation3D.HeadOffsetRun.Z;

            // With rotary simulation enabled, one linear axis value is turned into a model
            // rotation. If LinearAxisIndex is 0 or 2, the Y value gives Rotate(90 - Y), so Y = 30
            // rotates by 60, and Y is then replaced by RotateCenterY. Otherwise X gives Rotate(X -
            // 90), so X = 120 rotates by 30, and X is replaced by RotateCenterX.
            if (MySimulation3D.MyRotateSimulation.IsEnabled)
            {
                if (MySimulation3D.MyRotateSimulation.LinearAxisIndex == 0 ||
                    MySimulation3D.MyRotateSimulation.LinearAxisIndex == 2)
                {
                    MySimulation3D.UsDraw.MyTypeDraw.Rotate(90 - UsPosition[MySimulation3D.UsDraw.GetAxisY]);
                    UsPosition[MySimulation3D.UsDraw.GetAxisY] = MySimulation3D.MyRotateSimulation.RotateCenterY;
                }
                else
                {
                    MySimulation3D.UsDraw.MyTypeDraw.Rotate(UsPosition[MySimulation3D.UsDraw.GetAxisX] - 90);
                    UsPosition[MySimulation3D.UsDraw.GetAxisX] = MySimulation3D.MyRotateSimulation.RotateCenterX;
                }
                // The cursor and the drawing receive the same adjusted array in both branches.
                MySimulation3D.MyCursor.SetAxesValues(UsPosition);
                MySimulation3D.UsDraw.SetAxesValues(UsPosition);
            }
            else
            {
                MySimulation3D.MyCursor.SetAxesValues(UsPosition);
                MySimulation3D.UsDraw.SetAxesValues(UsPosition);
            }
        }


        #endregion


        #region Eventos de mostrar informacion

        internal void CheckShowOriginsUnchecked()
        {
            // Clears the highlights and returns the viewport to pan mode when origin display is
            // switched off.
            MySimulation3D.MyHighLights.ShowHidden();           
            MySimulation3D.CheckPan.IsChecked = true;
        }

        internal void BtnCursorSxClick()
        {
            // Steps the selected element back by one and stops at index 0.
            if (MySimulation3D.ElementSelected > 0)
            {
                MySimulation3D.ElementSelected = MySimulation3D.ElementSelected - 1;
                MySimulation3D.MyInternalUtility.ApplyShowlineInfo(MySimulation3D.ElementSelected, new Vector3(-1, -1, -1));
            }
        }

        internal void BtnCursorDxClick()
        {
            // Steps forward and stops at the last index of MyList; with an empty list the test is
            // 0 < -1, so nothing moves.
            if (MySimulation3D.ElementSelected < MySimulation3D.UsDraw.MyList.Count - 1)
            {
                MySimulation3D.ElementSelected = MySimulation3D.ElementSelected + 1;
                MySimulation3D.MyInternalUtility.ApplyShowlineInfo(MySimulation3D.ElementSelected, new Vector3(-1, -1, -1));
            }
        }

        internal void CheckShowLineUnchecked()
        {
            // Clears the line marker, the drawn information and the highlights, and hides the two
            // stepping buttons used while line info is shown.
            MySimulation3D.MyMarker.RemoveLineMarker();
            MySimulation3D.UsDraw.MyTypeDraw.RemoveInformations();
            MySimulation3D.MyHighLights.ShowHidden();
            MySimulation3D.BtnCursorDx.Visibility = Visibility.Collapsed;
            MySimulation3D.BtnCursorSx.Visibility = Visibility.Collapsed;
        }

        #endregion


        #region Eventos mouse del viewport

        internal void MyViewport3DMouseDoubleClick()
        {
            // A double-click restores the default zoom only while ButtonZoomVisibility is false.
            if (MySimulation3D.ButtonZoomVisibility == false)
                MySimulation3D.UsDraw.ZoomDeafault();
        }

        /// <summary>
        /// Funcion para mover el mouse
        /// </summary>
        /// <param name="_Position"></param>
        internal void PerformMouseMoveAction(Point _Position)
        {
            #region mover el foco hacia la simulacion 
            
            // In measure mode the viewport takes focus on hover, so its key handlers receive the
            // Shift presses that drive ShiftPress.
            if (!MySimulation3D.MyViewport3D.IsFocused && MySimulation3D.MyUsMeasures.MesuaresActivated) MySimulation3D.MyViewport3D.Focus();
            
            #endregion

             
            if (_MousIsDown) return;

            // Only the first hit in the result is examined.
            var result = MySimulation3D.MyViewport3D.FindHits(_Position);
            if (result.Count > 0)
            {
                if (!result[0].IsValid) return;
                Vector3 _MouseHitPosition;
                Type testType = result[0].Geometry.GetType();
                // Hovering a line shows the hit point rounded to three decimals. ShowLineCursor
                // takes precedence over moving the measure point; plain line info can run
                // alongside either.
                if (testType == typeof(LineGeometry3D))
                {
                    _MouseHitPosition = result[0].PointHit;                    
                    MySimulation3D.LblXValue.Content = MySimulation3D.MyInternalUtility.MyRound(_MouseHitPosition.X, 3);
                    MySimulation3D.LblYValue.Content = MySimulation3D.MyInternalUtility.MyRound(_MouseHitPosition.Y, 3);
                    MySimulation3D.LblZValue.Content = MySimulation3D.MyInternalUtility.MyRound(_MouseHitPosition.Z, 3);

                    if (MySimulation3D.CheckShowLine.IsChecked == true)
                        MySimulation3D.MyInternalUtility.ShowLineInfo(_MouseHitPosition);

                    if (MySimulation3D.CheckShowLineCursor.IsChecked == true)
                    {
                        MySimulation3D.MyInternalUtility.ShowLineInfoCursor(_MouseHitPosition);
                    }
                    else if (MySimulation3D.MyUsMeasures.MesuaresActivated)
                        MySimulation3D.MyUsMeasures.MovePoint(_MouseHitPosition);
                }
                else
                {
                    // Anything that is not a line is handled only when the hit model is exactly a
                    // MeshGeometryModel3D whose Tag is exactly a UsObjDefClass. Without such a
                    // Tag, only the lathe branch below still runs.
                    testType = result[0].ModelHit.GetType();
                    if (testType == typeof(MeshGeometryModel3D))
                    {
                        MeshGeometryModel3D toolHit = result[0].ModelHit as MeshGeometryModel3D;
                        if (toolHit.Tag == null) return;
                        UsObjDefClass UsObj = null;

                        

                        if (toolHit.Tag.GetType() == typeof(UsObjDefClass))
                            UsObj = toolHit.Tag as UsObjDefClass;


                        //gestion de mover las medidas
                        if (MySimulation3D.MyUsMeasures.MesuaresActivated && UsObj != null) MySimulation3D.MyUsMeasures.MovePointToObj(UsObj);

                        // On a lathe with line info on, hovering a truncated cone shows its
                        // information and returns; any other object clears the information.
                        if (MySimulation3D.UsDraw.SimualationType == UsSimulationType.Lathe && MySimulation3D.CheckShowLine.IsChecked == true)
                        {
                            if (UsObj != null)
                            {
                                if (UsObj.ObjClass.GetType() == typeof(TruncatedConeVisual3D))
                                {
                                    #region obtener linea de dibujo corresp. al triangulo
                                    MySimulation3D.MyMarker.RemoveLineMarker();
                                    TruncatedConeVisual3D MyObj = UsObj.ObjClass as TruncatedConeVisual3D;
                                    MySimulation3D.UsDraw.MyTypeDraw.ShowInformations(MyObj);
                                   return;
                                    #endregion
                                }
                            }
                            MySimulation3D.UsDraw.MyTypeDraw.RemoveInformations();
                        }
                        else
                        {
                            if (UsObj != null)
                            {
                                // Hovering the marker pipe itself returns early, so the labels
                                // keep their last coordinates instead of being reset.
                                if (UsObj.ObjClass.GetType() == typeof(PipeVisual3D))
                                {
                                    PipeVisual3D Obj = UsObj.ObjClass as PipeVisual3D;
                                    if (Obj.Name == UsObjectNames.UsMarker) return; 
                                }
                            }
                            // Any other mesh resets the coordinate labels and, when line info is
                            // on, clears the highlights and the line marker.
                            MySimulation3D.LblXValue.Content = "...";
                            MySimulation3D.LblYValue.Content = "...";
                            MySimulation3D.LblZValue.Content = "...";
                            if (MySimulation3D.CheckShowLine.IsChecked == true)
                            {
                                MySimulation3D.MyHighLights.ShowHidden();
                                MySimulation3D.MyMarker.RemoveLineMarker();
                            }
                        }

                    }
                }
            }
        }


        internal void LblInfoMouseDown()
        {
            // Clicking the info label hides it.
            MySimulation3D.LblInfo.Visibility = Visibility.Collapsed;
        }

        internal void MyViewport3DMouseUp()
        {
            _MousIsDown = false;
        }

        /// <summary>
        /// Funcion para hacer click con el Mouse
        /// </summary>
        /// <param name="sender">objeto Emisor</param>
        /// <param name="e">Evento del mouse</param>

        internal void MyViewport3DMouseDown(Object sender, MouseButtonEventArgs e)
        {
            _MousIsDown = true;
            // The sender must be a Viewport3DX; the position is taken relative to it.
            Viewport3DX _MyViewport = (Viewport3DX)sender;
            Point _MousePosition = e.GetPosition(_MyViewport);
            _PerformMouseDownAction(_MousePosition);
        }

        internal void CheckPanUnchecked()
        {
            MySimulation3D.MyViewport3D.IsPanEnabled = false;
        }

        internal void CheckPanChecked()
        {
            // The only handler that checks MySimulation3D for null before using it.
            if (MySimulation3D != null)
            {
                // Pan mode unchecks the other registered mode checkboxes before enabling panning.
                _ResetCheckBox(MySimulation3D.CheckPan);
                MySimulation3D.MyViewport3D.IsPanEnabled = true;
            }
        }

        private void _ResetCheckBox(CheckBox _Activated)
        {
            // Compares by reference and unchecks every registered checkbox except the one passed
            // in. The list stays empty until SetCheckBoxList runs.
            for (int i = 0; i < MySimulation3D.ListCheckBox.Count; i++)
            {
                if (MySimulation3D.ListCheckBox[i] != _Activated)
                    MySimulation3D.ListCheckBox[i].IsChecked = false;
            }
        }

        /// <summary>
        /// Funcion para añadir los botones principales y poder desactivarlos
        /// </summary>
        internal void SetCheckBoxList()
        {
            // Pan, Rotate and ShowOrigins are registered as mutually exclusive modes; each call
            // appends again, and a duplicate entry is only unchecked twice.
            MySimulation3D.ListCheckBox.Add(MySimulation3D.CheckPan);
            MySimulation3D.ListCheckBox.Add(MySimulation3D.CheckRotate);
            MySimulation3D.ListCheckBox.Add(MySimulation3D.CheckShowOrigins);
        }

        private void _PerformMouseDownAction(Point _MousePosition)
        {
            // Measurements see every press first; pan mode then stops further handling, and
            // otherwise ShowOrigins places an origin marker at the pressed point.
            if (MySimulation3D.MyUsMeasures.MesuaresActivated)
                MySimulation3D.MyUsMeasures.MouseDown(_MousePosition);

            if (MySimulation3D.CheckPan.IsChecked == true)
            {
                return;
            }


            
            if (MySimulation3D.CheckShowOrigins.IsChecked == true)
            {
                MySimulation3D.MyInternalUtility.ShowOriginMarker(_MousePosition);
            }
        }


        #endregion


        #region Eventos de los radiobuttons y Checkbox de Check


        internal void CheckRotateChecked(Boolean Value)
        {
            // Checking Rotate unchecks the other modes; rotation is enabled or disabled to match
            // Value either way.
            if (Value) _ResetCheckBox(MySimulation3D.CheckRotate);
            MySimulation3D.MyViewport3D.IsRotationEnabled = Value;
        }

        internal void CheckFunctionsChecked(Object sender)
        {
            // The sender must be a CheckBox. Any function checkbox clears the other modes and
            // turns off measurements.
            _ResetCheckBox((CheckBox)sender);
            MySimulation3D.CheckMeasures.IsChecked = false;
        }

       
        #endregion

        #region Funciones para la gestion de los gcodes erroneos

        internal void LblErrorsMouseDown(Object sender)
        {
            Label _Input = (Label)sender;
            // Tag holds the zero-based index of the offending G-code line; with no Tag, the click
            // does nothing.
            if (_Input.Tag == null) return;
            _Input.Cursor = Cursors.Arrow;
            MySimulation3D.MyGcodeEditor.ShowGcodeLine((int)_Input.Tag + 1, "");
            // Clearing Tag makes a second click on the same label a no-op until a new error line
            // is stored.
            _Input.Tag = null;
            // Stops the blinking animation that matches the label name; any other label name stops
            // no animation.
            switch (_Input.Name)
            {
                case "LblXmin":
                    MySimulation3D.LblXminAnimation.Stop();
                    break;
                case "LblYmin":
                    MySimulation3D.LblYminAnimation.Stop();
                    break;
                case "LblZmin":
                    MySimulation3D.LblZminAnimation.Stop();
                    break;
                case "LblXmax":
                    MySimulation3D.LblXmaxAnimation.Stop();
                    break;
                case "LblYmax":
                    MySimulation3D.LblYmaxAnimation.Stop();
                    break;
                case "LblZmax":
                    MySimulation3D.LblZmaxAnimation.Stop();
                    break;

            }
        }

        #endregion

        #region Funciones para controlar el estilo de usinfo y registrar componentes

        internal void MyIsoUsUsSetStyle(StyleArgs e)
        {
            // Passes the requested style name on to the utility.
            MySimulation3D.MyInternalUtility.SetStyle(e.NameStyle);
        }

        internal void MyIsoUsUsRegisterComponents()
        {
            // Scans the registered framework components and keeps the last one whose type is
            // exactly UsEditor. If none matches, MyGcodeEditor keeps its previous value.
            for (int i = 0; i < MySimulation3D.MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                Type MyType = MySimulation3D.MyIsoUs.UsFrameworkComponents[i].GetType();

                if (MyType == typeof(UsGcodeEditor.UsEditor))
                    MySimulation3D.MyGcodeEditor = (UsGcodeEditor.UsEditor)MySimulation3D.MyIsoUs.UsFrameworkComponents[i];
            }
        }

        #endregion
    }
}
