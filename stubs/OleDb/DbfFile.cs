// Stand-in for the Jet OLE DB provider on dBase files: one .dbf table, read whole and written back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Data.OleDb
{
    internal class DbfFile
    {
        internal class Field
        {
            public string Name;
            public char Type;
            public int Offset, Length, Decimals;

            public Type ClrType
            {
                get
                {
                    switch (Type)
                    {
                        case 'N':
                        case 'F':
                            return Decimals == 0 ? typeof(int) : typeof(double);
                        case 'D':
                            return typeof(DateTime);
                        case 'L':
                            return typeof(bool);
                    }
                    return typeof(string);
                }
            }
        }

        static readonly Encoding TEXT = Encoding.GetEncoding(28591);
        readonly string path;
        readonly byte[] data;
        readonly int headerLength, recordLength;
        public readonly int Count;
        public readonly List<Field> Fields = new List<Field>();

        /// <summary>
        /// dBase III opens version bytes 0x03 and 0x83; dBase IV also opens 0x04 and 0x8B.
        /// </summary>
        public DbfFile(string path, bool dBaseIV)
        {
            this.path = path;
            data = File.ReadAllBytes(path);
            if (!(data[0] == 0x03 || data[0] == 0x83 || dBaseIV && (data[0] == 0x04 || data[0] == 0x8B)))
                throw new InvalidOperationException("Not a dBASE " + (dBaseIV ? "IV" : "III") + " table: " + path);
            Count = BitConverter.ToInt32(data, 4);
            headerLength = BitConverter.ToUInt16(data, 8);
            recordLength = BitConverter.ToUInt16(data, 10);
            for (int at = 32, offset = 1; data[at] != 0x0D; at += 32)
            {
                Fields.Add(new Field { Name = TEXT.GetString(data, at, 11).Split('\0')[0], Type = (char)data[at + 11], Offset = offset, Length = data[at + 16], Decimals = data[at + 17] });
                offset += data[at + 16];
            }
        }

        public Field Named(string name)
        {
            return Fields.First(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Deleted(int record)
        {
            return data[Start(record)] == '*';
        }

        int Start(int record)
        {
            return headerLength + record * recordLength;
        }

        public object Read(int record, Field field)
        {
            var text = TEXT.GetString(data, Start(record) + field.Offset, field.Length);
            if (field.ClrType != typeof(string) && text.Trim().Length == 0) return DBNull.Value;
            switch (field.Type)
            {
                case 'N':
                case 'F':
                    var number = double.Parse(text, CultureInfo.InvariantCulture);
                    return field.Decimals == 0 ? (object)(int)number : number;
                case 'D':
                    return DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                case 'L':
                    return "TtYy".IndexOf(text[0]) >= 0;
            }
            return text.TrimEnd();
        }

        public void Write(int record, Field field, object value)
        {
            string text;
            switch (field.Type)
            {
                case 'N':
                case 'F':
                    text = Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("F" + field.Decimals, CultureInfo.InvariantCulture).PadLeft(field.Length);
                    if (text.Length > field.Length) throw new OverflowException(value + " does not fit " + field.Name);
                    break;
                case 'D':
                    text = Convert.ToDateTime(value, CultureInfo.InvariantCulture).ToString("yyyyMMdd");
                    break;
                case 'L':
                    text = Convert.ToBoolean(value) ? "T" : "F";
                    break;
                default:
                    text = Convert.ToString(value, CultureInfo.InvariantCulture).PadRight(field.Length).Substring(0, field.Length);
                    break;
            }
            TEXT.GetBytes(text, 0, field.Length, data, Start(record) + field.Offset);
        }

        public void Save()
        {
            File.WriteAllBytes(path, data);
        }
    }
}
