/*
 * Adds extension checks on a Thickness: whether all four sides are zero, and whether all four
 * sides are equal.
 */
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms
{
    public static class FormsExtensions
    {
        public static bool IsEmpty(this Thickness thickness)
        {
            if (thickness.Left == 0 &&
                thickness.Top == 0 &&
                thickness.Right == 0 &&
                thickness.Bottom == 0)
            {
                return true;
            }

            return false;
        }

        public static bool AreAllTheSame(this Thickness thickness)
        {
            // The three comparisons chain all four sides, so (5,5,5,5) gives true and (5,5,5,4)
            // gives false; the doubles are compared exactly.
            return thickness.Top == thickness.Bottom &&
                    thickness.Left == thickness.Right &&
                    thickness.Left == thickness.Top;
        }
    }
}
