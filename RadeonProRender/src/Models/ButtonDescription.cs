/*
 * Holds one button's texts and its four icons, and picks the icon for a theme and a size.
 */
using System.Drawing;
using RadeonProRender.Enums;
using RadeonProRender.Interfaces;

namespace RadeonProRender.Models
{
  /// <summary>
  /// Texts and icons of one button; the icons come in 16x16 (standard) and 32x32 (large) for
  /// each theme.
  /// </summary>
  internal class ButtonDescription : IButtonDescription
  {
    private readonly Image _dark16, _dark32, _light16, _light32;

    public ButtonDescription( string name, string internalName, string description, string toolTip,
      Image dark16, Image dark32, Image light16, Image light32 )
    {
      Name = name;
      InternalName = internalName;
      Description = description;
      ToolTip = toolTip;
      _dark16 = dark16;
      _dark32 = dark32;
      _light16 = light16;
      _light32 = light32;
    }

    public string Description { get; }
    public string InternalName { get; }
    public string Name { get; }
    public string ToolTip { get; }

    /// <summary>
    /// Any theme other than Dark gets the light icons, so adding a theme to ActiveTheme would
    /// quietly fall back to them.
    /// </summary>
    public Image GetLargeImage( ActiveTheme theme ) => theme == ActiveTheme.Dark ? _dark32 : _light32;

    public Image GetStandardImage( ActiveTheme theme ) => theme == ActiveTheme.Dark ? _dark16 : _light16;
  }
}
