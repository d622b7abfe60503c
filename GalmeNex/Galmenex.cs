/*
 * IsoG0G1 and IsoG2G3 hold one recorded move each: a copied axis vector for its end point, its
 * program line number, a two-index plane that selects which axes of that vector are the plane X
 * and Y, its velocity, and its start X and Y in that plane. IsoG2G3 also keeps a direction code, a
 * center and a radius. Retrace builds and reads these records. SaveVarCs stores a list of doubles
 * as raw binary in a folder under the configured ISO path, and creates that folder when it is
 * constructed.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace GalmeNex {    
  /// <summary>
  /// Immutable record of a G0 or G1 move; the arrays are kept by reference, so Retrace passes a
  /// fresh copy of AxisReal and a fresh plane array for each entry.
  /// </summary>
  public class IsoG0G1 {
    /// <summary>
    /// Indexed by axis; Punti[Piano[0]] and Punti[Piano[1]] give the plane X and Y of the end
    /// point.
    /// </summary>
    int[] m_Punti;
    /// <summary>
    /// Retrace treats Nlinea -1 as an offset-start entry and skips it when stepping between lines.
    /// </summary>
    int m_Nlinea;
    int m_StartX;
    int m_StartY;
    int[] m_Piano;
    int m_Vel;
    /// <summary>
    /// Retrace passes 0 from EseguiG0 and 1 from EseguiG1.
    /// </summary>
    int m_CodeG;
    //
    public IsoG0G1(int[] Ptn, int Ln, int[] Piano,int Vel,int Sx,int Sy,int CodeG) {
      m_Punti = Ptn;
      m_Nlinea = Ln;
      m_StartX = Sx;
      m_StartY = Sy;
      m_Piano = Piano;
      m_Vel = Vel;
      m_CodeG = CodeG;      
    }
    //
    public int CodeG {
      get {
        return m_CodeG;
      }
    }
    //top view
    public int[] Piano {
      get {
        return m_Piano;
      }
    }
    //velocita'
    public int Vel {
      get {
        return m_Vel;
      }
    }
    public int[] Punti {
      get {
        return m_Punti;
      }
    }
    public int Nlinea {
      get {
        return m_Nlinea;
      }
    }
    //
    public int StartX {
      get {
        return m_StartX;
      }
    }
    public int StartY {
      get {
        return m_StartY;
      }  
    }
  }
  /// <summary>
  /// Arc record; the center fields hold values already divided by ResQuote, so Retrace multiplies
  /// them back into counter units before issuing an arc.
  /// </summary>
  public class IsoG2G3 {
    int[] m_Punti;
    int m_CodeG;
    int m_Nlinea;
    double m_I;
    double m_J;
    double m_Radius;
    int m_StartX;
    int m_StartY;
    int m_Vel;
    int[] m_Piano;
    public IsoG2G3(int[] Ptn, int senso,double i,double j,double radius,int Ln,int Sx,int Sy,int Vel,int[] Piano) {
      m_Punti = Ptn;
      // Retrace treats this value as 2 or 3 and swaps it when traversing the arc backwards.
      m_CodeG = senso;
      m_I=i;
      m_J=j;
      m_Radius = radius;
      m_Nlinea = Ln;
      m_StartX = Sx;
      m_StartY = Sy;
      m_Vel = Vel;
      m_Piano = Piano;
    }
    //top view
    public int[] Piano {
      get {
        return m_Piano;
      }
    }
    //velocita'
    public int Vel {
      get {
        return m_Vel;
      }
    }
    public int[] Punti {
      get {
        return m_Punti;
      }
    }
    public int CodeG {
      get {
        return m_CodeG;
      }
    }
    public double CentroX {
      get {
        return m_I;
      }
    }
    public double CentroY {
      get {
        return m_J;
      }
    }
    public double Radius {
      get {
        return m_Radius;
      }
    }
    public int Nlinea {
      get {
        return m_Nlinea;
      }
    }
    public int StartX {
      get {
        return m_StartX;
      }
    }
    public int StartY {
      get {
        return m_StartY;
      }  
    }
  }
  /// <summary>
  /// Holds a list of doubles that is written to and read from a binary file under PatVarPerm.
  /// </summary>
  public class SaveVarCs {
    Master MyMaster;
    public System.Collections.Generic.IList<double> VarSave = new System.Collections.Generic.List<double>();
    //
    public SaveVarCs(Master My) {
      MyMaster = My;
      // Creates the folder here, so LoadVar and SaveVar can assume it exists.
      CkDir();
    }
    //
    void CkDir() {
      if (Directory.Exists(PatVarPerm)) return;
      Directory.CreateDirectory(PatVarPerm);
    }
    //
    public string PatVarPerm {
      get {
        // Rebuilt from the config on every read, so it follows any change to the ISO path.
        return MyMaster.GetLoadConfig.GetPathIsoNs + @"\IsoNsvar";
      }
    }
    //
    public bool LoadVar(string NomeFile) {
      string Px_File = PatVarPerm + @"\" + NomeFile;            
      if (!File.Exists(Px_File)) return false;
      // The list is replaced only after the file is found, so a missing file returns false and
      // leaves the previous values untouched.
      VarSave=new System.Collections.Generic.List<double>();      
      Stream MyFileStream = File.OpenRead(Px_File);
      BinaryReader BinReader = new BinaryReader(MyFileStream);                  
      while (true) {
      try{
      // There is no count header; ReadDouble throws at end of stream, and the catch ends the loop
      // and returns true with every value read so far. A 24-byte file yields 3 values.
      VarSave.Add(BinReader.ReadDouble());
      }catch{
        BinReader.Close();
        MyFileStream.Close();
        return true;
      }
      }
    }
    //
    public void SaveVar(string NomeFile) {
      string Px_File = PatVarPerm + @"\" + NomeFile;
      // File.Create overwrites any existing file; each value takes 8 bytes in list order, which
      // matches the order LoadVar reads them back.
      Stream MyFileStream=File.Create(Px_File);            
      BinaryWriter BinWriter=new BinaryWriter(MyFileStream);      
      for(int i=0;i<VarSave.Count;++i)BinWriter.Write(VarSave[i]);      
      BinWriter.Close();
      MyFileStream.Close();      
    }
  }
}
