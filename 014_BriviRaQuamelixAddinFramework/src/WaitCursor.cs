namespace BriviRa.Quamelix.AddinFramework
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the wait cursor until disposed, then restores the previous one.
	/// </summary>
	public class WaitCursor : IDisposable
	{
		private readonly Cursor _previous;
		private bool _disposed;

		public WaitCursor()
		{
			_previous = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			Application.UseWaitCursor = true;
		}

		public void Dispose()
		{
			if (_disposed) return;
			_disposed = true;
			Application.UseWaitCursor = false;
			Cursor.Current = _previous ?? Cursors.Default;
		}
	}
}
