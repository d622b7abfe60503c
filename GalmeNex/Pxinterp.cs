/*
 * Plans and runs multi-axis motion: callers queue linear and circular segments into a ring buffer
 * of PxTratto slots, and each call to Interpola advances the commanded position by one sample
 * along them. Each enqueue measures the segment and decides, from the corner angle or the per-axis
 * change of direction, whether the previous segment must end in a stop. When it need not stop, the
 * enqueue extends the distance-to-stop (muro) of every pending segment in the chain. Interpola
 * takes segments from pt_s and ramps the per-sample speed vef by acc, keeping the braking distance
 * sf below muro. When no stop is required, it carries leftover distance into the next segment.
 * StartPxInterp must run before any other call because it allocates the buffer; Stop, ForceStop
 * and the limit check empty the buffer on the next sample.
 */
using System;
using System.Collections.Generic;

namespace GalmeNex
{
    //**************** CLASSE INTERPOLATORE ************************
    public class PxInterp
    {
        //comando byte dello stato della macchina " flag.move "
        //0=MOVIMENTO TERMINATO:: la macchina è pronta per leggere la prossima linea di comando.
        //1=MOVIMENTO APERTO:: la macchina ha letto un comando di movimento ed è attualmente in moto.
        //    Per sicurezza ogni nuovo comando letto deve essere scartato fino a movimento terminato.
        //2=MOVIMENTO CHIUSO:: la macchina ha concluso il movimento ma non lo ha rilasciato ed attende il rilascio
        //da parte dell' unità di alto livello che provvede alla sincronizzazione delle diverse azioni sulla base
        //del contenuto dell' istruzione di movimento.

        //== === CONVENTION === == ATTENZIONE IL PIANO E' ZERO BASED PER GESTIRE CORRETTAMENTE IL CALCOLO RADIANTE === //
        //******************** COSTANTI INTERNE DELL' INTERPOLATORE ******************************
        private const double R360 = 2 * Math.PI;
        /// <summary>
        /// R90 turns a radius angle into the tangent direction of an arc in Px_arcto, which also
        /// uses R360 above to wrap sweep angles into (0, 2π].
        /// </summary>
        private const double R90 = Math.PI / 2.0d;
        /// <summary>
        /// Indices into every six-element axis array here, such as _Pcf, pf, d, delta and vax.
        /// </summary>
        private const int ASSE_X = 0;
        private const int ASSE_Y = 1;
        private const int ASSE_Z = 2;
        private const int ASSE_A = 3;
        private const int ASSE_B = 4;
        private const int ASSE_C = 5;

        //Codici di errore per il superamento dei limiti negativi e positivi degli assi
        private const int ERR_OUT_OF_LIMITS_N = 1064;
        /// <summary>
        /// Limit errors are reported as base code plus axis index, so for six axes negative ones
        /// span 1064..1069 and positive ones 1073..1078.
        /// </summary>
        private const int ERR_OUT_OF_LIMITS_P = 1073;

        /// <summary>
        /// Shared state between the enqueue methods, Interpola and Px_move: move becomes 1 when
        /// Interpola takes a segment and 0 when a stopping segment ends or on reset; cstop, once 1,
        /// empties the buffer on the next Interpola call.
        /// </summary>
        internal struct Pxflag
        {
            public ushort move;         //== 0 se non ci sono blocchi da processare
            public ushort stop;         //== 0 qualsiasi volta non serve fermarsi
            public ushort cstop;        //== 1 se è stato richiesto STOP
            public ushort preset;       //... messo su 1 se ripreso da un'attimo prima
        }
        //******************** VARIABILI GLOBALI DELL'INTERPOLATORE ******************************

        ///Contentitore dei delta calcolati nel buffer interno        
        private double[] _Dv;
        ///Contenitore dei delta calcolati nel ciclo precedente
        private double[] _OldDv;

        internal PxInterp.Pxflag flag = new PxInterp.Pxflag();
        /// <summary>
        /// Per-axis limit on the change of unit direction between two segments, read as SGL3D_ plus
        /// the axis name divided by 1000; used by Px_moveto when ferma is 2.
        /// </summary>
        private double[] SglSpigolo3D;

        /// <summary>
        /// Per-axis absolute change of the per-sample displacement between consecutive samples,
        /// truncated to int; filled only when CalckAcc is set.
        /// </summary>
        internal int[] Acc;
        /// <summary>
        /// _ShortLine holds the line number of a chained segment shorter than one sample step, or
        /// -1; while it is not -1 the acceleration figures are not updated.
        /// </summary>
        internal int _ShortLine;
        internal int _ShortSubNline;

        /// <summary>
        /// Working copies of the running segment: pf is its end point, delta its per-axis deltas
        /// (for arcs the rotating radius vector), vax the increment applied this sample.
        /// </summary>
        private int[] pf = new int[6];
        private double[] delta = new double[6];
        private double[] vax = new double[6];
        /// <summary>
        /// _Pcf is the commanded position, kept in double so fractional steps accumulate; _OldPcf
        /// is its value at the start of the current sample.
        /// </summary>
        internal double[] _Pcf = new double[6];
        private double[] _OldPcf = new double[6];
        /// <summary>
        /// _AxesVal receives the target of each enqueue call, truncated to six axes.
        /// </summary>
        internal int[] _AxesVal = new int[6];
        /// <summary>
        /// Position transformed by the RTCP object, replaced each sample while RTCP is enabled; in
        /// that case it, not _Pcf, is checked against the limits.
        /// </summary>
        internal double[] _RtcpAxes = new double[6];

        private int[] _Pxc = new int[6];
        private int _Naxes;

        /// <summary>
        /// Ring buffer of queued segments; slot pt_m-1 holds the end point that the next enqueue
        /// measures from, slot 0 being seeded by Px_reset.
        /// </summary>
        private PxTratto[] tratto;

        /// <summary>
        /// pt_s is the next slot Interpola will take and pt_m the next free slot; the buffer is
        /// full when advancing pt_m would meet pt_s. pt_f is the first slot of the chain of
        /// segments still joined without a stop.
        /// </summary>
        private ushort pt_s;
        private ushort pt_m;
        private ushort pt_f;
        /// <summary>
        /// pt_c becomes 1 once the running segment itself is joined to the chain being queued, so
        /// that Muro_upd also extends the live muro; it is 0 otherwise.
        /// </summary>
        private sbyte pt_c;

        /// <summary>
        /// Axis permutation for planar moves: 1 and 2 are the plane, 3 to 6 the remaining axes; set
        /// by Px_setpiano and copied into each arc slot.
        /// </summary>
        private int set_asse1;
        private int set_asse2;
        private int set_asse3;
        private int set_asse4;
        private int set_asse5;
        private int set_asse6;

        /// <summary>
        /// A value of 1 forces a stop at the next planar junction. Px_lineto, Px_lineto1 and
        /// Px_arcto clear it after taking that stop, while Px_moveto and a change of plane set it.
        /// </summary>
        private int cambio_piano;


        private List<DeltaVelAxes> MyVelAxes;


        internal int _Nsample;         //Conta il numero di esecuzioni del metodo  interpola
        private int _LenAxes;
        /// <summary>
        /// muro is the distance left before the point where the machine must be stopped, trae the
        /// distance left to the end of the running segment; both drop by vef each sample.
        /// </summary>
        private int muro;
        private int trae;
        /// <summary>
        /// modo of the running segment: 1 linear, 2 clockwise arc, 3 counter-clockwise arc. tipoc
        /// counts arc samples to alternate the update order.
        /// </summary>
        private int modo;
        private int tipoc;
        private int asse1;
        private int asse2;
        private int asse3;
        private int asse4;
        private int asse5;
        private int asse6;
        /// <summary>
        /// vds is this sample's target speed, vtratto the segment's programmed speed, and vtrattof
        /// its end speed, which is the next segment's speed when the two are joined.
        /// </summary>
        private int vds;
        private int vtratto;
        /// <summary>
        /// vef is the distance advanced per sample and veg follows it during ramps. gf is the last
        /// ramp step added and sf the sum of those steps, which is the distance needed to brake
        /// from vef to zero in steps of acc.
        /// </summary>
        private int veg;
        internal int vef;
        internal int vtrattof;
        private int sf;
        private int gf;
        /// <summary>
        /// vu scales delta into this sample's increment: for lines it is a fraction of the segment,
        /// for arcs the rotation angle in radians.
        /// </summary>
        private double vu;
        /// <summary>
        /// lr is the running segment's length, or its radius for arcs.
        /// </summary>
        private double lr;
        internal int _NlineOut;   //Segnala in quale relativa linea di codice siamo
        internal int _SubNlineOut;   //Segnala in quale relativa subline di codice siamo

        /// <summary>
        /// NT = Tratti - 1 is used as a bit mask to wrap ring indices, which wraps correctly only
        /// when Tratti is a power of two.
        /// </summary>
        private ushort NT;

        /// <summary>
        /// acc is the speed change allowed per sample, sglp the corner angle limit in the tenths of
        /// a degree returned by Stop1, SglR the allowed radius mismatch of arcs, and Tratti the
        /// buffer length.
        /// </summary>
        internal int acc;
        internal int sglp;
        internal int SglR;
        internal int Tratti;
        internal int AccLav;

        /// <summary>
        /// Counts Interpola calls between the 1 ms pauses of the realistic simulation.
        /// </summary>
        private int _CountSpeed = 0;

        private Master MyMaster;
        private bool CalckAcc;
        /// <summary>
        /// _LastStop is 1 when the last queued segment ends in a stop and 0 when it was joined to
        /// the previous one; Px_lineto1 and Px_arcto do not set it themselves.
        /// </summary>
        internal ushort _LastStop;

        /// <summary>
        /// Abilita la simulazione realistica dei tempi necessari alla evacuazione del 
        /// segmento di movimento
        /// </summary>
        internal bool RealSimulation = false;
        /// <summary>
        /// CrLimit turns on the per-sample check against LimitN and LimitP; StartPxInterp sets it
        /// only in real-simulation mode with parameter CR_LIMIT above zero.
        /// </summary>
        internal bool CrLimit = false;

        /// <summary>
        /// Valore di velocità del ciclo legato all'interpolazione realistica
        /// </summary>
        internal int RealSmulationSpeed = 8;

        /// <summary>
        /// Consente di reintrepetare il movimento in corso forzando lo Stop
        /// </summary>
        internal bool ForceStop = false;

        //***************************************** INIZIALIZZAZIONE E PARAMETRI INTERNI ******************

        //Costruttore
        public PxInterp(Master _MyMaster)
        {
            MyMaster = _MyMaster;
            Px_setpiano(ASSE_X, ASSE_Y);
            // Set after choosing the default X-Y plane, so that the first planar segment always
            // stops at its start junction.
            cambio_piano = 1;
            _Pcf[ASSE_X] = _Pcf[ASSE_Y] = _Pcf[ASSE_Z] = _Pcf[ASSE_A] = _Pcf[ASSE_B] = _Pcf[ASSE_C] = 0d;
            flag.cstop = 0;

            MyVelAxes = new List<DeltaVelAxes>();

            _Dv = new double[6];
            _OldDv = new double[6];

            Acc = new int[6];
            SglSpigolo3D = new double[6];

            //L'interpolatore gestisce al massimo 6 assi
            _Naxes = MyMaster.GetLoadConfig.Nassi;
            // _Naxes bounds the tolerance loop in StartPxInterp and the acceleration loop; any
            // configured axes beyond six are ignored.
            if (_Naxes > 6) _Naxes = 6;
        }


        /// <summary>
        /// Inizializza le strutture dell'interpolatore
        /// </summary>
        /// <param name="_Sglp">Tolleranza di arresto</param>
        /// <param name="_Sglr">Tolleranza di raggio archi</param>
        /// <param name="_AccLav">Accelerazione di lavoro</param>
        /// <param name="_BufferLen">Lunghezza del buffer di interpolazione</param>
        /// <param name="_AxesInitValue">Array di partenza dei dati di assi</param>
        /// <param name="_CalckAcc">Abilita il calcolo degli accelerogrammi</param>
        /// <param name="_Init">Abilita la lettura delle tolleranze di spigolo 3D degli assi</param>
        public void StartPxInterp(int _Sglp, int _Sglr, int _AccLav, int _BufferLen, int[] _AxesInitValue, bool _CalckAcc, bool _Init)
        {
            //Si occupa di settare i parametri per l'attivazione corretta della simulazione
            int imsi;
            // The limit check is on only when the CPU core runs in real-simulation mode and
            // CR_LIMIT is positive; otherwise each start turns it off.
            imsi = MyMaster.GetLoadConfig.GetValueParByName("CR_LIMIT");
            if ((MyMaster.GetLink.MyCpu.MyCpuCore.ModeRealSimulation) && (imsi > 0)) CrLimit = true;
            else CrLimit = false;

            // Acceleration history is cleared so the first samples do not compare against stale
            // displacements.
            for (int i = 0; i < _Dv.Length; i++)
            {
                _OldDv[i] = 0; _Dv[i] = 0; Acc[i] = 0;
            }

            CalckAcc = _CalckAcc;
            sglp = _Sglp;
            SglR = _Sglr;
            AccLav = _AccLav;
            // acc, the per-sample speed step used by Interpola, is taken from the CPU's AccLav,
            // while the _AccLav argument is only kept in AccLav.
            acc = Convert.ToInt32(MyMaster.GetLink.MyCpu.AccLav);
            // With 64 slots NT is 63, and at most 63 segments can be waiting.
            Tratti = _BufferLen;
            NT = (ushort)(Tratti - 1);

            //Inizializzazione della struttura dati dell'interpolatore
            tratto = new PxTratto[Tratti];
            // Every slot is allocated up front; enqueue and Interpola only overwrite its fields.
            for (int i = 0; i < Tratti; i++) tratto[i] = new PxTratto();

            //Impostazione iniziale della configurazione degli assi
            _LenAxes = _AxesInitValue.Length;
            // Only the first six starting values are used; axes not covered by the array keep
            // their previous _Pcf value.
            if (_LenAxes > 6) _LenAxes = 6;

            for (int i = 0; i < _LenAxes; i++)
            {
                _Pcf[i] = _AxesInitValue[i];
            }
            flag.cstop = 0;
            // Px_reset needs both tratto and _Pcf, so it runs after they are set; it seeds slot 0
            // with the start position.
            Px_reset();

            //Indici utilizzati del metodo di interpolazione
            _Nsample = 0;
            _NlineOut = -1;
            _SubNlineOut = -1;
            // Without _Init the corner tolerances keep their previous values, which are zero on a
            // fresh instance.
            if (!_Init)
            {
                return;
            }

            for (int i = 0; i < _Naxes; i++)
            {

                string parName = "SGL3D_" + MyMaster.GetLoadConfig.NomiAssi[i];
                try
                {
                    // The tolerance is compared with differences of unit directions; a parameter
                    // of 50 becomes 0.05.
                    SglSpigolo3D[i] = MyMaster.GetLoadConfig.GetValueParByName(parName);
                    SglSpigolo3D[i] = SglSpigolo3D[i] / 1000;
                }
                catch
                {
                    // Any failure in the lookup leaves tolerance 0, so any direction change on
                    // this axis forces a stop.
                    SglSpigolo3D[i] = 0;
                }
            }

        }

        /// <summary>
        /// Returns the angle between p0's direction and p1's direction in tenths of a degree,
        /// folded into 0..1800, since 572.9578 is 1800/π. For example, alfa 0 then π/2 gives 900,
        /// and a difference of 3π/2 gives 2700, which folds to 900.
        /// </summary>
        private int Stop1(ushort p0, ushort p1)
        {
            int Res;
            double dRes = (tratto[p0].alfa - tratto[p1].alfa) * 572.9578;
            double Vabs = Math.Abs(dRes);
            Res = Convert.ToInt32(Vabs);
            if (Res > 3600) { Res -= 3600; }
            if (Res > 1800) { Res = 3600 - Res; }
            return Res;
        }

        /// <summary>
        /// If pt_f has reached pt_m, Interpola has already taken every earlier segment of the
        /// chain, so the running segment is joined. Its stop flag is cleared, its end speed becomes
        /// the new segment's speed, and pt_c makes its live muro grow by l now and on later calls.
        /// </summary>
        private void Muro_upd(int l)
        {
            if (pt_m == pt_f)
            {
                pt_c = 1;
                flag.stop = 0;
                vtrattof = tratto[pt_m].velf;
            }
            if (pt_c == 1) muro = muro + l;
            // Adds l to the wall of each queued slot from pt_f up to the new one whose stop flag
            // is clear.
            for (ushort jj = pt_f; jj != pt_m; jj = (ushort)((jj + 1) & NT))
            {
                if (tratto[jj].stop == 0) tratto[jj].muro = tratto[jj].muro + l;
            }
        }

        /// <summary>
        /// Ricava l'effettiva lunghezza di un segmento rettilineo sapendo le dimensioni dei cateti
        /// </summary>
        /// <param name="ddx">Cateto 1</param>
        /// <param name="ddy">Cateto 2</param>
        /// <returns></returns>
        private double cl_lenv(int ddx, int ddy)
        {
            // Length is the larger leg divided by the cosine or sine of the angle, so the division
            // never uses the factor of the smaller leg, which may be zero. For example, legs 3 and
            // 4 give angle 0.927 rad and sine 0.8, so 4 / 0.8 = 5.
            double alfa = Math.Atan2(ddy, ddx);
            double d;
            if (Math.Abs(ddx) > Math.Abs(ddy))
            {
                d = Math.Abs(ddx / Math.Cos(alfa));
            }
            else
            {
                d = Math.Abs(ddy / Math.Sin(alfa));
            }
            return d;
        }

        /// <summary>
        /// Queues a linear segment measured over all six axes. ferma 3 hands over to Px_lineto1, 0
        /// joins the segment to the previous one, 1 forces a stop before it, and 2 decides by the
        /// per-axis direction tolerance. Returns 0 when the buffer is full and 1 otherwise,
        /// including when the move rounds to zero length and nothing is queued.
        /// </summary>
        internal byte Px_moveto(int vel, sbyte ferma, int[] _AxesValT, int _Nline, int _SubNline)
        {
            if (ferma == 3) return Px_lineto1(vel, _AxesValT, _Nline, _SubNline);
            {
                int[] ddd = new int[_AxesVal.Length];
                int j;
                ushort ps;
                double dL;
                int _ValAxes;

                // The target is copied into _AxesVal before the full-buffer test, so it changes
                // even when the call returns 0; values beyond six are dropped.
                if (_AxesValT.Length <= _AxesVal.Length)
                {
                    _AxesValT.CopyTo(_AxesVal, 0);
                    // _ValAxes limits the tolerance check to the axes the caller supplied.
                    _ValAxes = _AxesValT.Length;
                }
                else
                {
                    for (int i = 0; i < _AxesVal.Length; i++)
                        _AxesVal[i] = _AxesValT[i];
                    _ValAxes = _AxesVal.Length;
                }
                if (((pt_m + 1) & NT) == pt_s) return 0;

                tratto[pt_m].Nline = _Nline;
                tratto[pt_m].SubNline = _SubNline;
                tratto[pt_m].vel = vel;
                tratto[pt_m].velf = vel;

                _AxesVal.CopyTo(tratto[pt_m].pf, 0);

                // ps is the slot before pt_m, whose end point is this segment's start; right after
                // Px_reset that is slot 0.
                ps = (ushort)((pt_m - 1) & NT);

                for (int i = 0; i < tratto[ps].pf.Length; i++)
                {
                    ddd[i] = _AxesVal[i] - tratto[ps].pf[i];
                }

                // Euclidean length over all six deltas, computed in double so large int deltas do
                // not overflow; for example, deltas 300 and 400 give 500.
                dL = Math.Sqrt((double)ddd[0] * (double)ddd[0] + (double)ddd[1] * (double)ddd[1] + (double)ddd[2] * (double)ddd[2] + (double)ddd[3] * (double)ddd[3] + (double)ddd[4] * (double)ddd[4] + (double)ddd[5] * (double)ddd[5]);

                // Convert.ToInt32 rounds half to even, so lengths up to 0.5 become 0 and the
                // segment is dropped without advancing pt_m.
                j = Convert.ToInt32(dL);
                if (j == 0) return 1;

                tratto[pt_m].lr = dL;
                for (int i = 0; i < ddd.Length; i++) tratto[pt_m].d[i] = ddd[i];
                // muro and trae start at the segment's own rounded length, and stop stays 1 until
                // a following segment joins it.
                tratto[pt_m].muro = j;
                tratto[pt_m].trae = j;
                tratto[pt_m].stop = 1;
                _LastStop = 1;


                if (ferma == 2)
                {
                    ferma = 0;
                    // A join is refused when the previous slot has no length (the first segment
                    // after a reset), when it is an arc, or when it is free and the running
                    // segment is an arc.
                    if (tratto[ps].lr == 0 || tratto[ps].modo > 1 || (tratto[ps].modo == 0 && modo > 1)) ferma = 1;
                    for (int i = ASSE_X; i < _ValAxes && ferma == 0; i++)
                    {
                        // Compares unit directions per axis: going from X only (1,0) to Y only
                        // (0,1) gives 1 on X, which stops with any tolerance below 1.
                        double dRes = Math.Abs((tratto[pt_m].d[i] / dL) - (tratto[ps].d[i] / tratto[ps].lr));
                        if (dRes > SglSpigolo3D[i])
                        {
                            ferma = 1;
                            break;
                        }
                    }
                }
                //Verifico se lo spigolo è tale da fermarmi oppure devo continuare il movimento.
                if (ferma == 0)
                {
                    // Joined: the previous segment ends at this segment's speed instead of
                    // stopping, and the wall is pushed forward by this length.
                    _LastStop = 0;
                    tratto[ps].stop = 0;
                    tratto[ps].velf = vel;
                    Muro_upd(j);
                }
                else
                {
                    // Stopped: this slot opens a new chain, and the running segment is no longer
                    // joined.
                    pt_f = pt_m;
                    pt_c = 0;
                }
                // A following planar move always stops after this one, because the planar paths
                // join only when cambio_piano is 0.
                cambio_piano = 1;
                tratto[pt_m].modo = 1;
                pt_m = (ushort)((pt_m + 1) & NT);

                return 1;
            }
        }

        /// <summary>
        /// Seleziona i piani che useremo nei comandi di interpolazione LINEARE o CIRCOLARE
        /// </summary>
        /// <param name="a1">Asse iniziale del piano</param>
        /// <param name="a2">Asse finale del piano</param>
        /// <returns></returns>
        internal sbyte Px_setpiano(sbyte a1, sbyte a2)
        {

            // Accepts two different axes in 0..5 and returns 1; any other pair returns 0 and
            // leaves the plane unchanged. Each loop below keeps the highest index not yet used, so
            // plane X-Y gives asse3 = C, asse4 = B, asse5 = A and asse6 = Z.
            if (a1 != a2 && a1 >= 0 && a1 <= 5 && a2 >= 0 && a2 <= 5)
            {

                // Only a real change of plane sets cambio_piano, which forces a stop at the next
                // planar junction.
                if (set_asse1 != a1 || set_asse2 != a2)
                {
                    cambio_piano = 1;
                }

                set_asse1 = a1;
                set_asse2 = a2;
                sbyte v = 0;


                while (v < 6) { if (a1 != v && a2 != v) set_asse3 = v; v++; }
                v = 0; while (v < 6) { if (a1 != v && a2 != v && set_asse3 != v) set_asse4 = v; v++; }
                v = 0; while (v < 6) { if (a1 != v && a2 != v && set_asse3 != v && set_asse4 != v) set_asse5 = v; v++; }
                v = 0; while (v < 6) { if (a1 != v && a2 != v && set_asse3 != v && set_asse4 != v && set_asse5 != v) set_asse6 = v; v++; }

                return 1;
            }
            else return 0;

        }

        /// <summary>
        /// Queues a line whose length is the full six-axis distance, while the corner test uses
        /// only the angle in the current plane. With no motion in the plane, the segment is queued
        /// by Px_moveto with ferma 1, a forced stop. Returns 0 when the buffer is full, otherwise
        /// 1.
        /// </summary>
        internal byte Px_lineto1(int vel, int[] _AxesValT, int _Nline, int _SubNline)
        {
            int[] ddd = new int[_AxesVal.Length];
            int ddx, ddy;
            int j;
            ushort ps;
            double Lresiduo;

            if (_AxesValT.Length <= _AxesVal.Length)
            {
                _AxesValT.CopyTo(_AxesVal, 0);
            }
            else
            {
                for (int i = 0; i < _AxesVal.Length; i++)
                    _AxesVal[i] = _AxesValT[i];
            }

            if (((pt_m + 1) & NT) == pt_s) return 0;  /* TEST BUFFER FULL */

            tratto[pt_m].Nline = _Nline;
            tratto[pt_m].SubNline = _SubNline;
            tratto[pt_m].vel = vel;
            tratto[pt_m].velf = vel;

            _AxesVal.CopyTo(tratto[pt_m].pf, 0);

            ps = (ushort)((pt_m - 1) & NT);
            Lresiduo = 0;

            for (int i = 0; i < tratto[ps].pf.Length; i++)
            {
                tratto[pt_m].pf[i] = _AxesVal[i];
                ddd[i] = _AxesVal[i] - tratto[ps].pf[i];
                // Sums the squared deltas; for example, 300, 400 and zeros give 500 after the
                // square root.
                Lresiduo += ((double)ddd[i] * (double)ddd[i]);
            }

            ddx = ddd[set_asse1];
            ddy = ddd[set_asse2];
            if (ddx == 0 && ddy == 0) return Px_moveto(vel, 1, _AxesValT, _Nline, _SubNline);

            double ddalfa = Math.Atan2(ddy, ddx);
            Lresiduo = Math.Sqrt(Lresiduo);
            // Rounded to the nearest integer for muro and trae, while lr keeps the exact length.
            j = Convert.ToInt32(Lresiduo);

            tratto[pt_m].lr = Lresiduo;
            ddd.CopyTo(tratto[pt_m].d, 0);
            tratto[pt_m].alfa = ddalfa;
            tratto[pt_m].muro = j;
            tratto[pt_m].trae = j;
            tratto[pt_m].stop = 1;

            //Verifico se lo spigolo è tale da fermarmi oppure devo continuare il movimento.
            if (Stop1(ps, pt_m) <= sglp && cambio_piano == 0)
            {
                // Joined only when the corner is within sglp and the plane has not changed;
                // otherwise this slot starts a new chain and the pending plane change is consumed.
                tratto[ps].stop = 0;
                tratto[ps].velf = vel;
                Muro_upd(j);
            }
            else
            {
                pt_f = pt_m;
                pt_c = 0;
                cambio_piano = 0;
            }

            tratto[pt_m].modo = 1;
            pt_m = (ushort)((pt_m + 1) & NT);
            return 1;
        }

        internal int GetNtratti
        {
            get
            {
                // Number of queued segments not yet taken, wrapped by the mask: with 64 slots,
                // pt_s 60 and pt_m 3 give (3 - 60) & 63 = 7.
                int n = (pt_m - pt_s) & NT;
                return n;
            }

        }

        /// <summary>
        /// Accoda un movimento lineare calcolandone la lunghezza sul solo piano selezionato
        /// </summary>
        internal byte Px_lineto(int vel, int[] _AxesValT, int _Nline, int _SubNline)
        {
            // The length is only the in-plane distance from cl_lenv, while d keeps all six deltas.
            // In Interpola the plane axes therefore move vef per sample and the other axes keep
            // pace in proportion.
            int[] ddd = new int[_AxesVal.Length];
            int ddx, ddy;
            int j;
            ushort ps;
            double dL;

            if (_AxesValT.Length <= _AxesVal.Length)
            {
                _AxesValT.CopyTo(_AxesVal, 0);
            }
            else
            {
                for (int i = 0; i < _AxesVal.Length; i++)
                    _AxesVal[i] = _AxesValT[i];
            }

            if (((pt_m + 1) & NT) == pt_s) return 0;  /* TEST BUFFER FULL */

            tratto[pt_m].Nline = _Nline;
            tratto[pt_m].SubNline = _SubNline;
            tratto[pt_m].vel = vel;
            tratto[pt_m].velf = vel;

            _AxesVal.CopyTo(tratto[pt_m].pf, 0);

            ps = (ushort)((pt_m - 1) & NT);

            for (int i = 0; i < tratto[ps].pf.Length; i++)
            {
                ddd[i] = _AxesVal[i] - tratto[ps].pf[i];
            }

            ddx = ddd[set_asse1];
            ddy = ddd[set_asse2];
            // Returns 255 without queueing when nothing moves in the plane, leaving pt_m
            // unchanged.
            if (ddx == 0 && ddy == 0) return 255;

            double ddalfa = Math.Atan2(ddy, ddx);
            dL = cl_lenv(ddx, ddy);
            j = Convert.ToInt32(dL);

            tratto[pt_m].lr = dL;
            ddd.CopyTo(tratto[pt_m].d, 0);
            tratto[pt_m].alfa = ddalfa;
            tratto[pt_m].muro = j;
            tratto[pt_m].trae = j;
            tratto[pt_m].stop = 1;
            // _LastStop starts at 1 and is cleared only if this segment joins the previous one.
            _LastStop = 1;

            //Verifico se lo spigolo è tale da fermarmi oppure devo continuare il movimento.
            if (Stop1(ps, pt_m) <= sglp && cambio_piano == 0)
            {
                tratto[ps].stop = 0;
                _LastStop = 0;
                tratto[ps].velf = vel;
                Muro_upd(j);
            }
            else
            {
                pt_f = pt_m;
                pt_c = 0;
                cambio_piano = 0;
            }

            tratto[pt_m].modo = 1;
            pt_m = (ushort)((pt_m + 1) & NT);
            return 1;
        }

        /// <summary>
        /// Queues an arc around centre (c1, c2) on the current plane, ending at the target. Returns
        /// 0 when the buffer is full, 255 when start and end radius differ by more than SglR, 254
        /// when the start lies on the centre, and 1 when queued. senso 2 sweeps clockwise and any
        /// other value counter-clockwise; it is stored as modo, and Interpola rotates only for 2 or
        /// 3.
        /// </summary>
        internal byte Px_arcto(int vel, int senso, int[] _AxesValT, int c1, int c2, int _Nline, int _SubNline)
        {
            int ddx = 0;
            int ddy = 0;
            int cdx = 0;
            int cdy = 0;
            int j;
            ushort ps;
            double sen_nr, cos_nr, dL, ss_rag;

            if (_AxesValT.Length <= _AxesVal.Length)
            {
                _AxesValT.CopyTo(_AxesVal, 0);
            }
            else
            {
                for (int i = 0; i < _AxesVal.Length; i++)
                    _AxesVal[i] = _AxesValT[i];
            }

            if (((pt_m + 1) & NT) == pt_s) return 0;  /* TEST BUFFER FULL */
            tratto[pt_m].Nline = _Nline;
            tratto[pt_m].SubNline = _SubNline;
            tratto[pt_m].vel = vel;
            tratto[pt_m].velf = vel;

            _AxesVal.CopyTo(tratto[pt_m].pf, 0);

            ps = (ushort)((pt_m - 1) & NT);


            // The start point relative to the centre is stored in d on the two plane axes, and
            // Interpola rotates this radius vector each sample; cdx and cdy hold the end point
            // relative to the centre.
            if (set_asse1 == ASSE_X)
            {
                ddx = tratto[ps].pf[ASSE_X] - c1;
                tratto[pt_m].d[ASSE_X] = ddx;
                cdx = _AxesVal[ASSE_X] - c1;
            }
            else if (set_asse1 == ASSE_Y)
            {
                ddx = tratto[ps].pf[ASSE_Y] - c1;
                tratto[pt_m].d[ASSE_Y] = ddx;
                cdx = _AxesVal[ASSE_Y] - c1;
            }
            else if (set_asse1 == ASSE_Z)
            {
                ddx = tratto[ps].pf[ASSE_Z] - c1;
                tratto[pt_m].d[ASSE_Z] = ddx;
                cdx = _AxesVal[ASSE_Z] - c1;
            }
            else if (set_asse1 == ASSE_A)
            {
                ddx = tratto[ps].pf[ASSE_A] - c1;
                tratto[pt_m].d[ASSE_A] = ddx;
                cdx = _AxesVal[ASSE_A] - c1;
            }
            else if (set_asse1 == ASSE_B)
            {
                ddx = tratto[ps].pf[ASSE_B] - c1;
                tratto[pt_m].d[ASSE_B] = ddx;
                cdx = _AxesVal[ASSE_B] - c1;
            }
            else if (set_asse1 == ASSE_C)
            {
                ddx = tratto[ps].pf[ASSE_C] - c1;
                tratto[pt_m].d[ASSE_C] = ddx;
                cdx = _AxesVal[ASSE_C] - c1;
            }


            if (set_asse2 == ASSE_X)
            {
                ddy = tratto[ps].pf[ASSE_X] - c2;
                tratto[pt_m].d[ASSE_X] = ddy;
                cdy = _AxesVal[ASSE_X] - c2;

            }
            else if (set_asse2 == ASSE_Y)
            {
                ddy = tratto[ps].pf[ASSE_Y] - c2;
                tratto[pt_m].d[ASSE_Y] = ddy;
                cdy = _AxesVal[ASSE_Y] - c2;
            }
            else if (set_asse2 == ASSE_Z)
            {
                ddy = tratto[ps].pf[ASSE_Z] - c2;
                tratto[pt_m].d[ASSE_Z] = ddy;
                cdy = _AxesVal[ASSE_Z] - c2;
            }
            else if (set_asse2 == ASSE_A)
            {
                ddy = tratto[ps].pf[ASSE_A] - c2;
                tratto[pt_m].d[ASSE_A] = ddy;
                cdy = _AxesVal[ASSE_A] - c2;
            }
            else if (set_asse2 == ASSE_B)
            {
                ddy = tratto[ps].pf[ASSE_B] - c2;
                tratto[pt_m].d[ASSE_B] = ddy;
                cdy = _AxesVal[ASSE_B] - c2;
            }
            else if (set_asse2 == ASSE_C)
            {
                ddy = tratto[ps].pf[ASSE_C] - c2;
                tratto[pt_m].d[ASSE_C] = ddy;
                cdy = _AxesVal[ASSE_C] - c2;
            }


            // ss_rag and sen_nr are the angles of the start and end points; dL becomes the start
            // radius and cos_nr the end radius, each measured as in cl_lenv.
            ss_rag = Math.Atan2(ddy, ddx);
            sen_nr = Math.Atan2(cdy, cdx);
            if (Math.Abs(ddx) > Math.Abs(ddy))
            {
                dL = Math.Abs(ddx / Math.Cos(ss_rag));
            }
            else
            {
                dL = Math.Abs(ddy / Math.Sin(ss_rag));
            }
            if (Math.Abs(cdx) > Math.Abs(cdy))
            {
                cos_nr = Math.Abs(cdx / Math.Cos(sen_nr));
            }
            else
            {
                cos_nr = Math.Abs(cdy / Math.Sin(sen_nr));
            }


            // For example, a start radius of 1000 and an end radius of 1003 are rejected when SglR
            // is below 3.
            double Diff = Math.Abs(cos_nr - dL);
            if (Diff > SglR) return 255;

            if (ddx == 0 && ddy == 0) return 254;

            double x;
            // The sweep is wrapped into (0, 2π]: clockwise it is start angle minus end angle,
            // otherwise end minus start, and equal angles give a full circle. ss_rag turns by a
            // quarter turn to become the start tangent.
            if (senso == 2)
            {
                x = ss_rag - sen_nr;
                if (x <= 0) x = x + R360;

                ss_rag = ss_rag - R90;
            }
            else
            {
                x = sen_nr - ss_rag;
                if (x <= 0) x = x + R360;

                ss_rag = ss_rag + R90;
            }


            tratto[pt_m].alfa = ss_rag;
            // Arc length is sweep times start radius, truncated for muro and trae; for example, a
            // quarter turn at radius 1000 gives 1570.
            dL = x * dL;
            j = (int)dL;


            // Axes off the plane store their delta per unit of arc length; Interpola multiplies it
            // by vef, so they advance linearly and finish with the arc.
            if (set_asse1 != ASSE_X && set_asse2 != ASSE_X)
            {
                tratto[pt_m].d[ASSE_X] = (_AxesVal[ASSE_X] - tratto[ps].pf[ASSE_X]) / dL;
            }
            if (set_asse1 != ASSE_Y && set_asse2 != ASSE_Y)
            {
                tratto[pt_m].d[ASSE_Y] = (_AxesVal[ASSE_Y] - tratto[ps].pf[ASSE_Y]) / dL;
            }
            if (set_asse1 != ASSE_Z && set_asse2 != ASSE_Z)
            {
                tratto[pt_m].d[ASSE_Z] = (_AxesVal[ASSE_Z] - tratto[ps].pf[ASSE_Z]) / dL;
            }
            if (set_asse1 != ASSE_A && set_asse2 != ASSE_A)
            {
                tratto[pt_m].d[ASSE_A] = (_AxesVal[ASSE_A] - tratto[ps].pf[ASSE_A]) / dL;
            }
            if (set_asse1 != ASSE_B && set_asse2 != ASSE_B)
            {
                tratto[pt_m].d[ASSE_B] = (_AxesVal[ASSE_B] - tratto[ps].pf[ASSE_B]) / dL;
            }
            if (set_asse1 != ASSE_C && set_asse2 != ASSE_C)
            {
                tratto[pt_m].d[ASSE_C] = (_AxesVal[ASSE_C] - tratto[ps].pf[ASSE_C]) / dL;
            }


            // lr is the end radius; Interpola divides vef by it to get the rotation angle per
            // sample.
            tratto[pt_m].lr = cos_nr;
            tratto[pt_m].muro = j;
            tratto[pt_m].trae = j;
            tratto[pt_m].stop = 1;

            // The corner test treats alfa as the start tangent, so it must run before alfa is
            // replaced below by the end tangent, which the next segment compares against.
            if (Stop1(ps, pt_m) <= sglp && cambio_piano == 0)
            {
                tratto[ps].stop = 0;
                tratto[ps].velf = vel;
                Muro_upd(j);
            }
            else
            {
                pt_f = pt_m;
                pt_c = 0;
                cambio_piano = 0;
            }
            if (senso == 2)
            {
                sen_nr = sen_nr - R90;
            }
            else
            {
                sen_nr = sen_nr + R90;
            }
            tratto[pt_m].alfa = sen_nr;
            // The plane is stored in the slot so the arc keeps its axes even if Px_setpiano
            // changes them before the arc runs.
            tratto[pt_m].asse1 = set_asse1;
            tratto[pt_m].asse2 = set_asse2;
            tratto[pt_m].asse3 = set_asse3;
            tratto[pt_m].asse4 = set_asse4;
            tratto[pt_m].asse5 = set_asse5;
            tratto[pt_m].asse6 = set_asse6;
            tratto[pt_m].modo = senso;
            pt_m = (ushort)((pt_m + 1) & NT);
            return 1;
        }


        /// <summary>
        /// Metodo che avanza di un solo passo l'interpolazione del movimento
        /// </summary>
        internal void Interpola()
        {
            // Each call is one sample: take a segment if idle, apply stop requests, ramp vef,
            // handle the segment end, then add this sample's increment to _Pcf and check the
            // limits.
            ushort pt_sp;
            bool ff = false;

            //***************** INIZIO GESTIONE MEMORIA SEGNALI **************
            for (int i = 0; i < _Pcf.Length; i++) _OldPcf[i] = _Pcf[i];
            //***************** FINE GESTIONE MEMORIA SEGNALI ****************

            //************ INIZIO GESTIONE MEMORIA ACCELERAZIONI **************
            _Nsample++;
            //************ FINE GESTIONE MEMORIA ACCELERAZIONI ****************

            if (RealSimulation)
            {
                // With the default of 8, the 1 ms pause happens once every nine calls, because the
                // count is compared before it is increased.
                if (_CountSpeed++ >= RealSmulationSpeed)
                {
                    _CountSpeed = 0;
                    //Inserisco Wait volta per volta per avere simulazione fluida
                    //dei movimenti.
                    System.Threading.Thread.Sleep(1);
                }
            }

            //Se mi è stato comandato uno Stop lo concretizzo subito.
            if (ForceStop) flag.cstop = 1;

            // Idle with a queued slot at pt_s: load it into the working fields; modo 0 marks a
            // free slot.
            if (flag.move == 0)
            {
                if (tratto[pt_s].modo != 0)
                {
                    _NlineOut = tratto[pt_s].Nline;
                    _SubNlineOut = tratto[pt_s].SubNline;
                    if (CalckAcc)
                    {
                        for (int i = 0; i < _Dv.Length; i++)
                            _OldDv[i] = 0;
                    }

                    vtratto = tratto[pt_s].vel;
                    vtrattof = tratto[pt_s].velf;

                    tratto[pt_s].pf.CopyTo(pf, 0);
                    tratto[pt_s].d.CopyTo(delta, 0);
                    lr = tratto[pt_s].lr;
                    muro = tratto[pt_s].muro;
                    trae = tratto[pt_s].trae;
                    modo = tratto[pt_s].modo;
                    asse1 = tratto[pt_s].asse1;
                    asse2 = tratto[pt_s].asse2;
                    asse3 = tratto[pt_s].asse3;
                    asse4 = tratto[pt_s].asse4;
                    asse5 = tratto[pt_s].asse5;
                    asse6 = tratto[pt_s].asse6;

                    flag.stop = tratto[pt_s].stop;

                    // Reported with the vef reached before it is reset below.
                    MyMaster.GetLink.MyCpu.UpdateVefInLhk(_NlineOut, _SubNlineOut, vef);

                    PxTratto mirat = tratto[pt_s];
                    mirat.modo = 0;
                    tipoc = 0;


                    pt_sp = pt_s;

                    pt_s = (ushort)((pt_s + 1) & NT);

                    //Punto di fine movimenti se pianificati
                    if (pt_sp == pt_f) pt_f = pt_s;
                    // The ramp starts from rest: speed, mirror speed and braking distance are all
                    // zeroed.
                    veg = 0;
                    gf = 0;
                    sf = 0;
                    vef = 0;

                    flag.move = 1;
                    _ShortLine = -1;

                }
            }


            // vds is the target for this sample and may be lowered below.
            vds = vtratto;


            //Processato comando di stop si cancella il buffer
            if (flag.cstop == 1)
            {
                // A stop empties the buffer and clears flag.move at once, so the motion block
                // below is skipped and _Pcf stays where it is.
                vds = 0;
                Px_reset();
            }

            if (flag.move == 1)
            {

                // Brake to zero once the distance to the next stop is less than the distance
                // needed to stop from vef.
                if (muro < sf)
                {
                    vds = 0;
                }


                // On a segment with a lower end speed, the target switches to that end speed from
                // the next sample once the segment end is within braking distance.
                if (vtratto > vtrattof)
                {
                    if (trae < sf)
                    {
                        vtratto = vtrattof;
                    }

                }

                //Possibili conflitti nell'orientamento della gestione della velocità
                //di rampa, e quella di regime.
                if (vds < vef)
                {
                    // Slowing down: within one step of the target, vef snaps to it; otherwise one
                    // step of acc is removed and the braking distance sf loses the last step gf.
                    if (veg < (vds + acc))
                    {
                        vef = vds;
                    }
                    else
                    {
                        veg -= acc;
                        vef = veg;
                        sf -= gf;
                        gf -= acc;
                    }
                }
                else if (vds > vef)
                {
                    // Speeding up: the next step is tentatively added to sf, and speed rises only
                    // if the distance to the stop still exceeds the new braking distance;
                    // otherwise the step is undone. For example, with acc 2 and vds 10, vef goes
                    // 2, 4, 6, 8, 10 while sf goes 2, 6, 12, 20, 30, which is 10+8+6+4+2.
                    gf += acc;
                    sf += gf;
                    if (muro > ((vef - acc) + sf))
                    {
                        vef += acc;
                        // Clamped to vds; if that leaves vef below veg, the step just added to sf
                        // is taken back and veg is not raised.
                        if (vef >= vds)
                        {
                            vef = vds;
                            if (vef < veg)
                            {
                                ff = true;
                                sf = sf - gf;
                                gf = gf - acc;
                            }
                        }

                        if (!ff)
                        {
                            veg += acc;
                        }
                    }
                    else
                    {
                        sf -= gf;
                        gf -= acc;
                    }
                }

                // This sample would reach or pass the segment end, so the position first snaps to
                // the exact end point.
                if (trae < vef || trae < acc)
                {
                    pf.CopyTo(_Pcf, 0);

                    MyMaster.GetLink.MyCpu.UpdateVefInLhk(_NlineOut, _SubNlineOut, vef);


                    if (flag.stop == 1)
                    {
                        // A stopping segment ends here, and the next call loads the next slot.
                        flag.move = 0;
                    }
                    else
                    {
                        // Joined: the overshoot vef - trae is carried into the next segment. vu
                        // takes that fraction of the next segment's length, and muro and trae get
                        // vef added back because they drop by vef at the end of the sample. For
                        // example, vef 10 and trae 4 give an overshoot of 6, so a next trae of 100
                        // becomes 104 and then 94.
                        trae = vef - trae;
                        // The next slot is read without a modo test; a stop flag of 0 is set only
                        // when another segment has been queued behind it.
                        _NlineOut = tratto[pt_s].Nline;
                        _SubNlineOut = tratto[pt_s].SubNline;
                        vtratto = tratto[pt_s].vel;
                        vtrattof = tratto[pt_s].velf;
                        tratto[pt_s].d.CopyTo(delta, 0);
                        lr = tratto[pt_s].lr;
                        modo = tratto[pt_s].modo;
                        tratto[pt_s].pf.CopyTo(pf, 0);
                        vu = trae / lr;
                        muro = tratto[pt_s].muro - trae + vef;
                        trae = tratto[pt_s].trae - trae + vef;
                        flag.stop = tratto[pt_s].stop;
                        asse1 = tratto[pt_s].asse1;
                        asse2 = tratto[pt_s].asse2;
                        asse3 = tratto[pt_s].asse3;
                        asse4 = tratto[pt_s].asse4;
                        asse5 = tratto[pt_s].asse5;
                        asse6 = tratto[pt_s].asse6;



                        PxTratto mirat = tratto[pt_s];
                        mirat.modo = 0;

                        pt_sp = pt_s;

                        pt_s = (ushort)((pt_s + 1) & NT);

                        //Punto di fine movimenti se pianificati
                        if (pt_sp == pt_f) pt_f = pt_s;

                        flag.move = 1;
                        // If even the overshoot leaves less than one step, the line is recorded in
                        // _ShortLine, which pauses the acceleration figures.
                        if (trae < vef || trae < acc)
                        {
                            _ShortLine = _NlineOut;
                            _ShortSubNline = _SubNlineOut;
                        }
                        else _ShortLine = -1;
                    }

                }
                else
                {
                    // Normal sample: vu = vef / lr, a fraction of the line or an angle in radians
                    // for an arc.
                    double rx = vef;
                    vu = rx / lr;
                }


                // Checked again because the end-of-segment step may have just stopped the motion.
                if (flag.move == 1)
                {
                    if (modo == 1)
                    {
                        // Linear: each axis moves the same fraction of its delta.
                        vax[0] = vu * delta[0]; vax[1] = vu * delta[1]; vax[2] = vu * delta[2];
                        vax[3] = vu * delta[3]; vax[4] = vu * delta[4]; vax[5] = vu * delta[5];

                    }

                    if (modo == 2 || modo == 3)
                    {
                        // Arc: the radius vector is rotated by vu with two updates, the second
                        // using the component the first just updated. The order runs 1-2, 2-1,
                        // 2-1, 1-2 over four samples, with tipoc wrapping back through the default
                        // case.
                        switch (tipoc)
                        {
                            case 1:
                            case 2:
                                Inc2();
                                Inc1();
                                break;
                            case 3:
                                Inc1();
                                Inc2();
                                break;
                            default:
                                tipoc = 0;
                                Inc1();
                                Inc2();
                                break;
                        }
                        tipoc++;

                        // Axes off the plane move vef times their delta per unit of arc length.
                        vax[asse3] = vef * delta[asse3];
                        vax[asse4] = vef * delta[asse4];
                        vax[asse5] = vef * delta[asse5];
                        vax[asse6] = vef * delta[asse6];
                    }

                    _Pcf[0] += vax[0]; _Pcf[1] += vax[1]; _Pcf[2] += vax[2];
                    _Pcf[3] += vax[3]; _Pcf[4] += vax[4]; _Pcf[5] += vax[5];

                    // With RTCP on, limits are checked on the transformed position instead of
                    // _Pcf.
                    if (MyMaster.MyUsRtcp._RtcpIsEnabled)
                    {
                        _RtcpAxes = MyMaster.MyUsRtcp.GetRtcpAxes(_Pcf);
                        if (CrLimit) _CrLimit(_RtcpAxes);
                    }
                    else
                    {
                        if (CrLimit) _CrLimit(_Pcf);
                    }

                    // Both distances drop by the step just made.
                    muro -= vef;

                    trae -= vef;
                }
            }

            //Calcolo degli accelerogrammi
            if (CalckAcc && _ShortLine == -1)
            {
                // _Dv is this sample's absolute displacement per axis and Acc its absolute change
                // from the previous sample; for example, steps of 4 then 6 give Acc 2. Idle
                // samples report 0.
                for (int i = 0; i < _Naxes; i++)
                {
                    _Dv[i] = Math.Abs(_Pcf[i] - _OldPcf[i]);
                    if (flag.move == 0) Acc[i] = 0;
                    else Acc[i] = (int)Math.Abs(_Dv[i] - _OldDv[i]);
                    _OldDv[i] = _Dv[i];
                }
            }
        }

        /// <summary>
        /// Comanda a tutti i gruppi di interpolazione di accodarsi dove sono arrivati in caso
        /// di schiacciamento del movimento
        /// </summary>
        internal void Stop()
        {
            // Only sets the request; Interpola empties the buffer at its next call, before moving.
            flag.cstop = 1;
        }

        private void _CrLimit(double[] _axes)
        {
            // Checks each of the first _LenAxes axes and reports only the first one out of range,
            // as base code plus axis index; for example, Y below LimitN gives 1065. The stop takes
            // effect on the next sample.
            for (int i = 0; i < _LenAxes; i++)
            {
                if (_axes[i] < MyMaster.GetLink.MyCpu.LimitN[i])
                {
                    MyMaster.GetLink.MyCpu.NlineaEsec = _NlineOut;
                    MyMaster.GetLink.MyCpu.RunTimeError = ERR_OUT_OF_LIMITS_N + i;
                    Stop();
                    return;
                }
                else
                    if (_axes[i] > MyMaster.GetLink.MyCpu.LimitP[i])
                    {
                        MyMaster.GetLink.MyCpu.NlineaEsec = _NlineOut;
                        MyMaster.GetLink.MyCpu.RunTimeError = ERR_OUT_OF_LIMITS_P + i;
                        Stop();
                        return;
                    }
            }
        }



        /// <summary>
        /// Ricava il valore in impulsi della posizione richiesta da tutto il meccanismo.
        /// </summary>
        /// <param name="_AxisIndex">Indice Ascissa</param>
        /// <returns>Valore impulsi</returns>
        internal int ReadDemandPosition(int _AxisIndex)
        {
            // Indices past the array give 0. The value is truncated toward zero, so 12.9 gives 12
            // and -12.9 gives -12.
            if (_AxisIndex >= _Pcf.Length) return 0;
            return (int)_Pcf[_AxisIndex];
        }

        /// <summary>
        /// Updates the first plane axis from the second: modo 3 gives x - y·vu, otherwise x + y·vu;
        /// the new value is written back to delta for use by Inc2.
        /// </summary>
        private void Inc1()
        {
            if (modo == 3)
                vax[asse1] = -delta[asse2] * vu;
            else
                vax[asse1] = delta[asse2] * vu;
            delta[asse1] += vax[asse1];
        }

        /// <summary>
        /// Updates the second plane axis from the first: modo 2 gives y - x·vu, otherwise y + x·vu,
        /// so modo 2 turns clockwise and modo 3 counter-clockwise.
        /// </summary>
        private void Inc2()
        {
            if (modo == 2)
                vax[asse2] = -delta[asse1] * vu;
            else
                vax[asse2] = delta[asse1] * vu;
            delta[asse2] += vax[asse2];
        }

        private void Px_reset()
        {
            // All pointers restart at 1, so slot 0 becomes the previous segment of the first
            // enqueue. Its end point is the current position rounded, and lr 0 makes Px_moveto
            // with ferma 2 stop.
            pt_f = pt_m = pt_s = 1;
            pt_c = 0;
            for (int i = 0; i < _Pcf.Length; i++)
                tratto[0].pf[i] = Convert.ToInt32(_Pcf[i]);
            tratto[0].lr = 0;

            flag.move = flag.cstop = 0;
            // modo 0 on every slot marks them all free for Interpola and Px_move.
            for (int i = 0; i < Tratti; i++)
                tratto[i].modo = 0;

            flag.preset = 0;
        }

        internal void BreakAll()
        {
            // Frees all slots and clears flag.move without moving the pointers or touching cstop;
            // before StartPxInterp there is nothing to clear.
            if (tratto == null) return;
            for (int i = 0; i < tratto.Length; i++) tratto[i].modo = 0;
            flag.move = 0;
        }

        internal sbyte Px_move()
        {
            // Returns 1 while a segment is queued at pt_s, otherwise flag.move: 1 while moving, 0
            // when idle.
            if (tratto[pt_s].modo > 0) return 1;
            return (sbyte)flag.move;
        }


    }

    /// <summary>
    /// Plain holder of per-sample values; the constructor takes _Vds before _Nline and copies each
    /// argument as given.
    /// </summary>
    public class DeltaVelAxes
    {
        public double Accx;
        public double Accy;
        public double X;
        public double Y;
        public double Vef;
        public int Nline;
        public int Vds;

        public DeltaVelAxes(double _Accx, double _Accy, double _X, double _Y, double _Vef, int _Vds, int _Nline)
        {
            Accx = _Accx;
            Accy = _Accy;
            X = _X;
            Y = _Y;
            Vef = _Vef;
            Vds = _Vds;
            Nline = _Nline;
        }
    }
}
