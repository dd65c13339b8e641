/*
 * Records the current time when created and, on disposal, computes a TimeSpan from the tick
 * difference; the name is only stored.
 */
using System;

namespace WordExpander.Common
{
    public sealed class StopWatch : IDisposable
    {
        // fields
        private string _name;
        private DateTime _startTime;

        public StopWatch(string name)
        {
            this._name = name;
            _startTime = DateTime.Now;
        }

        public void Dispose()
        {
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - _startTime.Ticks);
        }
    }
}
