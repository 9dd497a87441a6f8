namespace RadeonProRender.Enums
{
  /// <summary>
  /// Inventor's colour theme, which picks the button icons.
  /// </summary>
  internal enum ActiveTheme
  {
    Dark,
    Light
  }
}
