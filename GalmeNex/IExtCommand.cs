/*
 * Declares three bool-returning operations; Cmd and Sh also receive text.
 */
namespace GalmeNex
{
    public interface IExtCommand
    {
        bool Cmd(double V1, double V2, string Text);
        bool Sh(int Shnum, int NumText, string Text);
        bool Synk();
    }
}
