/*
 * Text dumps and a loose comparison of DataTables. PrintTable and PrintToCSVFile store the table
 * and delimiter in static fields, and ResultString then reads them. ResultString therefore always
 * renders the table and delimiter from the last print call. CompareTable sorts both tables by
 * ArticleNodeId and compares their rows cell by cell.
 */
using System.Data;
using System.IO;
using System.Text;

namespace SearchTableWorks
{
    public static class DataTableHelper
    {
        private static DataTable _table;
        public static string Delim { get; set; }


        public static void PrintTable(DataTable table)
        {
            _table = table;
            Delim = "\t";
            System.Console.WriteLine(ResultString);
        }

        public static void PrintToCSVFile(DataTable table)
        {
            _table = table;
            Delim = ";";
            // The file name is built from the table name, in a fixed folder at the root of drive
            // C. An existing file with that name is overwritten.
            File.WriteAllText(string.Format(@"C:\DataTablePrintout {0}.csv", table.TableName), ResultString);
        }

        public static string ResultString
        {
            get
            {
                // An empty or null delimiter falls back to a semicolon.
                if (string.IsNullOrEmpty(Delim))
                {
                    Delim = ";";
                }

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < _table.Columns.Count; i++)
                {
                    sb.AppendFormat("{0}{1}", (i > 0 ? Delim : string.Empty), _table.Columns[i].ColumnName);
                }
                sb.AppendLine();

                // This second AppendLine leaves a blank line between the header and the first data
                // row.
                sb.AppendLine();

                foreach (DataRow r in _table.Rows)
                {
                    for (int i = 0; i < r.ItemArray.Length; i++)
                    {
                        sb.AppendFormat("{0}{1}", (i > 0 ? Delim : string.Empty), r.ItemArray[i]);
                    }
                    sb.AppendLine();
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Both tables are sorted in place, so the caller's rows are reordered. The result is false
        /// if either table lacks an ArticleNodeId column, fails the sort check, or differs in row
        /// or column count.
        /// </summary>
        public static bool CompareTable(DataTable table1, DataTable table2)
        {
            if (!DataTableSorter.Sort(ref table1, "ArticleNodeId", true))
            {
                return false;
            }
            if (!DataTableSorter.Sort(ref table2, "ArticleNodeId", true))
            {
                return false;
            }
            if (table1.Rows.Count != table2.Rows.Count)
            {
                return false;
            }
            if (table1.Columns.Count != table2.Columns.Count)
            {
                return false;
            }

            for (int i = 0; i < table1.Rows.Count; i++)
            {
                DataRow r1 = table1.Rows[i];
                DataRow r2 = table2.Rows[i];

                // Each cell of row i in the first table only needs a cell with equal text
                // somewhere in row i of the second table. Column order is therefore ignored. For
                // example, rows {1, "a"} and {"a", 1} count as equal.
                for (int j = 0; j < r1.ItemArray.Length; j++)
                {
                    object o1Obj = r1[j];
                    bool bFoundO2 = false;
                    for (int k = 0; k < r2.ItemArray.Length; k++)
                    {
                        object o2Obj = r2[k];
                        if (o1Obj == null)
                        {
                            if (o2Obj == null)
                            {
                                bFoundO2 = true;
                                break;
                            }
                            continue;
                        }
                        if (o2Obj != null)
                        {
                            if (string.Compare(o1Obj.ToString(), o2Obj.ToString()) == 0)
                            {
                                bFoundO2 = true;
                                break;
                            }
                        }
                    }
                    if (!bFoundO2)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
