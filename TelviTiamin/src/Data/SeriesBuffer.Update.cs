/*
 * The sampling part of SeriesBuffer: takes the watched property's value from the target, scaled by
 * Factor, and stores it with its log10 and its time (an OLE automation date) at the next index.
 * A full buffer drops its oldest sample, so the arrays that the graphs hold keep the latest window.
 */
using System;

namespace TelviTia.min.Data
{
    public partial class SeriesBuffer<T>
    {
        private bool InternalUpdate()
        {
            lock (bufferLock)
            {
                object raw = target.GetType().GetProperty(property)?.GetValue(target);
                if (raw == null) return false;

                double value = Convert.ToDouble(raw) * Factor;
                double log = Math.Log10(value);

                if (End + 1 >= _dataRaw.Length)
                {
                    Array.Copy(_dataRaw, 1, _dataRaw, 0, _dataRaw.Length - 1);
                    Array.Copy(_dataLog, 1, _dataLog, 0, _dataLog.Length - 1);
                    Array.Copy(Time, 1, Time, 0, Time.Length - 1);
                    End = _dataRaw.Length - 2;
                }
                End++;

                _dataRaw[End] = (T)Convert.ChangeType(value, typeof(T));
                _dataLog[End] = log;
                Time[End] = DateTime.Now.ToOADate();

                if (value < minValueRaw) { minValueRaw = value; if (!Logarithmic) OnPropertyChanged(nameof(MinValue)); }
                if (value > maxValueRaw) { maxValueRaw = value; if (!Logarithmic) OnPropertyChanged(nameof(MaxValue)); }
                if (log < minValueLog) { minValueLog = log; if (Logarithmic) OnPropertyChanged(nameof(MinValue)); }
                if (log > maxValueLog) { maxValueLog = log; if (Logarithmic) OnPropertyChanged(nameof(MaxValue)); }
                return true;
            }
        }
    }
}
