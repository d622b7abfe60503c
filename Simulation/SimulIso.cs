/*
 * Creates the simulation with its Piano, passing itself as owner.
 */
namespace Simulation
{
  public class SimulIso
  {
    public Piano MyPiano;

    public SimulIso()
    {
      MyPiano = new Piano(this); 
    }

    
  }
 

}
