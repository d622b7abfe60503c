/*
 * Runs the LIB dialog commands of a CNC session from start to finish. A shared fixture builds one
 * IsoNs on its own STA thread, which runs a WinForms message loop. It attaches the IsoNsLib dialog
 * manager to the session's Master through reflection and offers helpers that run code on that
 * thread and poll for forms. One test compiles and runs a G-code program that opens a message box
 * and an input form, then clicks through them from the test thread. The others call GestIsoNsLib
 * directly and check the button Tag encoding, the variables written and when the form closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GalmeNex;
using IsoNsLib;
using MelleTia;
using Xunit;

namespace IsoUs.Tests
{
    // One CNC (MelleTia.IsoNs) created on a WinForms UI thread, as IsoUs creates it, with the LIB dialogs of IsoNsLib.dll
    public class IsoNsLibFixture : IDisposable
    {
        /// <summary>
        /// Shared by every test of the class through IClassFixture, so variables written by one
        /// test are still there in the next.
        /// </summary>
        public IsoNs MyIsoNs;
        public GestIsoNsLib MyLib;
        /// <summary>
        /// Captured on the UI thread just after the WinForms context is installed; both Ui
        /// overloads send through it, so it must be set before any helper runs.
        /// </summary>
        SynchronizationContext MyUi;

        public IsoNsLibFixture()
        {
            // an install folder of its own (the shared CncFixture's CNC uses the test folder)
            string Inst = Path.Combine(Path.GetTempPath(), "IsoNsLibTests");
            // CreateDirectory does nothing if the folder exists, and File.Copy overwrites, so a
            // rerun refreshes the copies instead of failing.
            Directory.CreateDirectory(Inst);
            foreach (string MyFile in new[] { "IsoUs.cfg", "Simulation.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MyFile), Path.Combine(Inst, MyFile), true);
            // The install folder is set here, on the test thread, before the UI thread creates the
            // IsoNs below.
            CncFixture.SetInstall(Inst);

            // Err carries an exception out of the UI thread, and Ready lets the constructor block
            // until that thread has either built the CNC or failed.
            Exception Err = null;
            ManualResetEvent Ready = new ManualResetEvent(false);
            Thread UiThread = new Thread(() =>
            {
                try
                {
                    // Without a WindowsFormsSynchronizationContext on this thread, Send would not
                    // run delegates on this thread's message loop.
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    MyUi = SynchronizationContext.Current;
                    MyIsoNs = new IsoNs();
                    MyIsoNs.SetCn(0);
                    MyLib = JoinLib(MyIsoNs.MyMaster);
                }
                catch (Exception E) { Err = E; }
                // Ready is set on failure too, so the constructor never waits forever; the message
                // loop only starts when creation succeeded.
                Ready.Set();
                // Application.Run with no form keeps pumping messages until Dispose calls
                // ExitThread on this thread.
                if (Err == null) Application.Run();
            });
            // WinForms controls need a single-threaded apartment; as a background thread, a loop
            // that never ends does not keep the test process alive.
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.IsBackground = true;
            UiThread.Start();
            Ready.WaitOne();
            // Rethrown on the test thread, so creating the fixture fails with the UI thread's own
            // exception.
            if (Err != null) throw Err;
        }

        // Master.InstallaLib loads Application.StartupPath\IsoNsLib.dll; under the test host StartupPath is the
        // host's own folder, so the same load (CreateInstanceFrom + Unwrap + Activate) is done from the test folder.
        static GestIsoNsLib JoinLib(Master MyMaster)
        {
            FieldInfo F = typeof(Master).GetField("MyIsoNsLib", BindingFlags.NonPublic | BindingFlags.Instance);
            // The dll is loaded only while Master's field is still null; otherwise the instance
            // already stored is reused.
            if (F.GetValue(MyMaster) == null)
            {
                string Dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IsoNsLib.dll");
                // CreateInstanceFrom returns an ObjectHandle; Unwrap gives the object, which is
                // cast to the interface Master's field holds.
                IIsoNsLib Lib = (IIsoNsLib)Activator.CreateInstanceFrom(Dll, "IsoNsLib.GestIsoNsLib").Unwrap();
                F.SetValue(MyMaster, Lib);
                Lib.Activate(MyMaster);
            }
            // Both branches return what the field now holds; the cast to the concrete type throws
            // if another IIsoNsLib implementation was stored there.
            return (GestIsoNsLib)F.GetValue(MyMaster);
        }

        public T Ui<T>(Func<T> Fn)
        {
            T Res = default(T);
            // Send is synchronous: the test thread blocks until Fn has run on the UI thread, so
            // Res is assigned before it is returned.
            MyUi.Send(o => Res = Fn(), null);
            return Res;
        }

        public void Ui(Action Fn)
        {
            MyUi.Send(o => Fn(), null);
        }

        // Waits until a window of type T is open and visible
        public T WaitForm<T>() where T : Form
        {
            // 200 polls of 50 ms each give a form about 10 seconds to appear before
            // TimeoutException.
            for (int i = 0; i < 200; i++)
            {
                // Only visible forms count, so a form that is created but not yet shown keeps the
                // loop waiting; the first match wins.
                T MyForm = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
                if (MyForm != null) return MyForm;
                Thread.Sleep(50);
            }
            throw new TimeoutException(typeof(T).Name + " not shown");
        }

        public double Var(int Addr)
        {
            // Reads the raw variable array of CPU 0 by address, without going through variable
            // names.
            return MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs[Addr];
        }

        public void Dispose()
        {
            // The session ends while the message loop is still running; ExitThread, run on the UI
            // thread, then lets Application.Run return.
            MyIsoNs.EndSession();
            Ui(() => Application.ExitThread());
        }
    }

    /// <summary>
    /// All tests here share one fixture and its form, so each test that shows the form closes it
    /// before it ends.
    /// </summary>
    public class IsoNsLibTests : IClassFixture<IsoNsLibFixture>
    {
        IsoNsLibFixture Fx;

        public IsoNsLibTests(IsoNsLibFixture MyFx)
        {
            Fx = MyFx;
        }

        // LIB syntax: LIB.<COMMAND> then its arguments separated by blanks, strings first ("..."), then numbers or $variables.
        // $FIRST takes address 0, which a button or input DEST treats as "no destination". $PAR_13: last LIB.MESSAGE answer.
        const string Program = @"$FIRST = 0
$KEY = 0
$VAL = 0
$OK = 0
$RES = 0
LIB.MESSAGE ""Start the cycle?"" ""IsoUs LIB"" 1 1
$KEY = $PAR_13
LIB.FORMTEXT ""Operator input""
LIB.ADDLABEL ""L1""
LIB.LABELTEXT ""L1"" ""Depth Z""
LIB.ADDINPUT ""IN1""
LIB.INPUTPROP ""IN1"" ""TOP"" 30
LIB.INPUTPROP ""IN1"" ""MAX"" 1000
LIB.INPUTPROP ""IN1"" ""NDECIMAL"" 1
LIB.INPUTPROP ""IN1"" ""DEST"" $VAL
LIB.ADDBUTTON ""B1""
LIB.BUTTONTEXT ""B1"" ""Confirm""
LIB.BUTTONPROP ""B1"" ""TOP"" 80
LIB.BUTTONPROP ""B1"" ""DEST"" $OK
LIB.BUTTONPROP ""B1"" ""SOURCE"" 7
LIB.BUTTONPROP ""B1"" ""CLOSEFORM"" 1
LIB.SHOWFORM
@WAIT
IF $OK == 0
GOTO WAIT
END_IF
$RES = $VAL * $OK
END_PROGRAM
";

        [Fact]
        public void GcodeProgramShowsTheLibWindowsAndReadsWhatTheOperatorEnters()
        {
            // CompileFileIso gives null when there are no errors; the ?? turns that into an empty
            // array, and each error is formatted as line, type and token so a failure shows them.
            IsoNs.ErrorCompiler[] Err = Fx.MyIsoNs.CompileFileIso(Program) ?? new IsoNs.ErrorCompiler[0];
            Assert.Empty(Err.Select(e => e.Nlinea + ": " + e.TipoErr + " " + e.Token));
            Assert.True(Fx.MyIsoNs.LoadCode());
            // The run continues on its own while the test thread waits for each window the program
            // opens.
            Fx.MyIsoNs.ProgramRun.ExucuteProg(0);

            // LIB.MESSAGE: the program waits for the operator's answer
            MessageBoxWindow Box = Fx.WaitForm<MessageBoxWindow>();
            Assert.Equal("IsoUs LIB", Fx.Ui(() => Box.Text));
            Assert.Equal("Start the cycle?", Fx.Ui(() => Box.Controls.Find("LblText", true)[0].Text));
            // Clicking Yes answers LIB.MESSAGE; the test later expects $KEY, copied from $PAR_13,
            // to equal DialogResult.Yes.
            Fx.Ui(() => ((Button)Box.Controls.Find("BtnYes", true)[0]).PerformClick());

            // LIB.SHOWFORM: label, numeric input and button with the program's texts
            NsForm MyForm = Fx.WaitForm<NsForm>();
            Assert.Equal("Operator input", Fx.Ui(() => MyForm.Text));
            Assert.Equal("Depth Z", Fx.Ui(() => MyForm.Controls["L1"].Text));
            Assert.Equal("Confirm", Fx.Ui(() => MyForm.Controls["B1"].Text));
            // The NumericUpDown is set, then its _btn_IN1 companion is clicked, and only then B1.
            // The test expects $VAL to be 12.5 before B1 writes the constant 7 to $OK. That ends
            // the WAIT loop, so $RES becomes 12.5 × 7 = 87.5.
            Fx.Ui(() =>
            {
                ((NumericUpDown)MyForm.Controls["_NumUpDown_IN1"]).Value = 12.5m;
                ((Button)MyForm.Controls["_btn_IN1"]).PerformClick();
                ((Button)MyForm.Controls["B1"]).PerformClick();
            });

            // Polls up to 200 × 50 ms for the run to leave the run status before reading
            // variables.
            for (int i = 0; i < 200 && Fx.MyIsoNs.StatusCn.IsStatusRun; i++) Thread.Sleep(50);
            Assert.False(Fx.MyIsoNs.StatusCn.IsStatusRun, "program still running");
            double Res, Key;
            Assert.True(Fx.MyIsoNs.VarIsoNs.ReadVarIsoNs("RES", out Res));
            Assert.True(Fx.MyIsoNs.VarIsoNs.ReadVarIsoNs("KEY", out Key));
            Assert.Equal((double)DialogResult.Yes, Key);
            Assert.Equal(12.5 * 7, Res);
            Assert.True(Fx.Ui(() => MyForm.IsDisposed));   // CLOSEFORM 1: the button closed the form
        }

        // Tag of a LIB button: "@dest;$var|#val;*close"
        Button NewButton(string Name)
        {
            // AddButton only adds the control; ShowForm is needed before the control can be read
            // from the form on the UI thread.
            Assert.True(Fx.MyLib.AddButton(Name));
            Fx.MyLib.ShowForm();
            return Fx.Ui(() => (Button)Fx.MyLib.MyNsForm.MyNsForm.Controls[Name]);
        }

        void Click(Button MyBtn)
        {
            Fx.Ui(() => MyBtn.PerformClick());
        }

        [Fact]
        public void NewButtonHasNoDestinationAndWritesNothing()
        {
            Button MyBtn = NewButton("T0");
            // A fresh button carries destination -1, variable source -1 and close flag 0.
            Assert.Equal("@-1;$-1;*0", MyBtn.Tag);
            // Clone takes a separate snapshot, so the comparison after the click shows any write
            // to the live array.
            double[] Before = (double[])Fx.MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs.Clone();
            Click(MyBtn);
            Assert.Equal(Before, Fx.MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs);
            Assert.False(Fx.Ui(() => Fx.MyLib.MyNsForm.MyNsForm.IsDisposed));   // *0: the form stays open
            Fx.MyLib.CloseForm();
        }

        [Fact]
        public void ClickWritesTheValueOrCopiesTheVariable()
        {
            Button MyBtn = NewButton("T1");
            // The last argument tells a variable (1) from a constant (0): DEST 300 with 1 gives
            // @300, SOURCE 42 with 0 gives #42, and SOURCE 301 with 1 below gives $301.
            Assert.True(Fx.MyLib.ButtonProp("T1", "DEST", 300, 1));
            Assert.True(Fx.MyLib.ButtonProp("T1", "SOURCE", 42, 0));
            Assert.Equal("@300;#42;*0", MyBtn.Tag);
            Click(MyBtn);
            Assert.Equal(42, Fx.Var(300));

            // A variable source copies the value at click time: 3.25 stored at 301 ends up at 300.
            Fx.MyIsoNs.VarIsoNs.WriteVarIsoNs(301, 3.25);
            Assert.True(Fx.MyLib.ButtonProp("T1", "SOURCE", 301, 1));
            Assert.Equal("@300;$301;*0", MyBtn.Tag);
            Click(MyBtn);
            Assert.Equal(3.25, Fx.Var(300));
            Fx.MyLib.CloseForm();
        }

        [Fact]
        public void WrongDestinationsAndSourcesAreRefused()
        {
            Button MyBtn = NewButton("T2");
            // NVar is the size of the variable array, used to build addresses just past its end.
            int NVar = Fx.MyIsoNs.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs.Length;
            // Each refused call leaves the Tag unchanged, as the check on @-1;$-1;*0 below shows.
            Assert.False(Fx.MyLib.ButtonProp("T2", "DEST", 300, 0));        // DEST must be a variable
            Assert.False(Fx.MyLib.ButtonProp("T2", "DEST", NVar + 1, 1));
            Assert.False(Fx.MyLib.ButtonProp("T2", "SOURCE", -1, 1));
            Assert.False(Fx.MyLib.ButtonProp("T2", "SOURCE", NVar + 1, 1));
            Assert.Equal("@-1;$-1;*0", MyBtn.Tag);
            Assert.True(Fx.MyLib.ButtonProp("T2", "SOURCE", -5, 0));        // a constant may be negative
            // DEST 0 as a variable is accepted but stored as -1, the same as no destination.
            Assert.True(Fx.MyLib.ButtonProp("T2", "DEST", 0, 1));           // address 0: no destination
            Assert.Equal("@-1;#-5;*0", MyBtn.Tag);
            Fx.MyLib.CloseForm();
        }

        [Fact]
        public void PrintOfAValueBeyondInt32IsShownOrRefused()
        {
            Assert.True(Fx.MyLib.AddLabel("P1"));
            Button MyBtn = NewButton("P2");
            // 1e10 is above Int32.MaxValue (2147483647); the test expects "F2" to show 10000000000
            // with no decimals and "I" to be refused.
            Assert.True(Fx.MyLib.LabelPrint("P1", "F2", 1e10));
            Assert.True(Fx.MyLib.ButtonPrint("P2", "F2", 1e10));
            Assert.Equal("10000000000", Fx.Ui(() => Fx.MyLib.MyNsForm.MyNsForm.Controls["P1"].Text));
            Assert.Equal("10000000000", Fx.Ui(() => MyBtn.Text));
            Assert.False(Fx.MyLib.LabelPrint("P1", "I", 1e10));
            Assert.False(Fx.MyLib.ButtonPrint("P2", "I", 1e10));
            Fx.MyLib.CloseForm();
        }

        [Fact]
        public void CloseFormFlagClosesTheFormOnClick()
        {
            Button MyBtn = NewButton("T3");
            // A CLOSEFORM value of 5 is accepted and stored as *1 in the Tag.
            Assert.True(Fx.MyLib.ButtonProp("T3", "CLOSEFORM", 5, 0));      // limited to 1
            Assert.True(Fx.MyLib.ButtonProp("T3", "DEST", 302, 1));
            Assert.True(Fx.MyLib.ButtonProp("T3", "SOURCE", 9, 0));
            Assert.Equal("@302;#9;*1", MyBtn.Tag);
            // The form is taken before the click, because the click disposes it and the lib then
            // holds a new one.
            NsForm MyForm = Fx.MyLib.MyNsForm.MyNsForm;
            Click(MyBtn);
            Assert.Equal(9, Fx.Var(302));
            Assert.True(Fx.Ui(() => MyForm.IsDisposed));
            // Adding T3 again succeeds because the form that held the old T3 is gone and a new
            // form is built.
            Assert.True(Fx.MyLib.AddButton("T3"));                          // the next LIB command builds a new form
            Assert.NotSame(MyForm, Fx.MyLib.MyNsForm.MyNsForm);
        }
    }
}
