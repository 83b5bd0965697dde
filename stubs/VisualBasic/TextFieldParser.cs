// Stand-in for Microsoft.VisualBasic.FileIO.TextFieldParser (Microsoft.VisualBasic.dll, which Mono here
// lacks and no package serves). Only the members Deconvolution calls: delimited fields, fields
// enclosed in double quotes ("" inside stands for one quote, a quoted field may span lines),
// white space trimmed, blank lines skipped, as the original's defaults are.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.VisualBasic.FileIO
{
    /// <summary>
    /// Reads the fields of a delimited text file line by line.
    /// </summary>
    public class TextFieldParser
    {
        private StreamReader reader;
        private string[] delimiters;
        private string nextLine;
        private long lineNumber;

        /// <summary>
        /// Opens the file, reading it in the encoding given unless it starts with a byte order mark.
        /// </summary>
        /// <exception cref="ArgumentNullException">path is null or empty.</exception>
        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        public TextFieldParser(string path, Encoding defaultEncoding)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found: " + path, path);
            }
            reader = new StreamReader(path, defaultEncoding, true);
            delimiters = new string[0];
        }

        public FieldType TextFieldType { get; set; } = FieldType.Delimited;

        /// <summary>
        /// True when no line with data is left.
        /// </summary>
        public bool EndOfData
        {
            get
            {
                return PeekLine() == null;
            }
        }

        public void SetDelimiters(params string[] delimiters)
        {
            this.delimiters = delimiters ?? new string[0];
        }

        /// <summary>
        /// Reads the next line with data and splits it into its fields; null at the end of the data.
        /// </summary>
        /// <exception cref="MalformedLineException">A quoted field is not closed or is followed by other characters.</exception>
        public string[] ReadFields()
        {
            string line = PeekLine();
            if (line == null)
            {
                return null;
            }
            nextLine = null;
            long firstLineNumber = lineNumber;
            var fields = new List<string>();
            var field = new StringBuilder();
            int i = 0;
            while (true)
            {
                // One field
                field.Length = 0;
                while (i < line.Length && char.IsWhiteSpace(line[i]) && !IsDelimiterAt(line, i))
                {
                    ++i;
                }
                if (i < line.Length && line[i] == '"')
                {
                    ++i;
                    while (true)
                    {
                        if (i >= line.Length)
                        {
                            string continued = reader.ReadLine();
                            if (continued == null)
                            {
                                throw new MalformedLineException("Line " + firstLineNumber + " cannot be parsed: a quoted field is not closed.");
                            }
                            ++lineNumber;
                            field.Append('\n');
                            line = continued;
                            i = 0;
                            continue;
                        }
                        if (line[i] == '"')
                        {
                            if (i + 1 < line.Length && line[i + 1] == '"')
                            {
                                field.Append('"');
                                i += 2;
                                continue;
                            }
                            ++i;
                            break;
                        }
                        field.Append(line[i]);
                        ++i;
                    }
                    while (i < line.Length && char.IsWhiteSpace(line[i]) && !IsDelimiterAt(line, i))
                    {
                        ++i;
                    }
                    if (i < line.Length && !IsDelimiterAt(line, i))
                    {
                        throw new MalformedLineException("Line " + lineNumber + " cannot be parsed: characters follow a quoted field.");
                    }
                    fields.Add(field.ToString());
                }
                else
                {
                    while (i < line.Length && !IsDelimiterAt(line, i))
                    {
                        field.Append(line[i]);
                        ++i;
                    }
                    fields.Add(field.ToString().Trim());
                }

                // Delimiter
                if (i >= line.Length)
                {
                    break;
                }
                i += DelimiterLengthAt(line, i);
                if (i >= line.Length)
                {
                    fields.Add(string.Empty);
                    break;
                }
            }
            return fields.ToArray();
        }

        public void Close()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
        }

        /// <summary>
        /// The next line that is not blank, kept for ReadFields; null at the end of the file.
        /// </summary>
        private string PeekLine()
        {
            while (nextLine == null && reader != null)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    return null;
                }
                ++lineNumber;
                if (line.Trim().Length != 0)
                {
                    nextLine = line;
                }
            }
            return nextLine;
        }

        private bool IsDelimiterAt(string line, int index)
        {
            return DelimiterLengthAt(line, index) > 0;
        }

        private int DelimiterLengthAt(string line, int index)
        {
            foreach (string delimiter in delimiters)
            {
                if (!string.IsNullOrEmpty(delimiter) && string.CompareOrdinal(line, index, delimiter, 0, delimiter.Length) == 0)
                {
                    return delimiter.Length;
                }
            }
            return 0;
        }
    }
}
