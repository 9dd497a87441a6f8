/*
 * Describes a button's names, description and tooltip, and supplies its large and standard images
 * chosen for the active theme.
 */
using System.Drawing;
using RadeonProRender.Enums;

namespace RadeonProRender.Interfaces
{
    internal interface IButtonDescription
    {
        string Description { get; }
        string InternalName { get; }
        string Name { get; }
        string ToolTip { get; }
        Image GetLargeImage(ActiveTheme theme);
        Image GetStandardImage(ActiveTheme theme);
    }
}
