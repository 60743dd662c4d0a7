/*
 * Builds a new T from a DataRow by reflection: each column whose name exactly matches a property
 * of T has its non-null value copied, as text into a string property and unchanged into a long or
 * int property, while other property types and DBNull cells keep their defaults.
 */
using System;
using System.Data;
using System.Reflection;

namespace SQLiteWrapper
{
    public class DBHelper
    {
        public static T ConvertDataRowToClass<T>(DataRow row) where T : new()
        {
            T item = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo prop = typeof(T).GetProperty(column.ColumnName);
                if (prop != null)
                {
                    if (row[column] != DBNull.Value)
                    {
                        if (prop.PropertyType == typeof(string))
                        {
                            prop.SetValue(item, row[column].ToString());
                        }
                        if (prop.PropertyType == typeof(long))
                        {
                            // No conversion is done, so the cell's boxed type must match the
                            // property type exactly or SetValue throws.
                            prop.SetValue(item, row[column]);
                        }
                        else if (prop.PropertyType == typeof(int))
                        {
                            prop.SetValue(item, row[column]);
                        }
                    }
                }
            }
            return item;
        }
    }
}
