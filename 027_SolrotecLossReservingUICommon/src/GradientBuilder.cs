using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Common
{
    public class GradientBuilder
    {
        /// <summary>
        /// Yields exactly steps colours from start to end inclusive. Integer division rounds each
        /// channel towards zero; e.g. 0 to 255 in 3 steps gives 0, 127, 255. steps of 1 yields
        /// start alone.
        /// </summary>
        public static IEnumerable<Color> Build(Color start, Color end, int steps)
        {
            if (steps-- == 1) { yield return start; yield break; }

            for (int i = 0; i <= steps; i++)
            {
                int r = ((end.R - start.R) * i) / steps + start.R;
                int g = ((end.G - start.G) * i) / steps + start.G;
                int b = ((end.B - start.B) * i) / steps + start.B;

                byte rb = (byte)r;
                byte gb = (byte)g;
                byte bb = (byte)b;

                yield return Color.FromRgb(rb, gb, bb);
            }
        }

        public static IEnumerable<Color> Build(Color start, Color middle, Color end, int steps)
        {
            // Example with steps 5: the first half yields 3 colours and the second 3, with its
            // duplicate middle skipped, for 5 in all.
            int ictr = steps / 2;
            int steps1 = steps - ictr;
            int steps2 = steps - steps1 + 1;
            return Build(start, middle, steps1).Concat(Build(middle, end, steps2).Skip(1));
        }
        
    }
}
