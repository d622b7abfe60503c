/*
    UsWork.dll
    Miscellaneous classes for iso usworks.
*/
using System;
using System.IO;
using System.Xml;
using MelleTia;
using System.Windows;
using GalmeNex;
using System.Collections.Generic;

namespace UsWork
{
    #region --- Eventi statusword


    /// <summary>
    /// General-purpose notification; Tag carries the payload, for example the command name sent by
    /// RunCmd.
    /// </summary>
    public class UsNotify : EventArgs
    {
        IsoUs.UsNotifyType _UsNotifyType;
        string _UsNotifyDescription;
        object _Tag;
        public UsNotify(IsoUs.UsNotifyType UsNotifyType, string UsNotifyDescription, object Tag)
        {
            _UsNotifyType = UsNotifyType;
            _UsNotifyDescription = UsNotifyDescription;
            _Tag = Tag;
        }

        public object Tag
        {
            get { return _Tag; }
        }
        public IsoUs.UsNotifyType NotifyType
        {
            get { return _UsNotifyType; }
        }
        public string NotifyDescription
        {
            get { return _UsNotifyDescription; }
        }
    }
    #endregion


    #region EventArgs

    public class Mcnc : EventArgs
    {
        int _Mnumber;
        Boolean _Value;
        /// <summary>
        /// Any nonzero Value means the M function is active.
        /// </summary>
        public Mcnc(int Mnumber, int Value)
        {
            _Mnumber = Mnumber;
            if (Value == 0)
                _Value = false;
            else
                _Value = true;
        }

        public int Mnumber
        {
            get { return _Mnumber; }
        }

        public Boolean Value
        {
            get { return _Value; }
        }
    }

    public class DigitalInputArgs : EventArgs
    {
        MelleTia.DigitalInputArgs _DigitalInputArgs;

        /// <summary>
        /// Both arrays are read back from the wrapped MelleTia object.
        /// </summary>
        public DigitalInputArgs(int[] DigitalInputs, bool[] DigitalStates)
        {
            _DigitalInputArgs = new MelleTia.DigitalInputArgs(DigitalInputs, DigitalStates);
        }
        public int[] DigitalInputs
        {
            get { return _DigitalInputArgs.DigitalInput; }
        }

        public bool[] DigitalStates
        {
            get { return _DigitalInputArgs.DigitalStato; }
        }
    }

    public class CloseComArgs : EventArgs
    {
        MelleTia.CloseComArgs _CloseComArgs;

        /// <summary>
        /// Exposes no members; only the raising of the event carries meaning.
        /// </summary>
        public CloseComArgs()
        {
            _CloseComArgs = new MelleTia.CloseComArgs();
        }
    }

    public class HomingEnableArgs : EventArgs
    {
        MelleTia.HEArgs _HomingEnableArgs;

        /// <summary>
        /// Value arrives as int and is exposed as bool through the wrapped HEArgs.
        /// </summary>
        public HomingEnableArgs(int Value, int Index, string AxisName)
        {
            _HomingEnableArgs = new MelleTia.HEArgs(Value, Index, AxisName);
        }

        public bool Value
        {
            get { return _HomingEnableArgs.Value; }
        }

        public int AxisIndex
        {
            get { return _HomingEnableArgs.IndexAxis; }
        }
        public string AxisName
        {
            get { return _HomingEnableArgs.NomeAxis; }
        }
    }

    public class PauseArgs : EventArgs
    {
        MelleTia.PauseArgs _PauseArgs;

        public PauseArgs(int Value, int CodePause, int Nline)
        {
            _PauseArgs = new MelleTia.PauseArgs(Value, CodePause, Nline);
        }

        public bool Value
        {
            get { return _PauseArgs.Value; }
        }

        public int CodePause
        {
            get { return _PauseArgs.CodePause; }
        }

        public int Nline
        {
            get { return _PauseArgs.Nlinea; }
        }
    }

    public class ErrorArgs : EventArgs
    {
        MelleTia.ErrorArgs _ErrorArgs;

        public ErrorArgs(int Value)
        {
            _ErrorArgs = new MelleTia.ErrorArgs(Value);
        }

        public Boolean Value
        {
            get { return _ErrorArgs.Value; }
        }

    }

    public class BoolArgs : EventArgs
    {
        MelleTia.BoolArgs _BoolArgs;

        public BoolArgs(int Value)
        {
            _BoolArgs = new MelleTia.BoolArgs(Value);
        }

        public Boolean Value
        {
            get { return _BoolArgs.Value; }
        }

    }

    public class WorkPlaneArgs : EventArgs
    {
        MelleTia.PianoArgs _WorkPlaneArgs;
        public WorkPlaneArgs(int Value, String[] AxesName)
        {
            _WorkPlaneArgs = new MelleTia.PianoArgs(Value, AxesName);
        }

        public int Value
        {
            get { return _WorkPlaneArgs.Value; }
        }

        public String[] GetWorkPlaneSet
        {
            get { return _WorkPlaneArgs.PianoSet; }
        }

    }

    public class OverrideArgs : EventArgs
    {
        MelleTia.VperArgs _OverrideArgs;
        public OverrideArgs(int Value, int MaxValue)
        {
            _OverrideArgs = new MelleTia.VperArgs(Value, MaxValue);
        }
        public int Value
        {
            get { return _OverrideArgs.Value; }
        }
        public double PercValue
        {
            get { return _OverrideArgs.PercValue; }
        }


    }

    public class FeedArgs : EventArgs
    {
        MelleTia.FeedArgs _FeedArgs;
        public FeedArgs(int Value, int Ndecimal, int Nunit, int MaxValue, bool VisuaZeri)
        {
            _FeedArgs = new MelleTia.FeedArgs(Value, Ndecimal, Nunit, MaxValue, VisuaZeri);
        }
        public int Value
        {
            get { return _FeedArgs.Value; }
        }

        public string Format
        {
            get { return _FeedArgs.Format; }
        }

        public double PercValue
        {
            get { return _FeedArgs.PercValue; }
        }
    }

    public class TypeRunArgs : EventArgs
    {
        /// <summary>
        /// Any nonzero _Value means true; TypeRun is stored as received.
        /// </summary>
        public TypeRunArgs(int _Value, int _TypeRun)
        {
            if (_Value == 0)
                Value = false;
            else
                Value = true;
            TypeRun = _TypeRun;
        }

        public bool Value
        { get; set; }

        public int TypeRun
        { get; set; }
    }

    public class OffsetArgs : EventArgs
    {
        MelleTia.ZeriArgs _OffsetArgs;

        public OffsetArgs(int Value, int Index, int Ndecimal, int Nunit, bool VisuaZeri)
        {
            _OffsetArgs = new ZeriArgs(Value, Index, Ndecimal, Nunit, VisuaZeri);
        }

        public int Value
        {
            get { return _OffsetArgs.Value; }
        }

        public int Index
        {
            get { return _OffsetArgs.Index; }
        }

        public string Format
        {
            get { return _OffsetArgs.Format; }
        }
    }

    public class UserGeneric : EventArgs
    {
        MelleTia.UserGeneric _UserGeneric;
        public UserGeneric(int[] Value, int Mask)
        {
            _UserGeneric = new MelleTia.UserGeneric(Value, Mask);
        }
        public int[] Value
        {
            get { return _UserGeneric.Value; }
        }

        public int Mask
        {
            get { return _UserGeneric.Mask; }
        }

    }

    public class GenArgs : EventArgs
    {
        MelleTia.GenArgs _GenArgs;
        public GenArgs(int Value)
        {
            _GenArgs = new MelleTia.GenArgs(Value);
        }

        public int Value
        {
            get { return _GenArgs.Value; }
        }

    }

    public class StyleArgs : EventArgs
    {
        string _NameStyle;
        public StyleArgs(string NameStyle)
        {
            _NameStyle = NameStyle;
        }

        public string NameStyle
        {
            get { return _NameStyle; }
        }
    }


    public class EventImport : EventArgs
    {
        MelleTia.EventImport _EventImport;
        public EventImport(string FileImportPath, string FileName)
        {
            _EventImport = new MelleTia.EventImport(FileImportPath, FileName);
        }

        public string FileName
        {
            get { return _EventImport.NomeFile; }
        }

        public string FileImportPath
        {
            get { return _EventImport.ImportFile; }
        }

    }

    public class UsFatalErr : EventArgs
    {
        /// <summary>
        /// Plain holder; both properties are settable, so handlers can change them.
        /// </summary>
        public UsFatalErr(string _Message, int _CnNumber)
        {
            UsErrorMessage = _Message;
            UsCnNumber = _CnNumber;
        }
        public string UsErrorMessage
        { get; set; }

        public int UsCnNumber
        { get; set; }
    }

    public class AxesValueArg : EventArgs
    {
        MelleTia.QuoteArgs _QuoteArgs;
        /// <summary>
        /// Only Ndecimal[0] is read, so Ndecimal must be non-null and hold at least one element.
        /// </summary>
        public AxesValueArg(int[] RealValue, int[] Value, int Mask, int[] Ndecimal, int[] Nunit, bool VisuaZeri, int[] ErrorValue, int Res)
        {
            _QuoteArgs = new QuoteArgs(RealValue, Value, Mask, Res, ErrorValue, Ndecimal[0]);
        }

        public int[] SpaceError
        {
            get { return _QuoteArgs.SpaceError; }
        }

        public int[] Value
        {
            get { return _QuoteArgs.Value; }
        }

        public int[] RealValue
        {
            get { return _QuoteArgs.RealValue; }
        }

        public int Mask
        {
            get { return _QuoteArgs.Mask; }
        }
        public string[] Format
        {
            get { return _QuoteArgs.Format; }
        }

        public string[] FormatRealValue
        {
            get { return _QuoteArgs.FormatRealValue; }
        }

        public string[] FormatSpaceErr
        {
            get { return _QuoteArgs.FormatSpaceErr; }
        }
    }
    #endregion

    /// <summary>
    /// Axis enable and homing commands; bad indices return false instead of throwing.
    /// </summary>
    public class UsAxesHomingEnableCs
    {
        IsoUs MyIsoUs;
        public UsAxesHomingEnableCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }


        /// <summary>
        /// True only if every configured axis is both enabled and homed, and true when there are
        /// zero axes. Both status arrays must hold at least NumberOfAxes entries.
        /// </summary>
        public bool AllAxesReady
        {
            get
            {
                for (int i = 0; i < MyIsoUs.UsConfig.NumberOfAxes; i++)
                {
                    if (!MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[i])
                        return false;

                    if (!MyIsoUs.UsCnCStatusWord.IsStatusHomingAxes[i])
                        return false;
                }
                return true;
            }
        }

        //ritorna la sequenza di homing
        public int[] GetAxesHomingSequence
        {
            // Read from the homing module, unlike UsConfigCs.GetAxesHomingSequence, which reads
            // the configuration.
            get { return MyIsoUs.MyIsoNs.Homing.GetSeqHoming; }
        }

        // preset del valore di un encoder absoluto all'indice indicato
        public bool PresetAbsoluteEncoder(int AxisIndex)
        {
            // Axis bounds here use GetLoadConfig.Nassi, while the jog methods use
            // UsConfig.NumberOfAxes.
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                return false;
            MyIsoUs.MyIsoNs.Homing.PresetAbsEnc(AxisIndex);
            return true;
        }

        //legge l'offset (in u.m.) di uno zero macchina
        public bool ReadEncoderIndexShift(int AxisIndex, out int Value)
        {
            Value = 0;
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                return false;
            Value = MyIsoUs.MyIsoNs.Homing.ReadSfasaTacca(AxisIndex);
            return true;
        }

        /// <summary>
        /// Azzetta lo stato di homing per gli assi desiderati.(necessario prima di fare un homing dopo un riavvio)
        /// </summary>
        /// <param name="AxesReset">Array da boolean con lunghezza = al numero di assi, true per gli assi da azzerare</param>
        /// <returns>true se la funzione va a buon fine</returns>
        public bool ResetAxesHoming(Boolean[] AxesReset)
        {
            // Exactly one flag per axis is required; any other length is rejected without touching
            // homing state. A null array throws.
            if (AxesReset.Length != MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi)//Controllo sulla dim dell'array
                return false;
            MyIsoUs.MyIsoNs.Homing.ResetBitHoming(AxesReset);
            return true;
        }

        // avvia l'homing per l'asse desiderato
        public bool StartHomingAxis(int AxisIndex)
        {
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                return false;
            MyIsoUs.MyIsoNs.Homing.StartHoming(AxisIndex);
            return true;
        }

        /// <summary>
        /// Takes no axis and stops homing as a whole.
        /// </summary>
        public void StopHomingAxis()
        {
            MyIsoUs.MyIsoNs.Homing.StopHoming();
        }

        // abilita l'asse all'index indicato
        public bool EnableAxis(int AxisIndex, bool EnableState)
        {
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.Nassi)
                return false;
            MyIsoUs.MyIsoNs.Homing.EnableAxis(AxisIndex, EnableState);
            return true;
        }

    }

    /// <summary>
    /// Manual jog. Moves are refused while a program runs unpaused, and targets are clamped to the
    /// software limits.
    /// </summary>
    public class UsAxesManualJogCs
    {
        IsoUs MyIsoUs;
        public UsAxesManualJogCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        public bool SetPositionAxisShift(int AxisIndex, double ShiftValue)
        {
            if( AxisIndex < 0 || AxisIndex >= MyIsoUs.UsConfig.NumberOfAxes )
                return false;
            MyIsoUs.MyIsoNs.JogAxis.SetShiftAxis(AxisIndex, ShiftValue);
            return true;
        }

        /// <summary>
        /// -1 means no axis is selected.
        /// </summary>
        public int SelectAxisForJog
        {
            // leggo l'indice dell'asse selezionato per lo spostamento manuale
            //    ( in caso di asse cartesiano selezionato l'indice degli assi che possono fare lo spostamento
            //                  sono quelli passati in "AxesCartesian" alla funzione "StatusWordUpDateUp" )
            //                  il valore -1 indica che nessun asse è selezionato per lo spostamento manuale
            get{return MyIsoUs.MyIsoNs.JogAxis.SelectAxisForJog;}
            // selezione dell'asse per lo spostamento manuale
            set{MyIsoUs.MyIsoNs.JogAxis.SelectAxisForJog = value;}
            //  se axeIndex = -1 seleziona null
            //  se axeIndex >= 0 e < 3 seleziona l'asse cartesiano corrispondente ignorando il valore di HandWheelMultiplier
            //  se axeIndex >=3 seleziona l'asse aggiunto a moltiplicatore manuale HandWheelMultiplier
        }

        // lettura del moltiplicatore manuale di spostamento
        public int HandWheelMultiplier
        {
            get{return MyIsoUs.MyIsoNs.JogAxis.ReadMoltVol();}
            // selezione del moltiplicatore manuale di spostamento e contestualmente dell'asse da movimentare
            set{MyIsoUs.MyIsoNs.JogAxis.SelectAxisAndMolt(SelectAxisForJog, value);}
            //  se axeIndex = -1 molt = 0
            //  se axeIndex >= 0 e < 3 molt 0 = invalido, valori possibili: 1, 10, 100 e 1000 
            //  se axeIndex >= 3   molt = 1 (l'asse si sposta di un f.s.)
        }

        // abilitazione della jog (comandata da pendolo o da hand-wheel)
        public bool ExternalJogActivated
        {
            get{return MyIsoUs.MyIsoNs.MyMaster.GetLink.MyCpu.EnableExtJog;}
            set{MyIsoUs.MyIsoNs.MyMaster.GetLink.MyCpu.EnableExtJog = value;}
        }

        // selezione combinata dell'asse e del moltiplicatore manuale di spostamento
        public void SelectAxisHandMult(int AxisIndex, int HandWheelMultValue)
        {
            // se axeIndex = -1 molt = 0 (nessun asse selezionato)
            // se axeIndex >= 0 e < numero assi cartesiani indica gli assi cartesiani e i loro nomi sono indicati nel file "Configurazione.xml" (ad esempio "X", "Y" o "Z")
            //                                                                                            in questo caso HandWheelMultValue è ignorato
            // se axeIndex => numero assi cartesiani indica gli assi passati alla funzione "StatusWordUpDateUp" in "AxesJog"
            // se HandWheelMultValue >= 0 e < 4 indica di dividere per HandWheelMultValue il fondo scala passato alla funzione "StatusWordUpDateUp" in "AxesJog"
            // se HandWheelMultValue = 4 l'asse è spostato di un fondo scala per lo sfondo+boost passato alla funzione "StatusWordUpDateUp" in "AxesJogBoost"
            MyIsoUs.MyIsoNs.JogAxis.SelectAxisAndMolt(AxisIndex, HandWheelMultValue);
        }

        //Lettura del valore del hand-wheel moltiplicatore manuale
        public int ReadHandWheelMultiplier()
        {
            return MyIsoUs.MyIsoNs.JogAxis.ReadMoltVol();
        }


        //Modalità di movimento degli assi
        //true: spostamento relativo
        //false: spostamento in coordinate
        public bool AbsoluteRelativeJog
        {
            // true selects relative moves, where the target is added to the demand position.
            get { return MyIsoUs.MyIsoNs.JogAxis.AbsRel; }
            set { MyIsoUs.MyIsoNs.JogAxis.AbsRel = value; }
        }

        // muovi un asse all'indice indicato nella posizione indicata
        public bool MoveAxisToTarget(double AxisTarget, int AxisIndex)
        {
            // Refused while a program runs unpaused; allowed when stopped or paused.
            if (MyIsoUs.UsCnCStatusWord.IsStatusRun && !MyIsoUs.UsCnCStatusWord.IsStatusPause)
                return false;
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.UsConfig.NumberOfAxes)
                return false;
            double CoordToGo;
            //rispetto ai limiti di corsa

            double MaxSpost = MyIsoUs.UsConfig.GetPositiveAxisLimit(AxisIndex);
            double MinSpost = MyIsoUs.UsConfig.GetNegativeAxisLimit(AxisIndex);
            // In relative mode the step is clamped so that demand + step stays within the limits.
            // Example: demand 100, max 150, step 80 becomes 50.
            if (AbsoluteRelativeJog)
            {
                CoordToGo = MyIsoUs.UsAxesValue.ReadDemandPosition(AxisIndex);
                if (CoordToGo + AxisTarget > MaxSpost)
                    AxisTarget = MaxSpost - CoordToGo;
                if (CoordToGo + AxisTarget < MinSpost)
                    AxisTarget = MinSpost - CoordToGo;
                // A step clamped to zero returns true without sending a move.
                if (AxisTarget == 0.0)
                    return true;
            }
            else
            {
                // In absolute mode the target itself is clamped to the range MinSpost to MaxSpost.
                if (AxisTarget > MaxSpost)
                    AxisTarget = MaxSpost;
                if (AxisTarget < MinSpost)
                    AxisTarget = MinSpost;
            }
            MyIsoUs.MyIsoNs.JogAxis.MoveAxis(AxisTarget, AxisIndex);
            return true;
        }

        // muovi un asse alla coordinata SFL o SSL (dipende da direction)
        public bool MoveAxisJog(int AxisIndex, bool Direction)
        {
            if (MyIsoUs.UsCnCStatusWord.IsStatusRun && !MyIsoUs.UsCnCStatusWord.IsStatusPause)
                return false;
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.UsConfig.NumberOfAxes)
                return false;
            double AxisTarget;
            // Direction false targets the negative limit; true targets the positive limit.
            if (!Direction)
                AxisTarget = MyIsoUs.UsConfig.GetNegativeAxisLimit(AxisIndex);
            else
                AxisTarget = MyIsoUs.UsConfig.GetPositiveAxisLimit(AxisIndex);
            // In relative mode the limit becomes a step from the demand position: limit 500 with
            // demand 120 gives 380. MoveAxisToTarget then checks the state and clamps again.
            if (AbsoluteRelativeJog)
                AxisTarget -= MyIsoUs.UsAxesValue.ReadDemandPosition(AxisIndex);

            return MoveAxisToTarget(AxisTarget, AxisIndex);
        }

        // se l'asse selezionato ha moltiplicatore > 0
        public void MoveSelectAxisJog(bool Direction)
        {
            // Same run check as the other moves; the call returns silently when refused.
            if (MyIsoUs.UsCnCStatusWord.IsStatusRun && !MyIsoUs.UsCnCStatusWord.IsStatusPause)
                return;
            MyIsoUs.MyIsoNs.JogAxis.Jog(Direction);
        }

        // ferma qualsiasi spostamento manuale
        public void StopAllMove()
        {
            // No run-state check, so stopping is always allowed.
            MyIsoUs.MyIsoNs.JogAxis.StopMove();
        }


    }

    /// <summary>
    /// Breakpoints by line number; whether a line accepts one is decided by CheckInsertBreakPoint.
    /// </summary>
    public class UsBreakPointsCs
    {
        IsoUs MyIsoUs;
        public UsBreakPointsCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }

        /// <summary>
        /// Inserisce un breakpoint nella riga indicata, purchè la riga esista ed abbia del codice
        /// </summary>
        /// <param name="LineNumber">Indica la linea in cui inserire il breakpoint</param>
        /// <returns>0:ok - 1:riga vuota - 2:riga fuori range - 3:il breakpoint era già stato inserito</returns>
        public int InsertBreakPoint(int LineNumber)
        {
            //----Controlla se è possibile inserire il breapoint

            int result = MyIsoUs.MyIsoNs.BreakPoint.CheckInsertBreakPoint(LineNumber);
            // A nonzero check result is returned unchanged and nothing is inserted.
            if (result != 0)
                return result;


            //----Inserisce i breakpoint
            MyIsoUs.MyIsoNs.BreakPoint.InsertBreakPoint(LineNumber);

            return 0;
        }


        /// <summary>
        /// Rimuove un breakpoint nella riga indicata, purchè la riga esista ed abbia del codice
        /// </summary>
        /// <param name="LineNumber">Indica la linea da cui togliere il breakpoint</param>
        /// <returns>1:breakpoint rimosso - 0 o 2:codice restituito dal controllo di inserimento</returns>
        public int RemoveBreakPoint(int LineNumber)
        {
            //----Controlla se è possibile inserire il breapoint

            int result = MyIsoUs.MyIsoNs.BreakPoint.CheckInsertBreakPoint(LineNumber);
            // Removal goes ahead for any other check result and then always returns 1. By the
            // insert codes, that means 1 (empty line) or 3 (already present).
            if (result == 0 || result == 2)
                return result;


            //----Rimuove il breakpoint
            MyIsoUs.MyIsoNs.BreakPoint.RemoveBreakPoint(LineNumber);

            return 1;
        }

        /// <summary>
        /// Rimuove tutti i breakpoint inseriti
        /// </summary>
        public void RemoveAllBreakPoints()
        {
            MyIsoUs.MyIsoNs.BreakPoint.RemoveAllBreakPoint();
        }


        /// <summary>
        /// Indica se nella linea specificata è presente o meno un breakpoint
        /// </summary>
        /// <param name="LineNumber">Numero di linea</param>
        /// <returns>True se il breakpoint c'è</returns>
        public bool IsBreakPoint(int LineNumber)
        {
            return MyIsoUs.MyIsoNs.BreakPoint.IsBreakPoint(LineNumber);
        }

        /// <summary>
        /// Legge tutti i breakpoint inseriti
        /// </summary>
        /// <returns>Array con tutti i numeri di linea indicati</returns>
        public int[] GetAllBreakPoint()
        {
            return MyIsoUs.MyIsoNs.BreakPoint.GetAllBreakPoint();
        }
    }

    /// <summary>
    /// Mostly reads the CNC configuration; it also writes the axis display code and saves or
    /// restores the configuration.
    /// </summary>
    public class UsConfigCs
    {
        IsoUs MyIsoUs;
        public UsConfigCs(IsoUs _MyIsoUs)
        {
            MyIsoUs = _MyIsoUs;
        }



        public string[] GetNamesDigitalInputs
        {
            get
            {
                return MyIsoUs.MyIsoNs.Config.NsConfig.UsDefinedDigitalInputs;
            }
        }


        public string[] GetNamesDigitalOutputs
        {
            get
            {
                return MyIsoUs.MyIsoNs.Config.NsConfig.UsDefinedDigitalOutputs;
            }
        }




        //leggo quali degli assi è gemellato
        public int[] AxesGantry
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.AxisGantry; }
        }


        public string GetCncIsoUsVersion
        {
            get { return MyIsoUs.MyIsoNs.Config.GetCncVersion; }
        }

        //ritorna la sequenza di homing
        public int[] GetAxesHomingSequence
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.GetSeqHoming; }
        }

        //ritorna il timeout in ms per la funzione di enable
        public int GetTimeOutAxesEnable
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.TimeOutEnable; }
        }

        //ritorna il tempo massimo della definizione del quilibrio in ms
        public int GetTimeOutAxesHoming
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.TimeOutHome; }
        }


        //leggo il tipo di COM utilizzata
        //  Rs232: indica la seriale
        //  Usb: indica la USB
        public string GetComType
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.GetComType; }
        }

        // leggo il numero della porta RS232 (1, 2, 3, ...)
        public int GetNumPortRs232
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.GetNumComRs232; }
        }

        // leggo la velocità della porta RS232
        public int GetRs232BaudRate
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.GetBaudrateRs232; }
        }

        public string IpAddress
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.IpAddr; }
        }

        public int IpPort
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.Port; }
        }


        // leggo il numero di assi attivi
        public int NumberOfAxes
        {
            // Reads NsConfig.Nassi; the homing methods check against GetLoadConfig.Nassi instead.
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.Nassi; }
        }

        // leggo il nome degli assi
        public String[] AxesName
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.NomiAssi; }
        }

        // leggo il feed massimo degli assi
        public int FeedAxesMax
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.MaxFeed; }
        }

        // leggo la Speeddel mandrino massima
        public int SpeedSpindleMax
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.MaxSpeed; }
        }

        // leggo la dimensione della memoria di programma
        public int MaxCodeMemory
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.MaxCodeMemory; }
        }

        // leggo l'indirizzo iniziale delle variabili
        public int AddressFixedVariables
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.VeryAddressFixed; }
        }
        
        // leggo il numero della macro invocata al termine quando si simula un programma oppure quando diviene true IsStatusEnd
        public int GetNumberMacroGoEnd
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroGoEnd; }
        }

        // leggo il numero della macro invocata ad ogni partenza di un nuovo programma
        public int GetNumberMacroGoStart
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroGoStart; }
        }

        // leggo il numero della macro invocata ad ogni riavvolta della part-program
        public int GetNumberMacroGoRetrace
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroGoRetrace; }
        }

        // leggo il numero della macro invocata quando si passa su una linea del part-program che
        //  rappresenta una pausa programmata
        //  (se uno richiede una pausa programmata la prima macro che viene invocata e' "GetNumberMacroGoPause" e poiche'
        //      alla fine di questa macro deve essere invocata la macro "GetNumberMacroPause" deve essere
        //      inserita la stessa istruzione di "M01" contenuta nella macro "GetNumberMacroPause")
        public int GetNumberMacroGoPause
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroGoPause; }
        }

        // leggo il numero della macro invocata quando è fermo per una pausa programmata (effettuata da "M01")
        public int GetNumberMacroPause
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroPause; }
        }

        // leggo il numero della macro invocata quando si passa su una linea del part-program che
        //  rappresenta la fine di un blocco di pausa programmata
        public int GetNumberMacroGoBlock
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroGoBlock; }
        }
        // leggo il numero della macro invocata quando sopraggiunge un errore nel part-program
        public int GetNumberMacroStop
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroStop; }
        }

        // leggo il numero della macro invocata quando sopraggiunge un errore
        public int GetNumberMacroError
        {
            get { return MyIsoUs.MyMaster.GetLoadConfig.GetMacroError; }
        }

        // leggo il numero degli assi di tipo rotativo (rdy|stp|stn)
        public int[] GetRotaryAxes
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.GetAssiRotativi; }
        }

        // modo di visualizzazione del valore degli assi
        //  -1 : funzione disabilitata
        //   0 : visualizza il valore teorico
        //   1 : visualizza il valore reale
        //   2 : visualizza la deviazione
        internal int EnableReadRealAxesPosition
        {
            get { return MyIsoUs.MyIsoNs.Config.NsConfig.VisuaReal; }
            // Stored codes run from -1 to 2; AxesValueMode maps them to AxesVisType.
            set { MyIsoUs.MyIsoNs.Config.NsConfig.VisuaReal = value; }
        }


        //leggo la descrizione della pausa data il codice di pausa
        public string GetDescrPauseByCode(int PuseCode)
        {
            return MyIsoUs.MyIsoNs.MyMaster.GetLoadConfig.GetCodePause(PuseCode);
        }

        // legge il valore del limite software positivo dell'asse indicato nelle unita reali
        public double GetPositiveAxisLimit(int AxisIndex)
        {
            // An out-of-range index throws here, unlike most axis methods, which return false.
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.UsConfig.NumberOfAxes)
                throw new Exception("Axis not configured");
            int ValAsse = MyIsoUs.MyIsoNs.Config.NsConfig.GetPositiveAxesLimits[AxisIndex];
            // The limit is stored in internal units and returned in real units.
            return MyIsoUs.AxisValueToDoubleUs(ValAsse);
        }

        // legge il valore del limite software negativo dell'asse indicato nelle unita reali
        public double GetNegativeAxisLimit(int AxisIndex)
        {
            if (AxisIndex < 0 || AxisIndex >= MyIsoUs.UsConfig.NumberOfAxes)
                throw new Exception("Axis not configured");
            int ValAsse = MyIsoUs.MyIsoNs.Config.NsConfig.GetNegativeAxesLimits[AxisIndex];
            return MyIsoUs.AxisValueToDoubleUs(ValAsse);
        }

        /// <summary>
        /// Sostituisce al file di configurazione, quello di backup, e ripristinando così la configurazione
        /// precedente all'ultimo salvataggio
        /// </summary>
        /// <returns>True se il ripristino è riuscito</returns>
        public bool RestoreBackupCfg()
        {
            // Restores the backup handled inside Param; this is separate from RestoreUsCfgBackUp,
            // which uses the .bck file.
            return MyIsoUs.MyIsoNs.Param.RipristinaBak();
        }

        public void SaveCfgFile()
        {
            MyIsoUs.MyIsoNs.Param.SaveCfg();
        }


    }

    public class UsMachineParametersCs
    {
        IsoUs MyIsoUs;
        public UsMachineParametersCs(IsoUs _MyIsoUs) { MyIsoUs = _MyIsoUs; }

#region Metodi pubblici

        /// <summary>
        /// Carica nella CN tutti i parametri correnti sulla macchina
        /// </summary>
        public void DownLoadParameters()
        {
            MyIsoUs.MyIsoNs.Param.DownLoadPara();
        }


        /// <summary>
        /// Lista con tutti i gruppi di parametri definiti
        /// </summary>
        public string[] ParametersGroups
        {
            get { return MyIsoUs.MyIsoNs.Param.Gruppi; }
        }


        /// <summary>
        /// Numero totale dei parametri presenti
        /// </summary>
        public int NumberOfParamaters
        {
            get { return MyIsoUs.MyIsoNs.Param.Npar; }
        }



        /// <summary>
        /// Scrive un parametro di quelli presenti
        /// </summary>
        /// <param name="ParameterIndex">Index del parametro</param>
        /// <param name="ParameterValue">Valore da assegnare</param>
        /// <param name="WriteInCnC">Se true invia il nuovo valore alla CN</param>
        /// <returns>True se il parametro è stato scritto</returns>
        public bool WriteParameterByIndex(int ParameterIndex, int ParameterValue, bool WriteInCnC)
        {
            return MyIsoUs.MyIsoNs.Param.WritePara(ParameterIndex, ParameterValue, WriteInCnC);
        }

        /// <summary>
        /// Scrive un parametro di quelli presenti
        /// </summary>
        /// <param name="ParameterName">Nome del Parametro</param>
        /// <param name="ParameterValue">Valore da assegnare</param>
        /// <param name="WriteInCnC">Se true invia il nuovo valore alla CN</param>
        /// <returns>True se il parametro è stato scritto</returns>
        public bool WriteParameterByName(string ParameterName, int ParameterValue, bool WriteInCnC)
        {
            return MyIsoUs.MyIsoNs.Param.WritePara(ParameterName, ParameterValue, WriteInCnC);
        }


        /// <summary>
        /// Restituisce il percorso del file IsoUs.cfg
        /// </summary>
        public string PathUsCfg
        {
            // BackupUsCfg and RestoreUsCfgBackUp use this path plus ".bck".
            get { return MyIsoUs.GetPathIsoUs + "\\IsoUs.cfg"; }
        }

        /// <summary>
        /// Imposta come devono essere visualizzati i valori degli assi
        /// </summary>
        public enum AxesVisType
        {
            /// <summary>
            /// Enum numbers differ from the stored codes: DEMAND_POSITION is 1 here but is stored
            /// as 0.
            /// </summary>
            DISABLE = 0,    //disabilitato
            DEMAND_POSITION = 1,    //dalla control unit come offset in unità macchina senza errore sull'asse
            REAL__POSITION = 2,     //dalla control unit come offset in unità macchina
            DEVIATION__POSITION = 3 //dalla control unit come delta tra la posizione offset+corsa e le unità misurate dall'encoder di posizione
        }

        public AxesVisType AxesValueMode
        {
            get
            {
                // Unknown stored codes read as DEMAND_POSITION.
                if (MyIsoUs.UsConfig.EnableReadRealAxesPosition == -1 )
                    return AxesVisType.DISABLE;
                else if( MyIsoUs.UsConfig.EnableReadRealAxesPosition == 0 )
                    return AxesVisType.DEMAND_POSITION;
                else if( MyIsoUs.UsConfig.EnableReadRealAxesPosition == 1 )
                    return AxesVisType.REAL__POSITION;
                else if( MyIsoUs.UsConfig.EnableReadRealAxesPosition == 2 )
                    return AxesVisType.DEVIATION__POSITION;
                return AxesVisType.DEMAND_POSITION;
            }
            set
            {
                // While the stored code is -1, the setter does nothing. Assigning DISABLE never
                // writes, so this property cannot turn the display off.
                if (MyIsoUs.UsConfig.EnableReadRealAxesPosition == -1)
                    return;
                if (value == AxesVisType.DEMAND_POSITION)
                    MyIsoUs.UsConfig.EnableReadRealAxesPosition = 0;
                if (value == AxesVisType.REAL__POSITION)
                    MyIsoUs.UsConfig.EnableReadRealAxesPosition = 1;
                if (value == AxesVisType.DEVIATION__POSITION)
                    MyIsoUs.UsConfig.EnableReadRealAxesPosition = 2;
            }
        }

        /// <summary>
        /// Aggiorna tutti parametri, aggiornando eventuali parametri relativi a dimensioni ottiche che cambiano le unità di misura.
        /// </summary>
        public void UpdateParameters()
        {
            // Parameters are updated before the notification, so handlers see the new values.
            MyIsoUs.MyIsoNs.Param.UpdatePara();
            MyIsoUs.GoMachineParametersUpdates();
        }

        /// <summary>
        /// Lista con tutti i parametri definiti
        /// </summary>
        public List<ParametriMacchina> MyPararametersList
        {
            get { return MyIsoUs.MyIsoNs.Param.MyPar; }
        }


        /// <summary>
        /// Invia alla control unit tutti i parametri 
        /// </summary>
        public void SendAllParameters()
        {
            MyIsoUs.MyIsoNs.Param.SendAllPara();
        }

        /// <summary>
        /// Restituisce i dati di un parametro da qui è possibile interrogare la struttura dei singoli parametri
        /// </summary>
        /// <param name="ParameterIndex"></param>
        /// <param name="ParameterName"></param>
        /// <param name="ParameterDescr"></param>
        /// <param name="ParameterGroup"></param>
        /// <param name="ParameterValue"></param>
        /// <param name="ParameterAddress"></param>
        /// <returns></returns>
        public bool GetParameterDataByIndex(int ParameterIndex, out string ParameterName, out string ParameterDescr, out string ParameterGroup, out int ParameterValue, out int ParameterAddress)
        {
            return MyIsoUs.MyIsoNs.Param.GetPar(ParameterIndex, out ParameterName, out ParameterDescr, out ParameterGroup, out ParameterValue, out ParameterAddress);
        }

        /// <summary>
        /// Restituisce i dati di un parametro da qui è possibile interrogare la struttura dei singoli parametri
        /// </summary>
        /// <param name="ParameterIndex"></param>
        /// <param name="Transform"></param>
        /// <param name="MinValue"></param>
        /// <param name="MaxValue"></param>
        /// <param name="PassWordLevel"></param>
        /// <param name="Family"></param>
        /// <param name="AxisIndex">Indica a quale asse si riferisce, se è -1 non si riferisce a nessun asse</param>
        /// <param name="Enums"></param>
        /// <returns></returns>
        public bool GetParametersExtendedData(int ParameterIndex, out int Transform, out int MinValue, out int MaxValue, out int PassWordLevel, out int Family, out int AxisIndex, out List<EnumCs> Enums)
        {
            // Outputs are zeroed first. On a false return AxisIndex is 0, which is also a valid
            // axis index, so check the return value.
            Transform = 0;
            MinValue = 0;
            MaxValue = 0;
            PassWordLevel = 0;
            Family = 0;
            AxisIndex = 0;
            Enums = null;

            // The index is checked against the local parameter list.
            if (ParameterIndex < 0 || ParameterIndex >= MyPararametersList.Count)
                return false;


            Transform = MyPararametersList[ParameterIndex].Transform;
            MinValue = MyPararametersList[ParameterIndex].ValMin;
            MaxValue = MyPararametersList[ParameterIndex].ValMax;
            PassWordLevel = MyPararametersList[ParameterIndex].PasswordLevel;
            Family = MyPararametersList[ParameterIndex].ParFamily;
            AxisIndex = MyPararametersList[ParameterIndex].IndexAxis;
            Enums = MyPararametersList[ParameterIndex].MyEnum;

            return true;
        }

        /// <summary>
        /// Restituisce i dati di un parametro da qui è possibile interrogare la struttura dei singoli parametri
        /// </summary>
        /// <param name="ParameterName"></param>
        /// <param name="ParameterIndex"></param>
        /// <param name="ParameterDescr"></param>
        /// <param name="ParameterGroup"></param>
        /// <param name="ParameterValue"></param>
        /// <param name="ParameterAddress"></param>
        /// <returns></returns>
        public bool GetParameterDataByName(string ParameterName, out int ParameterIndex, out string ParameterDescr, out string ParameterGroup, out int ParameterValue, out int ParameterAddress)
        {
            return MyIsoUs.MyIsoNs.Param.GetPar(ParameterName, out ParameterIndex, out ParameterDescr, out ParameterGroup, out ParameterValue, out ParameterAddress);
        }

        public bool GetParameterValueByName(string ParameterName, out int ParameterValue)
        {
            ParameterValue = 0;
            int Index, Address;
            string Descr, Group;
            bool result = MyIsoUs.MyIsoNs.Param.GetPar(ParameterName, out Index, out Descr, out Group, out ParameterValue, out Address);
            return result;
        }

        public bool GetParameterValueByIndex(int ParameterIndex, out int ParameterValue)
        {
            ParameterValue = 0;
            int Unused, Address;
            string Descr, Group,Name;
            bool result = MyIsoUs.MyIsoNs.Param.GetPar(ParameterIndex, out Name, out Descr, out Group, out ParameterValue, out Address);
            return result;
        }
        #endregion

#region Metodi privati
        void BackupUsCfg()
        {
            // Overwrites any earlier .bck.
            File.Copy(PathUsCfg, PathUsCfg + ".bck",true);
        }


        /// <summary>
        /// Ripristina un file di backup dei configurazione, precedentemente eseguito.
        /// </summary>
        /// <returns>True se il file di backup esisteva</returns>
        public bool RestoreUsCfgBackUp()
        {
            // The order matters: the file is copied back, the configuration is reloaded from it,
            // and then the parameters are sent to the CNC.
            if (!File.Exists(PathUsCfg + ".bck"))
                return false;

            File.Copy(PathUsCfg + ".bck", PathUsCfg, true);
            MyIsoUs.MyMaster.GetLoadConfig.LoadConfigura();
            DownLoadParameters();
            return true;
        }


        string GetHeader(int _Punt)
        {
            // Builds one comma-separated line: name, description, group, value, address,
            // transform, min, max, password level, TRUE/FALSE for enums, family, axis index.
            string headerToReturn = MyPararametersList[_Punt].Nome + ","                         //$$Name=X
                                  + MyPararametersList[_Punt].Descrizione + ","                  //$$Description=Asse X
                                  + MyPararametersList[_Punt].Gruppo + ","                       //$$Groupe=AFX 
                                  + MyPararametersList[_Punt].Valore.ToString() + ","            //$$Value=1002
                                  + MyPararametersList[_Punt].AddressCn.ToString() + ","         //$$Address=0x0420 
                                  + MyPararametersList[_Punt].Transform.ToString() + ","         //$$Transform=0 
                                  + MyPararametersList[_Punt].ValMin.ToString() + ","            //$$MinValue=0 
                                  + MyPararametersList[_Punt].ValMax.ToString() + ","            //$$MaxValue=30 
                                  + MyPararametersList[_Punt].PasswordLevel.ToString();          //$$PasswordLevel=1 
            // MyEnum must not be null, or this line throws.
            if (MyPararametersList[_Punt].MyEnum.Count == 0)
                headerToReturn += ",FALSE";
            else
                headerToReturn += ",TRUE";

            headerToReturn += "," + MyPararametersList[_Punt].ParFamily.ToString() +",";
            
            headerToReturn += MyPararametersList[_Punt].IndexAxis.ToString()  ;


            return headerToReturn;
        }



        /// <summary>
        /// Scrive i parametri nel file IsoUs.cfg
        /// </summary>
        /// <returns></returns>
        public bool SaveUsCfg()
        {
            try
            {

                XmlDocument doc = new XmlDocument();


                // Any failure, including a missing file or node, returns false and leaves the file
                // unwritten.
                doc.Load(PathUsCfg);

                XmlNode ConfigurationNode = doc.SelectSingleNode("UsConfiguration");
                // The user node is chosen by CNC index; for example, index 1 reads UserCnc_1.
                XmlNode SingleUserNode = ConfigurationNode.SelectSingleNode("UserCnc_" + MyIsoUs.MyMaster.IndexCn.ToString());
                XmlNode MachineParametersNode = SingleUserNode.SelectSingleNode("AxesMachineParameters");

                XmlNodeList xnl = MachineParametersNode.SelectNodes("ParMac");

                // Nodes are matched to parameters by position: the i-th ParMac gets the i-th
                // parameter value. More nodes than parameters throws, and nothing is saved.
                for (int i = 0; i < xnl.Count; i++)
                    xnl[i].Attributes["DefaultValue"].Value = MyPararametersList[i].Valore.ToString();

                doc.Save(PathUsCfg);
                return true;

            }
            catch
            {
                return false;
            }
        }
        #endregion  
    }


}
