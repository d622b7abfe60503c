/*
 * Smooths runs of short linear moves in VarCpu[0].LhK by replacing them with points sampled from a
 * B-spline. Nurbs scans the part of the list not yet analysed and gathers consecutive elements
 * with m_CodeG 1 and short steps into _Interpola. It passes each run, with its start point and
 * total length, to Bspline; all other elements go through unchanged. Bspline may split the run's
 * entry segment with SpezzaPrimoTratto, evaluates the curve with RbSpline and rebuilds elements
 * carrying mapped line numbers and speeds. It also sets a tangential axis through NewAngTang and
 * CalcAng. Processed elements are flagged NurbsAnalize, so later calls resume after them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Windows.Forms;

namespace GalmeNex
{
    #region " Classe NsNurbs"
    /// <summary>
    /// Classe di gestione della Nurbs
    /// </summary>
    internal class NsNurbs
    {
        #region"___Variabili___"
        /// <summary>Link a Master</summary>
        private Master MyMaster;

        /// <summary>
        /// UseNurbs is not set by the constructor and starts false, so Nurbs does nothing until a
        /// caller enables it.
        /// </summary>
        internal Snurbs Fnurbs;
        public struct Snurbs
        {
            /// <summary>Active Nurbs Control</summary>
            public bool UseNurbs;

            /// <summary>Minima Lunghezza tratto</summary>
            public double LenMinBspline;

            /// <summary>Nurbs Polinomiale</summary>
			public int NurbsOrder;

            /// <summary>Lunghezza minima del segemento da interpolare</summary>
            public double LenMinSegmentSpline;
        }
        #endregion

        /// <summary>
        /// Costruttore della classe, inizializzazioni delle variabili.
        /// </summary>
        /// <param name="My">Espone il Master</param>
        internal NsNurbs(Master My)
        {
            MyMaster = My;
            // NurbsOrder is passed to RbSpline as the curve order k; order 3 gives quadratic
            // pieces.
            Fnurbs.NurbsOrder = 3;
            // A step shorter than LenMinBspline, or one that follows such a step, is queued for
            // smoothing.
            Fnurbs.LenMinBspline = 0.2;
            // LenMinSegmentSpline is both the shortest run length worth fitting and the spacing
            // that sets how many points the curve yields.
            Fnurbs.LenMinSegmentSpline = 0.2;
        }

        /// <summary>
        /// Esegui il NURBS del codice NCD
        /// </summary>
        internal void Nurbs()
        {
            if (!Fnurbs.UseNurbs) return;
            // With fewer than two elements there is nothing to join.
            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count < 2) return;
            // assez is -1 when there is no Z axis; Z is then treated as 0 throughout.
            int assez = MyMaster.GetLink.MyCpu.GetAsseZ;

            IList<Axisc> _Continua = new List<Axisc>(); //Entita non interpolate
            IList<Axisc> _Interpola = new List<Axisc>(); //Entita da interpolare
            int px = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int py = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];

            double Actz = 0, Tlen = 0, LastLen = 0;
            double minlen = Fnurbs.LenMinBspline;
            double StartX, StartY, StartZ;
            double LastX, LastY;
            bool EsitoComp = false;

            int k = 0;
            // k becomes the index of the first element not flagged NurbsAnalize, or Count when
            // every element is flagged.
            for (k = 0; k < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; k++)
            {
                if (!MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].NurbsAnalize) break;
            }
            // When k is within three of the end, for example k = 7 in a list of 10, there are too
            // few new elements and the call does nothing.
            if (k >= MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count - 3) return;

            //Copia elementi nurbs-analizzati iniziali
            if (k > 3) k -= 3;
            // k backs up three elements (k = 10 becomes 7) so that a new curve can take in already
            // processed moves; for k from 1 to 3 nothing is backed up. Elements before k are
            // copied unchanged.
            if (k > 0) for (int i = 0; i < k; i++) _Continua.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);

            // Last starts at element k itself, so that element compares equal to itself in the
            // first iteration, passes straight through and becomes the first run start.
            LastX = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AxisCounter[px];
            LastY = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AxisCounter[py];
            if (assez != -1)
                Actz = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[k].AxisCounter[assez];
            StartX = LastX;
            StartY = LastY;
            StartZ = Actz;
            EsitoComp = false;
            MyMaster.GetLink.MyCpu.SetLastAng(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[0]);
            for (int i = k; i < MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count; i++)
            {
                double PtXc = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].AxisCounter[px];
                double PtYc = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].AxisCounter[py];
                double PtZc = 0;
                if (assez != -1) PtZc = MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].AxisCounter[assez];

                // EsitoComp is true when the point has moved from the previous one in the plane or
                // in Z.
                if (PtXc != LastX || PtYc != LastY || PtZc != Actz) EsitoComp = true; else EsitoComp = false;

                //Lunghezza brevie analise se e interpolabile
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].m_CodeG != 1 || !EsitoComp)
                {
                    // An element whose m_CodeG is not 1, or a repeated point, ends the current
                    // run. A run of three or more points is fitted, shorter runs are copied as
                    // they are, and the element itself is then appended and becomes the new start.
                    if (_Interpola.Count > 2)
                        _Interpola = Bspline(_Interpola, StartX, StartY, StartZ, Tlen);
                    for (int j = 0; j < _Interpola.Count; j++)
                    {
                        _Interpola[j].NurbsAnalize = true;
                        _Continua.Add(_Interpola[j]);
                    }
                    _Interpola.Clear();
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].NurbsAnalize = true;
                    _Continua.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);

                    LastX = PtXc;
                    LastY = PtYc;
                    Actz = PtZc;
                    StartX = LastX;
                    StartY = LastY;
                    StartZ = Actz;
                    LastLen = 0;
                    Tlen = 0;
                    MyMaster.GetLink.MyCpu.SetLastAng(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
                    continue;
                }

                // GetLenTratto measures the step from the last point, and Tlen accumulates the
                // path length of the current run.
                double Len3D = MyMaster.GetLink.MyCpu.GetLenTratto(PtXc, PtYc, PtZc, LastX, LastY, Actz);
                Tlen += Len3D; //Calcola Len 
                // A step is queued when it or the step before it is shorter than minlen, so the
                // point ending a long step after a short one still joins the run. LastLen is 0
                // after each reset, so with a positive minlen the first point after a start is
                // always queued.
                if (Len3D < minlen || LastLen < minlen)
                {
                    _Interpola.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
                    LastX = PtXc;
                    LastY = PtYc;
                    Actz = PtZc;
                    LastLen = Len3D;
                }
                else
                {
                    // A long step after a long step closes the run: it is fitted if it has three
                    // or more points and appended, then this element is appended and starts a new
                    // run.
                    if (_Interpola.Count > 2)
                        _Interpola = Bspline(_Interpola, StartX, StartY, StartZ, Tlen);
                    if (_Interpola.Count > 0)
                        for (int j = 0; j < _Interpola.Count; j++)
                        {
                            _Interpola[j].NurbsAnalize = true;
                            _Continua.Add(_Interpola[j]);
                        }
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i].NurbsAnalize = true;
                    _Continua.Add(MyMaster.GetLink.MyCpu.VarCpu[0].LhK[i]);
                    _Interpola.Clear();
                    StartX = PtXc;
                    StartY = PtYc;
                    StartZ = PtZc;
                    Tlen = 0;
                    LastX = PtXc;
                    LastY = PtYc;
                    Actz = PtZc;
                    LastLen = Len3D;
                }
            }

            // The run still open at the end of the list is flushed the same way.
            if (_Interpola.Count > 2)
                _Interpola = Bspline(_Interpola, StartX, StartY, StartZ, Tlen);
            if (_Interpola.Count > 0)
                for (int j = 0; j < _Interpola.Count; j++)
                {
                    _Interpola[j].NurbsAnalize = true;
                    _Continua.Add(_Interpola[j]);
                }

            // LhK keeps its instance; only its contents are replaced with _Continua, in order.
            MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Clear();
            for (int i = 0; i < _Continua.Count; i++)
                MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Add(_Continua[i]);
        }

        /// <summary>
        /// Aggiorna se esiste l'asse TANGENZIALE
        /// </summary>
        /// <param name="Tmp">Lista dove trovare angolo oggetto</param>
        /// <param name="Index">Indice dell'oggetto</param>
        /// <param name="Oldx">Vecchia X</param>
        /// <param name="Oldy">Vecchia Y</param>
        private void NewAngTang(ref IList<Axisc> Tmp, int Index, double Oldx, double Oldy)
        {
            // AxisTang equal to -1 means there is no tangential axis, so nothing is written.
            if (MyMaster.GetLink.MyCpu.AxisTang == -1) return;
            int px = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int py = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];

            double ActX, ActY;
            // The direction is taken from the element before Index, or from Oldx/Oldy when Index
            // is the first element.
            if (Index == 0)
            {
                ActX = Oldx;
                ActY = Oldy;
            }
            else
            {
                ActX = Tmp[Index - 1].AxisCounter[px];
                ActY = Tmp[Index - 1].AxisCounter[py];
            }

            // An Index past the end is clamped to the last element.
            if (Index >= Tmp.Count) Index = Tmp.Count - 1;
            double dX = Tmp[Index].AxisCounter[px];
            double dY = Tmp[Index].AxisCounter[py];

            // The current tangential value is passed along so that CalcAng can keep it when the
            // two points coincide.
            double Angolo = CalcAng(ActX, ActY, dX, dY, Tmp[Index].AxisCounter[MyMaster.GetLink.MyCpu.AxisTang]);
            Tmp[Index].AxisCounter[MyMaster.GetLink.MyCpu.AxisTang] = Angolo;
        }

        /// <summary>
        /// Calcola e ritorna l'angolo dei due punti
        /// </summary>
        /// <param name="StartX">Valore X1 punto di partenza</param>
        /// <param name="StartY">Valore Y1 punto di partenza</param>
        /// <param name="EndX">Valore X2 punto di ritorno</param>
        /// <param name="EndY">Valore Y2 punto di ritorno</param>
        /// <param name="ActAng">Angolo attuale</param>
        /// <returns>L'angolo da usare al passaggio successivo</returns>
        private double CalcAng(double StartX, double StartY, double EndX, double EndY, double ActAng)
        {
            // Coincident points have no direction, so the previous angle is kept.
            if (StartX == EndX && StartY == EndY) return ActAng;
            // After conversion, Math.Atan2 gives an angle in degrees from -180 to 180.
            double Angle = Math.Atan2(EndY - StartY, EndX - StartX);
            Angle = Angle * 180 / Math.PI;
            if (Angle > 360) Angle -= 360; //Normalizza l'angolo finale.
            if (Angle > 180) Angle = 360 - Angle; //Per non entrare in conflitto con le slitte
            // Negative results are raised by 360, so the result lies in [0, 360). For example, a
            // step of (0, -1) gives -90 and then 270, and (-1, 0) gives 180.
            if (Angle < 0) Angle = 360 + Angle; //GIusta anche così
            return Angle;
        }

        /// <summary>
        /// Spezza nuovamente il primo elemento che storce la linea
        /// </summary>
        /// <param name="KnotList">Lista da analizzare</param>
        /// <param name="Oldx">Precedente X</param>
        /// <param name="Oldy">Precedente Y</param>
        /// <param name="Oldz">Precedente Z</param>
        private void SpezzaPrimoTratto(ref IList<Axisc> KnotList, double Oldx, double Oldy, double Oldz)
        {
            int px = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int py = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            double StartX = Oldx;
            double StartY = Oldy;
            double StartZ = Oldz;

            double CrtX = KnotList[0].AxisCounter[px] - StartX;
            double CrtY = KnotList[0].AxisCounter[py] - StartY;
            double CrtZ;
            int assez = MyMaster.GetLink.MyCpu.GetAsseZ;
            if (assez != -1) CrtZ = KnotList[0].AxisCounter[assez] - StartZ; else CrtZ = 0;
            // CrtL is the length of the entry segment from the start point to KnotList[0], and
            // NexL that of the next segment; at least two elements are needed, and Nurbs passes
            // runs of three or more.
            double CrtL = Math.Sqrt(CrtX * CrtX + CrtY * CrtY + CrtZ * CrtZ);

            StartX = KnotList[0].AxisCounter[px];
            StartY = KnotList[0].AxisCounter[py];
            if (assez != -1) StartZ = KnotList[0].AxisCounter[assez]; else StartZ = 0;
            double NexX = KnotList[1].AxisCounter[px] - StartX;
            double NexY = KnotList[1].AxisCounter[py] - StartY;
            double NexZ;
            if (assez != -1) NexZ = KnotList[1].AxisCounter[assez] - StartZ; else NexZ = 0;
            double NexL = Math.Sqrt(NexX * NexX + NexY * NexY + NexZ * NexZ);

            // Both segments are reduced to unit direction vectors so that only their directions
            // are compared.
            double CrtDirX = CrtX / CrtL;
            double CrtDirY = CrtY / CrtL;
            double CrtDirZ = CrtZ / CrtL;

            double NexDirX = NexX / NexL;
            double NexDirY = NexY / NexL;
            double NexDirZ = NexZ / NexL;

            bool KeepComp = false;
            // When any component of the two unit directions differs by 0.02 or more, the entry is
            // treated as a turn. For example, (1, 0, 0) against (0.6, 0.8, 0) differs by 0.4 in X;
            // a straight entry returns unchanged.
            if (Math.Abs(NexDirX - CrtDirX) >= 0.02) KeepComp = true;
            if (Math.Abs(NexDirY - CrtDirY) >= 0.02) KeepComp = true;
            if (Math.Abs(NexDirZ - CrtDirZ) >= 0.02) KeepComp = true;
            if (!KeepComp) return;

            // Half the entry segment, used to place a new point at its midpoint.
            CrtX = (KnotList[0].AxisCounter[px] - Oldx) / 2;
            CrtY = (KnotList[0].AxisCounter[py] - Oldy) / 2;
            if (assez != -1) CrtZ = (KnotList[0].AxisCounter[assez] - Oldz) / 2;

            // The inserted point copies every axis of KnotList[0], then replaces the plane axes
            // and Z with the midpoint and takes KnotList[0]'s line number and speed; inserting at
            // index 0 makes it the first control point.
            Axisc Tmp = new Axisc();
            Tmp.AxisCounter = new double[KnotList[0].AxisCounter.Length];
            KnotList[0].AxisCounter.CopyTo(Tmp.AxisCounter, 0);
            Tmp.AxisCounter[px] = Oldx + CrtX;
            Tmp.AxisCounter[py] = Oldy + CrtY;
            if (assez != -1) Tmp.AxisCounter[assez] = Oldz + CrtZ;
            Tmp.m_CodeG = 1;
            Tmp.Nlinea = KnotList[0].Nlinea;
            Tmp.Vel = KnotList[0].Vel;
            KnotList.Insert(0, Tmp);
        }
        /// <summary>
        /// Esegue il calcolo BSpline sulla lista passata
        /// </summary>
        /// <param name="KnotList">Lista a calcolare</param>
        /// <param name="Oldx">Precedente X</param>
        /// <param name="Oldy">Precedente Y</param>
        /// <param name="Oldz">Precedente Z</param>
        /// <param name="TotLen">Lunghezza Totale su X,Y,Z</param>
        /// <returns></returns>
        private IList<Axisc> Bspline(IList<Axisc> KnotList, double Oldx, double Oldy, double Oldz, double TotLen)
        {
            int i, nopts, plines;
            double[] p;
            double[] h;
            double[] w;
            int assez = MyMaster.GetLink.MyCpu.GetAsseZ;

            // Runs with a total length of at most LenMinSegmentSpline are returned untouched.
            if (TotLen <= Fnurbs.LenMinSegmentSpline) return KnotList;
            SpezzaPrimoTratto(ref KnotList, Oldx, Oldy, Oldz);
            // p and h are used from index 1, as RbSpline expects: p holds one x, y, z triple per
            // control point and h one weight per point. They are sized after SpezzaPrimoTratto, so
            // an inserted point is counted.
            p = new double[KnotList.Count * 3 + 5];
            h = new double[KnotList.Count * 3];
            nopts = KnotList.Count;

            for (i = 1; i <= 3 * nopts; i++) p[i] = 0;
            // Every weight is 1, so the rational basis in RbSpline equals the plain B-spline
            // basis.
            for (i = 1; i <= nopts; i++) h[i] = 1.0;
            h[3] = 1;

            // The number of output points is the total length divided by LenMinSegmentSpline,
            // truncated, with a minimum of 2. Example: TotLen 1.0 with 0.2 gives 5 points, and
            // TotLen 0.3 gives 1, raised to 2.
            double plinetmp = TotLen / Fnurbs.LenMinSegmentSpline;
            plines = (int)plinetmp;
            if (plines < 2) plines = 2;

            // w receives the sampled x, y, z triples starting at index 1.
            w = new double[plines * 3 + 1];
            for (i = 1; i <= 3 * plines; i++) w[i] = 0;

            int ctrlp = 1;
            int xarr = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int yarr = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];

            int[] ArrNline = new int[KnotList.Count];
            int[] _Feed = new int[KnotList.Count];

            // Control points take the plane axes and Z (0 without a Z axis); line numbers and
            // speeds are kept per control point so RbSpline can map them onto the samples.
            for (int counter = 0; counter < KnotList.Count; counter++)
            {
                p[ctrlp++] = KnotList[counter].AxisCounter[xarr];
                p[ctrlp++] = KnotList[counter].AxisCounter[yarr];
                if (assez == -1) p[ctrlp++] = 0; else p[ctrlp++] = KnotList[counter].AxisCounter[assez];
                ArrNline[counter] = KnotList[counter].Nlinea;
                _Feed[counter] = KnotList[counter].Vel;
            }

            RbSpline MyTest = new RbSpline(nopts, Fnurbs.NurbsOrder, plines, p, h, ref w, ArrNline, _Feed);

            // The first control point's axes are saved before the list is cleared; they supply
            // every axis outside the plane and Z in the new points.
            double[] TmpQta = new double[KnotList[0].AxisCounter.Length];
            KnotList[0].AxisCounter.CopyTo(TmpQta, 0);

            // The list passed in is cleared and reused for the result, so the caller's reference
            // ends up holding the curve points.
            KnotList.Clear();
            int cx = 0;
            int[] myline = MyTest.ResLine;
            int[] tmpfeed = MyTest.VelFeed;
            int subline = 0;
            for (i = 1; i <= 3 * plines; i += 3)
            {
                Axisc Tmp = new Axisc();
                // Each new element gets as many axes as the configuration's Nassi.
                Tmp.AxisCounter = new double[MyMaster.GetLoadConfig.Nassi];
                Tmp.AxisCounter[xarr] = w[i];
                Tmp.AxisCounter[yarr] = w[i + 1];
                if (assez != -1) Tmp.AxisCounter[assez] = w[i + 2];
                Tmp.m_CodeG = 1;
                // Nlinea and Vel come from the control point that RbSpline mapped to this sample;
                // SubNline numbers the samples 0, 1, 2 and so on.
                Tmp.Nlinea = myline[cx];
                Tmp.SubNline = subline++;
                Tmp.Vel = tmpfeed[cx];
                Tmp.RealVel = tmpfeed[cx];
                //Ripristina con l'originale
                for (int l = 0; l < Tmp.AxisCounter.Length; l++)
                {
                    if (l != xarr && l != yarr && l != assez) Tmp.AxisCounter[l] = TmpQta[l];
                }

                KnotList.Add(Tmp);
                // The first sample's tangential angle is measured from the run start Oldx/Oldy,
                // and later samples' from the previous sample. If the points coincide, the value
                // already in that axis, restored above from the first control point when the axis
                // is outside the plane and Z, is kept.
                NewAngTang(ref KnotList, KnotList.Count - 1, Oldx, Oldy);
                Oldx = Tmp.AxisCounter[xarr];
                Oldy = Tmp.AxisCounter[yarr];
                cx++;
            }
            return KnotList;
        }
    }
    #endregion

    /// <summary>
    /// Classe per il calcolo NURBS
    /// </summary>
    internal class RbSpline
    {
        /// <summary>
        /// Each array has one entry per output point: the line number and the speed of the control
        /// point mapped to that point.
        /// </summary>
        private int[] m_reslinee;
        private int[] _VelFeed;

        /// <summary>
        /// npts is the number of control points, k the order and p1 the number of output points. b
        /// and h hold control coordinates and weights from index 1, and p receives the output
        /// triples from index 1. The curve is evaluated at p1 evenly spaced parameters from 0 up to
        /// the last knot.
        /// </summary>
        public RbSpline(int npts, int k, int p1, double[] b, double[] h, ref double[] p, int[] Nline, int[] _Feed)
        {
            int i, j, jhigh, icount, ik;
            double step, u;
            double[] nbasis = new double[npts + 1];

            int[] x = new int[npts + k + 1];
            double y, yint;

            jhigh = npts + k;

            for (j = 0; j <= npts; j++) nbasis[j] = 0;
            for (j = 0; j <= jhigh; j++) x[j] = 0;

            Knot(npts, k, ref x);
            icount = 0;
            u = 0;
            // Example: npts 5 and k 3 give the knots 0, 0, 0, 1, 2, 3, 3, 3; with p1 5 the step is
            // 0.75, and u runs 0, 0.75, 1.5, 2.25, 3.
            step = (double)x[jhigh] / (p1 - 1);
            m_reslinee = new int[p1];
            _VelFeed = new int[p1];

            yint = (double)npts / (double)p1;
            y = 0;
            for (i = 1; i <= p1; i++)
            {
                // Rounding can leave u just short of the last knot; snapping it there lets Rbasis
                // take its end case, so the last sample falls on the last control point.
                if (x[jhigh] - u < 0.000005) u = x[jhigh];
                Rbasis(k, u, npts, x, h, ref nbasis);

                // Each coordinate j is the weighted sum of the same coordinate of every control
                // point, read from b[j], b[j + 3], b[j + 6] and so on.
                for (j = 1; j <= 3; j++)
                {
                    ik = j;

                    p[icount + j] = 0;
                    for (int l = 1; l <= npts; l++)
                    {
                        double r = nbasis[l] * b[ik];
                        p[icount + j] = p[icount + j] + r;
                        ik = ik + 3;
                    }
                }
                icount = icount + 3;
                u = u + step;
                // Line number and speed come from control point floor(y), where y grows by npts /
                // p1 per sample. With npts 5 and p1 10 the indices are 0, 0, 1, 1, 2, 2, 3, 3, 4,
                // 4, and y stays below npts.
                int TmpOffs = (int)y;
                m_reslinee[i - 1] = Nline[TmpOffs];
                _VelFeed[i - 1] = _Feed[TmpOffs];
                y += yint;
            }
        }

        /// <summary>
        /// Read by Bspline after construction, indexed like the sampled triples in p.
        /// </summary>
        internal int[] VelFeed
        {
            get { return _VelFeed; }
        }

        internal int[] ResLine
        {
            get { return m_reslinee; }
        }

        private void Knot(int n, int c, ref int[] x)
        {
            int nplusc = n + c;
            int nplus2 = n + 2;
            x[1] = 0;
            for (int i = 2; i <= nplusc; i++)
            {
                // Only indices c + 1 to n + 1 step up by one, while the first and last c entries
                // repeat; this open uniform vector makes the curve start and end on the first and
                // last control points.
                if (i > c && i < nplus2)
                    x[i] = x[i - 1] + 1;
                else
                    x[i] = x[i - 1];
            }
        }

        /// <summary>
        /// Evaluates the basis functions at t with the Cox–de Boor recursion, building up from
        /// order 1 to order c in place in temp.
        /// </summary>
        private void Rbasis(int c, double t, int npts, int[] x, double[] h, ref double[] r)
        {
            int nplusc = npts + c;
            int i, k;
            double d, e, sum;

            double[] temp = new double[nplusc + 1];
            for (i = 1; i <= nplusc - 1; i++) // calculate the first order basis functions n[i][1]
            {
                // At order 1 a function is 1 only on the half-open span that contains t, so at the
                // last knot every span gives 0, which is handled below. With the knots above, t =
                // 1.5 sets only temp[4].
                if ((t >= x[i]) && (t < x[i + 1])) temp[i] = 1; else temp[i] = 0;
            }
            //Calculate the higher order basis functions
            for (k = 2; k <= c; k++)
            {
                for (i = 1; i <= nplusc - k; i++)
                {
                    // Repeated knots give spans of zero length; a nonzero lower-order value means
                    // its span, and therefore this denominator, is not zero.
                    if (temp[i] != 0) // if the lower order basis function is zero skip the calculation
                        d = ((t - x[i]) * temp[i]) / (x[i + k - 1] - x[i]);
                    else
                        d = 0;
                    if (temp[i + 1] != 0) // if the lower order basis function is zero skip the calculation
                        e = ((x[i + k] - t) * temp[i + 1]) / (x[i + k] - x[i + 1]);
                    else
                        e = 0;
                    temp[i] = d + e;
                }
            }
            // At the end parameter the last basis function is set to 1.
            if (t == x[nplusc]) // pick up last point
            {
                temp[npts] = 1;
            }
            //calculate sum for denominator of rational basis functions
            sum = 0.0;
            // Each basis value is scaled by its weight h, and the sum normalises them; with every
            // weight equal to 1 the values come back unchanged.
            for (i = 1; i <= npts; i++)
            {
                sum = sum + temp[i] * h[i];
            }
            for (i = 1; i <= npts; i++)  // form rational basis functions and put in r vector
            {
                // If no basis function is active the sum is 0, and every r is set to 0 instead of
                // dividing.
                if (sum != 0)
                {
                    r[i] = (temp[i] * h[i]) / (sum);
                }
                else r[i] = 0;
            }
        }
    }
}
