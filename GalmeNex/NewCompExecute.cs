/*
 * Offsets a toolpath of lines and arcs in the working plane by the tool radius _Master.UtRadius.
 * BlockComp walks the input in pairs (PrecIdx, ActIdx): the first pair goes through
 * CompCommitment/StdCommit, later pairs through CompensaTratto, and both end in CpLinea or CpArco.
 * Those methods load the current segment into the "Attuale" fields and call Intersezione, which
 * joins the previous offset segment to the current one. It does this by appending entries to
 * ListCompensated through Lineto, ArcTo or InsArcTo. The "Precedente"/"Prec" fields carry the
 * previous segment between steps, and Last_Xc/Last_Yc hold the last emitted point. A segment that
 * cannot be offset is marked by ScartaTratto, which sets ActIdx to -1; BlockComp then returns an
 * error or restarts on the marked list.
 */
using System;
using System.Collections.Generic;

namespace GalmeNex
{
    /// <summary>
    /// All progress of a run lives in instance fields, so two BlockComp calls on one instance at
    /// the same time would share and overwrite them.
    /// </summary>
    public class NewCompExecute
    {
        #region Constants
        /// <summary>
        /// Angles are in radians throughout; these are 90, 180 and 360 degrees.
        /// </summary>
        const double R90 = Math.PI / 2;
        const double R180 = Math.PI;
        const double R360 = 2 * Math.PI;
        #endregion

        /// <summary>
        /// La lista contenente il piano da compensare
        /// </summary>
        List<Axisc> ListToComp;
        /// <summary>
        /// La lista contente il piano compensato
        /// </summary>
        List<Axisc> ListCompensated;

        /// <summary>
        /// Supplies the plane axis indices, UtRadius, the commit and insertion options, FirstPoint
        /// and the CPU helpers used below.
        /// </summary>
        NewComp _Master;

        /// <summary>
        /// Indice del tratto precedente
        /// </summary>
        int PrecIdx;
        /// <summary>
        /// Indice del tratto attuale
        /// </summary>
        int ActIdx;

        /// <summary>
        /// Contiene l'indice del tratto eliminato e in caso di errore
        /// </summary>
        int RemovedLine;

        #region Variabili di processo
        /// <summary>
        /// Uncompensated start and end of the segment being processed, in the two plane axes.
        /// </summary>
        double XInit_Attuale;
        double YInit_Attuale;
        double XFinale_Attuale;
        double YFinale_Attuale;

        /// <summary>
        /// Centre of the current arc and its radius after adding or removing the tool radius.
        /// </summary>
        double CooI_Attuale;
        double CooJ_Attuale;
        double Raggio_Comp;

        /// <summary>
        /// The plain values are tangent directions at the start and end of the current segment; for
        /// arcs the _Centro values keep the radial angle from the centre before the ±90° turn.
        /// </summary>
        double AlfaInit_Attuale;
        double AlfaIinit_Attuale_Centro;
        double AlfaFinale_Attuale;
        double AlfaFinale_Attuale_Centro;

        /// <summary>
        /// Same angles for the previous segment; they are refreshed both at the end of Intersezione
        /// and in CopyLastValues.
        /// </summary>
        double AlfaInit_Precedente;
        double AlfaFinale_Precedente;
        double AlfaInit_Precedente_Centro;
        double AlfaFinale_Precedente_Centro;

        /// <summary>
        /// Centre and compensated radius of the previous arc; ArcoArco overwrites them with the
        /// current circle when the previous element is a line.
        /// </summary>
        double CooI_Prec, CooJ_Prec;
        double RaggioComp_prec;
        /// <summary>
        /// Uncompensated end of the previous segment, which is the corner the offset has to go
        /// around.
        /// </summary>
        double XFinale_Precedente;
        double YFinale_Precedente;

        /// <summary>
        /// Direction from _Master.FirstPoint to the start point, set in StdCommit and used only
        /// with ImmediateComp on the first segment.
        /// </summary>
        double AlfaLastUncomp;

        /// <summary>
        /// X of the point before PrecIdx, i.e. the start of the previous uncompensated segment;
        /// when PrecIdx is 0 it falls back to PrecIdx itself.
        /// </summary>
        double XStart_NonComp
        {
            get
            {
                if (PrecIdx > 0)
                    return ListToComp[PrecIdx - 1].AxisCounter[_Master.Axis1_PianoLav];
                else
                    return ListToComp[PrecIdx].AxisCounter[_Master.Axis1_PianoLav];
            }
        }

        /// <summary>
        /// Y counterpart of XStart_NonComp, with the same fallback at index 0.
        /// </summary>
        double YStart_NonComp
        {
            get
            {
                if (PrecIdx > 0)
                    return ListToComp[PrecIdx - 1].AxisCounter[_Master.Axis2_PianoLav];
                else
                    return ListToComp[PrecIdx].AxisCounter[_Master.Axis2_PianoLav];
            }
        }

        /// <summary>
        /// G code of the previous input element; throughout the file values below 2 are handled as
        /// lines, and 2 and 3 as clockwise and counter-clockwise arcs.
        /// </summary>
        int LastElemento
        {
            get
            {
                return ListToComp[PrecIdx].m_CodeG;
            }
        }

        /// <summary>
        /// Struttura arco di inserimento
        /// </summary>
        public struct ArcI
        {
            public double[] AxisCounter;
            public double m_Count_I;
            public double m_Count_J;
            public double m_Count_R;
            public int m_CodeG;
            public int Vel;
            public bool Use;
            public int Nlinea;
        }

        /// <summary>
        /// Only the Use flag of this public field is touched here; CpArco, CpLinea and ArcoArco
        /// clear it.
        /// </summary>
        public ArcI ArcoIns=new ArcI();

        /// <summary>
        /// True while the commitment pair is processed; Intersezione and ArcoArco treat that pair
        /// specially.
        /// </summary>
        bool PrimoTratto;

        /// <summary>
        /// Set when ActIdx reaches the last usable element; the loop then ends after CompExit.
        /// </summary>
        bool UltimoTratto;

        /// <summary>
        /// Last point written to ListCompensated, or FirstPoint before anything is written; the
        /// direction checks measure from it.
        /// </summary>
        double Last_Xc;
        
        double Last_Yc;

        #endregion

        /// <summary>
        /// Only the master is stored; all working state is set up by BlockComp.
        /// </summary>
        public NewCompExecute(NewComp master)
        {
            _Master = master;
        }

        #region Metodi pubblici
        /// <summary>
        /// Metodo pubblico. 
        /// Viene passata la lista del tratto da compensare. 
        /// Ritorna la lista di tratti compensati
        /// </summary>
        public List<Axisc> BlockComp(List<Axisc> List,out int error)
        {
            ListToComp = List;
            // Fewer than three elements gives error 1108.
            if (!(ListToComp.Count > 2))
            {
                error = 1108; return null;
            }
            // The first and last elements must be lines (G code 0 or 1); otherwise error 1109.
            if((ListToComp[0].m_CodeG>1)||(ListToComp[ListToComp.Count-1].m_CodeG>1))
            {
                error = 1109; return null;
            }

            ListCompensated = new List<Axisc>();

            // Processing starts with the pair (0, 1).
            ActIdx = 1;
            PrecIdx = 0;
            
            // inizializziamo i flags
            PrimoTratto = true;
            UltimoTratto = false;

            while ((ActIdx < ListToComp.Count) && (UltimoTratto == false))
            {
                // The first pass only computes the commitment; later passes compensate the segment
                // at ActIdx.
                if (PrimoTratto==true)
                {
                    CompCommitment();
                    PrimoTratto = false;
                }
                else
                {

                    // Skips discarded elements, but never past the last index, so the last element
                    // is always processed even when discarded.
                    while (ActIdx < ListToComp.Count)
                    {
                        if (ListToComp[ActIdx].IsScarto == true && ActIdx < (ListToComp.Count - 1))
                            ActIdx++;
                        else
                            break;
                    }

                    if (ActIdx == ListToComp.Count)
                    {
                        ListCompensated.Clear();
                        break;
                    }

                    int err;
                    // Stabiliamo se stiamo processando l'ultimo tratto, 
                    if (IsLastElement(ListToComp, ListToComp[ActIdx], out err))
                        UltimoTratto = true;
                    else
                    {
                        if (err != 0)
                        {
                            error = 1023; return null;
                        }
                    }
                    // Realizziamo la compensazione 
                    CompensaTratto();
                }

                // ActIdx is -1 only when ScartaTratto marked an element during this step.
                if (ActIdx != -1)
                {
                    // Copiamo i valori attuali in precedenti per il successivo passo
                    CopyLastValues();

                    if (UltimoTratto == true) CompExit();
                    // PrecIdx jumps to ActIdx, so discarded elements skipped above are never used
                    // as a previous segment.
                    PrecIdx = ActIdx;
                    ActIdx++;
                }
                else
                {
                    // The error code depends on the marked element: 1107 when it was a line, 1106
                    // when it was an arc. RemovedLine holds ActIdx even when the previous element
                    // was the one marked.
                    if (_Master.ShowCompError)
                    {
                        if (ListToComp[RemovedLine].m_CodeG < 2)
                            error = 1107;
                        else
                            error = 1106;
                        return null;
                    }
                    else
                    {
                        // Restart from the first element that is not discarded, stopping at
                        // Count-2 so that ActIdx stays in range. On the new pass a marked line is
                        // skipped and a marked arc is handled as a line.
                        PrecIdx=0;
                        while (PrecIdx < ListToComp.Count - 2 && ListToComp[PrecIdx].IsScarto)
                            PrecIdx++;
                        ActIdx=PrecIdx+1;

                        ListCompensated.Clear();

                        PrimoTratto = true;
                        UltimoTratto = false;
                    }
                }
            }
            // Error 0 means the returned list holds the whole offset path.
            error = 0;
            return ListCompensated;


        }

        /// <summary>
        /// Copy attual flag value in precedent value
        /// </summary>
        private void CopyLastValues()
        {
            // The previous end is the uncompensated end of the segment just finished, not its
            // offset point.
            XFinale_Precedente = ListToComp[ActIdx].AxisCounter[_Master.Axis1_PianoLav];
            YFinale_Precedente = ListToComp[ActIdx].AxisCounter[_Master.Axis2_PianoLav];

            CooI_Prec = CooI_Attuale;
            CooJ_Prec = CooJ_Attuale;
            RaggioComp_prec = Raggio_Comp;

            AlfaFinale_Precedente = AlfaFinale_Attuale;
            AlfaInit_Precedente = AlfaInit_Attuale;

            AlfaInit_Precedente_Centro = AlfaIinit_Attuale_Centro;
            AlfaFinale_Precedente_Centro = AlfaFinale_Attuale_Centro;
        }

        /// <summary>
        /// Return initial angle of local setting
        /// </summary>
        public double InitPrecAngle(int TypeG)
        {
            // For arcs this returns the chord direction from the current start to the arc end, not
            // the tangent. For a line from (0,0) to (10,10) it returns Atan2(10,10) = π/4.
            if (TypeG > 1)
            {
                int GCode = TypeG;
                double R = ListToComp[ActIdx].m_Count_R;
                double xp = ListToComp[ActIdx].AxisCounter[_Master.Axis1_PianoLav];
                double yp = ListToComp[ActIdx].AxisCounter[_Master.Axis2_PianoLav];
                double xc = ListToComp[ActIdx - 1].AxisCounter[_Master.Axis1_PianoLav];
                double yc = ListToComp[ActIdx - 1].AxisCounter[_Master.Axis2_PianoLav];
                double Angle = Math.Atan2(yp - YInit_Attuale, xp - XInit_Attuale);

                return Angle;
            }
            else
            {
                double Angle = Math.Atan2(YFinale_Attuale - YInit_Attuale, XFinale_Attuale - XInit_Attuale);
                return Angle;
            }
        }

        /// <summary>
        ///  Calcola l'impegno
        /// </summary>
        private void CompCommitment()
        {
            // Nothing is emitted for the commitment when the element at PrecIdx is an arc.
            if (!(ListToComp[PrecIdx].m_CodeG > 1))
            {
                // Normal and Optimization both end in StdCommit; any other commit type emits
                // nothing for the first segment.
                switch (_Master.TypeComit)
                {
                    case NewComp.ComitType.Normal:
                        {
                            StdCommit();
                            break;
                        }
                    case NewComp.ComitType.Optimization:
                        {
                            OptimizedComit();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Metodo di calcolo dell'impegno dell'offset
        /// </summary>
        private void StdCommit()
        {
            // The first segment to offset is the next element that is not discarded.
            while (ListToComp[ActIdx].IsScarto == true && ActIdx < (ListToComp.Count - 1))
                ActIdx++;

            // The previous end is set to this start point, so the commitment is built as a corner
            // at the start.
            XInit_Attuale = ListToComp[PrecIdx].AxisCounter[_Master.Axis1_PianoLav];
            YInit_Attuale = ListToComp[PrecIdx].AxisCounter[_Master.Axis2_PianoLav];
            XFinale_Precedente = XInit_Attuale;
            YFinale_Precedente = YInit_Attuale;

            XFinale_Attuale = ListToComp[ActIdx].AxisCounter[_Master.Axis1_PianoLav];
            YFinale_Attuale = ListToComp[ActIdx].AxisCounter[_Master.Axis2_PianoLav];
            // Using the first segment's own direction as the previous direction makes Intersezione
            // see a straight continuation (angle -π). For a first line from (0,0) to (10,0) with
            // UtRadius 2, the line–line branch then places the first offset point at (0,-2).
            AlfaFinale_Precedente = InitPrecAngle(ListToComp[ActIdx].m_CodeG);

            // Emitted points are checked against this point until the first move is written.
            Axisc ax = _Master.FirstPoint;
            Last_Xc = ax.AxisCounter[_Master.Axis1_PianoLav];
            Last_Yc = ax.AxisCounter[_Master.Axis2_PianoLav];

            AlfaLastUncomp = Math.Atan2(YFinale_Precedente - Last_Yc, XFinale_Precedente - Last_Xc);


            // Return values are not used here either; failure shows only through ActIdx.
            if (ListToComp[ActIdx].m_CodeG > 1)
                CpArco();
            else
                CpLinea();
        }

        /// <summary>
        /// Metodo di calcolo dell'impegno Offset Ottimizzato
        /// </summary>
        private void OptimizedComit()
        {
            if (_Master.TypeComit == NewComp.ComitType.Tangency)
            {
            }
            // Reached for every commit type routed here, so the optimized commitment currently
            // behaves like the standard one.
            StdCommit();
        }

        /// <summary>
        /// Metodo per la compensazione in uscita.
        /// </summary>
        private void CompExit()
        {
            // With NoTangency the last input element itself is appended as a line, so the path
            // returns to the uncompensated end point.
            if (_Master.ComitTangency == NewComp.ComitType.NoTangency)
            {
                Axisc Elem = ListToComp[ActIdx];
                Elem.m_CodeG = 1;
                ListCompensated.Add(Elem);
            }


        }

        /// <summary>
        /// Metodo di compensazione del tratto.
        /// </summary>
        private bool CompensaTratto()
        {
            bool err;
            if (ListToComp[ActIdx].m_CodeG < 2)
            {
                err = CpLinea();
                // When SimulaIso is set, or when PreviusLimit is 0 and Retrace is set, true is
                // returned whatever CpLinea reported.
                if (_Master.MyCpu.SimulaIso)
                    return true;
                if (_Master.MyCpu.PreviusLimit == 0)
                {
                    if (_Master.MyCpu.MyCpuCore.Retrace)
                        return true;
                }
                return err;
            }
            else if (ListToComp[ActIdx].m_CodeG > 1)
            {
                // Same override rules as the line branch, applied to the result of CpArco.
                err = CpArco();
                if (_Master.MyCpu.SimulaIso)
                    return true;
                if (_Master.MyCpu.PreviusLimit == 0)
                {
                    if (_Master.MyCpu.MyCpuCore.Retrace)
                        return true;
                }
                return err;
            }
            else
                return false;
        }

        /// <summary>
        /// Metodo di compensazione di un arco.
        /// </summary>
        public bool CpArco()
        {
            //Arco Inserimento Not Used
            ArcoIns.Use = false;
            bool err;
            int wGCode;
            double wRadAxPialav, dist_attuale, dist_prima;


            // The sign of UtRadius selects the side: from the formulas in InsArco, positive values
            // offset to the right of the travel direction.
            var TempRadius = this._Master.UtRadius;

            wGCode = ListToComp[ActIdx].m_CodeG;
            wRadAxPialav = ListToComp[ActIdx].m_Count_R;
            CooI_Attuale = ListToComp[ActIdx].m_Count_I;
            CooJ_Attuale = ListToComp[ActIdx].m_Count_J;
            double xArr = ListToComp[ActIdx].AxisCounter[_Master.Axis1_PianoLav];
            double yArr = ListToComp[ActIdx].AxisCounter[_Master.Axis2_PianoLav];
            XInit_Attuale = ListToComp[ActIdx - 1].AxisCounter[_Master.Axis1_PianoLav];
            YInit_Attuale = ListToComp[ActIdx - 1].AxisCounter[_Master.Axis2_PianoLav];
           
            if (wRadAxPialav != double.MaxValue)
            {
                if (!_Master.MyCpu.GetCenter(XInit_Attuale, YInit_Attuale, xArr, yArr, wRadAxPialav, wGCode, ListToComp[ActIdx].LongWay, out CooI_Attuale, out CooJ_Attuale))
                    return false;
            }
            else
            {
                // With an I/J centre, the distances to the start and end must agree within 0.01;
                // otherwise the arc is rejected.
                dist_attuale = cl_lenv((CooI_Attuale - xArr), (CooJ_Attuale - yArr));
                dist_prima = cl_lenv((CooI_Attuale - XInit_Attuale), (CooJ_Attuale - YInit_Attuale));
                if (Math.Abs(dist_prima - dist_attuale) > 0.01)
                    return false;
                // If one distance equals the ceiling of the other, the ceiling is used as the
                // radius. For example, 4.9999995 and 5.0 give a radius of 5.
                if ((Math.Ceiling(dist_attuale) == dist_prima) || (Math.Ceiling(dist_prima) == dist_attuale))
                    wRadAxPialav = Math.Ceiling(dist_attuale);
                else
                    wRadAxPialav = dist_attuale;
            }

            // dipende da GCode
            if (wGCode == 2)
                Raggio_Comp = wRadAxPialav - TempRadius;
            else
                Raggio_Comp = wRadAxPialav + TempRadius;
            
            

            // A negative compensated radius means the tool does not fit inside the arc; the arc is
            // marked so the next pass handles it as a line.
            if (Raggio_Comp < 0)
            {
                ScartaTratto(NewComp.TypeScarto.TrattoAct);
                return false;
            }
            
            // A radius of exactly zero is raised to 0.001 so the emitted arc keeps a non-zero
            // radius.
            if (Raggio_Comp == 0)
            {
                Raggio_Comp = 0.001;
            }            

            // Radial angles of the start and end points seen from the centre.
            AlfaInit_Attuale = Math.Atan2(YInit_Attuale - CooJ_Attuale, XInit_Attuale - CooI_Attuale);
            AlfaIinit_Attuale_Centro = AlfaInit_Attuale;

            AlfaFinale_Attuale = Math.Atan2(yArr - CooJ_Attuale, xArr - CooI_Attuale);
            AlfaFinale_Attuale_Centro = AlfaFinale_Attuale;
            
            // The tangent is the radial angle minus 90° for clockwise arcs and plus 90° otherwise.
            // With centre (0,0) and start (10,0), a clockwise arc starts heading -π/2, i.e.
            // downward.
            if (wGCode == 2)
            {
                AlfaInit_Attuale = AlfaInit_Attuale - R90;
                AlfaFinale_Attuale = AlfaFinale_Attuale - R90;
            }
            else                 
            {
                AlfaInit_Attuale = AlfaInit_Attuale + R90;
                AlfaFinale_Attuale = AlfaFinale_Attuale + R90;
            }
            
            // A failed join marks the current arc and returns false.
            err=Intersezione();
            if (err == false)
            {
                ScartaTratto(NewComp.TypeScarto.TrattoAct);
                return false;
            }

            if (err)
                return err;
            else
                return true;

        }

        /// <summary>
        /// Metodo di compensazione di una linea.
        /// </summary>
        public bool CpLinea()
        {
            // The start comes from the element right before ActIdx, while Lineto and the Z check
            // below use PrecIdx.
            XInit_Attuale = ListToComp[ActIdx - 1].AxisCounter[_Master.Axis1_PianoLav];
            YInit_Attuale = ListToComp[ActIdx - 1].AxisCounter[_Master.Axis2_PianoLav];
            XFinale_Attuale = ListToComp[ActIdx].AxisCounter[_Master.Axis1_PianoLav];
            YFinale_Attuale = ListToComp[ActIdx].AxisCounter[_Master.Axis2_PianoLav];
            ArcoIns.Use = false;


            bool err;
            // A segment with no length in the plane has no direction, so it cannot be offset.
            if (XInit_Attuale == XFinale_Attuale && YInit_Attuale == YFinale_Attuale)
            {

                //controllo su stessa posizione effettiva assi
                bool tryRipeti = false;
                // If a Z axis is configured and Z differs between PrecIdx and ActIdx, the move is
                // kept. It is emitted as a line at the previous element's own plane position, and
                // ActIdx is not cleared.
                if (_Master.MyCpu.GetAsseZ != -1)
                {
                    if (ListToComp[PrecIdx].AxisCounter[_Master.MyCpu.GetAsseZ] != ListToComp[ActIdx].AxisCounter[_Master.MyCpu.GetAsseZ])
                        tryRipeti = true;
                }

                if (tryRipeti)
                {
                    Axisc Elem = ListToComp[PrecIdx];
                    Lineto(Elem.AxisCounter[_Master.Axis1_PianoLav], Elem.AxisCounter[_Master.Axis2_PianoLav]);
                }
                else
                    ScartaTratto(NewComp.TypeScarto.TrattoAct);

                return false;
            }

            // A line has the same direction at both ends.
            AlfaInit_Attuale = Math.Atan2(YFinale_Attuale - YInit_Attuale, XFinale_Attuale - XInit_Attuale);
            AlfaFinale_Attuale = AlfaInit_Attuale;
            err=Intersezione();
            // A failed join on a line marks the previous element, not the current one.
            if (err == false)
                ScartaTratto(NewComp.TypeScarto.TrattoPrec);

            return err;

        }
       #endregion

        #region Metodi di utilità
        /// <summary>
        /// Modifica i punti di intersezione
        /// </summary>
        private bool Intersezione()
        {
            // test stays 0 on success; 1 comes from a direction check that reported a reversal.
            Int32 test = 0;
            double angleInterView, alfa2init, alfafin1, Angle, xc = 0, yc = 0;
            bool isParallel = false;

            double TempRadius = _Master.UtRadius;
            
            alfa2init = AlfaInit_Attuale;
            alfafin1 = AlfaFinale_Precedente;
           
            // This is the angle between the reversed previous direction and the current direction.
            // After folding to [-π, π], a straight continuation gives ±π, a 90° left turn gives
            // π/2, a 90° right turn gives -π/2, and a full reversal gives 0.
            angleInterView = alfafin1 - R180 - alfa2init;
            if (angleInterView > R360) angleInterView = angleInterView - R360;
            else if (angleInterView < -R360) angleInterView = angleInterView + R360;
               
            // Angle is the folded value used for the insertion test and by ArcoArco;
            // angleInterView keeps the unfolded value for the line–line bisector.
            if (angleInterView > R180)
                Angle = angleInterView - R360;
            else if (angleInterView < -R180)
                Angle = angleInterView + R360;
            else
                Angle = angleInterView;
            

            // A corner arc is only considered between consecutive elements, and never for the
            // commitment or exit segments.
            if((ActIdx==PrecIdx+1)&&(PrimoTratto==false)&&(UltimoTratto==false))
            {                
                // With a negative radius (offset to the left), right turns are outside corners.
                // |Angle| shrinks from π toward 0 as the corner gets sharper, so ThInsArc sets the
                // gentlest corner that still gets an arc.
                if (TempRadius<0)
                { 
                    if (Angle >= -_Master.ThInsArc && Angle <= -0.01)
                    {                         
                        if ((ListToComp[PrecIdx].m_CodeG > 0) && (_Master.InsArcExt))
                        {
                            test = 0;
                            InsArco(0);
                            // The jump skips the intersection computation; test stays 0, so the
                            // step counts as successful.
                            goto PulismiAngolo;
                        }
                    }
                }
                else
                { 
                    // With a positive radius (offset to the right), left turns are outside
                    // corners, with the same ThInsArc limit.
                    if (Angle >= 0.01 && Angle <= _Master.ThInsArc)
                    {
                        if ((ListToComp[PrecIdx].m_CodeG > 0) && (_Master.InsArcExt))
                        {
                            test = 0;
                            InsArco(0);
                            goto PulismiAngolo;
                        } 
                    }
                }

            }


            // If either the previous or the current element is not a line, the join is solved in
            // ArcoArco as a line–circle or circle–circle intersection.
            if ((LastElemento != 1) || (ListToComp[ActIdx].m_CodeG > 1))
            {
                test = ArcoArco(Angle);
            }
            else
            {
                // Positive values are shifted by 2π before halving, which flips the bisector
                // direction while keeping |sin| and therefore the distance.
                if (angleInterView > 0 || angleInterView < -R360)
                    angleInterView = angleInterView + R360;

                if(PrimoTratto||UltimoTratto)
                { 
                    // With ImmediateComp the entry or exit point is offset by |UtRadius| from the
                    // previous end. The first segment uses the direction -AlfaLastUncomp, and the
                    // last uses the current start direction.
                    if (_Master.ImmediateComp)
                    {
                        double dist=Math.Abs(TempRadius);
                        
                        if (PrimoTratto)
                        {
                            angleInterView = -AlfaLastUncomp;
                            xc = XFinale_Precedente + (dist * Math.Cos(angleInterView));
                            yc = YFinale_Precedente + (dist * Math.Sin(angleInterView));
                        }
                        if (UltimoTratto)
                        {
                            angleInterView = AlfaInit_Attuale;
                            xc = XFinale_Precedente + (dist * Math.Cos(angleInterView));
                            yc = YFinale_Precedente + (dist * Math.Sin(angleInterView));
                        }
                    }
                    else
                    {
                        // The offset corner lies on the bisector at distance R/|sin(half angle)|.
                        // Example: previous direction 0, current π/2, corner (0,0), R 2. Then
                        // angleInterView is -3π/2, the half angle -3π/4, the bisector direction
                        // -π/4, and the distance 2.828, giving (2,-2). That point is where y=-2
                        // and x=2 meet.
                        Angle = angleInterView / 2;
                        angleInterView = alfa2init + Angle;
                        double dist;
                        // Half angles under 0.01 rad would divide by almost zero, so the corner
                        // point itself is used.
                        if (Math.Abs(Angle) > 0.01) dist = TempRadius / Math.Abs(Math.Sin(Angle));
                        else dist = 0;
                        xc = XInit_Attuale + (dist * Math.Cos(angleInterView));
                        yc = YInit_Attuale + (dist * Math.Sin(angleInterView));
                    }
                }
                else
                {
                    Angle = angleInterView / 2;
                    angleInterView = alfa2init + Angle;
                    double dist;
                    if (Math.Abs(Angle) > 0.01) dist = TempRadius / Math.Abs(Math.Sin(Angle));
                    else dist = 0;
                    xc = XInit_Attuale + (dist * Math.Cos(angleInterView));
                    yc = YInit_Attuale + (dist * Math.Sin(angleInterView));
                }

                if (!isParallel)
                {
                    // The direction check decides the result, but the line is emitted either way.
                    test = TestDirezione(xc, yc);
                        Lineto(xc, yc);
                }
                else
                {
                    test = TestDirezioneArc(xc, yc, ListToComp[ActIdx].m_CodeG);
                        ArcTo(CooI_Prec, CooJ_Prec, RaggioComp_prec, xc, yc);
                }
            }


            // The current angles become the previous ones for the next join, including when the
            // insertion arc jumped here.
            PulismiAngolo:
            AlfaInit_Precedente = AlfaInit_Attuale;
            AlfaFinale_Precedente = AlfaFinale_Attuale;
            AlfaInit_Precedente_Centro = AlfaIinit_Attuale_Centro;
            AlfaFinale_Precedente_Centro = AlfaFinale_Attuale_Centro;

            // true only when no direction check reported a reversal.
            if (test == 0)
                return true;

            return false;
        }

        /// <summary>
        ///  Questa funzione elimina o poggia in base al trattoda eliminare.
        /// </summary>
        private void ScartaTratto(NewComp.TypeScarto Tratto)
        {
            // The chosen element is changed on the input list so the restarted pass behaves
            // differently.
            Axisc Temp;

            if (Tratto == NewComp.TypeScarto.TrattoAct)
                Temp = ListToComp[ActIdx];
            else
                Temp = ListToComp[PrecIdx];

            // Arcs become lines (handled by their chord next time); lines are flagged and then
            // skipped.
            if (Temp.m_CodeG > 1)
                Temp.m_CodeG = 1;
            else
                Temp.IsScarto = true;

            // RemovedLine is set from ActIdx whichever element was marked; ActIdx = -1 is the
            // signal BlockComp checks.
            RemovedLine = ActIdx;
            ActIdx = -1;   
        }
      

        /// <summary>
        /// Restituisce true se elem è l'ultimo tratto della lista.
        /// </summary>
        private bool IsLastElement(List<Axisc> List, Axisc elem, out int err)
        {
            err = 0;
            // IndexOf matches with Equals, so an element equal to the last one also counts as
            // last.
            if (List.IndexOf(elem) == ListToComp.Count - 1)
                return true;

            int pos = List.Count - 1;

            // If the final element is discarded, the one before it counts as last; only one step
            // back is taken.
            if (List[pos].IsScarto && pos > 0)
                pos--;

            if (List[pos].Equals(elem))
                return true;


            // With the three or more elements BlockComp requires, pos cannot be 0 here, so err
            // stays 0 for those calls.
            if (pos == 0)
                err = 1;

            return false;
        }

        /// <summary>
        /// Calcola il raggio dato dx e dy tra due punti
        /// </summary>
        private double cl_lenv(double ddx, double ddy)
        {
            double angle, dist;


            // The length is the larger component divided by the sine or cosine of the vector's
            // angle, which avoids dividing by a value near zero. For dx 3 and dy 4 the angle is
            // 0.927, whose sine is 0.8, and 4/0.8 gives 5.
            angle = Math.Atan2(ddy, ddx);
            if (Math.Abs(ddx) <= Math.Abs(ddy))
                dist = Math.Abs(ddy / Math.Sin(angle));
            else
                dist = Math.Abs(ddx / Math.Cos(angle));

            return dist;

        }

        /// <summary>
        /// Metodo per l'inserimento di un arco.
        /// </summary>
        private void InsArco(double dist)
        {
            double xc, yc;
            double TempRadius;
            TempRadius = _Master.UtRadius;
           
            // After a line, the path first goes to the end of the previous offset line. That is
            // the corner plus R times (sin, -cos) of its direction; a corner (10,0) with direction
            // 0 and R 2 gives (10,-2).
            if (LastElemento == 1)
            {

                xc = XInit_Attuale + TempRadius * Math.Sin(AlfaFinale_Precedente);
                yc = YInit_Attuale - TempRadius * Math.Cos(AlfaFinale_Precedente);


                // If that point would reverse the path, the last emitted point is repeated
                // instead.
                if (TestDirezione(xc, yc) == 1)
                {
                    xc = Last_Xc;
                    yc = Last_Yc;
                }
                Lineto(xc, yc);
            }
            else
            {
                // After an arc, the previous offset arc is continued up to its own end radial
                // angle.
                xc = CooI_Prec + (RaggioComp_prec * Math.Cos(AlfaFinale_Precedente_Centro));
                yc = CooJ_Prec + (RaggioComp_prec * Math.Sin(AlfaFinale_Precedente_Centro));
                ArcTo(CooI_Prec, CooJ_Prec, RaggioComp_prec, xc, yc);
            }

            // The insertion arc ends where the current offset segment starts. That is on the
            // current offset circle for an arc, or the corner shifted along the current line's
            // right normal for a line.
            if (_Master.ImmediateComp && UltimoTratto)
            {
                xc = XFinale_Precedente + (Raggio_Comp * Math.Cos(AlfaInit_Attuale));
                yc = YFinale_Precedente + (Raggio_Comp * Math.Sin(AlfaInit_Attuale));
            }
            else
            {
                if (ListToComp[ActIdx].m_CodeG > 1)
                {
                    xc = CooI_Attuale + Raggio_Comp * Math.Cos(AlfaIinit_Attuale_Centro);
                    yc = CooJ_Attuale + Raggio_Comp * Math.Sin(AlfaIinit_Attuale_Centro);
                }
                else
                {
                    xc = XFinale_Precedente + TempRadius * Math.Sin(AlfaFinale_Attuale);
                    yc = YFinale_Precedente - TempRadius * Math.Cos(AlfaFinale_Attuale);
                }
            }

            // The arc is centred on the uncompensated corner with radius |UtRadius|. It turns
            // clockwise (G2) for negative radii and counter-clockwise (G3) for positive ones,
            // going around the outside of the corner.
            if (TempRadius < 0)
                InsArcTo(XFinale_Precedente, YFinale_Precedente, TempRadius, xc, yc, 2);
            else
                InsArcTo(XFinale_Precedente, YFinale_Precedente, TempRadius, xc, yc, 3);
        }

        /// <summary>
        /// Determina l'intersezione di un arco con un arco
        /// </summary>
        private int ArcoArco(double Beta)
        {
            double zx, zz;
            double d, TempRadius, k, beta2,Alpha;
            double TempAngleInit_Attuale;
            double xc, yc;
            int test;
            int TypeCodeG=ListToComp[ActIdx].m_CodeG;

            
            TempRadius = _Master.UtRadius;
            // For the commitment and exit pairs, a 90° difference between the previous end and
            // current start directions replaces the tool radius with ±0.0001, keeping its sign.
            // The difference is first reduced by π when it goes beyond ±π.
            if (PrimoTratto || UltimoTratto)
            {

                double deltaAngle = AlfaFinale_Precedente - AlfaInit_Attuale;
                if (deltaAngle > 0d && deltaAngle > Math.PI)
                    deltaAngle -= Math.PI;
                else if (deltaAngle < 0d && deltaAngle < -Math.PI)
                    deltaAngle += Math.PI;
                if (Math.Abs(Math.PI / 2 - Math.Abs(deltaAngle)) < 0.000001)
                {


                    if (PrimoTratto)
                    {
                        if (_Master.UtRadius > 0)
                            TempRadius = 0.0001;
                        else
                            TempRadius = -0.0001;
                    }

                    if (UltimoTratto)
                    {
                        if (_Master.UtRadius > 0)
                            TempRadius = 0.0001;
                        else
                            TempRadius = -0.0001;
                    }



                }
            }

            //Arco Inserimento Not Used
            ArcoIns.Use = false;
            // Previous and current are both arcs: the join is an intersection of the two offset
            // circles.
            if (LastElemento > 1 && ListToComp[ActIdx].m_CodeG > 1)
            {
                TempAngleInit_Attuale = AlfaFinale_Precedente_Centro;
                d = CooJ_Attuale - CooJ_Prec;
                zx = CooI_Attuale - CooI_Prec;

                // Concentric circles, or a corner within 0.001 of a straight continuation, take
                // the previous arc's end radial angle directly.
                if (((Math.Abs(zx) < 0.00001) && (Math.Abs(d) < 0.00001)) ||
                    (Math.Abs(Math.Abs(Beta) - R180) < 0.001))                
                {
                    Alpha = AlfaFinale_Precedente_Centro;
                    goto CompRad;
                }

                // zz is the distance between the centres, computed with the same larger-component
                // method as cl_lenv.
                beta2 = Math.Atan2(d, zx);
                if (Math.Abs(d) < Math.Abs(zx))
                    zz = zx / Math.Cos(beta2);
                else
                    zz = d / Math.Sin(beta2);

                // By the law of cosines, k is the cosine of the angle at the previous centre
                // between the centre line and an intersection point. For centres 10 apart with
                // radii 6 and 8, k is (100+36-64)/120 = 0.6, giving an angle of 0.927.
                k = ((zz * zz) + (RaggioComp_prec * RaggioComp_prec) - (Raggio_Comp * Raggio_Comp)) / (2 * zz * RaggioComp_prec);
                d = beta2;
            }
            else
            {
                if (LastElemento == 1)
                {
                    // Line before arc: the current offset circle is copied into the "Prec" fields,
                    // so the point found below lies on the current circle.
                    TempAngleInit_Attuale = AlfaIinit_Attuale_Centro;

                    CooI_Prec = CooI_Attuale;
                    CooJ_Prec = CooJ_Attuale;
                    RaggioComp_prec = Raggio_Comp;

                    // zz is the signed distance from the circle centre to the previous offset
                    // line, measured along that line's left normal. The line passes through the
                    // previous end with direction AlfaFinale_Precedente and is shifted by
                    // TempRadius.
                    zx = -AlfaFinale_Precedente;

                    if (_Master.ImmediateComp)
                    {
                        if (PrimoTratto)
                        {
                            // With ImmediateComp on the first segment, the un-offset line from
                            // FirstPoint is used instead.
                            zx = -AlfaLastUncomp;
                            TempRadius = 0;
                        }
                    }

                    zz = (((YFinale_Precedente - CooJ_Prec) * Math.Cos(zx))) + ((XFinale_Precedente - CooI_Prec) * Math.Sin(zx)) - TempRadius;
                }
                else
                {
                    // Remaining case: the previous element is not a line and the current one is
                    // not an arc. The current offset line through the current start is intersected
                    // with the previous offset circle.
                    if (_Master.ImmediateComp)
                    {
                        if (UltimoTratto)
                            TempRadius = 0;
                    }
                    TempAngleInit_Attuale = AlfaFinale_Precedente_Centro;
                    zx = -AlfaFinale_Attuale;
                    zz = (((YInit_Attuale - CooJ_Prec) * Math.Cos(zx))) + ((XInit_Attuale - CooI_Prec) * Math.Sin(zx)) - TempRadius;
                }

                // Dividing by the circle radius gives the cosine of the angle from the normal
                // direction d to the intersection point.
                k = zz / RaggioComp_prec;
                d = R90 - zx;
            }

            // If the line or circle misses the previous circle by more than 1e-7, the two are
            // joined with an insertion arc instead, and 0 is returned. Values that only just
            // exceed 1 are treated as tangent.
            if (k > 1)
            {
                if (k > 1.0000001 && TypeCodeG > 0)
                {
                    InsArco(zz);
                    return 0;
                }

                Alpha = d;
            }
            else if (k < -1)
            {
                if (k < -1.0000001 && TypeCodeG > 0)
                {
                    InsArco(zz);
                    return 0;
                }
                Alpha = d - R180;
            }
            else
            {
                // Of the two intersection angles d ± Alpha, the one closer to the reference angle
                // (by diff) is kept.
                Alpha = Math.Acos(k);
                double Angl1 = d + Alpha;
                double Angl2 = d - Alpha;
                double diff1 = diff(Angl1, TempAngleInit_Attuale);
                double diff2 = diff(Angl2, TempAngleInit_Attuale);
                if (diff1 < diff2)
                    Alpha = Angl1;
                else
                    Alpha = Angl2;
            }

            // The join point on the previous circle, or on the current circle in the line–arc
            // case.
            CompRad:
            xc = CooI_Prec + RaggioComp_prec * Math.Cos(Alpha);
            yc = CooJ_Prec + RaggioComp_prec * Math.Sin(Alpha);
            // After an arc, the previous offset arc is emitted up to the point; otherwise a line
            // to it.
            if (LastElemento > 1)
            {
                test = TestDirezioneArc(xc, yc, ListToComp[PrecIdx].m_CodeG);
                    ArcTo(CooI_Prec, CooJ_Prec, RaggioComp_prec, xc, yc);
            }
            else
            {
                test = TestDirezione(xc, yc);
                    Lineto(xc, yc);
            }
            // A reversal marks the previous element and sets ActIdx to -1; 0 is still returned, so
            // the caller's success flag stays true.
            if (test == 1)
                ScartaTratto(NewComp.TypeScarto.TrattoPrec);

            return 0;


        }

        /// <summary>
        /// Metodo controllo direzione linea.
        /// </summary>
        private int TestDirezione(double xc, double yc)
        {
            // Ang1 is the direction of the previous uncompensated segment, and Ang2 the direction
            // from the last emitted point to the candidate point.
            double Ang1 = Math.Atan2(YInit_Attuale - YStart_NonComp,
                 XInit_Attuale - XStart_NonComp);
            double Ang2 = Math.Atan2(yc - Last_Yc, xc - Last_Xc);
            // Atan2 can give π or -π for the same direction depending on a signed zero, so signs
            // are aligned when one angle is exactly π.
            if (Ang1 == R180 || Ang2 == R180)
                if (!(Math.Sign(Ang1) == Math.Sign(Ang2)))
                    Ang1 = -Ang1;
            double AngTest1 = Math.Abs(Math.Abs(Ang1) - R180);

            double AngTest2 = Math.Abs(Math.Abs(Ang2) - R180);
            // Both directions within 0.01 rad of ±π count as matching.
            if (AngTest1 < 1E-02 && AngTest2 < 1E-02) return 0;
            // The result is 1 whenever the two angles have strictly opposite signs. For example,
            // Ang1 0.5 and Ang2 -0.5 give 1.
            if (Ang1 < 0 && Ang2 > 0) return 1;
            if (Ang1 > 0 && Ang2 < 0) return 1;
            return 0;
        }
        /// <summary>
        /// Metodo controllo arco
        /// </summary>
        private int TestDirezioneArc(double xc, double yc, int GCode)
        {
            double Ang1 = Math.Atan2(YInit_Attuale - YStart_NonComp, XInit_Attuale - XStart_NonComp);
            double Ang2 = Math.Atan2(yc - Last_Yc, xc - Last_Xc);
            // A candidate that coincides with the last emitted point (within 1e-7) returns 1.
            double dist = Math.Sqrt(Math.Pow(yc - Last_Yc, 2) + Math.Pow(xc - Last_Xc, 2));
            if (Ang1 == R180 || Ang2 == R180)
                if (!(Math.Sign(Ang1) == Math.Sign(Ang2)))
                    Ang1 = -Ang1;
            double AngTest1 = Math.Abs(Math.Abs(Ang1) - R180);
            double AngTest2 = Math.Abs(Math.Abs(Ang2) - R180);
            if (dist<0.0000001) return 1;
            if (AngTest1 < 1E-02 && AngTest2< 1E-02) return 0;
            if (Ang1 - Ang2 == 0) return 0;
            // 1 is returned only from this check and the coincident-point check above; past this
            // point every path returns 0.
            if (Math.Abs(Math.Abs(Ang2) - Math.Abs(Ang1)) > R90) return 1;
            if (GCode == 2)
            {
                if (!(Math.Sign(Ang2 - Ang1) == Math.Sign(Ang2))) return 0;
            }
            else if (GCode == 3)
            {
                if (Math.Sign(Ang2 - Ang1) == Math.Sign(Ang2)) return 0;
            }
            return 0;
        }

        /// <summary>
        /// Crea un nuovo tratto di tipo LINEA
        /// </summary>
        private void Lineto(double Xc, double Yc)
        {
            Axisc Temp = new Axisc();
            // Leghiamo i valori del tratto precedente
            Temp.AxisCounter = (double[])ListToComp[PrecIdx].AxisCounter.Clone();
            Temp.m_CodeG = 1;
            Temp.Nlinea = ListToComp[PrecIdx].Nlinea;
            Temp.Vel = ListToComp[PrecIdx].Vel;

            Temp.AxisCounter[_Master.Axis1_PianoLav] = Xc;
            Temp.AxisCounter[_Master.Axis2_PianoLav] = Yc;

            // Last_Xc/Last_Yc must follow every emitted point because the direction checks measure
            // from them.
            ListCompensated.Add(Temp);
            Last_Xc = Xc;
            Last_Yc = Yc;

        }

        /// <summary>
        /// Crea un nuovo tratto di tipo ARCO
        /// </summary>
        private void ArcTo(double Cx, double Cy, double R, double Ex, double Ey)
        {
            Axisc Temp = new Axisc();

            Temp.AxisCounter = (double[])ListToComp[PrecIdx].AxisCounter.Clone();
            // The arc direction is taken from the PrecIdx element, so the emitted arc turns the
            // same way as the arc being continued.
            Temp.m_CodeG = ListToComp[PrecIdx].m_CodeG;

            Temp.Nlinea = ListToComp[PrecIdx].Nlinea;

            Temp.Vel = ListToComp[PrecIdx].Vel;


            Temp.m_Count_I = Cx;
            Temp.m_Count_J = Cy;
            Temp.m_Count_R = R;
            Temp.Nlinea = ListToComp[PrecIdx].Nlinea;


            Temp.AxisCounter[_Master.Axis1_PianoLav] = Ex;
            Temp.AxisCounter[_Master.Axis2_PianoLav] = Ey;

            ListCompensated.Add(Temp); Last_Xc = Ex; Last_Yc = Ey;


        }

        /// <summary>
        ///  Crea un nuovo tratto di tipo ARCO DI INSERIMENTO
        /// </summary>
        private void InsArcTo(double Cx, double Cy, double R, double Ex, double Ey, int TipoG)
        {
            Axisc Temp = new Axisc();



            Temp.AxisCounter = (double[])ListToComp[PrecIdx].AxisCounter.Clone();
            // The direction comes from the caller (2 or 3), because the corner arc's turn depends
            // on the offset side, not on the input element.
            Temp.m_CodeG = TipoG;
            Temp.Nlinea = -ListToComp[PrecIdx].Nlinea;

            Temp.Vel = ListToComp[PrecIdx].Vel;

            Temp.m_Count_I = Cx;
            Temp.m_Count_J = Cy;
            // The radius is stored positive since the side is already encoded in TipoG; LongWay
            // false selects the short arc.
            Temp.m_Count_R = Math.Abs(R);
            Temp.Nlinea = ListToComp[PrecIdx].Nlinea;

            Temp.AxisCounter[_Master.Axis1_PianoLav] = Ex;
            Temp.AxisCounter[_Master.Axis2_PianoLav] = Ey;
            Temp.LongWay = false;
            
            ListCompensated.Add(Temp);
            Last_Xc = Ex;
            Last_Yc = Ey;
            

        }

        /// <summary>
        /// ritorna il valore tra 0 e 180 dell'angolo tra due direzioni
        /// </summary>
        /// <param name="a">primo angolo</param>
        /// <param name="b">secondo angolo</param>
        /// <returns>differenza</returns>
        private double diff(double a, double b)
        {
            // The difference is folded so the result stays within [0, π]. For example, a = 3.0 and
            // b = -3.0 give 6.0, which folds to |6.0 - 6.283| = 0.283.
            double d = Math.Abs(a - b);
            if (d > R180) d = Math.Abs(d - R360);
            return d;
        }
        #endregion

    }


}
