/*
 * Feeds parsed motion blocks (Axisc) to the simulation plane for drawing, and checks them against
 * axis travel limits with and without RTCP. Each Esegui method converts the block through Vcpu,
 * clears AttMov and passes the converted AxisReal position to MyMaster.MySimula.MyPiano. The
 * CrLimit methods instead sample the path and report the first out-of-range axis through
 * NlineaEsec and RunTimeError. While RTCP is enabled, the drawing methods also sample the path
 * through GetRtcpAxes and keep the first violation in LineRtcpLimits and RtcpLimitsN/P. Init
 * resets that record, and until then no further RTCP sampling happens. The constructor reads
 * Simulation.dll's version to choose UseOldG1 or to enable offset/origin forwarding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using GalmeNex;

namespace GalmeNex
{
    public class MoveSimula
    {
        /// <summary>
        /// Callback signatures for forwarding offset and origin values; they are invoked only when
        /// Simulation.dll reports the SimulationGateWay product name.
        /// </summary>
        public delegate void DSetOffset(double _OffX, double _OffY, double _OffZ);
        public delegate void DSetOrigin(double _OffX, double _OffY, double _OffZ);

        Master MyMaster;
        /// <summary>
        /// Set by GetVersion when Simulation.dll's ProductName is exactly SimulationGateWay. It
        /// makes the constructor skip version parsing and lets SetOffset/SetOrigin forward to the
        /// delegates.
        /// </summary>
        bool SimulationGateWay = false;
        internal bool UseOldG1;
        Vcpu MyCpu;

        /// <summary>
        /// When SimulationGateWay is true these must be assigned before SetOffset or SetOrigin is
        /// called, since those methods invoke them without a null check.
        /// </summary>
        public DSetOffset MySimulationSetOffset;
        public DSetOrigin MySimulationSetOrigin;

        /// <summary>
        /// Sample spacing, in AxisCounter units, for RTCP checks on straight moves. A move of
        /// length d of at least 20 is checked at (int)(d / 10) points.
        /// </summary>
        const double MinimumSegmentLen = 10f;

        /// <summary>
        /// First RTCP coordinate found beyond the negative (N) or positive (P) limit, divided by
        /// ResQuote and indexed by axis. Init fills them with double.MaxValue and double.MinValue,
        /// and only the one axis that tripped is overwritten.
        /// </summary>
        public double[] RtcpLimitsN = new double[3];
        public double[] RtcpLimitsP = new double[3];
        /// <summary>
        /// Line number of the block whose RTCP path first left the limits, or -1 when none has.
        /// While it is not -1 the Esegui methods skip RTCP sampling, so only the first violation
        /// since Init is kept.
        /// </summary>
        public int LineRtcpLimits;

        public MoveSimula(Master Ms, Vcpu Cp)
        {
            MyMaster = Ms;
            MyCpu = Cp;

            // GetVersion must run before the SimulationGateWay test because that call is what sets
            // the flag.
            string MyVersion = GetVersion(MyMaster.GetLoadConfig.GetPathIsoNs + @"\Simulation.dll");
            //SIMULATIONGATEWAY
            if (SimulationGateWay)
                UseOldG1 = false;
            else
            {
                MyVersion = MyVersion.Remove(3);
                MyVersion = MyVersion.Replace(".", "");

                int Version = int.Parse(MyVersion);
                if (Version < 21)
                    UseOldG1 = true;
                else
                    UseOldG1 = false;
            }
        }


        /// <summary>
        /// Resets the RTCP violation record to its empty state (line -1, extreme sentinels) and
        /// re-applies every enabled master/slave link. Without it, a violation recorded earlier
        /// keeps RTCP sampling switched off.
        /// </summary>
        internal void Init()
        {
            LineRtcpLimits = -1;
            for (int i = 0; i < RtcpLimitsN.Length; i++)
            {
                RtcpLimitsN[i] = double.MaxValue;
                RtcpLimitsP[i] = double.MinValue;
            }
            _CheckEnabledMasterSlaves();
        }

        /// <summary>
        /// Returns the ProductVersion of the file at Path and, as a side effect, sets
        /// SimulationGateWay when its ProductName matches.
        /// </summary>
        string GetVersion(string Path)
        {
            Assembly ExecAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(ExecAssembly.Location);
            fileVersionInfo = FileVersionInfo.GetVersionInfo(Path);

            //SIMULATIONGATEWAY
            if (fileVersionInfo.ProductName == "SimulationGateWay")
                SimulationGateWay = true;
            return fileVersionInfo.ProductVersion;
        }


        /// <summary>
        /// Forwards only in gateway mode; otherwise the call has no effect.
        /// </summary>
        internal void SetOffset(double _OffX, double _OffY, double _OffZ)
        {
            if (!SimulationGateWay)
                return;
            MySimulationSetOffset(_OffX, _OffY, _OffZ);
        }

        /// <summary>
        /// Same gating as SetOffset, for the origin delegate.
        /// </summary>
        internal void SetOrigin(double _OffX, double _OffY, double _OffZ)
        {
            if (!SimulationGateWay)
                return;
            MySimulationSetOrigin(_OffX, _OffY, _OffZ);
        }
        /// <summary>
        /// SelectHn and G87 pass the points and line number straight to the simulation plane.
        /// </summary>
        public void SelectHn(int[] Punti, int Linea)
        {
            MyMaster.MySimula.MyPiano.SelectH(Punti, Linea);
        }
        public void G87(int[] Punti, int Linea)
        {
            MyMaster.MySimula.MyPiano.G87(Punti, Linea);
        }
        /// <summary>
        /// Draws a rapid move to the converted target with MoveTo and always returns true.
        /// </summary>
        public bool EseguiG0(Axisc Count)
        {
            // RTCP sampling runs only while no violation is recorded. Its false result is ignored
            // because the stored record is what matters here.
            if (MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled && LineRtcpLimits==-1)
                _G1G0Rtcp(Count, false);
            // AxisReal is read after ConvAssi as the converted target of Count.
            MyCpu.ConvAssi(Count);
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            MyMaster.MySimula.MyPiano.MoveTo(MyCpu.AxisReal, Count.Nlinea, Count.Vel);
            return true;
        }

        /// <summary>
        /// Like EseguiG0 for a feed move, but CalcolaVelG1 sets the feed before conversion. A block
        /// flagged IsScarto is also registered with AddScarto after it is drawn.
        /// </summary>
        public bool EseguiG1(Axisc Count)
        {
            if (MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled && LineRtcpLimits == -1)
                _G1G0Rtcp(Count, false);


            Count.Vel = MyCpu.CalcolaVelG1(Count);
            MyCpu.ConvAssi(Count);
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;

            MyMaster.MySimula.MyPiano.LineTo(MyCpu.AxisReal, Count.Nlinea, Count.Vel);

            if (Count.IsScarto)
                MyMaster.MySimula.MyPiano.AddScarto(Count.Nlinea);
            return true;
        }

        /// <summary>
        /// Variant of EseguiG1 that passes a type code to LineTo, chosen from TipoInterpLine: mode
        /// 1 passes 1, mode 2 passes 2, and the other modes decide through the
        /// CrFuoriPiano/CrInPiano tests below.
        /// </summary>
        public bool EseguiG1New(Axisc Count)
        {
            if (MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled && LineRtcpLimits == -1)
                _G1G0Rtcp(Count, false);

            int Tipo = 0;

            Count.Vel = MyCpu.CalcolaVelG1(Count);
            MyCpu.ConvAssi(Count);
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;

            if (MyCpu.TipoInterpLine == 1)  // Fuori piano
            {
                MyMaster.MySimula.MyPiano.LineTo(MyCpu.AxisReal, Count.Nlinea, Count.Vel, 1);

                if (Count.IsScarto)
                    MyMaster.MySimula.MyPiano.AddScarto(Count.Nlinea);
                return true;
            }

            if (MyCpu.TipoInterpLine == 2)  // In piano
            {
                MyMaster.MySimula.MyPiano.LineTo(MyCpu.AxisReal, Count.Nlinea, Count.Vel, 2);

                if (Count.IsScarto)
                    MyMaster.MySimula.MyPiano.AddScarto(Count.Nlinea);
                return true;
            }

            // Mode 3 passes 2 when CrFuoriPiano holds for the block, otherwise 0.
            if (MyCpu.TipoInterpLine == 3)
            {
                if (!MyCpu.CrFuoriPiano(Count))
                    Tipo = 0;
                else
                    Tipo = 2;

                MyMaster.MySimula.MyPiano.LineTo(MyCpu.AxisReal, Count.Nlinea, Count.Vel, Tipo);


                if (Count.IsScarto)
                    MyMaster.MySimula.MyPiano.AddScarto(Count.Nlinea);
                return true;
            }

            // Any other mode passes 0 only when CrFuoriPiano is false and CrInPiano is true; every
            // other combination passes 1.
            if(MyCpu.CrFuoriPiano(Count))
                Tipo = 1;
            else
            {
                if (!MyCpu.CrInPiano(Count))
                    Tipo = 1;
                else
                    Tipo = 0;
            }

            MyMaster.MySimula.MyPiano.LineTo(MyCpu.AxisReal, Count.Nlinea, Count.Vel, Tipo);


            if (Count.IsScarto)
                MyMaster.MySimula.MyPiano.AddScarto(Count.Nlinea);
            return true;
        }

        /// <summary>
        /// Samples a straight move in RTCP space and records the first of the first three
        /// coordinates outside LimitN/LimitP. It returns at once when RTCP is off or a violation is
        /// already recorded. It does not call ConvAssi, so AxisReal must already hold the converted
        /// target.
        /// </summary>
        void _GetLimitsG1G0RtcpXYZ(Axisc Count)
        {
            if (!MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled || LineRtcpLimits!=-1)
                return;
            double[] AxReal = new double[Count.AxisCounter.Length];
            double[] RtcpReal;
            int nrot = _GetInterpNumber(Count);            // rotazione in blocchi da massimo 10 mm 
            for(int i=0;i<nrot;i++)
            {
                MyCpu.AxisReal.CopyTo(AxReal, 0);
                // The last sample is the exact target and earlier ones lie at fraction i/nrot of
                // the way from the previous position, as in _G1G0Rtcp.
                if(i==nrot-1) RtcpReal = MyMaster.MyUsRtcp.GetRtcpAxes(AxReal);
                else
                {
                    // Only axes 0 to 4 are interpolated and any further entries stay 0, so AxReal
                    // and LastCounter.AxisCounter need at least five entries.
                    double[] tempAx = new double[AxReal.Length];
                    tempAx[0] = MyCpu.VarCpu[0].LastCounter.AxisCounter[0] + i * (AxReal[0] - MyCpu.VarCpu[0].LastCounter.AxisCounter[0]) / nrot;
                    tempAx[1] = MyCpu.VarCpu[0].LastCounter.AxisCounter[1] + i * (AxReal[1] - MyCpu.VarCpu[0].LastCounter.AxisCounter[1]) / nrot;
                    tempAx[2] = MyCpu.VarCpu[0].LastCounter.AxisCounter[2] + i * (AxReal[2] - MyCpu.VarCpu[0].LastCounter.AxisCounter[2]) / nrot;
                    tempAx[3] = MyCpu.VarCpu[0].LastCounter.AxisCounter[3] + i * (AxReal[3] - MyCpu.VarCpu[0].LastCounter.AxisCounter[3]) / nrot;
                    tempAx[4] = MyCpu.VarCpu[0].LastCounter.AxisCounter[4] + i * (AxReal[4] - MyCpu.VarCpu[0].LastCounter.AxisCounter[4]) / nrot;
                    RtcpReal = MyMaster.MyUsRtcp.GetRtcpAxes(tempAx);
                }
                // Stops at the first coordinate out of range, storing the block's line and that
                // value divided by ResQuote.
                for (int n = 0; n < 3; n++)
                {
                    if (RtcpReal[n] < MyCpu.LimitN[n])
                    {
                        LineRtcpLimits = Count.Nlinea;
                        RtcpLimitsN[n] = RtcpReal[n] / MyCpu.ResQuote;
                        return;
                    }
                    if (RtcpReal[n] > MyCpu.LimitP[n])
                    {
                        LineRtcpLimits = Count.Nlinea;
                        RtcpLimitsP[n] = RtcpReal[n] / MyCpu.ResQuote;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sample count for a straight move, from the Euclidean distance between Count and the
        /// previous position over the first three AxisCounter entries. A distance under 20 gives 1;
        /// otherwise the distance over MinimumSegmentLen is truncated, e.g. 35 gives 3 and 20 gives
        /// 2. The result is therefore at least 1, so no division by nrot is by zero.
        /// </summary>
        int _GetInterpNumber(Axisc Count)
        {
            double dx = Count.AxisCounter[0] - MyCpu.VarCpu[0].LastCounter.AxisCounter[0];
            dx *= dx;
            double dy = Count.AxisCounter[1] - MyCpu.VarCpu[0].LastCounter.AxisCounter[1];
            dy *= dy;
            double dz = Count.AxisCounter[2] - MyCpu.VarCpu[0].LastCounter.AxisCounter[2];
            dz *= dz;
            int nrot;
            double dr = Math.Sqrt(dx + dy + dz);
            if (dr < 20) nrot = 1;
            else
            {
                double dt = dr / MinimumSegmentLen;
                nrot = (int)dt;
            }
            return nrot;
        }

        /// <summary>
        /// Converts Count, then samples the straight path from the previous position to AxisReal,
        /// maps each sample through GetRtcpAxes and compares it with LimitN/LimitP. In preview, all
        /// Nassi axes are checked and a violation becomes a runtime error on the block's line.
        /// Otherwise only the first three are checked, and the violation is stored in
        /// LineRtcpLimits and RtcpLimitsN/P. Returns false at the first violation and true when
        /// every sample fits.
        /// </summary>
        bool _G1G0Rtcp(Axisc Count, bool _IsPreview)
        {
            int nrot = _GetInterpNumber(Count);
            // ConvAssi must come first, because the loop reads AxisReal as the converted target.
            MyCpu.ConvAssi(Count);
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            double[] AxReal = new double[Count.AxisCounter.Length];
            double[] RtcpReal;
            int j;
            for (int i = 0; i < nrot; i++)
            {
                MyCpu.AxisReal.CopyTo(AxReal, 0);
                // The last iteration uses the exact target instead of fraction (nrot-1)/nrot. With
                // nrot = 3 the fractions checked are 0, 1/3 and 1; with nrot = 1 only the target
                // is checked.
                if (i == nrot - 1) RtcpReal = MyMaster.MyUsRtcp.GetRtcpAxes(AxReal);
                else
                {
                    double[] tempAx = new double[AxReal.Length];
                    // LastCounter holds unscaled values, so it is multiplied by ResQuote to match
                    // AxisReal before interpolating.
                    tempAx[0] = MyCpu.VarCpu[0].LastCounter.AxisCounter[0] * MyCpu.ResQuote + i * (AxReal[0] - MyCpu.VarCpu[0].LastCounter.AxisCounter[0] * MyCpu.ResQuote) / nrot;
                    tempAx[1] = MyCpu.VarCpu[0].LastCounter.AxisCounter[1] * MyCpu.ResQuote + i * (AxReal[1] - MyCpu.VarCpu[0].LastCounter.AxisCounter[1] * MyCpu.ResQuote) / nrot;
                    tempAx[2] = MyCpu.VarCpu[0].LastCounter.AxisCounter[2] * MyCpu.ResQuote + i * (AxReal[2] - MyCpu.VarCpu[0].LastCounter.AxisCounter[2] * MyCpu.ResQuote) / nrot;
                    tempAx[3] = MyCpu.VarCpu[0].LastCounter.AxisCounter[3] * MyCpu.ResQuote + i * (AxReal[3] - MyCpu.VarCpu[0].LastCounter.AxisCounter[3] * MyCpu.ResQuote) / nrot;
                    tempAx[4] = MyCpu.VarCpu[0].LastCounter.AxisCounter[4] * MyCpu.ResQuote + i * (AxReal[4] - MyCpu.VarCpu[0].LastCounter.AxisCounter[4] * MyCpu.ResQuote) / nrot;
                    RtcpReal = MyMaster.MyUsRtcp.GetRtcpAxes(tempAx);
                }
                j = MyMaster.GetLoadConfig.Nassi;
                if (!_IsPreview)
                    j = 3;
                for (int n = 0; n < j; n++)
                {
                    if (RtcpReal[n] < MyCpu.LimitN[n])
                    {
                        if (_IsPreview)
                        {
                            MyCpu.NlineaEsec = Count.Nlinea;
                            // The error code is the X code plus the axis index, which relies on
                            // per-axis limit error codes being consecutive.
                            MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + n;
                        }
                        else
                        {
                            LineRtcpLimits = Count.Nlinea;
                            // Stored divided by ResQuote; no runtime error is set in this mode.
                            RtcpLimitsN[n] = RtcpReal[n] / MyCpu.ResQuote;
                        }
                        return false;
                    }

                    if (RtcpReal[n] > MyCpu.LimitP[n])
                    {
                        if (_IsPreview)
                        {
                            MyCpu.NlineaEsec = Count.Nlinea;
                            MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + n;
                        }
                        else
                        {
                            LineRtcpLimits = Count.Nlinea;
                            RtcpLimitsP[n] = RtcpReal[n] / MyCpu.ResQuote;
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Preview limit check for a straight move that returns false and sets NlineaEsec and
        /// RunTimeError at the first problem. With RTCP it delegates to the sampled _G1G0Rtcp
        /// check. Otherwise only the converted end point is compared on each of the Nassi axes, and
        /// the master/slave axes are then tested at that end point.
        /// </summary>
        internal bool EseguiG1G0CrLimit(Axisc Count)
        {
            if (MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled)
                return _G1G0Rtcp(Count, true);

            MyCpu.ConvAssi(Count);
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
            for (int n = 0; n < MyMaster.GetLoadConfig.Nassi; n++)
            {
                if (MyCpu.AxisReal[n] < MyCpu.LimitN[n])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + n;
                    return false;
                }

                if (MyCpu.AxisReal[n] > MyCpu.LimitP[n])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + n;
                    return false;
                }
            }

            return _TestMasterSlaves(Count.Nlinea, MyCpu.AxisReal);
        }

        /// <summary>
        /// Re-registers each master/slave entry that has a master (Master not -1) and is switched
        /// on (State) through _UpdateMasterSlaves.
        /// </summary>
        void _CheckEnabledMasterSlaves()
        {
            for (int i = 0; i < MyMaster.MyMasterSlave.Count; i++)
            {
                if (MyMaster.MyMasterSlave[i].Master != -1 && MyMaster.MyMasterSlave[i].State)
                    MyCpu.MyGestGcode._UpdateMasterSlaves(i, true);
            }
        }
        /// <summary>
        /// Checks slave axes driven by master axes at the given axis values; entry i belongs to
        /// master axis i. Its displacement is _AxesValues[i] minus StartMaster, and each slave
        /// moves by that amount from its SlavesValue. Returns true with no entries or when every
        /// slave fits.
        /// </summary>
        bool _TestMasterSlaves(int _Nline, int[] _AxesValues)
        {
            if (MyMaster.MyMasterSlave.Count == 0)
                return true;

            for (int i = 0; i < MyMaster.MyMasterSlave.Count; i++)
            {
                if (MyMaster.MyMasterSlave[i].Master != -1 && MyMaster.MyMasterSlave[i].State)
                {
                    int MasterDiff = _AxesValues[i] - MyMaster.MyMasterSlave[i].StartMaster;

                    for (int n = 0; n < MyMaster.MyMasterSlave[i].Slaves.Count;n++ )
                    {
                        // Slave codes pack direction and axis: the sign says whether the slave
                        // follows or mirrors the master, and the magnitude minus 100 is the axis
                        // index. So 102 is axis 2 following and -102 is axis 2 moving opposite;
                        // with a displacement of 500 and SlavesValue 1000 they give 1500 and 500.
                        int SlaveAx = MyMaster.MyMasterSlave[i].Slaves[n];
                        bool Negative=false;
                        if (SlaveAx < 0)
                            Negative = true;
                        SlaveAx = Math.Abs(SlaveAx) - 100;
                        int SlaveVal;
                        if(!Negative)
                            SlaveVal = MyMaster.MyMasterSlave[i].SlavesValue[n] + MasterDiff;
                        else
                            SlaveVal = MyMaster.MyMasterSlave[i].SlavesValue[n] - MasterDiff;

                        if (SlaveVal < MyCpu.LimitN[SlaveAx])
                        {
                            MyCpu.NlineaEsec = _Nline;
                            MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + SlaveAx;
                            return false;
                        }
                        if (SlaveVal > MyCpu.LimitP[SlaveAx])
                        {
                            MyCpu.NlineaEsec = _Nline;
                            MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + SlaveAx;
                            return false;
                        }   
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Samples an arc in RTCP space, about one point per degree of sweep, and compares each of
        /// the Nassi RTCP coordinates with the limits. Preview and recording behave as in
        /// _G1G0Rtcp, but all Nassi axes are checked in both modes. A centre ConvCentro rejects, or
        /// a radius GetRadius cannot derive, sets ERROR_ARCO and returns false.
        /// </summary>
        bool _G2G3Rtcp(Axisc Count, int CodeG, bool _IsPreview)
        {
            int CenterX = 0, CenterY = 0;
            if (!MyCpu.ConvCentro(Count, out CenterX, out CenterY, CodeG))
            {
                MyCpu.NlineaEsec = Count.Nlinea;
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;


            // ConvCentro yields the centre in ResQuote-scaled integers; dividing puts it in the
            // same units as LastCounter.
            double ConvertCenterX = CenterX;
            ConvertCenterX /= MyCpu.ResQuote;
            double ConvertCenterY = CenterY;
            ConvertCenterY /= MyCpu.ResQuote;

            double radius;
            // double.MaxValue in m_Count_R means no radius was given. It is then derived from the
            // centre, the start point (LastCounter on plane axes PianoLav[0] and [1]) and the end
            // point (AxisReal divided by ResQuote).
            if (Count.m_Count_R == double.MaxValue)
            {
                double RealX = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];
                double RealY = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
                RealX /= MyCpu.ResQuote;
                RealY /= MyCpu.ResQuote;
                if (!MyCpu.GetRadius(ConvertCenterX, ConvertCenterY, MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]],
                                                        MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]], RealX, RealY, out radius))
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                    return false;
                }
            }
            else
                radius = Count.m_Count_R;

            double RealX1 = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[0]];
            double RealY1 = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[1]];
            RealX1 /= MyCpu.ResQuote;
            RealY1 /= MyCpu.ResQuote;
            double LastX = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
            double LastY = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];


            // Start and end angles, moved from Atan2's (-π, π] into [0, 360) degrees.
            double Tita1;
            Tita1 = Math.Atan2(LastY - ConvertCenterY, LastX - ConvertCenterX);
            if (Tita1 < 0)
                Tita1 = 2 * Math.PI + Tita1;
            Tita1 *= 180 / Math.PI;

            double Tita2;
            Tita2 = Math.Atan2(RealY1 - ConvertCenterY, RealX1 - ConvertCenterX);
            if (Tita2 < 0)
                Tita2 = 2 * Math.PI + Tita2;
            Tita2 *= 180 / Math.PI;

            // Clockwise sweep from start to end: a positive difference is replaced by 360 minus
            // it, then the sign is dropped. So start 90, end 0 gives 90, and start 0, end 90 gives
            // 270. G3 turns that into the counterclockwise sweep, 360 minus it (270 becomes 90).
            double DeltaTita;
            DeltaTita = Tita2 - Tita1;
            if (DeltaTita > 0)
                DeltaTita = 360 - DeltaTita;
            DeltaTita = Math.Abs(DeltaTita);
            if (CodeG == 3)
                DeltaTita = 360 - DeltaTita;

            // Equal start and end angles are treated as a full circle.
            if (DeltaTita == 0)
                DeltaTita = 360;
            // One segment per whole degree, at least one. The loop runs n from 0 to Segments
            // inclusive, so a 90.7° sweep gives 90 steps of about 1.008° and 91 samples including
            // both ends.
            int Segments = (int)DeltaTita;
            if (Segments == 0)
                Segments = 1;

            double Step;
            double currentSeg = 0;
            double[] InterpAxes = new double[Count.AxisCounter.Length];
            double[] RealAxes = new double[Count.AxisCounter.Length];
            double[] RtcpAxes;
            MyCpu.AxisReal.CopyTo(InterpAxes, 0);
            for (int n = 0; n <= Segments; n++)
            {
                if (CodeG == 2)
                    currentSeg = Tita1 - Math.Abs(DeltaTita) * n / Segments;
                if (CodeG == 3)
                    currentSeg = Tita1 + Math.Abs(DeltaTita) * n / Segments;

                // Step and RealX1 hold the sample's plane coordinates, first unscaled, then scaled
                // by ResQuote and truncated to integers when stored.
                Step = ConvertCenterX + radius * Math.Cos(2 * Math.PI * currentSeg / 360);
                RealX1 = ConvertCenterY + radius * Math.Sin(2 * Math.PI * currentSeg / 360);

                Step *= MyCpu.ResQuote;
                RealX1 *= MyCpu.ResQuote;

                // Axes 0 to 4 move linearly from the scaled previous position to the target at
                // fraction n/Segments. The two plane axes are then overwritten with the arc point.
                RealAxes[0] = MyCpu.VarCpu[0].LastCounter.AxisCounter[0] * MyCpu.ResQuote + n * (InterpAxes[0] - MyCpu.VarCpu[0].LastCounter.AxisCounter[0] * MyCpu.ResQuote) / Segments;
                RealAxes[1] = MyCpu.VarCpu[0].LastCounter.AxisCounter[1] * MyCpu.ResQuote + n * (InterpAxes[1] - MyCpu.VarCpu[0].LastCounter.AxisCounter[1] * MyCpu.ResQuote) / Segments;
                RealAxes[2] = MyCpu.VarCpu[0].LastCounter.AxisCounter[2] * MyCpu.ResQuote + n * (InterpAxes[2] - MyCpu.VarCpu[0].LastCounter.AxisCounter[2] * MyCpu.ResQuote) / Segments;
                RealAxes[3] = MyCpu.VarCpu[0].LastCounter.AxisCounter[3] * MyCpu.ResQuote + n * (InterpAxes[3] - MyCpu.VarCpu[0].LastCounter.AxisCounter[3] * MyCpu.ResQuote) / Segments;
                RealAxes[4] = MyCpu.VarCpu[0].LastCounter.AxisCounter[4] * MyCpu.ResQuote + n * (InterpAxes[4] - MyCpu.VarCpu[0].LastCounter.AxisCounter[4] * MyCpu.ResQuote) / Segments;
                RealAxes[MyCpu.VarCpu[0].PianoLav[0]] = (int)Step;
                RealAxes[MyCpu.VarCpu[0].PianoLav[1]] = (int)RealX1;

                RtcpAxes = MyMaster.MyUsRtcp.GetRtcpAxes(RealAxes);

                for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
                {
                    if (RtcpAxes[i] < MyCpu.LimitN[i])
                    {
                        if (_IsPreview)
                        {
                            MyCpu.NlineaEsec = Count.Nlinea;
                            MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + i;
                        }
                        else
                        {
                            LineRtcpLimits = Count.Nlinea;
                            RtcpLimitsN[i] = RtcpAxes[i] / MyCpu.ResQuote;
                        }
                        return false;
                    }

                    if (RtcpAxes[i] > MyCpu.LimitP[i])
                    {
                        if (_IsPreview)
                        {
                            MyCpu.NlineaEsec = Count.Nlinea;
                            MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + i;
                        }
                        else
                        {
                            LineRtcpLimits = Count.Nlinea;
                            RtcpLimitsP[i] = RtcpAxes[i] / MyCpu.ResQuote;
                        }
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Preview limit check for an arc that reports the first problem through NlineaEsec and
        /// RunTimeError. With RTCP it delegates to _G2G3Rtcp. Otherwise it checks the end point on
        /// each of the Nassi axes, then the arc samples on the two plane axes, with the
        /// master/slave axes at each sample.
        /// </summary>
        public bool EseguiG2G3CrLimit(Axisc Count, int CodeG)
        {
            if(MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled)
                return _G2G3Rtcp(Count, CodeG, true);

            int CenterX = 0, CenterY = 0;
            if (!MyCpu.ConvCentro(Count, out CenterX, out CenterY, CodeG))
            {
                MyCpu.NlineaEsec = Count.Nlinea;
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;


            double ConvertCenterX = CenterX;
            ConvertCenterX /= MyCpu.ResQuote;
            double ConvertCenterY = CenterY;
            ConvertCenterY /= MyCpu.ResQuote;

            double radius;
            if (Count.m_Count_R == double.MaxValue)
            {
                double RealX = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];
                double RealY = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
                RealX /= MyCpu.ResQuote;
                RealY /= MyCpu.ResQuote;
                if (!MyCpu.GetRadius(ConvertCenterX, ConvertCenterY, MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]],
                                                        MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]], RealX, RealY, out radius))
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                    return false;
                }
            }
            else
                radius = Count.m_Count_R;

            for (int i = 0; i < MyMaster.GetLoadConfig.Nassi; i++)
            {
                if (MyCpu.AxisReal[i] < MyCpu.LimitN[i])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + i;
                    return false;
                }

                if (MyCpu.AxisReal[i] > MyCpu.LimitP[i])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + i;
                    return false;
                }
            }

            // With PreviusLimit at 11 only the master/slave axes at the end point are tested, and
            // no arc samples are examined.
            if (MyCpu.PreviusLimit == 11)
                return _TestMasterSlaves(Count.Nlinea, MyCpu.AxisReal);


            double RealX1 = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[0]];
            double RealY1 = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[1]];
            RealX1 /= MyCpu.ResQuote;
            RealY1 /= MyCpu.ResQuote;
            double LastX = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
            double LastY = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];


            double Tita1;
            Tita1 = Math.Atan2(LastY - ConvertCenterY, LastX - ConvertCenterX);
            if (Tita1 < 0)
                Tita1 = 2 * Math.PI + Tita1;
            Tita1 *= 180 / Math.PI;

            double Tita2;
            Tita2 = Math.Atan2(RealY1 - ConvertCenterY, RealX1 - ConvertCenterX);
            if (Tita2 < 0)
                Tita2 = 2 * Math.PI + Tita2;
            Tita2 *= 180 / Math.PI;

            double DeltaTita;
            DeltaTita = Tita2 - Tita1;
            if (DeltaTita > 0)
                DeltaTita = 360 - DeltaTita;
            DeltaTita = Math.Abs(DeltaTita);
            if (CodeG == 3)
                DeltaTita = 360 - DeltaTita;

            if (DeltaTita == 0)
                DeltaTita = 360;
            int Segments = (int)DeltaTita;
            if (Segments == 0)
                Segments = 1;

            double Step;
            double currentSeg = 0;
            // Integer copy of AxisReal, so each sample keeps the other axes at their target values
            // while the plane axes take the arc point, and _TestMasterSlaves sees the whole
            // vector.
            int[] InterpAxes = new int[MyCpu.AxisReal.Length];
            MyCpu.AxisReal.CopyTo(InterpAxes, 0);
            for (int n = 0; n <= Segments; n++)
            {
                if (CodeG == 2)
                    currentSeg = Tita1 - Math.Abs(DeltaTita) * n / Segments;
                if (CodeG == 3)
                    currentSeg = Tita1 + Math.Abs(DeltaTita) * n / Segments;

                Step = ConvertCenterX + radius * Math.Cos(2 * Math.PI * currentSeg / 360);
                RealX1 = ConvertCenterY + radius * Math.Sin(2 * Math.PI * currentSeg / 360);

                Step *= MyCpu.ResQuote;
                RealX1 *= MyCpu.ResQuote;

                int tmpStepX = (int)Step;
                int tmpStepY = (int)RealX1;

                InterpAxes[MyCpu.VarCpu[0].PianoLav[0]] = tmpStepX;
                InterpAxes[MyCpu.VarCpu[0].PianoLav[1]] = tmpStepY;

                // Only the plane axes vary along the arc, so only they are compared per sample;
                // the other axes were already checked at the end point.
                if (tmpStepX < MyCpu.LimitN[MyCpu.VarCpu[0].PianoLav[0]])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + MyCpu.VarCpu[0].PianoLav[0];
                    return false;
                }

                if (tmpStepX > MyCpu.LimitP[MyCpu.VarCpu[0].PianoLav[0]])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + MyCpu.VarCpu[0].PianoLav[0];
                    return false;
                }

                if (tmpStepY < MyCpu.LimitN[MyCpu.VarCpu[0].PianoLav[1]])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_N_X + MyCpu.VarCpu[0].PianoLav[1];
                    return false;
                }

                if (tmpStepY > MyCpu.LimitP[MyCpu.VarCpu[0].PianoLav[1]])
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_PREVIUS_LIMIT_P_X + MyCpu.VarCpu[0].PianoLav[1];
                    return false;
                }

                if (!_TestMasterSlaves(Count.Nlinea, InterpAxes))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Draws an arc through ArcTo with the centre in unscaled units, the given or derived
        /// radius and the feed from GetVelRadius. RTCP sampling runs first under the same condition
        /// as for straight moves, and only its stored record is kept.
        /// </summary>
        public bool EseguiG2G3(Axisc Count, int CodeG)
        {
            if (MyCpu.MyMaster.MyUsRtcp._RtcpIsEnabled && LineRtcpLimits == -1)
                _G2G3Rtcp(Count, CodeG, false);

            int CenterX = 0, CenterY = 0;

            if (!MyCpu.ConvCentro(Count, out CenterX, out CenterY, CodeG))
            {
                // This failure sets only the error code, not NlineaEsec.
                MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                return false;
            }

            int Vel = MyCpu.GetVelRadius(Count);
            Count.Vel = Vel;
            MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;

            double ConvertCenterX = CenterX;
            ConvertCenterX /= MyCpu.ResQuote;
            double ConvertCenterY = CenterY;
            ConvertCenterY /= MyCpu.ResQuote;

            double radius;
            if (Count.m_Count_R == double.MaxValue)
            {
                double RealX = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];
                double RealY = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
                RealX /= MyCpu.ResQuote;
                RealY /= MyCpu.ResQuote;
                if (!MyCpu.GetRadius(ConvertCenterX, ConvertCenterY, MyCpu.VarCpu[MyCpu.ActualCpu].LastCounter.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]],
                                                        MyCpu.VarCpu[MyCpu.ActualCpu].LastCounter.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]], RealX, RealY, out radius))
                {
                    MyCpu.NlineaEsec = Count.Nlinea;
                    MyCpu.RunTimeError = Vcpu.ERROR_ARCO;
                    return false;
                }
            }
            else
                radius = Count.m_Count_R;

            MyMaster.MySimula.MyPiano.ArcTo(MyCpu.AxisReal, CodeG, ConvertCenterX, ConvertCenterY, radius, Count.Nlinea, Count.Vel);

            // A block flagged IsScarto is registered after it is drawn, as for straight moves.
            if (Count.IsScarto)
                MyMaster.MySimula.MyPiano.AddScarto(Count.Nlinea);
            return true;
        }
    }

}
