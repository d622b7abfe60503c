/*
 * ImportFile returns a bool and hands file text back through out.
 */
namespace GalmeNex
{
    public interface Iimport
    {
      bool ImportFile(string PathFile,out string TextFile);
    }
}
