/*
 * Turns CSV text into objects in three stages. Parse splits the text into a jagged grid of
 * strings, ToDictionary keys each data row by a header row, and ToObject sets matching public
 * properties by reflection. Row and column bounds may be -1 for the last index, and may be given
 * in reverse to read backwards. Lines are split on \n after \r\n becomes \n, and cells are split
 * on every comma with no quoting, so a field cannot contain a comma.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace IapExtension
{
    /**
     * Simple CSV file parser. Specifically designed for IAP (ShopCharge) data files.
     */
    public static class SimpleCSVFileParser
    {
        /**
         * Parse CSV file text into 2D string array, separated by row then column.
         * For example: (startCol, startRow) = (0, 1), (endCol, endRow) = (1, 2), will return string[2][2] like this:
         * [0][0] = (0, 1) = 2;
         * [0][1] = (1, 1) = 3;
         * [1][0] = (0, 2) = 4;
         * [1][1] = (1, 2) = 5;
         */
        public static string[][] Parse(string text, int startCol = 0, int startRow = 0, int endCol = -1, int endRow = -1)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // -1 stands for the last row or column, so only values below -1 are rejected.
            if (startCol < -1 || startRow < -1)
            {
                throw new ArgumentException("startCol, startRow");
            }
            if (endCol < -1 || endRow < -1)
            {
                throw new ArgumentException("endCol, endRow");
            }
            //Handle empty data
            if (text.Length == 0) {
                return new string[0][];
            }

            //Normalize linebreaks
            string[] data_rows = text.Replace("\r\n", "\n").Split(new string[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);

            //No rows from startRow on, e.g. a header row alone
            if (endRow == -1 && startRow >= data_rows.Length)
            {
                return new string[0][];
            }
            // Empty lines, including one left by a trailing newline, were removed by the split, so
            // row numbers count non-empty lines only.
            startRow = startRow == -1 ? data_rows.Length - 1 : startRow;
            endRow = endRow == -1 ? data_rows.Length - 1 : endRow;
            var startRowIndex = Math.Min(startRow, endRow);
            var endRowIndex = Math.Max(startRow, endRow);
            // The result has one row per index in the range, whichever direction the range is
            // walked. When start and end are equal, rowStep is 0 and the loop breaks after one
            // row.
            string[][] parsedCells = new string[endRowIndex - startRowIndex + 1][];
            var rowStep = Math.Sign(endRow - startRow);
            int rowIndex = startRow;
            int j = 0;
            while (rowIndex >= startRowIndex && rowIndex <= endRowIndex)
            {
                string[] parsedRowCells = data_rows[rowIndex].Split(',');
                // A -1 column bound is resolved against the first row read, because the resolved
                // value is written back to the parameter and reused for later rows.
                startCol = startCol == -1 ? parsedRowCells.Length - 1 : startCol;
                endCol = endCol == -1 ? parsedRowCells.Length - 1 : endCol;
                var startColIndex = Math.Min(startCol, endCol);
                var endColIndex = Math.Max(startCol, endCol);
                var colStep = Math.Sign(endCol - startCol);
                var targetRowLength = endColIndex - startColIndex + 1;
                parsedCells[j] = new string[targetRowLength];
                if (targetRowLength > 0)
                {
                    // Example: for the row a,b,c,d, columns 1 to 3 copy b,c,d, while columns 3 to
                    // 1 copy the same span and reverse it to d,c,b. A row with fewer cells than
                    // the range makes Array.Copy throw.
                    Array.Copy(parsedRowCells, startColIndex, parsedCells[j], 0, targetRowLength);
                    if (colStep < 0)
                    {
                        Array.Reverse(parsedCells[j]);
                    }
                }
                if (rowStep == 0)
                {
                    break;
                }
                rowIndex += rowStep;
                j++;
            }
            return parsedCells;
        }

        /**
         * Parse CSV file text into dictionary array.
         * Specified headerRow will be used as keys for dictionaries.
         * For example: parsedCsv[0]["Col1"]:
         * Col1, Col2, Col3 <-- [headerRow]
         * 1, A, 1.0f
         * 2, B, 2.0f
         * 3, C, 3.0f
         */
        public static Dictionary<string, string>[] ToDictionary(string[][] parsedCSV, int headerRow = 0, int startDataCol = 1, int startDataRow = 1, int endDataCol = -1, int endDataRow = -1)
        {
            if (parsedCSV == null || parsedCSV.Length == 0)
            {
                // Unlike Parse, an empty grid is rejected here rather than returned as empty.
                throw new ArgumentException("parsedCSV");
            }
            if (startDataCol < -1 || startDataRow < -1)
            {
                throw new ArgumentException("startCol, startRow");
            }
            if (endDataCol < -1 || endDataRow < -1)
            {
                throw new ArgumentException("endCol, endRow");
            }

            //Read headers
            string[] headers = parsedCSV[headerRow];

            //No data rows, e.g. a header row alone
            if (endDataRow == -1 && startDataRow >= parsedCSV.Length)
            {
                return new Dictionary<string, string>[0];
            }
            // The same -1 and reverse-range rules as Parse apply. The header row is not excluded,
            // so a data range that covers it yields a row mapping each header to itself.
            startDataRow = startDataRow == -1 ? parsedCSV.Length - 1 : startDataRow;
            endDataRow = endDataRow == -1 ? parsedCSV.Length - 1 : endDataRow;
            var startDataRowIndex = Math.Min(startDataRow, endDataRow);
            var endDataRowIndex = Math.Max(startDataRow, endDataRow);
            var rowStep = Math.Sign(endDataRow - startDataRow);
            var rowLength = endDataRowIndex - startDataRowIndex + 1;
            Dictionary<string, string>[] parsedDictionary = new Dictionary<string, string>[rowLength];
            
            int rowIndex = startDataRow;
            int dicIndex = 0;
            while (rowIndex >= startDataRowIndex && rowIndex <= endDataRowIndex)
            {
                string[] rowContents = parsedCSV[rowIndex];
                startDataCol = startDataCol == -1 ? rowContents.Length - 1 : startDataCol;
                endDataCol = endDataCol == -1 ? rowContents.Length - 1 : endDataCol;
                var startDataColIndex = Math.Min(startDataCol, endDataCol);
                var endDataColIndex = Math.Max(startDataCol, endDataCol);
                var colStep = Math.Sign(endDataCol - startDataCol);
                Dictionary<string, string> parsedDicRow = new Dictionary<string, string>();
                int colIndex = startDataCol;
                while (colIndex >= startDataColIndex && colIndex <= endDataColIndex)
                {
                    // Columns with an empty header are skipped. A repeated header makes
                    // Dictionary.Add throw ArgumentException, and a data row shorter than the
                    // column range throws IndexOutOfRangeException.
                    string header = headers[colIndex];
                    if (!String.IsNullOrEmpty(header))
                    {
                        parsedDicRow.Add(header, rowContents[colIndex]);
                    }
                    if (colStep == 0)
                    {
                        break;
                    }
                    colIndex += colStep;
                }
                parsedDictionary[dicIndex] = parsedDicRow;
                if (rowStep == 0)
                {
                    break;
                }
                rowIndex += rowStep;
                dicIndex++;
            }

            return parsedDictionary;
        }

        /**
         * Convert dictionary of key-val pairs to object based on reflection.
         * Any mismatched or un-assignable data will be skipped.
         * @headerNameMapper If exact matching doesn't work, use another dictionary to lookup right variable name.
         */
        public static T[] ToObject<T>(Dictionary<string, string>[] parsedCsvDict, Dictionary<string, string> headerNameMapper = null) where T : new()
        {
            if (parsedCsvDict == null)
            {
                throw new ArgumentNullException("parsedCsvDict");
            }
            if (parsedCsvDict.Length == 0)
            {
                return new T[0];
            }

            // Columns are matched to properties once, from the first row's keys. A header is used
            // as the property name unless the mapper has an entry for it; in that case the mapped
            // value, with spaces removed, is used. Headers with no matching public instance
            // property are ignored.
            var criteriaDictionary = new Dictionary<string, PropertyInfo>();
            foreach (var entry in parsedCsvDict[0])
            {
                string headerName = entry.Key;
                if (headerNameMapper != null && headerNameMapper.ContainsKey(headerName))
                {
                    //Remove whitespaces from property name
                    headerName = headerNameMapper[headerName].Replace(" ", string.Empty);
                }
                PropertyInfo prop = typeof(T).GetProperty(headerName, BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance);
                if (prop != null)
                {
                    // Keyed by the original header, since that is what the row dictionaries hold.
                    criteriaDictionary.Add(entry.Key, prop);
                }
            }

            T[] parsedObject = new T[parsedCsvDict.Length];
            for (int i = 0; i < parsedCsvDict.Length; i++)
            {
                var dicRow = parsedCsvDict[i];
                T obj = new T();
                foreach (var entry in criteriaDictionary)
                {
                    string key = entry.Key;
                    var prop = entry.Value;
                    try
                    {
                        string val = dicRow[key];
                        // Convert.ChangeType turns the cell text into the property's type; for
                        // example, "6" in the column mapped to ProductCost becomes 6f. A missing
                        // key or an unconvertible value is swallowed and leaves that property at
                        // its default, so one bad cell never fails the whole row.
                        object assignableVal = Convert.ChangeType(val, prop.PropertyType);
                        prop.SetValue(obj, assignableVal, null);
                    }
                    catch (Exception) {
                    }
                }
                parsedObject[i] = obj;
            }

            return parsedObject;
        }

        /**
         * Convenience combination of static methods Parse(), ToDictionary() and ToObject().
         */
        public static T[] ToObject<T>(string text, int headerRow = 0, int startDataCol = 1, int startDataRow = 1, int endDataCol = -1, int endDataRow = -1, Dictionary<string, string> headerNameMapper = null) where T : new()
        {
            // Parse reads the whole text, so the row and column bounds apply only at the
            // dictionary stage. The default startDataCol here is 1, while ShopChargeManager passes
            // 0.
            string[][] parsedCells = Parse(text);
            Dictionary<string, string>[] parsedCsvDict = ToDictionary(parsedCells, headerRow, startDataCol, startDataRow, endDataCol, endDataRow);
            T[] parsedObjs = ToObject<T>(parsedCsvDict, headerNameMapper);

            return parsedObjs;
        }
    }
}
