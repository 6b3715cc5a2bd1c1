/*
 * Disposable UI panel: the host forwards key, character and pointer input through the On methods,
 * each returning a bool, calls Render to draw, and hears dismissal and button presses via
 * EventHandler.
 */
using System;


namespace EvneNor.Bridge.API
{
	public interface IUI : IDisposable
	{
		bool IsVisible { get; }
		IUIEventHandler EventHandler { get; set; }
		
		void Dismiss ();
		int Render ();
		void SetVisible (bool show);

		bool OnKey (KeyCode code, KeyState state);
		bool OnChar (uint codePoint);
		bool OnPointer (int x, int y, Button button, ButtonState state, PointerSource src);
		bool OnPointerMove (int x, int y);
	}
}
