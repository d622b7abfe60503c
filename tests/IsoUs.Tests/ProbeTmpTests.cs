using Xunit;
using System.Reflection;
namespace IsoUs.Tests {
[Collection("Cnc")]
public class ProbeTmpTests {
 CncFixture Cn; public ProbeTmpTests(CncFixture f){Cn=f;}
 [Fact] public void Probe() {
   var sb = new System.Text.StringBuilder();
   Assert.Null(Cn.Compile("G90\nG0 X10 Y20 Z5\nEND_PROGRAM\n"));
   Cn.Cnc.LoadCode();
   Cn.Cnc.ProgramRun.ExucuteProg(0);
   var cpu = Cn.Cnc.MyMaster.GetLink.MyCpu;
   for (int k=0;k<5;k++){
   System.Threading.Thread.Sleep(300);
   sb.Append("PC="+cpu.VarCpu[0].ProgramCounter+" End="+cpu.VarCpu[0].EndProgram+" inrun="+cpu.ProgInRun+" lhk="+cpu.VarCpu[0].LhK.Count+" buf="+cpu.VarCpu[0].BufferMov.Count+" pxmove="+cpu.PxMove+" run="+Cn.Cnc.StatusCn.IsStatusRun+" err="+cpu.RunTimeError+"\n");
   }
   Cn.Cnc.ProgramRun.StopProg();
   System.Threading.Thread.Sleep(500);
   sb.Append("after stop run="+Cn.Cnc.StatusCn.IsStatusRun);
   System.IO.File.WriteAllText("/tmp/probe/p.txt", sb.ToString());
 }
}}
