/*
 * Lets a program switch off special M addresses held in VarCpu[0] and switch them back on. InitVar
 * saves the live addresses into the AddrM* fields and clears the flags in _VarJ. SetM then sends a
 * nonzero value to _SuspendM, which writes -1 over the chosen address and sets its flag, and sends
 * zero to _ResumeM, which writes the saved address back and clears the flag. ReadM reports these
 * flags and addresses, along with several CPU counters, by index. DisablePause and DisableStop
 * keep slots 15 and 14 of _VarJ in step with their booleans.
 */
namespace GalmeNex
{
    public class ParGcodeCs
    {
        #region Private Property
        private Master MyMaster;
        /// <summary>
        /// These are the addresses captured by InitVar, and a resume writes them back. They stay at
        /// 0 until InitVar has run.
        /// </summary>
        int AddrMStop;
        int AddrMerror;
        int AddrMpause;
        int AddrMgoEnd;
        int AddrMInterruptTime;
        int AddrMgoPause;
        int AddrMgoRetrace;
        int AddrMInterruptDI;
        int AddrMInterruptDO;
        int AddrM50003;
        int AddrM50004;
        int AddrM60001;
        int AddrM60002;
        int AddrM60003;
        int AddrM60004; 
        #endregion

        #region Private Var
        /// <summary>
        /// One flag per index from 0 to 15, set to 1 while that index is suspended and 0 otherwise.
        /// Slot 0 stands for the whole group, and slots 14 and 15 follow DisableStop and
        /// DisablePause.
        /// </summary>
        private double[] _VarJ = new double[16];

        private bool _DisablePause;
        private bool _DisableStop;
        /// <summary>
        /// True only inside InitDisable, so the DisablePause setter does not forward to the CPU
        /// while defaults are being set.
        /// </summary>
        private bool _IsInit;
        
        #endregion

        #region Constructor
        public ParGcodeCs(Master _MyMaster)
        {
            MyMaster = _MyMaster;
            // Both disable flags and their _VarJ slots start at 0, and no CPU call is made.
            InitDisable();
        } 
        #endregion

        #region Public Property

        public bool DisablePause
        {
            get { return _DisablePause; }
            set
            {
                _DisablePause = value;
                if (value)
                {
                    _VarJ[15] = 1;
                }
                else
                {
                    _VarJ[15] = 0;
                }

                // Sends the new 0 or 1 to the CPU pause setting, except during InitDisable or
                // while no CPU is attached.
                if (!_IsInit && MyMaster.GetLink.MyCpu != null)
                {
                    MyMaster.GetLink.MyCpu.MyCommand.SetPauseI((int)_VarJ[15]);
                }
            }
        }

        /// <summary>
        /// Unlike DisablePause, this only records the flag in slot 14; nothing is sent to the CPU.
        /// </summary>
        public bool DisableStop
        {
            get { return _DisableStop; }
            set
            {
                _DisableStop = value;
                if (value)
                {
                    _VarJ[14] = 1;
                }
                else
                {
                    _VarJ[14] = 0;
                }
            }
        } 
        #endregion

        #region Public Method

        /// <summary>
        /// _IsInit brackets the two assignments so the DisablePause setter skips SetPauseI.
        /// Clearing it afterwards lets later changes reach the CPU again.
        /// </summary>
        internal void InitDisable()
        {
            _IsInit = true;
            DisableStop = false;
            DisablePause = false;
            _IsInit = false;
        }
        
        /// <summary>
        /// Must run before any resume, because a resume copies back the AddrM* values saved here.
        /// If an index is still suspended when this runs, -1 is saved for its address. Because
        /// every flag is zeroed here, a later resume of that index also returns early and changes
        /// nothing.
        /// </summary>
        internal void InitVar()
        {
            InitDisable();

            for (int i = 0; i < _VarJ.Length; i++)
            {
                _VarJ[i] = 0;
            }

            // Every address is read from VarCpu[0], so MyCpu must already be attached.
            AddrMStop = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop;
            AddrMerror = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror;
            AddrMpause = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause;
            AddrMgoPause = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause;
            AddrMgoRetrace = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoRetrace;
            AddrMgoEnd = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd;
            AddrMInterruptTime = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime;
            AddrMInterruptDI = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI;
            AddrMInterruptDO = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO;
            AddrM50003 = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003;
            AddrM50004 = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004;
            AddrM60001 = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60001;
            AddrM60002 = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60002;
            AddrM60003 = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60003;
            AddrM60004 = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60004;
        }

        /// <summary>
        /// Returns -1 for any index that has no case. Indices 0, 14 and 15 return the stored flag,
        /// while 1 to 13 return the address now live in VarCpu[0]. Example: after SetM(2, 1),
        /// ReadM(2) gives -1, and after SetM(2, 0) it gives the AddrMerror saved by InitVar.
        /// </summary>
        internal int ReadM(int _J)
        {
            int Val = -1;

            switch (_J)
            {
                case 0:
                case 14:
                case 15:
                    Val = (int)_VarJ[_J];
                    break;

                case 1: // Arresto Programma.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop;
                    break;
                case 2: // Error Programma.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror;
                    break;
                // Reports only AddrMpause, although suspending index 3 also clears AddrMgoPause.
                case 3: // Pausa Programma.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause;
                    break;
                case 4: // Termine di programa.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd;
                    break;

                case 5: // Interrupt Time.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime;
                    break;
                case 6: // Interrupt Di.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI;
                    break;
                case 7: // Interrupt Do.
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO;
                    break;
                
                case 8: // Riferimenti M50003
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003;
                    break;

                case 9:
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004;
                    break;

                case 10:
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60001;
                    break;

                case 11:
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60002;
                    break;

                case 12:
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60003;
                    break;

                case 13:
                    Val = MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60004;
                    break;

                // Indices 16 and 20 turn CPU booleans into 1 or 0; 17 to 19 and 21 pass CPU values
                // through unchanged.
                case 16:
                    if (MyMaster.GetLink.MyCpu.UpdateGcodeCounterEnabled)
                    {
                        Val = 1;
                    }
                    else
                    {
                        Val = 0;
                    }
                    break;

                case 17:
                    Val = MyMaster.GetLink.MyCpu.NumberCountForCreateList;
                    break;

                case 18:
                    Val = MyMaster.GetLink.MyCpu.NumberOfTotalCount;
                    break;

                case 19:
                    Val = MyMaster.GetLink.MyCpu.NumberOfAxesList;
                    break;

                case 20:
                    if (MyMaster.GetLink.MyCpu.ForceArcRel)
                    {
                        Val = 1;
                    }
                    else
                    {
                        Val = 0;
                    }
                    break;
                case 21:
                    Val = MyMaster.GetLink.MyCpu.ProfLhk;
                    break;
            }

            return Val;
        }

        /// <summary>
        /// Any nonzero value suspends, including negatives and fractions such as 0.5, and only
        /// exactly 0 resumes. For indices 14 and 15 there is no address, so only the flag changes
        /// and SetPauseI is not called the way DisablePause calls it.
        /// </summary>
        internal void SetM(int _J, double _Val)
        {
            if (_Val == 0)
            {
                _ResumeM(_J);
            }
            else
            {
                _SuspendM(_J);
            }


        }

        #endregion

        #region Private Method

        /// <summary>
        /// Returns at once when the flag is already 0, so resuming an index that was never
        /// suspended leaves its live address as it is. Suspending index 0 sets only slot 0, so
        /// resuming a single index after that also does nothing.
        /// </summary>
        private void _ResumeM(int _J)
        {
            if (_VarJ[_J] == 0)
            {
                return;
            }

            _VarJ[_J] = 0;
            switch (_J)
            {
                case 0:
                    // Restores all fifteen saved addresses but leaves the flags in slots 1 to 13
                    // as they are. An index that was suspended on its own therefore still has its
                    // flag set, and a later resume of it writes the address again.
                    _ResumeAll();
                    break;

                case 1:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop = AddrMStop;
                    break;

                case 2:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror = AddrMerror;
                    break;

                // Index 3 covers both the pause and the go-pause address, which are suspended and
                // restored together.
                case 3:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause = AddrMpause;
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause = AddrMgoPause;
                    break;

                case 4:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd = AddrMgoEnd;
                    break;

                case 5:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime = AddrMInterruptTime;
                    break;

                case 6:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI = AddrMInterruptDI;
                    break;

                case 7:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO = AddrMInterruptDO;
                    break;

                case 8:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = AddrM50003;
                    break;

                case 9:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = AddrM50004;
                    break;

                case 10:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60001 = AddrM60001;
                    break;

                case 11:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60002 = AddrM60002;
                    break;

                case 12:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60003 = AddrM60003;
                    break;

                case 13:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60004 = AddrM60004;
                    break;
            }            
        }

        /// <summary>
        /// Unlike _ResumeM there is no early return, so repeating a suspend writes -1 again and
        /// keeps the flag at 1.
        /// </summary>
        private void _SuspendM(int _J)
        {
            _VarJ[_J] = 1;

            switch (_J)
            {
                case 0:
                    _SuspendAll();
                    break;

                case 1:
                    // -1 takes the place of the address, and the copy saved in AddrMStop is what
                    // _ResumeM puts back.
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop = -1;
                    break;

                case 2:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror = -1;
                    break;

                case 3:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause = -1;
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause = -1;
                    break;

                case 4:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd = -1;
                    break;

                case 5:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime = -1;
                    break;

                case 6:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI = -1;
                    break;

                case 7:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO = -1;
                    break;

                case 8:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = -1;
                    break;

                case 9:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = -1;
                    break;

                case 10:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60001 = -1;
                    break;

                case 11:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60002 = -1;
                    break;

                case 12:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60003 = -1;
                    break;

                case 13:
                    MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60004 = -1;
                    break;
            }           
        }

        /// <summary>
        /// AddrMgoRetrace is changed only here and in _ResumeAll, because no single index reaches
        /// it.
        /// </summary>
        private void _SuspendAll()
        {

            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoRetrace = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60001 = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60002 = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60003 = -1;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60004 = -1;

        }

        private void _ResumeAll()
        {
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMStop =  AddrMStop;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMerror =  AddrMerror;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMpause =  AddrMpause;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoPause = AddrMgoPause;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoRetrace = AddrMgoRetrace;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMgoEnd = AddrMgoEnd;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptTime = AddrMInterruptTime;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDI = AddrMInterruptDI;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrMInterruptDO = AddrMInterruptDO;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50003 = AddrM50003;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM50004 = AddrM50004;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60001 = AddrM60001;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60002 = AddrM60002;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60003 = AddrM60003;
            MyMaster.GetLink.MyCpu.VarCpu[0].AddrM60004 = AddrM60004;

        } 
        #endregion
    }
}
