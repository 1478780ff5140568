/*
 * Builds geodatabase field definitions from a row class by reflection, copies a row object's field
 * values into a geodatabase row, and creates or opens prefixed tables. Table field names are the
 * public instance field names of the row class, so the definitions from fieldDefListFromRow and
 * the values from SetRow line up by name. Each table writer calls these in the same order: field
 * definitions, then the table, then SetRow for each row.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Cyvelio.FileGdb.Writer
{
    public class FileGDBUtil
    {
        public static FieldDefList fieldDefListFromRow(Type tableRowType)
        {
            FieldDefList fieldDefList = new FieldDefList();

            fieldDefList.AddField("OID", FieldType.OID);
            FieldInfo[] fields = tableRowType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo field in fields)
            {
                string name = field.Name;
                Type fieldType = field.FieldType;
                switch (Type.GetTypeCode(fieldType))
                {
                    // String length comes from a LengthAttr constructor argument, the last one if
                    // there are several. Without one it stays -1, and AddField leaves the default
                    // length.
                    case TypeCode.String:
                        var length = -1;
                        foreach (CustomAttributeData data in field.CustomAttributes)
                        {
                            if (data.AttributeType == typeof(LengthAttr))
                                foreach (CustomAttributeTypedArgument argument in data.ConstructorArguments)
                                    length = Convert.ToInt32(argument.Value);
                        }

                        fieldDefList.AddField(name, FieldType.String, length);
                        break;
                    default:
                        // Any type code not listed in ObjectToFieldType maps to FieldType.OID.
                        FieldType type = ObjectToFieldType(fieldType);
                        fieldDefList.AddField(name, type);
                        break;
                }
            }

            return fieldDefList;
        }

        public static void SetRow(TableRow tableRow, Row row)
        {
            // Only public instance fields are copied. SetField ignores null and values of
            // unhandled types, so those columns are left unset.
            FieldInfo[] fieldInfos = tableRow.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo info in fieldInfos)
            {
                string name = info.Name;
                object value = info.GetValue(tableRow);
                SetField(name, value, row);
            }
        }

        public static Table CreateOrOpenTable(Geodatabase geodatabase, string tableName, string prefix, FieldDefList fieldDefList)
        {
            Table table = null;
            if (!string.IsNullOrEmpty(prefix))
            {
                // Prefix "Run1" with table "Boreholes" gives "Run1_Boreholes".
                tableName = $"{prefix}_{tableName}";
            }
            try
            {
                // When CreateTable throws for any reason, OpenTable is tried instead; an opened
                // table keeps its own schema rather than fieldDefList.
                table = geodatabase.CreateTable(tableName, fieldDefList.GetFieldDefs(), "");
            }
            catch (Exception)
            {
                try
                {
                    table = geodatabase.OpenTable(tableName);
                }
                catch (Exception)
                {
                    // When both calls fail, the user sees a dialog and null is returned, which
                    // each caller checks before writing.
                    MessageBox.Show($@"Failed to create or open the table {tableName}.", @"Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return table;
        }

        public static FieldType ObjectToFieldType(Type value)
        {
            switch (Type.GetTypeCode(value))
            {
                case TypeCode.String:
                    return FieldType.String;
                case TypeCode.Double:
                    return FieldType.Double;
                case TypeCode.Int32:
                    return FieldType.Integer;
                case TypeCode.Int16:
                    return FieldType.SmallInteger;
                case TypeCode.DateTime:
                    return FieldType.Date;
                default:
                    return FieldType.OID;
            }
        }

        public static void SetField(string name, object value, Row row)
        {

            // The checks are separate ifs, but a boxed value matches only its own type, so at most
            // one setter runs.
            if (value is double)
            {
                row.SetDouble(name, Convert.ToDouble(value));
            }
            if (value is float)
            {
                row.SetFloat(name, Convert.ToSingle(value));
            }
            if (value is int)
            {
                row.SetInteger(name, Convert.ToInt32(value));
            }
            if (value is short)
            {
                row.SetShort(name, Convert.ToInt16(value));
            }
            if (value is string)
            {
                row.SetString(name, Convert.ToString(value));
            }
            // DateTime.MinValue is treated as no date and leaves the field unset.
            if (value is DateTime dateValue && dateValue != DateTime.MinValue)
            {
                row.SetDate(name, dateValue);
            }
        }
    }
}
