/*
 * Sorts a DataTable's rows in place by the string form of one column, using a recursive quicksort.
 * Sort checks that the column exists and then calls InnerSort over the whole row range. InnerSort
 * partitions the range with Divide and recurses on both sides. Swap exchanges row contents rather
 * than row objects. Test can check the result afterwards.
 */
using System.Data;

namespace SearchTableWorks
{
    public static class DataTableSorter
    {
        /// <summary>
        /// Returns false if the column is missing. When test is true, it also returns false if the
        /// rows are not in ascending order after sorting.
        /// </summary>
        public static bool Sort(ref DataTable table, string column, bool test)
        {
            bool bRet = false;
            if (table.Columns.Contains(column))
            {
                // An empty or single-row table gives right of -1 or 0, so InnerSort does nothing.
                InnerSort(ref table, 0, table.Rows.Count - 1, column);
                if (test)
                {
                    bRet = Test(ref table, column);
                }
                else
                {
                    bRet = true;
                }
            }
            return bRet;
        }

        private static void InnerSort(ref DataTable table, int left, int right, string column)
        {
            if (left < right)
            {
                // return back the position of the pivot
                int partPos = Divide(ref table, left, right, column);
                InnerSort(ref table, left, partPos - 1, column);
                InnerSort(ref table, partPos + 1, right, column);
            }
        }

        /// <summary>
        /// Uses the last row of the range as the pivot and returns its final position. For example,
        /// with rows "b","a": i=0, j=0, the loop is skipped, "b" is greater than "a", so rows 0 and
        /// 1 swap to "a","b" and 0 is returned.
        /// </summary>
        private static int Divide(ref DataTable table, int left, int right, string column)
        {
            int i = left;
            int j = right - 1;
            int pos = right;
            string pivot = table.Rows[pos][column].ToString();

            while (i < j)
            {
                // iterate in from the left until we get an element bigger than the pivot
                while (!(string.Compare(table.Rows[i][column].ToString(), pivot) > 0) && i < right)
                    i++;
                //iterate in from the right until we get an element smaller than the pivot
                while (string.Compare(table.Rows[j][column].ToString(), pivot) >= 0 && j > left)
                    j--;
                if (i < j)
                {
                    Swap(ref table, i, j);
                }
            }
            if (string.Compare(table.Rows[i][column].ToString(), pivot) > 0)
            {
                //swap values
                Swap(ref table, i, pos);
            }
            return i;
        }

        private static void Swap(ref DataTable table, int i, int j)
        {
            // The new row is never added to the table. It only holds a copy of row i's values
            // during the exchange.
            DataRow tmpRow = table.NewRow();
            tmpRow.ItemArray = table.Rows[i].ItemArray;
            table.Rows[i].ItemArray = table.Rows[j].ItemArray;
            table.Rows[j].ItemArray = tmpRow.ItemArray;
        }

        internal static bool Test(ref DataTable table, string column)
        {
            // Compares each adjacent pair of rows with the same culture-sensitive string
            // comparison that the sort uses.
            for (int i = 0; i < table.Rows.Count - 1; i++)
            {
                if (string.Compare(table.Rows[i][column].ToString(), table.Rows[i + 1][column].ToString()) > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
