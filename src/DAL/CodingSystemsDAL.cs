using System;
using System.Configuration;
using System.Data;
using System.Reflection;
using MinoTia.EVS.CTSVAPI.DTO;
using MinoTia.Tracing;
using MySqlConnector;

namespace MinoTia.EVS.DAL
{
	/// <summary>
	/// Every lookup is a stored procedure of the coding systems database, named after the result
	/// DataSet; the connection string is the "CodingSystems" setting in App.config.
	/// </summary>
	public static class CodingSystemsDAL
	{
		public static TResult GetData<TResult>(ParametersDataSet<TResult> par, int timeout = 0) where TResult : DataSet, new()
		{
			return GetData<TResult, ParametersDataSet<TResult>>(par, timeout);
		}

		/// <summary>
		/// Calls the procedure with the values of the PARAMETERS row, in order, and fills its result
		/// sets, in order, into the tables of TResult. timeout is the command timeout in seconds, 0
		/// for none.
		/// </summary>
		public static TResult GetData<TResult, TPar>(TPar par, int timeout = 0) where TResult : DataSet, new() where TPar : DataSet
		{
			DateTime startTime = DateTime.UtcNow;
			if (IWTrace.IsEntryEnabled) IWTrace.Entry(MethodInfo.GetCurrentMethod(), startTime);
			try
			{
				TResult result = new TResult();
				object[] values = par.Tables["PARAMETERS"].Rows[0].ItemArray;
				using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["CodingSystems"].ConnectionString))
				using (MySqlCommand command = connection.CreateCommand())
				{
					string[] names = new string[values.Length];
					for (int i = 0; i < values.Length; ++i)
					{
						names[i] = "@p" + i;
						command.Parameters.AddWithValue(names[i], values[i]);
					}
					command.CommandText = "CALL " + typeof(TResult).Name + "(" + string.Join(", ", names) + ")";
					command.CommandTimeout = timeout;

					MySqlDataAdapter adapter = new MySqlDataAdapter(command);
					for (int i = 0; i < result.Tables.Count; ++i)
						adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, result.Tables[i].TableName);
					adapter.Fill(result);
				}
				return result;
			}
			finally
			{
				if (IWTrace.IsExitEnabled) IWTrace.Exit(MethodInfo.GetCurrentMethod(), DateTime.UtcNow, startTime);
			}
		}
	}
}
