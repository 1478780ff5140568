/*
 * Adds color table entries to the DictionaryColorTables table and skips any entry whose CodeValue
 * and Droid pair is already stored, so running again with the same rows adds nothing.
 */
using System.Collections.Generic;
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;

namespace Cyvelio.FileGdb.Writer
{
    public sealed class DictionaryColorTableWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<DictionaryColorTableRow> dictionaryColorTableRows, string prefix, int wkid)
        {
            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(DictionaryColorTableRow));

            using Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "DictionaryColorTables", prefix, fieldDefList);

            // A null table, left by a failed create and open, means no rows are written.
            if (table != null)
            {
                foreach (DictionaryColorTableRow row in dictionaryColorTableRows)
                {
                    if (existsInTable(table, row.CodeValue, row.Droid))
                    {
                        continue;
                    }

                    Row tableRow = table.CreateRowObject();
                    FileGDBUtil.SetRow(row, tableRow);
                    table.Insert(tableRow);
                }
            }
        }

        private static bool existsInTable(Table table, int codeValue, string droid)
        {
            // Filters on CodeValue in the query, then compares Droid in code. For code 5 and Droid
            // "A", rows with CodeValue 5 are read until one has Droid "A".
            string where = string.Format("CodeValue = {0}", codeValue);
            foreach (Row existingRow in table.Search("*", where, RowInstance.Unique))
            {
                if (existingRow.GetString("Droid") == droid)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
