/*
 * Removes short, sharply turning segments from the pending move list VarCpu[0].LhK of the Master's
 * CPU link. Noise repeatedly calls RemoveElem, or RemoveElem3D when TipoInterpLine is 2. Each call
 * deletes at most one or two elements and then stops, so Noise loops until a pass removes nothing
 * or the list is empty. Both removal methods measure the incoming and outgoing segment at each
 * element and the change of direction between them, then compare these with the thresholds in
 * Fnoise. Before each deletion, _CopyVel moves the higher speed onto the element that survives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Windows.Forms;

namespace GalmeNex
{
    #region " Classe NsNoise"
    /// <summary>
    /// Classe di gestione della Denoise
    /// </summary>
    internal class NsNoise
    {
        #region"___Variabili___"
        /// <summary>Link a Master</summary>
        private Master MyMaster;

        /// <summary>Variabile di gestione del denoise</summary>
        internal Snoise Fnoise;

        /// <summary>Struttura dati X denoise</summary>
        public struct Snoise
        {
            /// <summary>Angolo Multilinea</summary>
            public double MinAng;

            /// <summary>Minima Lunghezza tratto</summary>
            public double MinLen;

            /// <summary>Attiva denoise</summary>
            public bool UseNoise;

            /// <summary>Agisce solo quando il programma ha variazioni di Degree</summary>
            public bool RemoveOnlyVar;

            /// <summary>Un ultimo filtro per pulire l'ultimo piccolo dettaglio (da utilizzare solo con angolo e lunghezza ai minimi)</summary>
            public bool FineNoise;
        }

        #endregion

        /// <summary>
        /// Costruttore della classe, inizializzazioni delle variabili.
        /// </summary>
        /// <param name="My">Espone il Master</param>
        internal NsNoise(Master My)
        {
            // UseNoise is not set here, so it keeps the struct default false and Noise returns at
            // once until a caller turns it on.
            Fnoise.MinAng = 25;
            // MinLen is compared with straight Euclidean segment lengths, in the work plane or in
            // the first three axes for the 3D pass; the tests use strict less-than, so a segment
            // of exactly 0.4 is not short.
            Fnoise.MinLen = 0.4;
            // With RemoveOnlyVar false, two points are dropped whenever both segments around a
            // sharp corner are short; when true, a double drop also needs the following corner to
            // be sharp.
            Fnoise.RemoveOnlyVar = false;
            Fnoise.FineNoise = false;
            this.MyMaster = My;
        }

        /// <summary>
        /// Esegui il denoise del codice NCD
        /// </summary>
        internal void Noise()
        {
            bool Removed = false;
            if (!Fnoise.UseNoise) return;
            // A first pass needs at least three elements; later passes may see fewer, and with one
            // or two elements no removal condition can hold, so the pass ends with nothing
            // removed.
            if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count < 3) return;
            // Each pass removes at most one group and breaks, because the removal shifts the
            // indices; restarting from the beginning until a pass reports nothing handles chains
            // of noise, at the cost of one full scan per removal.
            while (true)
            {
                // TipoInterpLine equal to 2 selects the pass that also looks at the third axis;
                // any other value uses the work-plane pass.
                if (MyMaster.GetLink.MyCpu.TipoInterpLine == 2)
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK = RemoveElem3D(MyMaster.GetLink.MyCpu.VarCpu[0].LhK, out Removed);
                else
                    MyMaster.GetLink.MyCpu.VarCpu[0].LhK = RemoveElem(MyMaster.GetLink.MyCpu.VarCpu[0].LhK, out Removed);

                // An emptied list or a pass with no removal ends the loop; each pass sets Removed
                // again from false.
                if (MyMaster.GetLink.MyCpu.VarCpu[0].LhK.Count == 0) return;
                if (!Removed) return;
            }
        }

        /// <summary>
        /// Esegue il denoise su ogni elemento della linea 
        /// </summary>
        /// <param name="Tmp">Lista dove eseguire il denoise</param>
        /// <param name="IsRemove">Ritorna True se viene eliminato un elemento</param>
        /// <returns>La lista di elementi (processati)</returns>
        private IList<Axisc> RemoveElem(IList<Axisc> Tmp, out bool IsRemove)
        {
            double Angolo;
            IList<Axisc> Templist = new List<Axisc>();
            IsRemove = false;

            // px and py are the work-plane axis indices from PianoLav; every position, length and
            // direction in this pass uses only these two AxisCounter entries.
            int px = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[0];
            int py = MyMaster.GetLink.MyCpu.VarCpu[0].PianoLav[1];
            // For i = 0 the incoming segment starts at LastCounter, the position before the first
            // queued element, so the first element's entry segment is still measured.
            double LastX = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[px];
            double LastY = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[py];
            double ActX = Tmp[0].AxisCounter[px];
            double ActY = Tmp[0].AxisCounter[py];
            // The scan stops before the last element because every test reads Tmp[i + 1]; Tmp[i +
            // 2] is read only after checking i < Count - 2.
            for (int i = 0; i < Tmp.Count - 1; i++)
            {
                // SetLastAng is called for every visited element, including those skipped by the
                // continue below.
                MyMaster.GetLink.MyCpu.SetLastAng(Tmp[i]);
                if (i > 0)
                {
                    LastX = Tmp[i - 1].AxisCounter[px];
                    LastY = Tmp[i - 1].AxisCounter[py];
                    ActX = Tmp[i].AxisCounter[px];
                    ActY = Tmp[i].AxisCounter[py];
                    // A corner is judged only when the element before it has m_CodeG 1; for i = 0
                    // the position before the list is not checked.
                    if (Tmp[i - 1].m_CodeG != 1) continue;
                }

                // Both the element and its successor must have m_CodeG 1, so the outgoing segment
                // must be such a move as well.
                if (Tmp[i].m_CodeG == 1 && Tmp[i + 1].m_CodeG == 1)
                {
                    double AngleL, AngleAct;
                    double Lx, Ly, LenLast, LenAct;
                    // AngleL is the direction of the incoming segment, from the previous point to
                    // Tmp[i], and LenLast is its length.
                    AngleL = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                    Lx = ActX - LastX;
                    Ly = ActY - LastY;
                    LenLast = Math.Sqrt(Lx * Lx + Ly * Ly);

                    //Elabora l'elemento successivo
                    LastX = ActX;
                    LastY = ActY;
                    // The window moves forward: Last is now Tmp[i] and Act is Tmp[i + 1], so
                    // AngleAct and LenAct describe the outgoing segment and Angolo the turn at
                    // Tmp[i].
                    ActX = Tmp[i + 1].AxisCounter[px];
                    ActY = Tmp[i + 1].AxisCounter[py];
                    AngleAct = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                    // The turn is the absolute difference of the two directions, in the units
                    // CalcAng returns.
                    Angolo = Math.Abs(AngleAct - AngleL);

                    //Compila Len
                    Lx = ActX - LastX;
                    Ly = ActY - LastY;
                    LenAct = Math.Sqrt(Lx * Lx + Ly * Ly);

                    // Only a turn of at least MinAng can lead to a removal; at smoother corners
                    // every point is kept.
                    if (Angolo >= Fnoise.MinAng)
                    {
                        // With RemoveOnlyVar, dropping two points also needs the direction from
                        // Tmp[i + 1] to Tmp[i + 2] to differ from AngleAct by at least MinAng;
                        // after this block LastX and LastY hold Tmp[i + 1].
                        if (i < Tmp.Count - 2 && Fnoise.RemoveOnlyVar)
                        {
                            LastX = ActX;
                            LastY = ActY;
                            ActX = Tmp[i + 2].AxisCounter[px];
                            ActY = Tmp[i + 2].AxisCounter[py];
                            AngleL = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                            Angolo = Math.Abs(AngleL - AngleAct);
                            if (Angolo >= Fnoise.MinAng)
                            {
                                if (i > 0 && LenLast < Fnoise.MinLen && LenAct < Fnoise.MinLen)
                                {
                                    // Removing at i - 1 twice deletes the old Tmp[i - 1] and then
                                    // the old Tmp[i], which has shifted to i - 1; each _CopyVel
                                    // first passes the higher speed forward, so the old Tmp[i + 1]
                                    // ends with the highest of the three speeds.
                                    _CopyVel(ref Tmp, i - 1, i);
                                    Tmp.RemoveAt(i - 1);
                                    _CopyVel(ref Tmp, i - 1, i);
                                    Tmp.RemoveAt(i - 1);
                                    // After the two removals the survivor, the old Tmp[i + 1],
                                    // sits at i - 1, and index i holds the old Tmp[i + 2]; that
                                    // index and LastX/LastY go to MyCpu.NewAngTang.
                                    MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                                    IsRemove = true;
                                    // Leaving the scan with IsRemove set makes Noise run another
                                    // pass on the shortened list.
                                    break;
                                }
                            }
                        }

                        if (!Fnoise.RemoveOnlyVar)
                        {
                            // Without RemoveOnlyVar, a sharp corner between two short segments
                            // drops both Tmp[i - 1] and Tmp[i]. Example with MinLen 0.4: Tmp[i -
                            // 1] at (10, 0), Tmp[i] at (10.3, 0) and Tmp[i + 1] at (10.3, 0.3)
                            // give LenLast 0.3 and LenAct 0.3, so if the turn reaches MinAng both
                            // points go and (10.3, 0.3) follows the point before (10, 0).
                            if (i > 0 && LenLast < Fnoise.MinLen && LenAct < Fnoise.MinLen)
                            {
                                _CopyVel(ref Tmp, i - 1, i);
                                Tmp.RemoveAt(i - 1);
                                _CopyVel(ref Tmp, i - 1, i);
                                Tmp.RemoveAt(i - 1);
                                MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                                IsRemove = true;
                                break;
                            }
                        }
                        // This is reached with either RemoveOnlyVar setting when no double drop
                        // happened. A short incoming segment alone removes Tmp[i - 1], and Tmp[i]
                        // takes the higher speed; i > 0 keeps LastCounter, which is not in the
                        // list, out of this case.
                        if (i > 0 && LenLast < Fnoise.MinLen)
                        {
                            _CopyVel(ref Tmp, i - 1, i);
                            Tmp.RemoveAt(i - 1);
                            MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                            IsRemove = true;
                            break;
                        }
                        // A short outgoing segment removes Tmp[i] itself, but only when the
                        // direction toward Tmp[i + 2] also differs from AngleAct by at least
                        // MinAng; Tmp[i + 1] takes the higher speed.
                        if (LenAct < Fnoise.MinLen && i < Tmp.Count - 2)
                        {
                            LastX = ActX;
                            LastY = ActY;
                            ActX = Tmp[i + 2].AxisCounter[px];
                            ActY = Tmp[i + 2].AxisCounter[py];
                            AngleL = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                            Angolo = Math.Abs(AngleL - AngleAct);
                            if (Angolo >= Fnoise.MinAng)
                            {
                                _CopyVel(ref Tmp, i, i + 1);
                                Tmp.RemoveAt(i);
                                MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                                IsRemove = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Removals are made in place on Tmp, so the list returned is the same instance that
            // was passed in.
            return Tmp;
        }

        /// <summary>
        /// Esegue il denoise su ogni elemento della linea in modalità 3D (+Z)
        /// </summary>
        /// <param name="Tmp">Lista dove eseguire il denoise</param>
        /// <param name="IsRemove">Ritorna True se viene eliminato un elemento</param>
        /// <returns>La lista di elementi (processati)</returns>
        private IList<Axisc> RemoveElem3D(IList<Axisc> Tmp, out bool IsRemove)
        {
            // Elements with fewer than three axis counters fall back to the work-plane pass.
            if (Tmp[0].AxisCounter.Length < 3) return RemoveElem(Tmp, out IsRemove);
            double Angolo1, Angolo2, Angolo3;
            IList<Axisc> Templist = new List<Axisc>();
            IsRemove = false;

            //*RIFERIMENTI
            double LastX = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[0];
            // Unlike RemoveElem, this pass reads the fixed axis indices 0, 1 and 2 and not the
            // PianoLav plane.
            double LastY = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[1];
            double LastZ = MyMaster.GetLink.MyCpu.VarCpu[0].LastCounter.AxisCounter[2];
            double ActX = Tmp[0].AxisCounter[0];
            double ActY = Tmp[0].AxisCounter[1];
            double ActZ = Tmp[0].AxisCounter[2];

            for (int i = 0; i < Tmp.Count - 1; i++)
            {
                MyMaster.GetLink.MyCpu.SetLastAng(Tmp[i]);
                if (i > 0)
                {
                    LastX = Tmp[i - 1].AxisCounter[0];
                    LastY = Tmp[i - 1].AxisCounter[1];
                    LastZ = Tmp[i - 1].AxisCounter[2];
                    ActX = Tmp[i].AxisCounter[0];
                    ActY = Tmp[i].AxisCounter[1];
                    ActZ = Tmp[i].AxisCounter[2];
                    if (Tmp[i - 1].m_CodeG != 1) continue;
                }
                if (Tmp[i].m_CodeG == 1 && Tmp[i + 1].m_CodeG == 1)
                {
                    double AngleL1, AngleAct1, AngleL2, AngleAct2, AngleL3, AngleAct3;
                    double Lx, Ly, Lz, LenLast, LenAct;
                    // Direction is measured in the three projections (0,1), (0,2) and (1,2);
                    // lengths are full distances over all three axes.
                    AngleL1 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                    AngleL2 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastZ, ActX, ActZ);
                    AngleL3 = MyMaster.GetLink.MyCpu.CalcAng(LastY, LastZ, ActY, ActZ);
                    Lx = ActX - LastX;
                    Ly = ActY - LastY;
                    Lz = ActZ - LastZ;
                    LenLast = Math.Sqrt(Lx * Lx + Ly * Ly + Lz * Lz);

                    //Elabora l'elemento successivo
                    LastX = ActX;
                    LastY = ActY;
                    LastZ = ActZ;
                    ActX = Tmp[i + 1].AxisCounter[0];
                    ActY = Tmp[i + 1].AxisCounter[1];
                    ActZ = Tmp[i + 1].AxisCounter[2];
                    AngleAct1 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                    AngleAct2 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastZ, ActX, ActZ);
                    AngleAct3 = MyMaster.GetLink.MyCpu.CalcAng(LastY, LastZ, ActY, ActZ);
                    Angolo1 = Math.Abs(AngleAct1 - AngleL1);
                    Angolo2 = Math.Abs(AngleAct2 - AngleL2);
                    Angolo3 = Math.Abs(AngleAct3 - AngleL3);

                    //Compila Len
                    Lx = ActX - LastX;
                    Ly = ActY - LastY;
                    Lz = ActZ - LastZ;
                    LenAct = Math.Sqrt(Lx * Lx + Ly * Ly + Lz * Lz);

                    // A corner counts as sharp when the turn in any one projection reaches MinAng;
                    // the removal cases below match RemoveElem case for case.
                    if (Angolo1 >= Fnoise.MinAng || Angolo2 >= Fnoise.MinAng || Angolo3 >= Fnoise.MinAng)
                    {
                        if (i < Tmp.Count - 2 && Fnoise.RemoveOnlyVar)
                        {
                            LastX = ActX;
                            LastY = ActY;
                            LastZ = ActZ;
                            ActX = Tmp[i + 2].AxisCounter[0];
                            ActY = Tmp[i + 2].AxisCounter[1];
                            ActZ = Tmp[i + 2].AxisCounter[2];
                            AngleL1 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                            AngleL2 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastZ, ActX, ActZ);
                            AngleL3 = MyMaster.GetLink.MyCpu.CalcAng(LastY, LastZ, ActY, ActZ);
                            Angolo1 = Math.Abs(AngleL1 - AngleAct1);
                            Angolo2 = Math.Abs(AngleL2 - AngleAct2);
                            Angolo3 = Math.Abs(AngleL3 - AngleAct3);
                            if (Angolo1 >= Fnoise.MinAng || Angolo2 >= Fnoise.MinAng || Angolo3 >= Fnoise.MinAng)
                            {
                                if (i > 0 && LenLast < Fnoise.MinLen && LenAct < Fnoise.MinLen)
                                {
                                    _CopyVel(ref Tmp, i - 1, i);
                                    Tmp.RemoveAt(i - 1);
                                    _CopyVel(ref Tmp, i - 1, i);
                                    Tmp.RemoveAt(i - 1);
                                    // NewAngTang still receives only the first two coordinates of
                                    // the current Last point.
                                    MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                                    IsRemove = true;
                                    break;
                                }
                            }
                        }

                        if (!Fnoise.RemoveOnlyVar)
                        {
                            if (i > 0 && LenLast < Fnoise.MinLen && LenAct < Fnoise.MinLen)
                            {
                                _CopyVel(ref Tmp, i - 1, i);
                                Tmp.RemoveAt(i - 1);
                                _CopyVel(ref Tmp, i - 1, i);
                                Tmp.RemoveAt(i - 1);
                                MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                                IsRemove = true;
                                break;
                            }
                        }
                        if (i > 0 && LenLast < Fnoise.MinLen)
                        {
                            _CopyVel(ref Tmp, i - 1, i);
                            Tmp.RemoveAt(i - 1);
                            MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                            IsRemove = true;
                            break;
                        }
                        if (LenAct < Fnoise.MinLen && i < Tmp.Count - 2)
                        {
                            LastX = ActX;
                            LastY = ActY;
                            LastZ = ActZ;
                            ActX = Tmp[i + 2].AxisCounter[0];
                            ActY = Tmp[i + 2].AxisCounter[1];
                            ActZ = Tmp[i + 2].AxisCounter[2];
                            AngleL1 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastY, ActX, ActY);
                            AngleL2 = MyMaster.GetLink.MyCpu.CalcAng(LastX, LastZ, ActX, ActZ);
                            AngleL3 = MyMaster.GetLink.MyCpu.CalcAng(LastY, LastZ, ActY, ActZ);
                            Angolo1 = Math.Abs(AngleL1 - AngleAct1);
                            Angolo2 = Math.Abs(AngleL2 - AngleAct2);
                            Angolo3 = Math.Abs(AngleL3 - AngleAct3);
                            if (Angolo1 >= Fnoise.MinAng || Angolo2 >= Fnoise.MinAng || Angolo3 >= Fnoise.MinAng)
                            {
                                _CopyVel(ref Tmp, i, i + 1);
                                Tmp.RemoveAt(i);
                                MyMaster.GetLink.MyCpu.NewAngTang(ref Tmp, i, LastX, LastY);
                                IsRemove = true;
                                break;
                            }
                        }
                    }
                }
            }
            // As in RemoveElem, the same list instance is returned after in-place removals.
            return Tmp;
        }

        /// <summary>
        /// Copia la velocità da un elemento all'altro
        /// </summary>
        /// <param name="Tmp">Elementi da usare</param>
        /// <param name="_Source">Indice di provenienza</param>
        /// <param name="_Dest">Indice di destinazione</param>
        private void _CopyVel(ref IList<Axisc> Tmp, int _Source, int _Dest)
        {
            // Only a strictly higher source speed is copied, together with RealActVel and RealVel.
            // Example: a source Vel of 1200 and a destination Vel of 800 make the destination
            // 1200, while a source Vel of 500 leaves it unchanged.
            if (Tmp[_Source].Vel > Tmp[_Dest].Vel)
            {
                Tmp[_Dest].Vel = Tmp[_Source].Vel;
                Tmp[_Dest].RealActVel = Tmp[_Source].RealActVel;
                Tmp[_Dest].RealVel = Tmp[_Source].RealVel;
            }
        }
    }
    #endregion
}
