/*
 * Offsets a stream of motion blocks in the working plane by the signed distance MyCpu.GetRut,
 * working on the first two entries of BufferMov at a time. Block 0 gets its plane end point
 * replaced by the offset corner point, which is found from the direction of block 0 and the
 * direction of block 1. Compensa is the entry point: it routes through CompensaTratto to CpLinea
 * or CpArco, which set the current directions and offset circle, and then Intersezione chooses
 * between a line-line corner, a corner arc (InsArco) and a circle intersection (ArcoArco), writing
 * the point through Lineto, ArcTo or SetPoint. AggiornaAngoli then turns the current directions
 * into the previous ones, so each call depends on the state left by the call before it. InitComp
 * must run before a new path, and EndComp plus the end handling in Compensa close the path against
 * the saved second block.
 */
namespace GalmeNex
{
  using System;

  /// <summary>
  /// Holds all compensation state between calls; every method works on MyCpu.VarCpu[0] only and
  /// edits BufferMov in place.
  /// </summary>
  public class Compensazione
  {
		const double R180 = Math.PI;
		const double R360 = 2.0 * Math.PI;
		const double R90 = 0.5 * Math.PI;
    /// <summary>
    /// UltimoTratto marks the closing move; the line and arc solvers clear it and reset
    /// CompensaUt.TipoG once they have handled it. PenultimoTratto is set by EndComp in mode 2 and
    /// becomes UltimoTratto inside Intersezione.
    /// </summary>
    bool UltimoTratto = false;
    bool PenultimoTratto = false;
    /// <summary>
    /// PrimoTratto becomes true once a first direction exists; until then the previous direction is
    /// copied from the current one, so the first corner has no turn. LastIsG0 records a code 0
    /// block 0, which turns off TestDirezione, and SecondoTratto records that Save2nd has been
    /// filled.
    /// </summary>
    bool PrimoTratto, LastIsG0, SecondoTratto;
    /// <summary>
    /// Mode selector: the values 1 and 2 change how the first direction, the end of the path and
    /// corner arcs are handled, and other values skip those mode-specific steps.
    /// </summary>
    internal int AbilitaImpegno = 0;
    Vcpu MyCpu;
    Master MyMaster;
    /// <summary>
    /// Set when CpLinea has already closed the path through CpArco2, so PutUltimoTratto empties the
    /// buffer instead of closing a second time.
    /// </summary>
    bool UltimoArco = false;
    /// <summary>
    /// 1 when the last compensated element was a line and 2 when it was an arc; it decides whether
    /// the previous circle Ci1/Cj1/Cr1 is valid.
    /// </summary>
    int LastElemento;
    /// <summary>
    /// Directions in radians of the current and the previous element at their start and end; for
    /// arcs these are tangent directions.
    /// </summary>
    double AlfaI_Attuale = 0, AlfaF_Attuale = 0, AlfaI_Precedente = 0, AlfaF_Precedente = 0;
    /// <summary>
    /// Raw angles from the arc centre to its start and end points, used to place points on the
    /// offset circles.
    /// </summary>
    double AlfaI_Attuale0 = 0, AlfaF_Attuale0 = 0, AlfaI_Precedente0 = 0, AlfaF_Precedente0 = 0;
    /// <summary>
    /// Punto_X1/Y1 is the point shared by block 0 and block 1, and Punto_X2/Y2 is the end of a line
    /// in block 1. Ci/Cj/Cr 1 and 2 are the centre and offset radius of the previous and the
    /// current arc.
    /// </summary>
    double Punto_X1, Punto_Y1, Punto_X2, Punto_Y2, Ci1, Cr1, Cj1, Ci2, Cr2, Cj2;
    /// <summary>
    /// Last_Xc/Yc is the last offset point written into a block, and StartXnc/StartYnc is the start
    /// of the last line before offsetting, as read by TestDirezione.
    /// </summary>
    double Last_Xc = 0, Last_Yc = 0, StartXnc, StartYnc;
    /// <summary>
    /// Guards PutUltimoTratto so the closing move is built only once per InitComp.
    /// </summary>
    bool Fatto;
    Axisc Save2nd, SaveLast; // Salvataggio del secondo tratto per x G2,G3.
    /// <summary>
    /// Set after the first corner has been solved; before that, mode 2 may use the previous
    /// direction alone for the corner.
    /// </summary>
    bool PrimoImpegnoDue = false;
    /// <summary>
    /// Corner arc built by ArcToLhk; Compensa appends it to LhK after block 0 and then clears Use.
    /// </summary>
    public struct ArcI
    {
      public double[] AxisCounter;
      public double m_Count_I, m_Count_J, m_Count_R;
      public int m_CodeG, Vel;
      public bool Use;
      public int Nlinea;
    }
    public ArcI ArcoIns = new ArcI();



    /// <summary>
    /// MyMaster must be assigned before InitComp is called, because InitComp sizes the saved blocks
    /// from the configured axis count.
    /// </summary>
    public Compensazione(Master Ms, Vcpu Cp)
    {
      MyCpu = Cp;
      MyMaster = Ms;
      InitComp();
    }

    /// <summary>
    /// Returns false when the move was already built or when the buffer is dropped. A line in block
    /// 0 is closed by CpLinea2 and an arc by CpArco2, both against the block stored in Save2nd.
    /// </summary>
    bool PutUltimoTratto() // Metodo che inserisce l'ultimo tratto.
    {
      if (Fatto)
        return false;
      Fatto = true;
      if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG < 2)
        CpLinea2();
      else
      {
        if (!UltimoArco)
          CpArco2();
        else
        {
          MyCpu.VarCpu[0].BufferMov.Clear();
          MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// In mode 1 the closing move is built first. Whatever is left in BufferMov is then flushed
    /// through SvuotaElem, and finally SaveLast, if it ever held a block (code not -1), is pushed
    /// and flushed on its own.
    /// </summary>
    private void GestFineComp()
    {
      bool op = true;
      if (AbilitaImpegno == 1)
        PutUltimoTratto();
      if (MyCpu.VarCpu[0].BufferMov.Count > 0)
        MyCpu.SvuotaElem(1);
      MyCpu.VarCpu[0].BufferMov.Clear();
      if (SaveLast.m_CodeG != -1 && op)
      {
        MyCpu.VarCpu[0].BufferMov.Add(SaveLast);
        MyCpu.SvuotaElem(1);
      }
    }
    /// <summary>
    /// Returns true while there is nothing to compensate yet. With at least two blocks it offsets
    /// block 0 against block 1, and it returns false only when CompensaTratto fails.
    /// </summary>
    public bool Compensa()
    {
      // With one block or none there is no next direction, so only the end of the path is handled
      // or, in mode 1, the first direction from LastCounter is set.
      if (MyCpu.VarCpu[0].BufferMov.Count < 2)
      {
        if (MyCpu.VarCpu[0].EndProgram == 2 || UltimoTratto)
          GestFineComp();
        if (!PrimoTratto)
        {
          if (AbilitaImpegno == 1)
            CpLinea1();
        }
        return true;
      }
      // The end point of block 0 is stored before offsetting, because CompensaTratto overwrites
      // it.
      MyCpu.VarCpu[0].LastXIns = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      MyCpu.VarCpu[0].LastYIns = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      if (!CompensaTratto())
        return false;
      // Block 0 leaves the buffer, so the old block 1 becomes block 0 on the next call.
      MyCpu.VarCpu[0].LhK.Add(MyCpu.VarCpu[0].BufferMov[0]);
      MyCpu.VarCpu[0].BufferMov.RemoveAt(0);
      // The corner arc lies between block 0 and the next block, so it is added right after block
      // 0. Its axis array is cloned, so later changes to ArcoIns do not reach the stored block.
      if (ArcoIns.Use)
      {
        Axisc ax = new Axisc();
        ax.AxisCounter = (double[])ArcoIns.AxisCounter.Clone();
        ax.m_CodeG = ArcoIns.m_CodeG;
        ax.Vel = ArcoIns.Vel;
        ax.m_Count_I = ArcoIns.m_Count_I;
        ax.m_Count_J = ArcoIns.m_Count_J;
        ax.m_Count_R = ArcoIns.m_Count_R;
        ax.Nlinea = ArcoIns.Nlinea;
        ax.LongWay = false;
        MyCpu.VarCpu[0].LhK.Add(ax);
        ArcoIns.Use = false;
      }
      return true;
    }
    /// <summary>
    /// Chooses the line or the arc solver by the code of block 1 (below 2 is straight, above 1 is
    /// an arc). A failed solve is ignored when SimulaIso is set, or when PreviusLimit is 0 and
    /// either GetRunErrComp or Retrace is on; otherwise RunTimeError gets the line or the arc error
    /// code.
    /// </summary>
    private bool CompensaTratto()
    {
      UltimoArco = false;
      // When the code memory holds these two values at the program counter and five positions
      // after it, the current move is treated as the last one.
      if (MyCpu.VarCpu[0].CodeMem[MyCpu.VarCpu[0].ProgramCounter] == 59 && MyCpu.VarCpu[0].CodeMem[MyCpu.VarCpu[0].ProgramCounter + 5] == 130)
        UltimoTratto = true;
      if (MyCpu.VarCpu[0].BufferMov[1].m_CodeG < 2)
      {
        bool l = CpLinea();
        if (MyCpu.SimulaIso)
          return true;
        if (MyCpu.PreviusLimit == 0)
        {
          if (MyMaster.GetLoadConfig.GetRunErrComp || MyCpu.MyCpuCore.Retrace) return true;
        }
        if (!l) MyCpu.RunTimeError = Vcpu.ERROR_COMP_LINEA;
        return l;
      }
      else if (MyCpu.VarCpu[0].BufferMov[1].m_CodeG > 1)
      {
        bool l = CpArco();
        if (MyCpu.SimulaIso)
          return true;
        if (MyCpu.PreviusLimit == 0)
        {
          if (MyMaster.GetLoadConfig.GetRunErrComp || MyCpu.MyCpuCore.Retrace) return true;
        }
        if (!l) MyCpu.RunTimeError = Vcpu.ERROR_COMP_ARCO;
        return l;
      }
      return false;
    }
    /// <summary>
    /// In mode 2 the end goes through PenultimoTratto, which Intersezione turns into UltimoTratto
    /// after one more corner; in other modes the next solve sees UltimoTratto directly.
    /// </summary>
    public void EndComp()
    {
      if (AbilitaImpegno == 2)
        PenultimoTratto = true;
      else
        UltimoTratto = true;
    }
    /// <summary>
    /// Resets the state for a new path; SaveLast gets code -1 so that GestFineComp knows it is
    /// empty.
    /// </summary>
    public void InitComp()
    {
      Fatto = false;
      LastIsG0 = false;
      SecondoTratto = false;
      PrimoTratto = false;
      UltimoTratto = false;
      Last_Xc = 0;
      Last_Yc = 0;
      AlfaI_Attuale0 = 0;
      AlfaF_Attuale0 = 0;
      Ci1 = 0;
      Cr1 = 0;
      Cj1 = 0;
      Ci2 = 0;
      Cr2 = 0;
      Cj2 = 0;
      LastElemento = 1;
      Save2nd = new Axisc();
      Save2nd.AxisCounter = new double[MyMaster.GetLoadConfig.Nassi];
      SaveLast = new Axisc();
      SaveLast.AxisCounter = new double[MyMaster.GetLoadConfig.Nassi];
      SaveLast.m_CodeG = -1;
      PrimoImpegnoDue = false;
      PenultimoTratto = false;
    }
    /// <summary>
    /// Computes the length of (ddx, ddy) by dividing the larger component by the sine or cosine of
    /// the vector's angle, which avoids dividing by a value near zero. Example: (3, 4) has angle
    /// 0.9273, and 4 / sin(0.9273) = 4 / 0.8 = 5.
    /// </summary>
    double cl_lenv(double ddx, double ddy)
    {
      double dalfa = Math.Atan2(ddy, ddx);
      double len; if (Math.Abs(ddx) <= Math.Abs(ddy)) len = Math.Abs(ddy / Math.Sin(dalfa)); else len = Math.Abs(ddx / Math.Cos(dalfa));
      return len;
    }
    /// <summary>
    /// Offsets an arc in block 1 and solves the corner at its start. The centre comes from
    /// GetCenter when a radius is programmed (m_Count_R is not MaxValue) and from m_Count_I/J
    /// otherwise; xcenter and ycenter hold the arc's end point, not its centre.
    /// </summary>
    public bool CpArco()
    {
      ArcoIns.Use = false;
      bool ulterr;
      int CodeG;
      double Step1, Step2, Raggio, xcenter, ycenter;
      double Rut = MyCpu.GetRut;
      CodeG = MyCpu.VarCpu[0].BufferMov[1].m_CodeG;
      Raggio = MyCpu.VarCpu[0].BufferMov[1].m_Count_R;
      Ci2 = MyCpu.VarCpu[0].BufferMov[1].m_Count_I;
      Cj2 = MyCpu.VarCpu[0].BufferMov[1].m_Count_J;
      xcenter = MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      ycenter = MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      Punto_X1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      if (Raggio != double.MaxValue)
      {
        if (!MyCpu.GetCenter(Punto_X1, Punto_Y1, xcenter, ycenter, Raggio, CodeG, MyCpu.VarCpu[0].BufferMov[1].LongWay, out Ci2, out Cj2))
          return false;
      }
      else
      {
        // With an explicit centre, the radius is the distance from the centre to the end point,
        // and the distance to the start must match it within 1000 units or the block fails.
        Step1 = cl_lenv((Ci2 - xcenter), (Cj2 - ycenter));
        Step2 = cl_lenv((Ci2 - Punto_X1), (Cj2 - Punto_Y1));
        if (Math.Abs(Step2 - Step1) > 1000) return false;
        Raggio = Step1;
      }
      // For the first element an arc in block 0 fails. In mode 2 the first direction runs from
      // LastCounter to the arc start, and otherwise from the arc start to its end; the previous
      // direction is made equal to it, so the first corner has no turn.
      if (!PrimoTratto)
      {
        if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG > 1)
          return false;
        if (AbilitaImpegno == 2)
        {
          double xC = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
          double yC = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
          AlfaI_Attuale = Math.Atan2((Punto_Y1 - yC), (Punto_X1 - xC));
        }
        else
          AlfaI_Attuale = Math.Atan2((ycenter - Punto_Y1), (xcenter - Punto_X1));
        AlfaF_Attuale = AlfaI_Attuale;
        AlfaI_Precedente = AlfaI_Attuale;
        AlfaF_Precedente = AlfaF_Attuale;
        LastElemento = 1;
      }
      // Code 2 shrinks the radius by Rut and code 3 grows it, so with Rut = 1 a radius of 10
      // becomes 9 for code 2 and 11 for code 3. A negative result marks the block IsScarto and
      // fails, and an exact zero is raised to 0.001 so a circle remains.
      if (CodeG == 2)
        Cr2 = Raggio - Rut;
      else
        Cr2 = Raggio + Rut;
      Axisc ax;
      if (Cr2 < 0.0)
      {
        ax = MyCpu.VarCpu[0].BufferMov[1];
        ax.IsScarto = true;
        MyCpu.VarCpu[0].BufferMov[1] = ax;
        return false;
      }
      if (Cr2 == 0.0)
      {
        Cr2 = 0.001;
      }
      // The radius angles at start and end are kept raw in the fields ending in 0. The tangent is
      // the radius angle minus 90 degrees for code 2 and plus 90 degrees for code 3; for example,
      // centre (0,0) and start (5,0) give 0, so code 3 travels at +90 degrees.
      AlfaI_Attuale = Math.Atan2((Punto_Y1 - Cj2), (Punto_X1 - Ci2));
      AlfaI_Attuale0 = AlfaI_Attuale;
      AlfaF_Attuale = Math.Atan2((ycenter - Cj2), (xcenter - Ci2));
      AlfaF_Attuale0 = AlfaF_Attuale;
      if (CodeG == 2)
      {
        AlfaI_Attuale -= R90;
        AlfaF_Attuale -= R90;
      }
      else
      {
        AlfaI_Attuale += R90;
        AlfaF_Attuale += R90;
      }
      ulterr = Intersezione();
      // The first block seen at index 1 is copied into Save2nd, with its axis values copied by
      // CopyTo into Save2nd's own array; the closing move reuses this copy.
      if (!SecondoTratto)
      {
        MyCpu.VarCpu[0].BufferMov[1].AxisCounter.CopyTo(Save2nd.AxisCounter, 0);
        Save2nd.m_CodeG = MyCpu.VarCpu[0].BufferMov[1].m_CodeG;
        Save2nd.LongWay = MyCpu.VarCpu[0].BufferMov[1].LongWay;
        Save2nd.m_Count_I = MyCpu.VarCpu[0].BufferMov[1].m_Count_I;
        Save2nd.m_Count_J = MyCpu.VarCpu[0].BufferMov[1].m_Count_J;
        Save2nd.m_Count_R = MyCpu.VarCpu[0].BufferMov[1].m_Count_R;
        Save2nd.Vel = MyCpu.VarCpu[0].BufferMov[1].Vel;
        SecondoTratto = true;
      }
      if (!ulterr)
      {
        ax = MyCpu.VarCpu[0].BufferMov[1];
        ax.IsScarto = true;
        MyCpu.VarCpu[0].BufferMov[1] = ax;
        return false;
      }
      // After a successful solve this arc becomes the previous circle for the next corner.
      LastElemento = 2;
      Ci1 = Ci2;
      Cj1 = Cj2;
      Cr1 = Cr2;
      if (UltimoTratto)
      {
        UltimoTratto = false;
        MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
      }
      return ulterr;
    }
    /// <summary>
    /// Closing variant of CpArco. It appends Save2nd as block 1, so the path ends against its first
    /// saved block, and copies Z from LastCounter into block 0 when a Z axis exists. It skips the
    /// first-element handling, rejects a zero offset radius as well as a negative one, and stores
    /// the closing point in SaveLast's plane coordinates.
    /// </summary>
    public bool CpArco2()
    {
      ArcoIns.Use = false;
      bool ulterr;
      int CodeG;
      double Step1, Step2, Raggio, xcenter, ycenter;
      double Rut = MyCpu.GetRut;
      MyCpu.VarCpu[0].BufferMov.Add(Save2nd);
      CodeG = MyCpu.VarCpu[0].BufferMov[1].m_CodeG;
      Raggio = MyCpu.VarCpu[0].BufferMov[1].m_Count_R;
      Ci2 = MyCpu.VarCpu[0].BufferMov[1].m_Count_I;
      Cj2 = MyCpu.VarCpu[0].BufferMov[1].m_Count_J;
      xcenter = MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      ycenter = MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      Punto_X1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      if (MyCpu.GetAsseZ != -1)
        MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.GetAsseZ] = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.GetAsseZ];
      if (Raggio != double.MaxValue)
      {
        if (!MyCpu.GetCenter(Punto_X1, Punto_Y1, xcenter, ycenter, Raggio, CodeG, MyCpu.VarCpu[0].BufferMov[1].LongWay, out Ci2, out Cj2))
          return false;
      }
      else
      {
        Step1 = cl_lenv((Ci2 - xcenter), (Cj2 - ycenter));
        Step2 = cl_lenv((Ci2 - Punto_X1), (Cj2 - Punto_Y1));
        if (Math.Abs(Step2 - Step1) > 1000) return false;
        Raggio = Step1;
      }
      if (CodeG == 2)
        Cr2 = Raggio - Rut;
      else
        Cr2 = Raggio + Rut;
      Axisc ax;
      if (Cr2 <= 0.0)
      {
        ax = MyCpu.VarCpu[0].BufferMov[1];
        ax.IsScarto = true;
        MyCpu.VarCpu[0].BufferMov[1] = ax;
        return false;
      }
      AlfaI_Attuale = Math.Atan2((Punto_Y1 - Cj2), (Punto_X1 - Ci2));
      AlfaI_Attuale0 = AlfaI_Attuale;
      AlfaF_Attuale = Math.Atan2((ycenter - Cj2), (xcenter - Ci2));
      AlfaF_Attuale0 = AlfaF_Attuale;
      if (CodeG == 2)
      {
        AlfaI_Attuale -= R90;
        AlfaF_Attuale -= R90;
      }
      else
      {
        AlfaI_Attuale += R90;
        AlfaF_Attuale += R90;
      }
      ulterr = Intersezione();
      SaveLast.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]] = Last_Xc;
      SaveLast.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]] = Last_Yc;
      if (!ulterr)
      {
        ax = MyCpu.VarCpu[0].BufferMov[1];
        ax.IsScarto = true;
        MyCpu.VarCpu[0].BufferMov[1] = ax;
        return false;
      }
      LastElemento = 2;
      Ci1 = Ci2;
      Cj1 = Cj2;
      Cr1 = Cr2;
      if (UltimoTratto)
      {
        UltimoTratto = false;
        MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
      }
      return ulterr;
    }
    /// <summary>
    /// Offsets a line in block 1; its direction against the previous element gives the corner
    /// written into block 0. A failure only marks block 0 IsScarto, and the return value carries
    /// the result.
    /// </summary>
    public bool CpLinea()
    {
      Punto_X1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      Punto_X2 = MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y2 = MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      ArcoIns.Use = false;
      // Block 1 has no length in the plane. In mode 1, if only Z changes, block 0 is moved to the
      // last offset point and block 1 is saved in SaveLast, and an arc in block 0 is closed at
      // once through CpArco2 after block 1 is removed. The case of a straight Save2nd with an arc
      // in block 0 falls through to normal solving, and every other zero-length case returns true
      // unchanged.
      if (Punto_X1 == Punto_X2 && Punto_Y1 == Punto_Y2)
      {
        bool F25 = false;
        bool TrattoNonNullo = false;
        if (MyCpu.GetAsseZ != -1)
        {
          if (MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.GetAsseZ] != MyCpu.VarCpu[0].BufferMov[1].AxisCounter[MyCpu.GetAsseZ])
            F25 = true;
        }
        if (AbilitaImpegno == 1 && F25)
        {
          if ((Save2nd.m_CodeG < 2 && MyCpu.VarCpu[0].BufferMov[0].m_CodeG > 1))
            TrattoNonNullo = true;
          else
          {
            MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]] = Last_Xc;
            MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]] = Last_Yc;
            MyCpu.VarCpu[0].BufferMov[1].AxisCounter.CopyTo(SaveLast.AxisCounter, 0);
            SaveLast.m_CodeG = MyCpu.VarCpu[0].BufferMov[1].m_CodeG;
            SaveLast.Vel = MyCpu.VarCpu[0].BufferMov[1].Vel;
            if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG > 1)
            {
              MyCpu.VarCpu[0].BufferMov.RemoveAt(1);
              CpArco2();
              UltimoArco = true;
            }
          }
        }
        if (!TrattoNonNullo)
          return true;
      }
      // For a line the start and end directions are equal. On the first element the previous
      // direction copies it, so Intersezione sees a straight continuation.
      AlfaI_Attuale = Math.Atan2((Punto_Y2 - Punto_Y1), (Punto_X2 - Punto_X1));
      AlfaF_Attuale = AlfaI_Attuale;
      if (!PrimoTratto)
      {
        if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG == 0)
          LastIsG0 = true;
        AlfaI_Precedente = AlfaI_Attuale;
        AlfaF_Precedente = AlfaF_Attuale;
        StartXnc = Punto_X1;
        StartYnc = Punto_Y1;
      }
      bool ulterr = Intersezione();
      if (!SecondoTratto)
      {
        MyCpu.VarCpu[0].BufferMov[1].AxisCounter.CopyTo(Save2nd.AxisCounter, 0);
        Save2nd.m_CodeG = MyCpu.VarCpu[0].BufferMov[1].m_CodeG;
        Save2nd.Vel = MyCpu.VarCpu[0].BufferMov[1].Vel;
        SecondoTratto = true;
      }
      if (!ulterr)
        MyCpu.VarCpu[0].BufferMov[0].IsScarto = true;
      LastElemento = 1;
      if (UltimoTratto)
      {
        UltimoTratto = false;
        MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
      }
      // StartXnc/StartYnc and LastIsG0 now describe block 0, ready for TestDirezione on the next
      // corner.
      if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG == 0) LastIsG0 = true; else LastIsG0 = false;
      StartXnc = Punto_X1;
      StartYnc = Punto_Y1;
      return ulterr;
    }
    /// <summary>
    /// Mode 1 start with a single block: the direction from LastCounter (after NormalizeQuote) to
    /// block 0's end becomes both the current and the previous direction. No point is written; when
    /// the two points coincide it returns true and leaves PrimoTratto unset.
    /// </summary>
    bool CpLinea1()
    {
      Axisc nc = MyCpu.NormalizeQuote(MyCpu.VarCpu[0].LastCounter);
      Punto_X1 = nc.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y1 = nc.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      Punto_X2 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y2 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      ArcoIns.Use = false;
      if (Punto_X1 == Punto_X2 && Punto_Y1 == Punto_Y2)
        return true;
      AlfaI_Attuale = Math.Atan2((Punto_Y2 - Punto_Y1), (Punto_X2 - Punto_X1));
      AlfaF_Attuale = AlfaI_Attuale;
      PrimoTratto = true;
      if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG == 0)
        LastIsG0 = true;
      AlfaI_Precedente = AlfaI_Attuale;
      AlfaF_Precedente = AlfaF_Attuale;
      StartXnc = Punto_X1;
      StartYnc = Punto_Y1;
      return true;
    }
    /// <summary>
    /// Closing variant for a line in block 0. It appends Save2nd as block 1 and solves the last
    /// corner toward Save2nd's plane point, copies Z back from LastCounter when a Z axis exists,
    /// and sets block 0 to code 1 when LastCounter is code 1. The resulting offset point is kept in
    /// SaveLast for GestFineComp.
    /// </summary>
    bool CpLinea2()
    {
      Punto_X1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y1 = MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      MyCpu.VarCpu[0].BufferMov.Add(Save2nd);
      Punto_X2 = Save2nd.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]];
      Punto_Y2 = Save2nd.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]];
      // A saved arc is set to code 1 here.
      if (Save2nd.m_CodeG > 1)
        Save2nd.m_CodeG = 1;
      if (MyCpu.GetAsseZ != -1)
        MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.GetAsseZ] = MyCpu.VarCpu[0].LastCounter.AxisCounter[MyCpu.GetAsseZ];
      if (MyCpu.VarCpu[0].LastCounter.m_CodeG == 1)
        MyCpu.VarCpu[0].BufferMov[0].m_CodeG = MyCpu.VarCpu[0].LastCounter.m_CodeG;
      ArcoIns.Use = false;
      if (Punto_X1 == Punto_X2 && Punto_Y1 == Punto_Y2)
        return true;
      AlfaI_Attuale = Math.Atan2((Punto_Y2 - Punto_Y1), (Punto_X2 - Punto_X1));
      AlfaF_Attuale = AlfaI_Attuale;
      PrimoTratto = true;
      if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG == 0)
        LastIsG0 = true;
      StartXnc = Punto_X1;
      StartYnc = Punto_Y1;
      bool ulterr = Intersezione();
      if (!ulterr)
        MyCpu.VarCpu[0].BufferMov[0].IsScarto = true;
      LastElemento = 1;
      if (UltimoTratto)
      {
        UltimoTratto = false;
        MyCpu.VarCpu[0].CompensaUt.TipoG = 0;
      }
      if (MyCpu.VarCpu[0].BufferMov[0].m_CodeG == 0) LastIsG0 = true; else LastIsG0 = false;
      StartXnc = Punto_X1;
      StartYnc = Punto_Y1;
      SaveLast.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]] = Last_Xc;
      SaveLast.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]] = Last_Yc;
      return ulterr;
    }
    /// <summary>
    /// Solves the corner at Punto_X1/Y1 between the previous end direction PHIr and the current
    /// start direction. Beta is Delta = PHIr - 180 degrees - current, folded into -180..180
    /// degrees; a straight continuation gives -180, and a turn from 0 to 90 degrees gives 90.
    /// </summary>
    bool Intersezione()
    {
      int iKODEM;
      double Beta, Delta, Condizione1, TETAm, IAr, PHIr, xcn, ycn;
      bool ArcoSuArco = false;
      IAr = MyCpu.GetRut;
      PHIr = AlfaF_Precedente;
      Condizione1 = AlfaI_Attuale;
      Delta = PHIr - R180 - Condizione1;
      if (Delta > R180)
        Beta = Delta - R360;
      else
      {
        if (Delta < -Math.PI)
          Beta = Delta + R360;
        else
          Beta = Delta;
      }
      // Corners whose Beta lies in the band up to SogliaInsArchi, on the side given by the sign of
      // Rut, get a connecting arc from InsArco instead of a sharp point, unless block 0 is code 0.
      if (IAr < 0.0)
      {
        if (Beta > -MyMaster.GetLoadConfig.SogliaInsArchi && Beta <= 0.01 && MyCpu.VarCpu[0].BufferMov[0].m_CodeG > 0)
        {
          InsArco();
          return AggiornaAngoli(0);
        }
      }
      else
      {
        if (Beta >= 0.01 && Beta < MyMaster.GetLoadConfig.SogliaInsArchi && MyCpu.VarCpu[0].BufferMov[0].m_CodeG > 0)
        {
          InsArco();
          return AggiornaAngoli(0);
        }
      }
      bool VarPos = false;
      // VarPos is set when the sine of PHIr minus the current direction passes 0.7 with the same
      // sign as Rut. In mode 2, before the first corner, this makes the corner use the previous
      // direction alone.
      if (Math.Sin(PHIr - Condizione1) > 0.7 && IAr > 0.0) VarPos = true;
      if (Math.Sin(PHIr - Condizione1) < -0.7 && IAr < 0.0) VarPos = true;
      if (AbilitaImpegno == 2 && !PrimoImpegnoDue && VarPos)
      {
        AlfaF_Precedente = PHIr;
      }
      // An arc on either side goes to ArcoArco, except on the PenultimoTratto pass, where the
      // point is computed as for lines and then written as an arc end on the previous circle.
      if (LastElemento != 1 || MyCpu.VarCpu[0].BufferMov[1].m_CodeG > 1)
      {
        if (PenultimoTratto)
          ArcoSuArco = true;
        else
        {
          iKODEM = ArcoArco(Beta);
          PrimoImpegnoDue = true;
          return AggiornaAngoli(iKODEM);
        }
      }
      // Line-line corner: the offset point lies along the bisector at distance Rut / |sin(half
      // angle)|. Example (reached when 90 degrees is not below SogliaInsArchi): previous 0,
      // current 90 degrees, corner (10,0), Rut 1 give Delta -270, half -135, direction -45 and
      // distance 1.4142, so the point is (11, -1), one unit to the right of both lines.
      if (Delta > 0.0 || Delta < -R360) Delta += R360;
      if (AbilitaImpegno == 2 && !PrimoImpegnoDue && VarPos)
      {
        Delta = PHIr;
        TETAm = IAr / Math.Sin(Beta);
        xcn = Punto_X1 + TETAm * Math.Cos(Delta);
        ycn = Punto_Y1 + TETAm * Math.Sin(Delta);
      }
      else
        if (PenultimoTratto)
      {
        Delta = Condizione1;
        TETAm = IAr / Math.Sin(Beta);
        xcn = Punto_X1 + TETAm * Math.Cos(Delta);
        ycn = Punto_Y1 + TETAm * Math.Sin(Delta);
      }
      else
      {
        Beta = Delta * 0.5;
        Delta = Condizione1 + Beta;
        TETAm = IAr / Math.Abs(Math.Sin(Beta));
        xcn = Punto_X1 + TETAm * Math.Cos(Delta);
        ycn = Punto_Y1 + TETAm * Math.Sin(Delta);
      }
      if (!PrimoTratto)
        PrimoTratto = true;
      PrimoImpegnoDue = true;
      // The penultimate pass hands over to UltimoTratto for the closing move.
      if (PenultimoTratto)
      {
        PenultimoTratto = false;
        UltimoTratto = true;
      }
      if (!ArcoSuArco)
      {
        // A TestDirezione result of 1 makes AggiornaAngoli report failure.
        iKODEM = TestDirezione(xcn, ycn);
        Lineto(xcn, ycn);
      }
      else
      {
        iKODEM = 0;
        ArcTo(Ci1, Cj1, Cr1, xcn, ycn);
      }
      return AggiornaAngoli(iKODEM);
    }
    /// <summary>
    /// Turns the current angles into the previous ones whether or not the corner succeeded, and
    /// returns true only for result code 0.
    /// </summary>
    bool AggiornaAngoli(int iKODEM)
    {
      AlfaI_Precedente = AlfaI_Attuale;
      AlfaF_Precedente = AlfaF_Attuale;
      AlfaI_Precedente0 = AlfaI_Attuale0;
      AlfaF_Precedente0 = AlfaF_Attuale0;
      if (iKODEM == 0)
        return true; else return false;
    }
    /// <summary>
    /// Returns 1 when the offset step from Last_Xc/Yc to the new point lies in the other half-plane
    /// (sign of its angle) from the step from StartXnc/StartYnc to the corner; both steps within
    /// 0.01 of 180 degrees count as equal. There is no check before the second block or after a
    /// code 0 block.
    /// </summary>
    int TestDirezione(double xc, double yc)
    {
      if (LastIsG0 || !SecondoTratto) return 0;
      double Alfa1 = Math.Atan2((Punto_Y1 - StartYnc), (Punto_X1 - StartXnc));
      double Alfa2 = Math.Atan2((yc - Last_Yc), (xc - Last_Xc));
      double AlfamPi = Math.Abs(Math.Abs(Alfa1) - R180);
      double AlfabPi = Math.Abs(Math.Abs(Alfa2) - R180);
      if (AlfamPi < 0.01 && AlfabPi < 0.01) return 0;
      if (Alfa1 < 0.0 && Alfa2 > 0.0) return 1;
      if (Alfa1 > 0.0 && Alfa2 < 0.0) return 1;
      return 0;
    }
    /// <summary>
    /// Writes the offset point into block 0's plane axes and remembers it as the last offset point.
    /// </summary>
    void Lineto(double Xc, double Yc)
    {
      MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[0]] = Xc;
      MyCpu.VarCpu[0].BufferMov[0].AxisCounter[MyCpu.VarCpu[0].PianoLav[1]] = Yc;
      Last_Xc = Xc;
      Last_Yc = Yc;
    }
    /// <summary>
    /// Replaces block 0 with a new block ending at (Ex, Ey) with centre (Cx, Cy) and radius R.
    /// Axes, code, Vel and Nlinea are copied; other fields take whatever a new Axisc holds.
    /// </summary>
    void ArcTo(double Cx, double Cy, double R, double Ex, double Ey)
    {
      Axisc nc = new Axisc();
      nc.AxisCounter = (double[])MyCpu.VarCpu[0].BufferMov[0].AxisCounter.Clone();
      nc.m_CodeG = MyCpu.VarCpu[0].BufferMov[0].m_CodeG;
      nc.Vel = MyCpu.VarCpu[0].BufferMov[0].Vel;
      nc.m_Count_I = Cx;
      nc.m_Count_J = Cy;
      nc.m_Count_R = R;
      nc.Nlinea = MyCpu.VarCpu[0].BufferMov[0].Nlinea;
      nc.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]] = Ex;
      nc.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]] = Ey;
      MyCpu.VarCpu[0].BufferMov[0] = nc;
      Last_Xc = Ex;
      Last_Yc = Ey;
    }
    /// <summary>
    /// Fills ArcoIns with a corner arc around (Cx, Cy) ending at (Ex, Ey). R is not stored:
    /// m_Count_R is set to MaxValue, so the arc is read as centre-programmed.
    /// </summary>
    void ArcToLhk(double Cx, double Cy, double R, double Ex, double Ey, int Gcode)
    {
      ArcoIns.AxisCounter = (double[])MyCpu.VarCpu[0].BufferMov[0].AxisCounter.Clone();
      ArcoIns.m_CodeG = Gcode;
      ArcoIns.Vel = MyCpu.VarCpu[0].BufferMov[0].Vel;
      ArcoIns.m_Count_I = Cx;
      ArcoIns.m_Count_J = Cy;
      ArcoIns.m_Count_R = double.MaxValue;
      ArcoIns.Nlinea = MyCpu.OffsetG30G33 + MyCpu.VarCpu[0].BufferMov[0].Nlinea; // Forzatura per evitare eventi per ora. 
      ArcoIns.AxisCounter[MyCpu.VarCpu[0].PianoLav[0]] = Ex;
      ArcoIns.AxisCounter[MyCpu.VarCpu[0].PianoLav[1]] = Ey;
      ArcoIns.Use = true;
      Last_Xc = Ex;
      Last_Yc = Ey;
    }
    /// <summary>
    /// Rounds a corner. Block 0 ends at the offset point square to its end direction (line) or at
    /// its end angle on the offset circle (arc), and then an arc around the corner with radius
    /// |Rut| reaches the offset start of the next element. Example: corner (10,0), previous
    /// direction 0, next 90 degrees and Rut 1 end block 0 at (10,-1), and the arc ends at (11,0)
    /// with code 3.
    /// </summary>
    void InsArco()
    {
      double Rut = MyCpu.GetRut;
      double ex, ey;
      if (LastElemento == 1)
        Lineto(Punto_X1 + Rut * Math.Sin(AlfaF_Precedente), Punto_Y1 - Rut * Math.Cos(AlfaF_Precedente));
      else
      {
        ex = Ci1 + Cr1 * Math.Cos(AlfaF_Precedente0);
        ey = Cj1 + Cr1 * Math.Sin(AlfaF_Precedente0);
        ArcTo(Ci1, Cj1, Cr1, ex, ey);
      }
      // In mode 1 no arc is added on the closing move or before the second block.
      if (AbilitaImpegno == 1)
      {
        if (UltimoTratto || !SecondoTratto) 
        return;
      }
      if (MyCpu.VarCpu[0].BufferMov[1].m_CodeG > 1)
      {
        ex = Ci2 + Cr2 * Math.Cos(AlfaI_Attuale0);
        ey = Cj2 + Cr2 * Math.Sin(AlfaI_Attuale0);
      }
      else
      {
        ex = Punto_X1 + Rut * Math.Sin(AlfaF_Attuale);
        ey = Punto_Y1 - Rut * Math.Cos(AlfaF_Attuale);
      }
      if (Rut < 0.0)
        ArcToLhk(Punto_X1, Punto_Y1, Rut, ex, ey, 2);
      else
        ArcToLhk(Punto_X1, Punto_Y1, Rut, ex, ey, 3);
    }
    /// <summary>
    /// Finds a corner that involves an arc, as the intersection of two offset circles or of the
    /// offset line with an offset circle, and writes it through SetPoint. A missing intersection on
    /// a block that is not code 0 falls back to InsArco.
    /// </summary>
    int ArcoArco(double Beta)
    {
      double teta, a = 0, b, a12, anew, adue, t1, sarg;
      int gCode = MyCpu.VarCpu[0].BufferMov[0].m_CodeG;
      double Rut = MyCpu.GetRut;
      // On the first or the last element, a turn of exactly 90 degrees may shrink the offset to
      // ±0.0001, depending on CompensaUt.TipoG or on the closing move; both flags are settled
      // afterwards.
      if (!PrimoTratto || UltimoTratto)
      {
        double AfCalc = AlfaF_Precedente - AlfaI_Attuale; // Forzatura 23/1/2007 k_girosenzachiodi.
        if (AfCalc > 0.0 && AfCalc > R180) AfCalc -= R180;
        if (AfCalc < 0.0 && AfCalc < -Math.PI) AfCalc += R180;
        if (Math.Abs(R90 - Math.Abs(AfCalc)) < 0.000001)
        {
          if (!PrimoTratto)
          {
            if (AfCalc < 0.0 && MyCpu.VarCpu[0].CompensaUt.TipoG == 1 || (AfCalc > 0.0 && MyCpu.VarCpu[0].CompensaUt.TipoG == 2))
            {
              if (MyCpu.GetRut > 0) Rut = 0.0001; else Rut = -0.0001;
            }
          }
          if (UltimoTratto)
          {
            if (MyCpu.GetRut > 0) Rut = 0.0001; else Rut = -0.0001;
          }
        }
        PrimoTratto = true;
        UltimoTratto = false;
      }
      ArcoIns.Use = false;
      // Two circles: t1 is the centre distance and teta the cosine of the angle at centre 1 (law
      // of cosines). Example: centres (0,0) and (6,0) with radius 5 each give t1 6 and teta
      // (36+25-25)/60 = 0.6, so the angles are ±0.9273 and the points (3, ±4). Coincident centres,
      // or a reversal within 0.001 of 180 degrees, keep the previous end angle.
      if (LastElemento == 2 && MyCpu.VarCpu[0].BufferMov[1].m_CodeG > 1)
      {
        b = AlfaF_Precedente0;
        a12 = Cj2 - Cj1;
        anew = Ci2 - Ci1;
        if ((Math.Abs(anew) < 0.00001 && Math.Abs(a12) < 0.00001) || Math.Abs(Math.Abs(Beta) - R180) < 0.001)
        {
          return SetPoint(AlfaF_Precedente0);
        }
        adue = Math.Atan2(a12, anew);
        if (Math.Abs(a12) < Math.Abs(anew)) t1 = anew / Math.Cos(adue); else t1 = a12 / Math.Sin(adue);
        teta = (t1 * t1 + Cr1 * Cr1 - Cr2 * Cr2) / (2 * t1 * Cr1);
      }
      else
      {

        // Line and circle: coming from a line, the next arc's circle is moved into the slot 1
        // values so that SetPoint uses it. t1 is the distance from the centre to the offset line
        // along the line's left normal (direction adue), so teta is the cosine of the angle from
        // that normal to the intersection.
        if (LastElemento == 1)
        {
          b = AlfaI_Attuale0;
          sarg = -AlfaF_Precedente;
          Ci1 = Ci2;
          Cj1 = Cj2;
          Cr1 = Cr2;
        }
        else
        {
          b = AlfaF_Precedente0;
          sarg = -AlfaF_Attuale;
        }
        t1 = (Punto_Y1 - Cj1) * Math.Cos(sarg) + (Punto_X1 - Ci1) * Math.Sin(sarg) - Rut;
        teta = t1 / Cr1;
        adue = R90 - sarg;
        
      }
      // A teta beyond ±1 means there is no intersection; past a 1e-8 tolerance, on a block that is
      // not code 0, a corner arc is inserted, and otherwise the single tangent point is used.
      if (teta > 1.0)
      {
        if (teta > 1.00000001 && gCode > 0)
        {
          InsArco();
          return 0;
        }
        else
          a = adue;
      }
      else
      {
        if (teta < -1.0)
        {
          if (teta < -1.00000001 && gCode > 0)
          {
            InsArco();
            return 0;
          }
          else
            a = adue - Math.PI;
        }
        else
        {
          // The two candidates lie at adue ± acos(teta); the one closer in angle to b, the
          // previous end angle, is kept.
          a = Math.Acos(teta);
          anew = adue + a;
          adue = adue - a;
          teta = diff(anew, b);
          t1 = diff(adue, b);
          if (teta < t1) a = anew; else a = adue;
        }
      }
      return SetPoint(a);
    }
    /// <summary>
    /// Places the point at angle a on circle 1 and ends block 0 there: as an arc when the previous
    /// element was an arc (result 0), or as a line checked by TestDirezione.
    /// </summary>
    int SetPoint(double a)
    {
      double tmpCenx = Ci1 + Cr1 * Math.Cos(a);
      double tmpCeny = Cj1 + Cr1 * Math.Sin(a);
      if (LastElemento == 2)
      {
        ArcTo(Ci1, Cj1, Cr1, tmpCenx, tmpCeny);
      }
      else
      {
        int d = TestDirezione(tmpCenx, tmpCeny);
        Lineto(tmpCenx, tmpCeny);
        return d;
      }
      return 0;
    }
    /// <summary>
    /// Angular distance folded into 0..180 degrees; for example, a = 3 and b = -3 give 6, which
    /// folds to 0.283.
    /// </summary>
    double diff(double a, double b)
    {
      double temp;
      temp = Math.Abs(a - b);
      if (temp > R180)
        temp = Math.Abs(temp - R360);
      return temp;
    }
  }
}
