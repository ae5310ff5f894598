using System.Data;
using System.Linq;

namespace MinoTia.EVS.CTSService.Utils
{
	public static class Utils
	{
		/// <summary>The values of one column of every row of the table; a database null gives null.</summary>
		public static T[] TableToArray<T>(DataTable table, string column)
		{
			return RowsToArray<T>(table.Select(), column);
		}

		public static T[] RowsToArray<T>(DataRow[] rows, string column)
		{
			return rows.Select(row => row.Field<T>(column)).ToArray();
		}

		/// <summary>The items joined with commas, as the stored procedures take lists; null gives null.</summary>
		public static string stringArrayToString(string[] items)
		{
			return items == null ? null : string.Join(",", items);
		}
	}
}
