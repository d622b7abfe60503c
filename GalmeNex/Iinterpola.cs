/*
 * Declares mostly byte-returning calls that take an int array Data; Px_MoveTo, Px_LineTo and
 * Px_ArcTo also take Vel and Nlinea.
 */
namespace GalmeNex
{
    public interface Iinterpola
    {
        byte Px_MoveTo(
        int Vel,
        byte Ferma,
        int[] Data, int Nlinea);
        byte Px_LineTo(
        int Vel,
        int[] Data, int Nlinea);
        byte Px_ArcTo(
        int Vel,
        byte Senso,
        int[] Data,
        int CentroX, int CentroY, int Nlinea);
        byte Px_Preset(int[] Data);
        byte Px_Acq(int[] Data);
        void SetInitBuffer();
    }
}
