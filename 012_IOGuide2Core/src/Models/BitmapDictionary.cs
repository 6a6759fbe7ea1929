/*
 * Dictionary of BitmapImage objects keyed by string, with no added behavior.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace IOGuide2.Core.Models
{
  public class BitmapDictionary : Dictionary<string, BitmapImage>
  {
  }
}
