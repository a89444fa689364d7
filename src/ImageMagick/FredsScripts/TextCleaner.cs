/*
 * Option sets for a text-cleaning step: page layout, rotation direction, and contrast enhancement
 * mode.
 */
namespace ImageMagick.FredsScripts
{
  public enum TextCleanerLayout
  {
    Portrait,
    Landscape
  }

  public enum TextCleanerRotation
  {
    None,
    Clockwise,
    Counterclockwise
  }

  public enum TextCleanerEnhance
  {
    None,
    Normalize,
    Stretch
  }
}
