/*
 * A Button subclass that adds no members, so it behaves as a plain Button under its own type name.
 */
using System.Windows.Controls;

namespace TelneVia.Common.Controls
{
	public class IconButton : Button
	{
	}
}
