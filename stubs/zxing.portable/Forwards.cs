// Stand-in for the zxing.portable assembly that the XAML names: it only forwards ZXing.Common's
// types to the served ZXing.Net.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(ZXing.Common.EncodingOptions))]
