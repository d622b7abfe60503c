/*
 * Turns drawing requests from the simulation into calls on handler delegates that the caller
 * assigns to the public fields. Most public methods pass their arguments unchanged to one
 * delegate. SetDiaUt instead scales its value before passing it on. The constructor only records
 * the owning SimulIso, so every handler a caller will use must be assigned first.
 */
using System;

namespace Simulation
{
  public class Piano
  {
    /// <summary>
    /// Owning simulation, set once by the constructor.
    /// </summary>
    private SimulIso MySimulation;

    public delegate void DClearListAll();
    public delegate void DSettaPianoLav(int[] NewPlane);
    public delegate void DBeginScene();
    public delegate void DEndScene();
    public delegate void DAddScarto(int Line);
    public delegate void DDrawCompensa();
    public delegate void DMoveTo(int[] Points, int Line, int Vel);
    public delegate void DLineTo(int[] Points, int Line, int Vel, int TypeMove);
    public delegate void DLineTo_1(int[] Points, int Line, int Vel);
    public delegate void DCentraInCanvas();
    public delegate void DSelectH(int[] Points, int Line);
    public delegate void DArcTo(int[] Points, int Sense, double I, double J,
                                double Radius, int Line, int Vel);
    public delegate void DSetAsseZ(int Axis);
    public delegate void SetToolDiameter(double _Val);


    /// <summary>
    /// Invoking any of these fields while it is still null throws NullReferenceException, so assign
    /// each one before calling its wrapper method.
    /// </summary>
    public DClearListAll MyClearListAll; //Delegate
    public DSettaPianoLav MySetWorkPlane; //Delegate
    public DBeginScene MyBeginScene;
    public DEndScene MyEndScene;
    public DAddScarto MyAddToolOffsetError;
    public DDrawCompensa MyDrawCompensa;
    public DMoveTo MyMoveTo;
    public DLineTo MyLineTo;
    public DLineTo_1 MyLineTo_1;
    public DCentraInCanvas MyShowList;
    public DSelectH MySelectH;
    public DArcTo MyArcTo;
    public DSetAsseZ MySetAxisZ;
    public SetToolDiameter MyToolDiameter;

    //Costruttore
    public Piano(SimulIso _MySimulation)
    {
      MySimulation = _MySimulation;
    }

    public void ClearListAll ()
    {
      MyClearListAll();
    }
    
    public void SettaPianoLav (int[] NewPlane)
    {
      MySetWorkPlane(NewPlane);
    }

    public void BeginScene()
    {
      MyBeginScene();
    }

    public void EndScene()
    {
      MyEndScene();
    }

    /// <summary>
    /// The line number goes to MyAddToolOffsetError.
    /// </summary>
    public void AddScarto(int Nline)
    {
      MyAddToolOffsetError(Nline);
    }

    public void DrawCompensa()
    {
      MyDrawCompensa();
    }

    public void MoveTo(int[] Points, int Line, int Vel)
    {
      MyMoveTo(Points, Line, Vel);
    }

    public void LineTo(int[] Points, int Line, int Vel, int TypeMove)
    {
      MyLineTo(Points, Line, Vel, TypeMove);
    }

		public void ArcTo(int[] Points, int Sense, double I, 
                          double J, double Radius, int Line, int Vel)
    {
      MyArcTo(Points, Sense, I, J, Radius, Line, Vel);
    }
 	
  /// <summary>
  /// This three-argument overload goes to MyLineTo_1, not MyLineTo, so the two LineTo forms can
  /// reach different handlers.
  /// </summary>
  public void LineTo(int[] Points, int Line, int Vel)
    {
      MyLineTo_1(Points, Line, Vel);
    }


    public int ResQuote {get;  set;}

    /// <summary>
    /// Invokes MyShowList, which holds the DCentraInCanvas handler.
    /// </summary>
    public void CentraInCanvas()
    {
      MyShowList();
    }

    public void SetAsseZ(int Axis)
    {
      MySetAxisZ(Axis);
    }

    /// <summary>
    /// Write-only; the value is narrowed to float and divided by 1000 before reaching
    /// MyToolDiameter, so 6000 arrives as 6.
    /// </summary>
    public double SetDiaUt
    {
      set {
        double Val;
	      Val = (float) value;

        Val = Val / 1000;
        
        MyToolDiameter(Val);
      }
    }

    public void SetRealDimension(double DimPianoX, double DimPianoY, double DimPianoZ)
    {
    }

    public void SetOffsetPiano(double OffX, double OffY, double OffZ)
    {
    }

    public void CreateFilePnt()
    {
    }

    public void SelectH(int[] Points, int Line)
    {
      MySelectH(Points, Line);
    }

    public void G87(int[] Points, int Line)
    {
    }

    public int DrawNlinea
    {
      set {
      }
    }

  }


}
