// Replaces part of the matching library that the sample imports, which can't be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using dataladder.XtraGridHelper;

namespace dataladder.Data
{
    public enum OperationModes
    {
        Production
    }

    /// <summary>
    /// A table kept in a tab-separated file named after it: every change rewrites the file, so the
    /// file holds what the table holds.
    /// </summary>
    public class OnDriveTable : IContainer2CoordsMapper, IDisposable
    {
        public enum PrioritiesForMemory
        {
            Normal
        }

        private readonly string fileName;
        private readonly FileStream stream;
        private readonly List<string> fields = new List<string>();
        private readonly Dictionary<(int, int), object> cells = new Dictionary<(int, int), object>();

        public OnDriveTable(string path, string name, FileAccess access, FileShare share, bool flag1, bool flag2,
            OperationModes mode, bool flag3, PrioritiesForMemory priority, int number)
        {
            Name = name;
            fileName = Path.Combine(path, name + ".tsv");
            stream = new FileStream(fileName, FileMode.Create, access, share);
        }

        public string Name { get; }

        public bool ToDeleteFilesAfterClosing { get; set; }

        public int ColumnCount => fields.Count;

        public int RecordCount { get; private set; }

        public void AddField(string name, Type type, bool flag)
        {
            fields.Add(name);
            Save();
        }

        /// <summary>
        /// Stores value at row and column; a row past the end adds rows up to it.
        /// </summary>
        public void SetData(object value, int row, int column)
        {
            cells[(row, column)] = value;
            RecordCount = Math.Max(RecordCount, row + 1);
            Save();
        }

        public string GetColumnName(int column) => fields[column];

        public object GetData(int row, int column) => cells.GetValueOrDefault((row, column));

        public void Dispose()
        {
            stream.Dispose();
            if (ToDeleteFilesAfterClosing)
            {
                File.Delete(fileName);
            }
        }

        private void Save()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(string.Join("\t", fields));
            for (int row = 0; row < RecordCount; row++)
            {
                text.AppendLine(string.Join("\t", fields.Select((field, column) => GetData(row, column))));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
