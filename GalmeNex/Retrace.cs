/*
 * Records each G0, G1, G2 and G3 move as the program runs, with its start and end positions in its
 * working plane, then lets the operator retrace those moves one segment at a time, forward or
 * backward, or jump to a line. JogUp and JogDown set ReqQuote and block until a GestRetrace call
 * copies the current axis values into TempQuote. For that reason they must not run on the thread
 * that calls GestRetrace. They then queue a single line or arc in Px_Lineto or Px_ArcTo. When the
 * axes are idle, GestRetrace issues the queued move to the interpolator and marks its line on the
 * UI. While a jog flag is set, it chains the next segment once the axes reach the current one.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace GalmeNex {
  public class Retrace {
    /// <summary>
    /// Pending linear move; Use set true means the next GestRetrace call issues it through
    /// MoveLine.
    /// </summary>
    struct Lt {
      public bool Use;
      public int Vel;
      public int X;
      public int Y;
      public int[] PianoLav;
    }
    //
    struct At {
      public bool Use;
      public int Vel;
      public int X;
      public int Y;
      public int Cx;
      public int Cy;
      public byte CodeG;
      public int[] PianoLav;
    }
    //
    SynchronizationContext mContext;
    //
    Master MyMaster;
    //
    Vcpu MyCpu;
    /// <summary>
    /// Handshake flag: the jog methods set it, and GestRetrace clears it after filling TempQuote.
    /// </summary>
    bool ReqQuote=false;
    //
    int IntStartX = 0;
    /// <summary>
    /// End point in the plane of the last recorded move, used as the start of the next one; both
    /// are zero after InitRetrace, so the first entry starts at 0,0.
    /// </summary>
    int IntStartY = 0;
    //lista che terra' tutti i punti
    public System.Collections.Generic.IList<object> MyList = new System.Collections.Generic.List<object>();   //la lista con i punti g0 e g1
    // 
    int LineInUse=0;
    //
    bool Px_Stop=false;
    /// <summary>
    /// While set, GestRetrace keeps chaining segments in this direction until a step fails.
    /// </summary>
    bool JogDownUse = false;
    bool JogUpUse = false;
    //
    int[] TempQuote;
    Lt Px_Lineto = new Lt();  
    At Px_ArcTo = new At();
    //
    public Retrace(Master Ms, Vcpu Cp) {
      MyMaster = Ms;
      MyCpu = Cp;
      // MoveLine and MoveArc use this context to run MarkLine; it is captured from the thread that
      // constructs Retrace.
      mContext = SynchronizationContext.Current;              
    }
    //reinizializza
    public void InitRetrace() {
      MyList.Clear();
      JogDownUse = false;
      JogUpUse = false;
      IntStartX = 0;
      IntStartY = 0;
      Px_Lineto.Use = false;
      LineInUse = 0;
    }
    //
    public int GetLineRetrace {
      // Returns LineInUse, but if the axes already sit on that line's end point it first advances
      // to the next line. It returns -1 when the line isn't in the list or has no successor.
      get {
        int[] Qt=MyMaster.GetQuote;
        int[] PianoLav;
        int X; int Y;
        if(!GetEndPosAxis(LineInUse,out X,out Y,out PianoLav))return -1;
        if (X == Qt[PianoLav[0]] && Y == Qt[PianoLav[1]]) {
          int ret;
          bool PrendiStart;
          ret = IncrLine(LineInUse, out PrendiStart);
          if (ret == -1)return -1;
          LineInUse = ret;
        }        
        return LineInUse;
      }
    }
    //supporto  punta al primo punto
    public void SetFirstLine() {
      // Skips leading offset-start entries (result -2); if every entry is one, LineInUse is left
      // unchanged.
      if (MyList.Count == 0) return;
      int p = 0;
      int l=GetLineAtPunt(p);
      while (l == -2 && ++p < MyList.Count) l = GetLineAtPunt(p);
      if (l < 0)return;
      LineInUse = l;
    }
    //
    int GetLineAtPunt(int Punt) {
      // Returns the entry's line number, -2 for an offset-start entry (Nlinea -1), or -1 for any
      // other object type.
      object obj = MyList[Punt];
      Type d = obj.GetType();
      if (d == typeof(IsoG0G1)) {
        IsoG0G1 IsoObjectG1 = obj as IsoG0G1;
        if (IsoObjectG1.Nlinea == -1)return -2;//punto con offsetStart
        return IsoObjectG1.Nlinea;
      }
      else if (d == typeof(IsoG2G3)) {
        IsoG2G3 IsoObjectG23 = obj as IsoG2G3;
        if (IsoObjectG23.Nlinea == -1) return -2;//punto con offsetStart        
        return IsoObjectG23.Nlinea;
      }
      else return -1;
    }
    //punta all'ulitmo punto della seluta 
    public void SetEndLine() {
      if (MyList.Count == 0) return;
      // Unlike SetFirstLine, this does not skip offset-start entries; if the last entry is one,
      // LineInUse stays as it was.
      int l = GetLineAtPunt(MyList.Count-1);
      if (l<0)return;
      LineInUse = l;    
    }
    //da nline restuisce from
    int GetObjectAtNline(int Nlinea) {
      // Returns the first matching index, so duplicate line numbers always resolve to the earliest
      // entry.
      for (int i = 0; i < MyList.Count; ++i) {
        object obj = MyList[i];
        Type d = obj.GetType();        
        if (d == typeof(IsoG0G1)) {
          IsoG0G1 IsoObjectG1 = obj as IsoG0G1;          
          if (IsoObjectG1.Nlinea == Nlinea)return i;
        }
        if (d == typeof(IsoG2G3)) {
          IsoG2G3 IsoObjectG23 = obj as IsoG2G3;          
          if (IsoObjectG23.Nlinea == Nlinea)return i;
        }       
      }
      return -1;
    }
    //da nline restituisce il successivo
    int IncrLine(int Line, out bool PrendiStart) {
      int l = GetObjectAtNline(Line);
      PrendiStart = false;
      do {
        l = l + 1;
        if (l >= MyList.Count) return -1;
        int res=GetLineAtPunt(l);
        if (res == -2) {
          PrendiStart = true;
          continue;
        }
        return res;
      } while (true);      
    }
    //da nline restituisce il precedente
    int DecLine(int Line,out bool PrendiEnd) {
      // Mirror of IncrLine scanning backwards; PrendiEnd reports that an offset-start entry was
      // skipped.
      int l = GetObjectAtNline(Line);
      PrendiEnd = false;
      do {
        l = l - 1;
        if (l <0)return -1;
        int res = GetLineAtPunt(l);
        if (res == -2) {
          PrendiEnd = true;
          continue;
        }
        return res;
      } while (true);
    }
    
    public bool JogUp() {
      return JogUp1(false);
    }
    //
    public bool JogDown() {
      return JogDown1(false);
    }
    //
    bool JogUp1(bool GetQ) {
      // Refuses to queue a new segment while one is still waiting to be issued.
      if (Px_Lineto.Use || Px_ArcTo.Use) return false;
      int PosX; int PosY;
      int[] PianoLav;
      // The default target is the end of the current line, which continues it if the axes stopped
      // partway along.
      if (!GetEndPosAxis(LineInUse, out PosX, out PosY, out PianoLav)) return false;
      //
      ReqQuote = true;  //chiede la quota al main
      //attende che il main abbia messo la quota in TempQuota
      int[] Qt;
      // GestRetrace calls this with GetQ true and reads positions directly, because waiting would
      // hang: only GestRetrace clears ReqQuote. The flag stays set, so the next GestRetrace call
      // only refreshes TempQuote.
      if (!GetQ) {
        while (ReqQuote)Thread.Sleep(10);
        // Works on a private copy of the values GestRetrace handed over.
        Qt = (int[])this.TempQuote.Clone();
      }
      else Qt = MyMaster.GetQuoteNoSynk;
      //siamo sul punto end
      if (PosX == Qt[PianoLav[0]] && PosY == Qt[PianoLav[1]]) {
        int m = GetLineAtPunt(MyList.Count - 1);
        // Stops at the last entry of the list.
        if (m == LineInUse) return false;
        bool PrendiStart;
        m=IncrLine(LineInUse, out PrendiStart);
        if (m == -1)return false;
        LineInUse = m;
        if (PrendiStart == false) {
          if (!GetEndPosAxis(LineInUse, out PosX, out PosY, out PianoLav)) return false;
        }
        else {
          if (!GetStartPosAxis(LineInUse, out PosX, out PosY, out PianoLav)) return false;
        }   
      }      
      // The type of the target line's entry decides whether a line or an arc is queued.
      int n=GetObjectAtNline(LineInUse);
      if (n == -1)return false;
      object obj =MyList[n];
      Type d = obj.GetType();
      if (d == typeof(IsoG0G1)) {
        IsoG0G1 IsoObjectG1 = obj as IsoG0G1;       
        Px_Lineto.Vel = IsoObjectG1.Vel;
        Px_Lineto.X = PosX;
        Px_Lineto.Y = PosY;
        Px_Lineto.PianoLav = PianoLav;
        Px_Lineto.Use = true;
      }
      if (d == typeof(IsoG2G3)) {
        IsoG2G3 IsoObjectG23 = obj as IsoG2G3;
        Px_ArcTo.Vel = IsoObjectG23.Vel;
        Px_ArcTo.CodeG = (byte)IsoObjectG23.CodeG;
        // Converts the center back to counter units; a center of 12.5 with a ResQuote of 1000
        // gives 12500.
        Px_ArcTo.Cx = Convert.ToInt32(IsoObjectG23.CentroX * MyCpu.ResQuote);
        Px_ArcTo.Cy = Convert.ToInt32(IsoObjectG23.CentroY * MyCpu.ResQuote);
        Px_ArcTo.X = PosX;
        Px_ArcTo.Y = PosY;
        Px_ArcTo.PianoLav = IsoObjectG23.Piano;
        Px_ArcTo.Use = true;
      }
      JogUpUse = true;
      return true;
    }
    //
    public void StopJog() {
      JogDownUse = false;
      JogUpUse = false;
      Px_Stop = true;
    }
    //
    bool JogDown1(bool GetQ) {   
      if (Px_Lineto.Use || Px_ArcTo.Use) return false;
      int PosX; int PosY;
      int[] PianoLav;
      // The default target is the start of the current line, so the segment is traced back from
      // end to start.
      if (!GetStartPosAxis(LineInUse, out PosX, out PosY, out PianoLav)) return false;
      //
      ReqQuote = true;  //chiede la quota al main
      //attende che il main abbia messo la quota in TempQuota
      int[] Qt;
      if (!GetQ) {
        while (ReqQuote)Thread.Sleep(10);
        Qt = (int[])this.TempQuote.Clone();
      }
      else Qt = MyMaster.GetQuoteNoSynk;

      //siamo sul punto start
      if (PosX == Qt[PianoLav[0]] && PosY == Qt[PianoLav[1]]) {
        int m = GetLineAtPunt(0);
        if (m == LineInUse) return false;
        bool PrendiEnd;
        m = DecLine(LineInUse, out PrendiEnd);
        if (m == -1) return false;
        LineInUse = m;       
        if (PrendiEnd == false) {         
          if (!GetStartPosAxis(LineInUse, out PosX, out PosY, out PianoLav)) return false;
        }
        else {
          if (!GetEndPosAxis(LineInUse, out PosX, out PosY, out PianoLav)) return false;
        }
      }      
      int n = GetObjectAtNline(LineInUse);
      if (n == -1)return false;
      object obj = MyList[n];
      Type d = obj.GetType();
      if (d == typeof(IsoG0G1)) {
        IsoG0G1 IsoObjectG1 = obj as IsoG0G1;
        Px_Lineto.Vel = IsoObjectG1.Vel;
        Px_Lineto.X = PosX;
        Px_Lineto.Y = PosY;
        Px_Lineto.PianoLav = PianoLav;
        Px_Lineto.Use = true;
      }
      if (d == typeof(IsoG2G3)) {
        IsoG2G3 IsoObjectG23 = obj as IsoG2G3;
        Px_ArcTo.Vel = IsoObjectG23.Vel;
        Px_ArcTo.CodeG = (byte)IsoObjectG23.CodeG;        
        // Traversed backwards, the arc turns the other way, so 2 becomes 3; any other value
        // becomes 2.
        if (Px_ArcTo.CodeG == 2) Px_ArcTo.CodeG = 3;
        else Px_ArcTo.CodeG = 2;
        Px_ArcTo.Cx = Convert.ToInt32(IsoObjectG23.CentroX * MyCpu.ResQuote);
        Px_ArcTo.Cy = Convert.ToInt32(IsoObjectG23.CentroY * MyCpu.ResQuote);
        Px_ArcTo.X = PosX;
        Px_ArcTo.Y = PosY;
        Px_ArcTo.PianoLav = IsoObjectG23.Piano;
        Px_ArcTo.Use = true;
      }
      JogDownUse = true;
      return true;
    }
    //
    public bool GetPosAxisAtLine(out int PosX, out int Posy, int Nline) {
      // Returns the line's start position in its plane; the plane itself is discarded.
      int[] PianoLav;
      //versione START
      if (GetStartPosAxis(Nline, out PosX, out Posy, out PianoLav)) return true;
      else return false;
    }
    //   
    public void GoLine(int Nline) {
      try {
        // The feed is read from the config, clamped to the Vcpu limits, then scaled. For example,
        // 6000 becomes 6, and with a ResFeed of 1000 and a TauMicro of 2 that gives 6 × 1000 × 2 /
        // 60 = 200.
        int Velo = MyMaster.GetLoadConfig.GetValueParByName("VEL_GO_LINE_RETRACE");
        if (Velo < MyCpu.m_MinFeed) Velo = MyCpu.m_MinFeed;
        if (Velo > MyCpu.m_MaxFeed) Velo = MyCpu.m_MaxFeed;
        double dx = Velo;
        dx /= 1000.0;
        dx *= (double)MyCpu.ResFeed;
        dx = (dx * MyCpu.TauMicro) / 60.0;
        Velo = (int)dx;
        //startposaxis e posizionato sul punto       
        if (GetStartPosAxis(Nline, out Px_Lineto.X, out Px_Lineto.Y, out Px_Lineto.PianoLav)) {
          Px_Lineto.Vel = Velo;
          Px_Lineto.Use = true;
          LineInUse = Nline;
        }
      }
      catch (Exception ex) {
        MessageBox.Show("Si e' verificato il seguente errore\n" + ex.Message, "ERRORE !!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    //
    public void GestRetrace() {      
      // A pending position request is served alone; the stop, chaining and issuing steps wait for
      // the next call.
      if (ReqQuote) {
        TempQuote = MyMaster.GetQuoteNoSynk;
        ReqQuote = false;
      }
      else { 
        // A stop request is forwarded even while the axes are moving.
        if (Px_Stop) {
          Px_Stop = false;
          MyCpu.MyInterpola.Px_Stop1();
        }
        // Nothing new is issued or chained while a move is in progress.
        if (MyCpu.PxMove)return;
        int PosXUp; int PosYUp;
        int[] PianoLav;
        //
        if (JogUpUse && !Px_ArcTo.Use && !Px_Lineto.Use) {
          int[] m = MyMaster.GetQuoteNoSynk;
          if (!GetEndPosAxis(LineInUse, out PosXUp, out PosYUp, out PianoLav)) return;
          if (PosXUp == m[PianoLav[0]] && PosYUp == m[PianoLav[1]]) {
            if (!JogUp1(true)) JogUpUse = false;
          }
        }
        //
        int PosXDn; int PosYDn;
        if (JogDownUse && !Px_ArcTo.Use && !Px_Lineto.Use) {          
          if (!GetStartPosAxis(LineInUse, out PosXDn, out PosYDn, out PianoLav)) return;
          int[] n = MyMaster.GetQuoteNoSynk;
          if (PosXDn == n[PianoLav[0]] && PosYDn == n[PianoLav[1]]) {
            if (!JogDown1(true))JogDownUse = false;
          }
        }
        //per Jog gerstisce Lineto          
        if (Px_Lineto.Use) MoveLine();
        if (Px_ArcTo.Use) MoveArc();              
      }
    }
    //
    void MoveArc() {
      int VisLine;
      if (LineInUse >= MyCpu.OffsetG30G33) VisLine = LineInUse - MyCpu.OffsetG30G33;
      else VisLine = LineInUse;
      // Send runs MarkLine synchronously on the captured context before the move starts.
      mContext.Send(delegate(object o) {
        MyMaster.MyInterface.MarkLine(VisLine + 1);
      }, null);  
      // Use is cleared before the move is issued, so a later GestRetrace call never sends the same
      // arc twice.
      Px_ArcTo.Use = false;
      // Starts from the current axis values, so only the two plane axes are overwritten and every
      // other axis keeps its position.
      int[] Count = MyMaster.GetQuoteNoSynk;
      //applicativo
      Count[Px_ArcTo.PianoLav[0]] = Px_ArcTo.X;
      Count[Px_ArcTo.PianoLav[1]] = Px_ArcTo.Y;        
      // CnInRun is called before every interpolator command in this class.
      MyCpu.MyCommand.CnInRun();
      MyCpu.MyInterpola.GetFunc.Px_ArcTo(Px_ArcTo.Vel, Px_ArcTo.CodeG, Count, Px_ArcTo.Cx, Px_ArcTo.Cy,1);
    }
    //
    void MoveLine() {      
      int VisLine;
      if (LineInUse >= MyCpu.OffsetG30G33) VisLine = LineInUse - MyCpu.OffsetG30G33;
      else VisLine = LineInUse;
      try {
        mContext.Send(delegate(object o) {
          MyMaster.MyInterface.MarkLine(VisLine + 1);
        }, null);
        Px_Lineto.Use = false;
        int[] Count = MyMaster.GetQuoteNoSynk;
        //applicativo
        Count[Px_Lineto.PianoLav[0]] = Px_Lineto.X;
        Count[Px_Lineto.PianoLav[1]] = Px_Lineto.Y;        
        MyCpu.MyCommand.CnInRun();
        MyCpu.MyInterpola.GetFunc.Px_MoveTo(Px_Lineto.Vel,1,Count,1);
      }
      catch (Exception Ec) {      
        MessageBox.Show("Si e' verificato il seguente errore\n" + Ec.Message, "ERRORE !!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    // se sei su un punto con offsetstart prende start
    bool GetEndPosAxis(int Nlinea, out int X, out int Y, out int[] Piano) {
      X = 0;
      Y = 0;
      Piano = null;
      for (int i = 0; i < MyList.Count; ++i) {
        object obj = MyList[i];
        Type d = obj.GetType();
        if (d == typeof(IsoG0G1)) {
          IsoG0G1 IsoObject = obj as IsoG0G1;
          if (IsoObject.Nlinea == Nlinea) {
            X = IsoObject.Punti[IsoObject.Piano[0]];
            Y = IsoObject.Punti[IsoObject.Piano[1]];
            Piano = IsoObject.Piano;
            return true;
          }
        }
        if (d == typeof(IsoG2G3)) {
          IsoG2G3 IsoObject = obj as IsoG2G3;
          if (IsoObject.Nlinea == Nlinea) {
            X = IsoObject.Punti[IsoObject.Piano[0]];
            Y = IsoObject.Punti[IsoObject.Piano[1]];
            Piano = IsoObject.Piano;
            return true;
          }
        }
      }
      return false;
    }
    //se sei su un punto con offsetstart prende start
    bool GetStartPosAxis(int Nlinea, out int X, out int Y, out int[] Piano) {
      X = 0;
      Y = 0;
      Piano = null;
      for (int i = 0; i < MyList.Count; ++i) {
        object obj = MyList[i];
        Type d = obj.GetType();
        if (d == typeof(IsoG0G1)) {
          IsoG0G1 IsoObject = obj as IsoG0G1;
          if (IsoObject.Nlinea == Nlinea) {
            X = IsoObject.StartX;
            Y = IsoObject.StartY;
            Piano = IsoObject.Piano;
            return true;
          }          
        }
        if (d == typeof(IsoG2G3)) {
          IsoG2G3 IsoObject = obj as IsoG2G3;
          if (IsoObject.Nlinea == Nlinea) {
            X = IsoObject.StartX;
            Y = IsoObject.StartY;
            Piano = IsoObject.Piano;
            return true;
          }  
        }
      }
      return false;
    }
    //collega al main
    public bool EseguiG0(Axisc Count) {
      int[] Piano = new int[2];
      //copia valore struscio          
      MyCpu.VarCpu[0].PianoLav.CopyTo(Piano, 0);
      MyCpu.ConvAssi(Count);
      int[] VetPtn = new int[MyCpu.AxisReal.Length];
      // AxisReal is copied after ConvAssi(Count), so the entry keeps this move's end even as
      // AxisReal changes.
      MyCpu.AxisReal.CopyTo(VetPtn, 0);
      MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
      MyList.Add(new IsoG0G1(VetPtn, Count.Nlinea, Piano, Count.Vel, IntStartX, IntStartY,0));     
      //                        
      IntStartX = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[0]];
      IntStartY = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[1]];     
      return true;
    }
    //collega al main
    public bool EseguiG1(Axisc Count) {
      int[] Piano = new int[2];
      //copia valore struscio          
      MyCpu.VarCpu[0].PianoLav.CopyTo(Piano, 0);
      MyCpu.ConvAssi(Count);
      int[] VetPtn = new int[MyCpu.AxisReal.Length];
      MyCpu.AxisReal.CopyTo(VetPtn, 0);
      MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
      MyList.Add(new IsoG0G1(VetPtn, Count.Nlinea, Piano, Count.Vel, IntStartX, IntStartY,1));
      //      
      IntStartX = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[0]];
      IntStartY = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[1]];
      return true;
    } 
    //collega al main
    public bool EseguiG2G3(Axisc Count, int CodeG) {
      int CentroX=0;    //coordinata assolute
      int CentroY=0;
      //recupera ceontro
      if (!MyCpu.ConvCentro(Count, out CentroX, out CentroY, CodeG)) {
        //non puo' calcolare QCenter esce per Errore
        MyCpu.RunTimeError = Vcpu.ERROR_ARCO;          
        return false;
      }
      //
      MyCpu.VarCpu[MyCpu.ActualCpu].AttMov = false;
      double CentroI;
      double CentroJ;
      CentroI = CentroX;
      // The center is stored divided by ResQuote; with a ResQuote of 1000, a center of 12500 is
      // stored as 12.5, and the jog methods multiply it back.
      CentroI = CentroI / MyCpu.ResQuote;
      CentroJ = CentroY;
      CentroJ = CentroJ / MyCpu.ResQuote;
      double Radius;      
      // double.MaxValue marks that no radius was given; the radius is then obtained from GetRadius
      // using the center, the plane values of LastCounter and the current plane values of AxisReal
      // divided by ResQuote.
      if (Count.m_Count_R == double.MaxValue) {
        double dA = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]];
        double dB = MyCpu.AxisReal[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]];
        dA /= MyCpu.ResQuote;
        dB /= MyCpu.ResQuote;
        MyCpu.GetRadius(CentroI, CentroJ, MyCpu.VarCpu[MyCpu.ActualCpu].LastCounter.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[0]], MyCpu.VarCpu[MyCpu.ActualCpu].LastCounter.AxisCounter[MyCpu.VarCpu[MyCpu.ActualCpu].PianoLav[1]], dA, dB, out Radius);
      }
      else Radius = Count.m_Count_R;
      int[] Piano = new int[2];
      //copia valore struscio          
      MyCpu.VarCpu[0].PianoLav.CopyTo(Piano, 0);
      int[] VetPtn = new int[MyCpu.AxisReal.Length];
      MyCpu.AxisReal.CopyTo(VetPtn, 0);      
      MyList.Add(new IsoG2G3(VetPtn, CodeG, CentroI, CentroJ, Radius, Count.Nlinea, IntStartX, IntStartY, Count.Vel, Piano));
      IntStartX = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[0]];
      IntStartY = MyCpu.AxisReal[MyCpu.VarCpu[0].PianoLav[1]];      
      return true;
    }
  }  
}
