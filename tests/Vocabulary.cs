/*
 * Seeds the test database and ties it to the "vocabulary" collection, which every test class here
 * joins.
 */
using System;
using System.Configuration;
using System.IO;
using MySqlConnector;
using Xunit;

namespace MinoTia.EVS.CTSService.Tests
{
	/// <summary>Loads vocabulary.sql into the database of App.config once, before the tests of the collection.</summary>
	public class Vocabulary
	{
		public Vocabulary()
		{
			using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["CodingSystems"].ConnectionString))
			using (MySqlCommand command = new MySqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vocabulary.sql")), connection))
			{
				connection.Open();
				command.ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// xUnit builds one Vocabulary for the whole collection and runs its classes serially, so the
	/// data loads once before any test.
	/// </summary>
	[CollectionDefinition("vocabulary")]
	public class VocabularyCollection : ICollectionFixture<Vocabulary> { }
}
