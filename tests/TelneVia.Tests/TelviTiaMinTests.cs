/*
 * Covers the small library pieces the dashboards build on. These are change notification with
 * dependent properties, the CSV logger, the series buffers behind the graphs, the JSON helpers and
 * the scheduler's delayed mutex. Source and TestLogger are minimal subclasses that give the base
 * classes a property to observe and rows to write. Parallel test runs are turned off for the whole
 * assembly, so tests that share static device managers, settings and fixed ports run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using TelviTia.min;
using TelviTia.min.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneVia.Tests
{
    /// <summary>
    /// Value raises notifications through SetProperty, and the Connect call in the constructor
    /// makes each change of Value also announce Twice.
    /// </summary>
    public class Source : ConnectableBindableBase
    {
        double _Value;
        public double Value { get { return _Value; } set { SetProperty(ref _Value, value); } }
        public double Twice => 2 * Value;
        public Source() { Connect(nameof(Twice), nameof(Value)); }
    }

    /// <summary>
    /// The header is a;b and each row is x followed by Value formatted in the logger's Locale, so
    /// switching the decimal separator shows in the output.
    /// </summary>
    public class TestLogger : CsvLogger
    {
        public double Value = 1.5;
        public TestLogger(string folder) { FolderPath = folder; Name = "test"; Enabled = true; }
        protected override string GenHead() => Format(new[] { "a", "b" }).ToString();
        public override string[] Row() => new[] { "x", Value.ToString(Locale) };
    }

    public class TelviTiaMinTests
    {
        /// <summary>
        /// Creates an empty, uniquely named folder under the temp path, so files from separate
        /// tests do not mix.
        /// </summary>
        public static string TempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "telnevia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void CsvLoggerWritesHeaderOnceAndRowsInItsLocale()
        {
            string folder = TempFolder();
            var logger = new TestLogger(folder);
            logger.Update();
            logger.UseCommaAsDecimalSeparator = true;
            logger.Update();
            logger.Stop();
            logger.UseCommaAsDecimalSeparator = true;
            logger.Update();
            logger.Stop();
            // The header appears once although the logger was stopped and restarted; the first row
            // uses a dot, later rows a comma, and rows end with a bare newline.
            Assert.Equal("a;b\nx;1.5\nx;1,5\nx;1,5\n", File.ReadAllText(logger.CurrentFilePath));

            // A disabled logger adds nothing, so the file keeps its four lines.
            logger.Enabled = false;
            logger.Update();
            logger.Stop();
            Assert.Equal(4, File.ReadAllLines(logger.CurrentFilePath).Length);
        }

        [Fact]
        public void SeriesBufferRecordsAutomaticallyWithLogValuesAndExtremes()
        {
            var source = new Source();
            // Capacity 3 with automatic recording: each change of Value is recorded, but only
            // after Start, so the change to 5 is missed.
            var buffer = new SeriesBuffer<double>("v", source, nameof(Source.Value), 3);
            source.Value = 5;
            Assert.Equal(-1, buffer.End);
            buffer.Start();
            source.Value = 10;
            source.Value = 100;
            Assert.Equal(1, buffer.End);
            Assert.Equal(new[] { 10.0, 100.0 }, new[] { buffer.Data[0], buffer.Data[1] });
            // Each sample carries its time as an OLE automation date, equal to now to three
            // decimals.
            Assert.Equal(DateTime.Now.ToOADate(), buffer.Time[1], 3);
            Assert.Equal(10, buffer.MinValue);
            // Logarithmic changes how stored samples read back: 10 and 100 become 1 and 2, and
            // MaxValue follows.
            buffer.Logarithmic = true;
            Assert.Equal(new[] { 1.0, 2.0 }, new[] { buffer.Data[0], buffer.Data[1] });
            Assert.Equal(2, buffer.MaxValue);
            // A manual Update on this auto-recording buffer returns false.
            Assert.False(buffer.Update());

            source.Value = 1000;
            source.Value = 10000;
            Assert.Equal(2, buffer.End);
            // Once full, the oldest sample 10 is dropped and End stays at 2, so Data reads 100,
            // 1000 and 10000 in log form.
            Assert.Equal(new[] { 2.0, 3.0, 4.0 }, buffer.Data);

            // Stop clears the samples and resets the minimum to positive infinity; later changes
            // are not recorded.
            buffer.Stop();
            source.Value = 1;
            Assert.Equal(-1, buffer.End);
            Assert.Equal(double.PositiveInfinity, buffer.MinValue);
        }

        [Fact]
        public void SeriesBufferManualUpdateScalesByFactor()
        {
            var source = new Source { Value = 2500 };
            // With autoupdate off, changes are recorded only on Update, and factor 0.001 scales
            // 3000 to 3.
            var buffer = new SeriesBuffer<double>("v", source, nameof(Source.Value), 2, autoupdate: false, factor: 0.001);
            buffer.Start();
            source.Value = 3000;
            Assert.Equal(-1, buffer.End);
            Assert.True(buffer.Update());
            Assert.Equal(3, buffer.Data[0]);
            // A disabled buffer ignores Update and returns false.
            buffer.IsEnabled = false;
            Assert.False(buffer.Update());
            Assert.False(new SeriesBuffer<int>("i", source, nameof(Source.Value), 2, logarithmic: true).IsFull);
        }

        [Fact]
        public void DependentPropertiesAreRaised()
        {
            var source = new Source();
            var names = new List<string>();
            source.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            source.Value = 1;
            Assert.Equal(new[] { "Value", "Twice" }, names);

            var other = new Source();
            var otherNames = new List<string>();
            // Connecting to another object's property: other announces its own Twice when source's
            // Value changes, without repeating Value.
            other.Connect(nameof(Source.Twice), source, nameof(Source.Value));
            other.PropertyChanged += (s, e) => otherNames.Add(e.PropertyName);
            source.Value = 2;
            Assert.Equal(new[] { "Twice" }, otherNames);
        }

        [Fact]
        public void JsonSerializesWithAndWithoutNulls()
        {
            var buffer = new SeriesBuffer<double>("v", new Source(), "Value", 1);
            Assert.Contains("\"Format\":null", Json.serialize(buffer));
            // Passing true drops null members such as Format, while plain serialize writes them as
            // null.
            string omitted = Json.serialize(buffer, true);
            Assert.DoesNotContain("Format", omitted);
            Assert.Contains("\"Name\":\"v\"", omitted);
            Assert.Equal(new[] { 1, 2 }, Json.deserialize<int[]>(Json.serialize(new[] { 1, 2 })));
        }

        [Fact]
        public void DelayedMutexWaitsAfterEnd()
        {
            // Begin fails until 0.1 s have passed since creation or the last End, and also while
            // already held: immediately false, true after 150 ms, false again while held, false
            // right after End, true 150 ms later.
            var mutex = new TimeScheduler.DelayedMutex(0.1);
            Assert.False(mutex.Begin());
            Thread.Sleep(150);
            Assert.True(mutex.Begin());
            Assert.False(mutex.Begin());
            mutex.End();
            Assert.False(mutex.Begin());
            Thread.Sleep(150);
            Assert.True(mutex.Begin());
        }
    }
}
