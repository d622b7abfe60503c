/*
 * Pairs a WPF color with a visibility flag, copying both constructor arguments into public fields.
 */
using System.Windows.Media;

namespace UsSimulation
{
    public class LayerTcs
    {
        public Color LayerColor;

        public bool Visible;

        public LayerTcs(Color _LayerColor, bool _Visible)
        {
            LayerColor = _LayerColor;
            Visible = _Visible;
        }
    }
}
