using System;
using System.Windows.Input;

namespace WordExpander.Common
{
    /// <summary>
    /// Shows the wait cursor from construction until Dispose, so a using block shows it while its
    /// body runs.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor _previousCursor;

        public WaitCursor(bool show)
        {
            _previousCursor = Mouse.OverrideCursor;
            if (show)
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
