using System;

namespace GalmeNex {
    internal class UsPoint3D {
        public double X {
            get;
            set;
        }
        public double Y {
            get;
            set;
        }
        public double Z {
            get;
            set;
        }
        public int Index {
            get;
            set;
        }
    }

    /// <summary>
    /// Classe allestita per gestione del R-TCP, lieve spostamento degli assi lineari in base alla inclinazione della testa A e/o C.
    /// </summary>
    public class UsRtcp {
        private Master MyMaster;

        internal bool _RtcpIsEnabled = false;
        private double Rtcp_DeltaCZ;
        private double Rtcp_DeltaCY;
        private double Rtcp_DeltaCX;
        private int Rtcp_X_Istable;
        private int Rtcp_Y_Istable;
        private double ToolLen;
        public int IndexRtcpAxisA;   // indice assi rotativi (A in ingresso R-Tcp)
        public int IndexRtcpAxisC;   // indice assi rotativo in testa(C in ingresso R-Tcp)

        private int RtcpMode;

        /// <summary>
        /// Costruttore classe
        /// </summary>
        /// <param name="_MyMaster"></param>
        public UsRtcp(Master _MyMaster) {
            MyMaster = _MyMaster;
        }

        /// <summary>
        /// Init delle variabili di configurazione lette per nome dai parametri
        /// 1º Spostamento asse Z testa rispetto centro assi
        /// 2° Spostamento asse Y testa rispetto centro assi
        /// 3° Spostamento asse X testa rispetto centro assi
        /// </summary>
        /// <returns></returns>
        public bool InitParaRtcp() {
            IndexRtcpAxisA = -1;
            _RtcpIsEnabled = false;

            if (MyMaster.GetLoadConfig.Nassi < 5)
                return false;

            try {
                int i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_DELTA_CZ");
                // Parameters are integer thousandths, so 12500 becomes 12.5.
                Rtcp_DeltaCZ = i;
                Rtcp_DeltaCZ /= 1000;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_DELTA_CY");
                Rtcp_DeltaCY = i;
                Rtcp_DeltaCY /= 1000;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_DELTA_CX");
                Rtcp_DeltaCX = i;
                Rtcp_DeltaCX /= 1000;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_MODE");
                RtcpMode = i;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_INDEXA");
                IndexRtcpAxisA = i;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_INDEXC");
                IndexRtcpAxisC = i;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_X_ISTABLE");
                Rtcp_X_Istable = i;

                i = MyMaster.GetLoadConfig.GetValueParByName("RTCP_Y_ISTABLE");
                Rtcp_Y_Istable = i;
            } catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// G103 Compensazione di lunghezza utensile.
        /// Per R-TCP serve al calcolo di quanto si è spostato l'asse Z in seguito a rotazione della testa B(Z in seguito a rotazione A, X in seguito a rotazione C)
        /// </summary>
        public void IsoG103() {
            double[] LimitsValue;
            int nValue = 0;

            for (int x = 0; x < MyMaster.GetLoadConfig.Nassi; x++) {
                if (MyMaster.GetLink.MyCpu.ParzVar[x] != Double.MinValue)
                    nValue++;
            }
            if (nValue == 0)
                return;
            LimitsValue = new double[nValue];
            nValue = 0;
            for (int x = 0; x < MyMaster.GetLoadConfig.Nassi; x++) {
                if (MyMaster.GetLink.MyCpu.ParzVar[x] != Double.MinValue)
                    LimitsValue[nValue++] = MyMaster.GetLink.MyCpu.ParzVar[x];
            }

            // Only the first axis value that is not Double.MinValue becomes the tool length; if
            // none is set, ToolLen is left unchanged.
            ToolLen = LimitsValue[0];
        }

        /// <summary>
        /// G105 Disabilitazione R-TCP (ogni volta alla lettura di G105 verrà eliminata la compensazione)
        /// G104 sarà riabilitata in automatico alla lettura di G104.
        /// </summary>
        public void IsoG105() {
            // Only clears the flag; compensation returns only through G104.
            _RtcpIsEnabled = false;
        }

        /// <summary>
        /// G104 attivazione del R-TCP solo se correttamente configurato
        /// </summary>
        public void IsoG104() {
            if (MyMaster.GetLoadConfig.Nassi < 5) {
                _RtcpIsEnabled = false;
                return;
            }
            if (IndexRtcpAxisA >= 0) {
                // Takes a snapshot of _Pcf into _RtcpAxes at the moment RTCP is enabled.
                MyMaster.GetLink.MyCpu.MyUsTimeCalc.CalcPxInterp._Pcf.CopyTo(MyMaster.GetLink.MyCpu.MyUsTimeCalc.CalcPxInterp._RtcpAxes, 0);
                _RtcpIsEnabled = true;
            } else
                _RtcpIsEnabled = false;

            // Both the A and C indices must be non-negative for RTCP to stay enabled.
            if (IndexRtcpAxisC < 0)
                _RtcpIsEnabled = false;
        }

        /// <summary>
        /// getter per rotazione assi, automaticamente lancia la rotazione se enabled
        /// </summary>
        /// <param name="_Val"></param>
        /// <returns></returns>
        public double[] GetRtcpAxes(double[] _Val) {

            if (!_RtcpIsEnabled)
                return _Val;

            // Works on a copy so the caller's array keeps the programmed positions; when disabled,
            // the same array instance is returned.
            double[] NewAxes = new double[_Val.Length];
            _Val.CopyTo(NewAxes, 0);

            double tmp;

            // Axis values are in machine units scaled by ResQuote, so dividing gives degrees
            // before converting to radians; with ResQuote 1000, a value of 90000 is 90 degrees.
            double AngleA = _Val[IndexRtcpAxisA] / MyMaster.GetLink.MyCpu.ResQuote;   // angolo A rispetto asse X
            double AngleC = _Val[IndexRtcpAxisC] / MyMaster.GetLink.MyCpu.ResQuote;   // angolo C rispetto asse Z
            AngleA = (AngleA * Math.PI) / 180;
            AngleC = (AngleC * Math.PI) / 180;
            double SinA = Math.Sin(AngleA);
            double CosA = Math.Cos(AngleA);
            double SinC = Math.Sin(AngleC);
            double CosC = Math.Cos(AngleC);
            // The arm from the pivot to the tool tip is the Z head offset plus the G103 tool
            // length.
            double YSinus = (Rtcp_DeltaCZ + ToolLen) * SinA;
            double DifAxisX, DifAxisY, DifAxisZ;
            // Mode 0 combines the Y head offset with A, any other mode combines the X offset. In
            // both modes, A = C = 0 gives zero offsets, so untilted axes pass through unchanged.
            if (RtcpMode == 0) {
                tmp = Rtcp_DeltaCY * CosA + YSinus;
                DifAxisX = Rtcp_DeltaCX - (Rtcp_DeltaCX * CosC) - (tmp * SinC);
                DifAxisY = Rtcp_DeltaCY - (tmp * CosC) - (Rtcp_DeltaCX * SinC);
                DifAxisZ = -(Rtcp_DeltaCZ + ToolLen) * (1 - CosA) - (Rtcp_DeltaCY * SinA);
            } else {
                tmp = Rtcp_DeltaCX * CosA + YSinus;
                DifAxisX = Rtcp_DeltaCX - (tmp * CosC) + (Rtcp_DeltaCY * SinC);
                DifAxisY = Rtcp_DeltaCY * (1 - CosC) - (tmp * SinC);
                DifAxisZ = -(Rtcp_DeltaCZ + ToolLen) * (1 - CosA) + (Rtcp_DeltaCX * SinA);
            }

            // A positive flag inverts the offset's sign on that axis.
            if (Rtcp_X_Istable > 0)
                DifAxisX = -DifAxisX;
            if (Rtcp_Y_Istable > 0)
                DifAxisY = -DifAxisY;

            // Indices 0, 1 and 2 are taken as X, Y and Z, and the offsets in millimetres are
            // scaled back to machine units.
            NewAxes[0] += DifAxisX * MyMaster.GetLink.MyCpu.ResQuote;
            NewAxes[1] += DifAxisY * MyMaster.GetLink.MyCpu.ResQuote;
            NewAxes[2] += DifAxisZ * MyMaster.GetLink.MyCpu.ResQuote;
            return NewAxes;
        }
    }
}
