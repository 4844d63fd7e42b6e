/*
 * Writes delimited rows to a file named from a folder, a name and a run id, and a subclass
 * supplies the header through GenHead and each row's fields through Row. Start picks a new run id
 * and so a new file. Update writes a row once Interval seconds have passed and flushes once
 * FlushInterval seconds have passed. Stop flushes and closes, and the writer opens lazily and
 * reopens whenever the computed path changes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace TelviTia.min.Data
{
    public class CsvLogger : ConnectableBindableBase
    {
        public CultureInfo Locale
        {
            get
            {
                return _Locale;
            }
            set
            {
                SetProperty(ref _Locale, value);
                // UseCommaAsDecimalSeparator is derived from Locale, so it is announced on every
                // assignment, even one that left Locale unchanged.
                OnPropertyChanged(nameof(UseCommaAsDecimalSeparator));
            }
        }

        public bool UseCommaAsDecimalSeparator
        {
            get
            {
                // A reference comparison with the invariant instance: every other culture counts
                // as using a comma.
                if (Locale == InvariantCulture) return false;
                return true;
            }
            set
            {
                if (value && Locale == InvariantCulture)
                    Locale = new CultureInfo("de-De");
                else if (!value && Locale != InvariantCulture)
                    Locale = InvariantCulture;
            }
        }
        CultureInfo _Locale = CultureInfo.InvariantCulture;
        CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        public string CurrentFilePath
        {
            // For Name "run", an empty folder and id "42" this gives run_42.csv, a path relative
            // to the working directory.
            get { return Path.Combine(FolderPath, $"{Name}_{uuid ?? ""}.csv"); }
        }



        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                SetProperty(ref _Enabled, value);
            }
        }
        bool _Enabled = true;

        public string FolderPath
        {
            get
            {
                return _FolderPath;
            }
            set
            {
                SetProperty(ref _FolderPath, value);
            }
        }
        string _FolderPath = "";

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetProperty(ref _Name, value);
            }
        }
        string _Name = "new_file";
        
        public double Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                SetProperty(ref _Interval, value);
            }
        }
        /// <summary>
        /// Seconds between rows; 0 writes a row on every Update call.
        /// </summary>
        double _Interval;
        DateTime lastRowTime = DateTime.Now;


        public double FlushInterval
        {
            get
            {
                return _FlushInterval;
            }
            set
            {
                SetProperty(ref _FlushInterval, value);
            }
        }
        /// <summary>
        /// Seconds between flushes; 0 leaves flushing to Stop and to explicit Flush calls.
        /// </summary>
        double _FlushInterval;


        public int MaxSize
        {
            get
            {
                return _MaxSize;
            }
            set
            {
                SetProperty(ref _MaxSize, value);
            }
        }
        int _MaxSize = 1024;


        protected string uuid
        {
            get
            {
                return _uuid;
            }
            set
            {
                SetProperty(ref _uuid, value);
            }
        }
        string _uuid;

        protected string delimiter { get; private set; }
        protected string textQualifier { get; private set; }
        protected string newline { get; private set; }

        DateTime lastFlushTime = DateTime.Now;

        StreamWriter _OutStreamWriter;
        string currentStreamWriterPath;

        private StreamWriter OutStreamWriter
        {
            get
            {
                var filePath = this.CurrentFilePath;
                // A changed path, for example after Start or a rename, closes the old writer
                // through the setter before a new one is opened.
                if (_OutStreamWriter != null && currentStreamWriterPath != filePath) OutStreamWriter = null;
                if (_OutStreamWriter == null)
                {


                    try
                    {
                        if (!string.IsNullOrEmpty(FolderPath)) Directory.CreateDirectory(FolderPath);

                        // A header is written only to a file that is missing or empty, so
                        // appending to an existing log does not repeat it.
                        bool newFile = !File.Exists(filePath) || new FileInfo(filePath).Length == 0;
                        // OpenOrCreate starts at position 0, which is why an existing file is
                        // moved to its end below. FileShare.Read lets other programs read the file
                        // while it is being written.
                        OutStreamWriter = new StreamWriter(new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
                        currentStreamWriterPath = filePath;
                        if (newFile)
                        {
                            string head = GenHead();
                            if (head != null)
                            {
                                _OutStreamWriter.Write(head);
                            }
                        }
                        else
                        {
                            _OutStreamWriter.BaseStream.Seek(0, SeekOrigin.End); // <-- force to write to end of file
                        }



                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                }
                return _OutStreamWriter;
            }
            set
            {
                // Closing flushes the writer's buffer; a failure while closing is swallowed so
                // that the replacement still takes place.
                if (_OutStreamWriter != null)
                {
                    try
                    {
                        _OutStreamWriter.Close();
                    }
                    catch (Exception)
                    {

                    }

                }
                _OutStreamWriter = value;
            }
        }

        public CsvLogger(string delimiter = ";", string textQualifier = "", string newline = "\n")
        {
            this.delimiter = delimiter;
            this.textQualifier = textQualifier;
            this.newline = newline;

            // GenUuid is virtual and is called here, before a derived constructor body runs, so an
            // override must not depend on fields that constructor sets.
            uuid = this.GenUuid();

            // Changes to FolderPath, Name or uuid re-raise CurrentFilePath; the literal must match
            // the name that CallerMemberName supplies from the uuid setter.
            Connect(nameof(CurrentFilePath), nameof(FolderPath), nameof(Name), "uuid");

        }

        protected virtual string GenUuid()
        {
            return DateTime.Now.Ticks.ToString();
        }

        protected virtual string GenHead()
        {
            throw new NotImplementedException();
        }

        public virtual string[] Row()
        {
            throw new NotImplementedException();
        }

        public void Start()
        {
            if (!Enabled) return;
            // When disabled, the id, and with it the file name, is kept.
            uuid = GenUuid();
        }

        public void Stop()
        {
            Flush();
            // Assigning null closes the current file; the next write reopens the current path.
            OutStreamWriter = null;
        }

        protected StringBuilder Format(string[] row, StringBuilder b = null)
        {
            var stb = b ?? new StringBuilder();

            // The flag turns true after the first field, so the delimiter goes only between
            // fields. {"a","b"} with ";", qualifier "" and "\n" gives a;b followed by a newline,
            // and an empty row gives only the newline.
            bool afterFirst = false;
            foreach (var field in row)
            {
                if (afterFirst)
                {
                    stb.Append(delimiter);
                }
                else afterFirst = true;
                stb.Append($"{textQualifier}{field}{textQualifier}");
            }

            stb.Append(newline);

            return stb;
        }
        public void Update()
        {
            if (!Enabled) return;

            if (Interval == 0)
            {
                OutStreamWriter.Write(Format(Row()));
            }
            else
            {
                DateTime now = DateTime.Now;

                // The timer starts at construction and must be strictly exceeded: with Interval 1,
                // calls at 0.5 s and 1.2 s write once, at 1.2 s.
                if ((now - lastRowTime).TotalSeconds > Interval)
                {
                    lastRowTime = now;
                    OutStreamWriter.Write(Format(Row()));
                }
            }

            if (FlushInterval != 0)
            {
                DateTime flushNow = DateTime.Now;

                if ((flushNow - lastFlushTime).TotalSeconds > FlushInterval)
                {
                    lastFlushTime = flushNow;
                    Flush();
                }
            }
        }

        public void Flush()
        {
            if (!Enabled) return;
            // The getter opens the file when none is open instead of returning null, so flushing a
            // logger that has written nothing still creates its file.
            if (OutStreamWriter != null)
            {
                OutStreamWriter.Flush();
            }
        }


    }
}
