/*
 * Adds nothing of its own; all behaviour comes from AnimatedWindow.
 */
using UnityEngine;

namespace UI.DialogWindows
{
	public sealed class WinstreakDialog : AnimatedWindow
	{
	}
}
