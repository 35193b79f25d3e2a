/*
 * Declares an Entry subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Lordalor.Infrastructure.Xaml.Controls
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
