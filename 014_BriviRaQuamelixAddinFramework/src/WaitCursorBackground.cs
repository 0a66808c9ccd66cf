namespace BriviRa.Quamelix.AddinFramework
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the working-in-background cursor (the pointer stays usable) until disposed, then
	/// restores the previous one.
	/// </summary>
	public class WaitCursorBackground : IDisposable
	{
		private readonly Cursor _previous;
		private bool _disposed;

		public WaitCursorBackground()
		{
			_previous = Cursor.Current;
			Cursor.Current = Cursors.AppStarting;
		}

		public void Dispose()
		{
			if (_disposed) return;
			_disposed = true;
			Cursor.Current = _previous ?? Cursors.Default;
		}
	}
}
