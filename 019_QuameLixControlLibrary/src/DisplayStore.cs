using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// Ping samples of the rows of an ingest table, kept per row up to maxSamples (oldest dropped
    /// first), with the timeouts counted apart. UpdateStatus writes each measured row's cells in the
    /// table's "text$color" form: [1] the last ping, [2] the average ping (the one the best location is
    /// chosen by), [3] the share of attempts that timed out; rows not yet measured keep their text, and a
    /// timed-out reading shows as "--".
    /// </summary>
    public class DisplayStore
    {
        private const string TimedOut = "--$red";
        private readonly object _sync = new object();
        private readonly List<int>[] _samples;
        private readonly int[] _timeouts;
        private readonly int[] _last;
        private readonly int _maxSamples;
        private readonly int _pingTimeout;

        public DisplayStore(int rows, int maxSamples, int pingTimeout)
        {
            rows = Math.Max(0, rows);
            _maxSamples = Math.Max(1, maxSamples);
            _pingTimeout = pingTimeout;
            _samples = new List<int>[rows];
            _timeouts = new int[rows];
            _last = new int[rows];
            for (int i = 0; i < rows; i++)
            {
                _samples[i] = new List<int>();
                _last[i] = -1;
            }
        }

        public int Rows
        {
            get { return _samples.Length; }
        }

        public void AddSample(int row, int milliseconds)
        {
            if (!IsRow(row)) return;
            lock (_sync)
            {
                var list = _samples[row];
                list.Add(milliseconds);
                if (list.Count > _maxSamples)
                    list.RemoveAt(0);
                _last[row] = milliseconds;
            }
        }

        public void AddTimeout(int row)
        {
            if (!IsRow(row)) return;
            lock (_sync)
            {
                _timeouts[row]++;
                _last[row] = -1;
            }
        }

        /// <summary>
        /// The kept samples of the row, oldest first; empty for an unknown row.
        /// </summary>
        public int[] GetSamples(int row)
        {
            if (!IsRow(row)) return new int[0];
            lock (_sync)
            {
                return _samples[row].ToArray();
            }
        }

        public int GetTimeouts(int row)
        {
            if (!IsRow(row)) return 0;
            lock (_sync)
            {
                return _timeouts[row];
            }
        }

        /// <summary>
        /// Rounded average of the row's samples, or -1 when it has none.
        /// </summary>
        public int GetAverage(int row)
        {
            var samples = GetSamples(row);
            return samples.Length == 0 ? -1 : (int)Math.Round(samples.Average(), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Writes the status cells of every row that has been measured (a sample or a timeout).
        /// </summary>
        public void UpdateStatus(ref string[][] table)
        {
            if (table == null) return;
            lock (_sync)
            {
                for (int row = 0; row < table.Length && row < _samples.Length; row++)
                {
                    var cells = table[row];
                    if (cells == null || cells.Length < 4) continue;
                    var list = _samples[row];
                    int timeouts = _timeouts[row];
                    if (list.Count == 0 && timeouts == 0) continue;

                    int last = _last[row];
                    cells[1] = last < 0 ? TimedOut : FormatPing(last);
                    if (list.Count > 0)
                    {
                        int avg = (int)Math.Round(list.Average(), MidpointRounding.AwayFromZero);
                        cells[2] = FormatPing(avg);
                    }
                    else
                    {
                        // Kept as a "--" cell, which the best-location search skips.
                        cells[2] = TimedOut;
                    }
                    int attempts = list.Count + timeouts;
                    int loss = (int)Math.Round(100.0 * timeouts / attempts, MidpointRounding.AwayFromZero);
                    cells[3] = string.Format(CultureInfo.InvariantCulture, "{0}%${1}", loss, loss == 0 ? "green" : loss < 20 ? "orange" : "red");
                }
            }
        }

        /// <summary>
        /// One line for the bandwidth test log: average, minimum, maximum, samples and timeouts.
        /// </summary>
        public string ResultsToLogString(int row)
        {
            var samples = GetSamples(row);
            int timeouts = GetTimeouts(row);
            if (samples.Length == 0)
                return string.Format(CultureInfo.InvariantCulture, "no reply ({0} timeouts, limit {1} ms)", timeouts, _pingTimeout);
            return string.Format(CultureInfo.InvariantCulture, "avg {0} ms\tmin {1} ms\tmax {2} ms\t{3} samples\t{4} timeouts",
                GetAverage(row), samples.Min(), samples.Max(), samples.Length, timeouts);
        }

        private string FormatPing(int ms)
        {
            string color = ms < 100 ? "green" : ms < 200 ? "orange" : "red";
            return string.Format(CultureInfo.InvariantCulture, "{0}ms${1}", ms, color);
        }

        private bool IsRow(int row)
        {
            return row >= 0 && row < _samples.Length;
        }
    }
}
