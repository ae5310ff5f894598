/*
 * Typed ADO.NET DataSets for the stored procedures of the coding systems database. Each Par class
 * carries one row of call arguments and names its result class; each result class lists the tables
 * that the procedure's result sets fill. CodingSystemsDAL.GetData calls the procedure named after
 * the result class and passes the PARAMETERS values as positional arguments. It then maps result
 * set i onto Tables[i], so the column order of a Par class and the order in which a result class
 * adds its tables must both follow the procedure. Row property names double as column names, so
 * renaming one changes the column it reads.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MinoTia.EVS.CTSVAPI.DTO
{
	/// <summary>
	/// A typed table: one column for each public property that TRow and its TypedRow bases declare,
	/// of that property's type, and rows of type TRow, so the indexer, enumeration and GetChildRows
	/// give TRow.
	/// </summary>
	public class TypedDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
	{
		/// <summary>
		/// The filter keeps properties declared on TypedRow subclasses, inherited ones included,
		/// and drops those that DataRow itself declares, such as Table or ItemArray. IsXNull
		/// methods are not properties, so they add no column. For example,
		/// CONCEPTS_BY_DESIGNATIONRow gets exactly one column, CONCEPT_CODE, which is declared on
		/// CONCEPTRow.
		/// </summary>
		public TypedDataTable(string name)
		{
			TableName = name;
			foreach (PropertyInfo property in typeof(TRow).GetProperties())
				if (typeof(TypedRow).IsAssignableFrom(property.DeclaringType))
					Columns.Add(property.Name, property.PropertyType);
		}

		public int Count { get { return Rows.Count; } }

		/// <summary>
		/// Casts without a check. This holds because the two overrides below make the table build
		/// every one of its rows as a TRow.
		/// </summary>
		public TRow this[int index] { get { return (TRow)Rows[index]; } }

		protected override Type GetRowType() { return typeof(TRow); }

		/// <summary>
		/// Fill and NewRow both go through this method. TRow therefore needs a public constructor
		/// that takes only a DataRowBuilder. Activator finds no other constructor, and a missing
		/// one fails at the first row, not at compile time.
		/// </summary>
		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return (TRow)Activator.CreateInstance(typeof(TRow), builder);
		}
	}

	public abstract class TypedRow : DataRow
	{
		protected TypedRow(DataRowBuilder builder) : base(builder) { }

		/// <summary>
		/// The value of the column named after the calling property, converted to T (the database
		/// sends booleans as numbers). A database null throws StrongTypingException.
		/// </summary>
		protected T Get<T>([CallerMemberName] string column = null)
		{
			// The column name comes from CallerMemberName, so the property ERROR_CODE reads the
			// column ERROR_CODE. A property name with no matching column makes the DataRow indexer
			// throw ArgumentException.
			object value = this[column];
			if (value is DBNull)
				throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.", null);
			// Convert.ChangeType goes through IConvertible: a numeric 1 read as bool gives true,
			// and a number read as string gives its text. Where a column may hold a database null,
			// callers check IsXNull first.
			return (T)Convert.ChangeType(value, typeof(T));
		}
	}

	/// <summary>
	/// The parameters of a stored procedure: AddPARAMETERSRow takes them in the procedure's order, and
	/// the procedure answers with the tables of TResult.
	/// </summary>
	public abstract class ParametersDataSet<TResult> : DataSet where TResult : DataSet
	{
		/// <summary>
		/// CodingSystemsDAL.GetData reads only Rows[0]. Exactly one AddPARAMETERSRow call is
		/// expected before the call: further rows are ignored, and with no row Rows[0] throws.
		/// </summary>
		public readonly PARAMETERSDataTable PARAMETERS;

		protected ParametersDataSet(params string[] columns)
		{
			PARAMETERS = new PARAMETERSDataTable(columns);
			Tables.Add(PARAMETERS);
		}

		public class PARAMETERSDataTable : DataTable
		{
			public PARAMETERSDataTable(string[] columns) : base("PARAMETERS")
			{
				// Columns are typed object so that arguments of any type fit. Only the column
				// order reaches the procedure, because the call passes positional @p0, @p1 and so
				// on.
				foreach (string column in columns)
					Columns.Add(column, typeof(object));
			}

			/// <summary>
			/// Values fill the columns in order. Passing more values than there are columns throws
			/// ArgumentException.
			/// </summary>
			public DataRow AddPARAMETERSRow(params object[] values)
			{
				return Rows.Add(values);
			}
		}
	}

	/// <summary>
	/// A result that starts with ERROR_TABLE: one row whose ERROR_CODE is 0 on success; the tables
	/// that the derived class adds follow it in the order of the procedure's result sets.
	/// </summary>
	public abstract class ErrorTableDataSet : DataSet
	{
		/// <summary>
		/// The field initializer creates this table and the base constructor body adds it. That
		/// body runs before any derived constructor body, so ERROR_TABLE is always Tables[0] and
		/// takes the procedure's first result set.
		/// </summary>
		public readonly TypedDataTable<ERROR_TABLERow> ERROR_TABLE = new TypedDataTable<ERROR_TABLERow>("ERROR_TABLE");

		protected ErrorTableDataSet()
		{
			Tables.Add(ERROR_TABLE);
		}

		/// <summary>Relates parent to child rows through the ASSOCIATION_ID column of both, added where missing.</summary>
		protected void Relate(string name, DataTable parent, DataTable child)
		{
			// Derived constructors call this only after both tables are in this DataSet, because a
			// relation's tables must belong to the set it is added to. createConstraints is false,
			// so there is no unique key on the parent and no foreign key on the child. Duplicate
			// or unmatched ASSOCIATION_ID values therefore load without error, and GetChildRows
			// returns every child that has the parent's id.
			Relations.Add(name, Key(parent), Key(child), false);
		}

		static DataColumn Key(DataTable table)
		{
			// ASSOCIATION_ID is not a row property, so TypedDataTable never creates it. This
			// method adds it as long; a result set carrying a column of that name then fills it by
			// name. When a parent is related to two children, the second call finds the column
			// already there.
			return table.Columns["ASSOCIATION_ID"] ?? table.Columns.Add("ASSOCIATION_ID", typeof(long));
		}

		public class ERROR_TABLERow : TypedRow
		{
			public ERROR_TABLERow(DataRowBuilder builder) : base(builder) { }
			public int ERROR_CODE { get { return Get<int>(); } }
			public int ERROR_INFO { get { return Get<int>(); } }
			public string DETAIL { get { return Get<string>(); } }
		}

		public class PROPERTIESRow : TypedRow
		{
			public PROPERTIESRow(DataRowBuilder builder) : base(builder) { }
			public string PROPERTY_CODE { get { return Get<string>(); } }
			public string PROPERTY_VALUE { get { return Get<string>(); } }
			public string LANGUAGE_CODE { get { return Get<string>(); } }
			public string MIME_TYPE_CODE { get { return Get<string>(); } }
			public bool IS_PREFERRED { get { return Get<bool>(); } }
		}

		public class QUALIFIERRow : TypedRow
		{
			public QUALIFIERRow(DataRowBuilder builder) : base(builder) { }
			public string QUALIFIER { get { return Get<string>(); } }
			/// <summary>
			/// Check this before reading QUALIFIER, because Get throws StrongTypingException on a
			/// database null.
			/// </summary>
			public bool IsQUALIFIERNull() { return IsNull("QUALIFIER"); }
		}

		/// <summary>
		/// Shared base of the concept result rows. Its subclasses add no property, so their tables
		/// hold CONCEPT_CODE alone.
		/// </summary>
		public class CONCEPTRow : TypedRow
		{
			public CONCEPTRow(DataRowBuilder builder) : base(builder) { }
			public string CONCEPT_CODE { get { return Get<string>(); } }
		}
	}

	public class CodeSystemFiltrPar : ParametersDataSet<CodeSystemFiltr>
	{
		public CodeSystemFiltrPar() : base("SIZE_LIMIT", "CODE_SYSTEM_ID", "CODE_SYSTEM_NAME") { }
	}

	/// <summary>
	/// Has no ERROR_TABLE, so the procedure's first result set fills CODE_SYSTEM_FILTR directly.
	/// </summary>
	public class CodeSystemFiltr : DataSet
	{
		public readonly TypedDataTable<CODE_SYSTEM_FILTRRow> CODE_SYSTEM_FILTR = new TypedDataTable<CODE_SYSTEM_FILTRRow>("CODE_SYSTEM_FILTR");

		public CodeSystemFiltr()
		{
			Tables.Add(CODE_SYSTEM_FILTR);
		}

		public class CODE_SYSTEM_FILTRRow : TypedRow
		{
			public CODE_SYSTEM_FILTRRow(DataRowBuilder builder) : base(builder) { }
			public string CODE_SYSTEM_ID { get { return Get<string>(); } }
			public string CODE_SYSTEM_NAME { get { return Get<string>(); } }
			public string COPYRIGHT { get { return Get<string>(); } }
			public string REPRESENTS_VERSION { get { return Get<string>(); } }
			public bool IsCOPYRIGHTNull() { return IsNull("COPYRIGHT"); }
			public bool IsREPRESENTS_VERSIONNull() { return IsNull("REPRESENTS_VERSION"); }
		}
	}

	public class CodeSystemPar : ParametersDataSet<CodeSystem>
	{
		public CodeSystemPar() : base("CODE_SYSTEM_ID", "CODE_SYSTEM_NAME") { }
	}

	public class CodeSystem : DataSet
	{
		public readonly TypedDataTable<CODE_SYSTEMRow> CODE_SYSTEM = new TypedDataTable<CODE_SYSTEMRow>("CODE_SYSTEM");
		public readonly CODEDataTable LANGUAGE = new CODEDataTable("LANGUAGE");
		public readonly CODEDataTable RELATION = new CODEDataTable("RELATION");
		public readonly CODEDataTable PROPERTY = new CODEDataTable("PROPERTY");
		public readonly CODEDataTable MYME_TYPE = new CODEDataTable("MYME_TYPE");
		public readonly CODEDataTable RELATION_QUALIFIER = new CODEDataTable("RELATION_QUALIFIER");

		public CodeSystem()
		{
			// The AddRange order is the result-set order: CODE_SYSTEM first, then LANGUAGE,
			// RELATION, PROPERTY, MYME_TYPE and RELATION_QUALIFIER. Table names only need to be
			// distinct, because the adapter maps by position.
			Tables.AddRange(new DataTable[] { CODE_SYSTEM, LANGUAGE, RELATION, PROPERTY, MYME_TYPE, RELATION_QUALIFIER });
		}

		public class CODE_SYSTEMRow : TypedRow
		{
			public CODE_SYSTEMRow(DataRowBuilder builder) : base(builder) { }
			public int ERROR_CODE { get { return Get<int>(); } }
			public string CODE_SYSTEM_ID { get { return Get<string>(); } }
			public string CODE_SYSTEM_NAME { get { return Get<string>(); } }
			public string FULL_NAME { get { return Get<string>(); } }
			public string COPYRIGHT { get { return Get<string>(); } }
			public string REPRESENTS_VERSION { get { return Get<string>(); } }
			public bool IsREPRESENTS_VERSIONNull() { return IsNull("REPRESENTS_VERSION"); }
		}

		public class CODEDataTable : TypedDataTable<CODERow>
		{
			public CODEDataTable(string name) : base(name) { }
			/// <summary>
			/// Looks the column up by name on each access. The column exists because CODERow
			/// declares the property CODE.
			/// </summary>
			public DataColumn CODEColumn { get { return Columns["CODE"]; } }
		}

		public class CODERow : TypedRow
		{
			public CODERow(DataRowBuilder builder) : base(builder) { }
			public string CODE { get { return Get<string>(); } }
		}
	}

	public class ConceptCodeValidPar : ParametersDataSet<ConceptCodeValid>
	{
		public ConceptCodeValidPar() : base("CONCEPT_CODE", "CODE_SYSTEM_ID", "ACTIVE_ONLY") { }
	}

	public class ConceptCodeValid : DataSet
	{
		public readonly TypedDataTable<CONCEPT_CODE_VALIDRow> CONCEPT_CODE_VALID = new TypedDataTable<CONCEPT_CODE_VALIDRow>("CONCEPT_CODE_VALID");

		public ConceptCodeValid()
		{
			Tables.Add(CONCEPT_CODE_VALID);
		}

		public class CONCEPT_CODE_VALIDRow : TypedRow
		{
			public CONCEPT_CODE_VALIDRow(DataRowBuilder builder) : base(builder) { }
			public int ERROR_CODE { get { return Get<int>(); } }
			public bool IS_VALID { get { return Get<bool>(); } }
		}
	}

	public class DesignationPar : ParametersDataSet<Designation>
	{
		public DesignationPar() : base("CONCEPT_CODE", "CODE_SYSTEM_ID", "LANGUAGE_CODE") { }
	}

	public class Designation : DataSet
	{
		public readonly TypedDataTable<DESIGNATIONRow> DESIGNATION = new TypedDataTable<DESIGNATIONRow>("DESIGNATION");

		public Designation()
		{
			Tables.Add(DESIGNATION);
		}

		public class DESIGNATIONRow : TypedRow
		{
			public DESIGNATIONRow(DataRowBuilder builder) : base(builder) { }
			public int ERROR_CODE { get { return Get<int>(); } }
			public string LANGUAGE_CODE { get { return Get<string>(); } }
			public string TEXT { get { return Get<string>(); } }
			public bool IsTEXTNull() { return IsNull("TEXT"); }
		}
	}

	public class RelatedConceptsPar : ParametersDataSet<RelatedConcepts>
	{
		public RelatedConceptsPar() : base("CODE_SYSTEM_ID", "SOURCE_CODE", "TARGET_CODE", "RELATIONSHIP_CODE", "QUALIFIERS", "QUALIFIER_COUNT", "DIRECT_ONLY") { }
	}

	public class RelatedConcepts : DataSet
	{
		public readonly TypedDataTable<RELATED_CONCEPTSRow> RELATED_CONCEPTS = new TypedDataTable<RELATED_CONCEPTSRow>("RELATED_CONCEPTS");

		public RelatedConcepts()
		{
			Tables.Add(RELATED_CONCEPTS);
		}

		public class RELATED_CONCEPTSRow : TypedRow
		{
			public RELATED_CONCEPTSRow(DataRowBuilder builder) : base(builder) { }
			public int ERROR_CODE { get { return Get<int>(); } }
			public int ERROR_INFO { get { return Get<int>(); } }
			public bool ARE_RELATED { get { return Get<bool>(); } }
			/// <summary>
			/// Check this before reading ERROR_INFO, which throws on a database null.
			/// </summary>
			public bool IsERROR_INFONull() { return IsNull("ERROR_INFO"); }
		}
	}

	public class ConceptsByDesignationPar : ParametersDataSet<ConceptsByDesignation>
	{
		public ConceptsByDesignationPar() : base("CODE_SYSTEM_ID", "MATCH_TEXT", "MATCH_ALGORITHM", "LANGUAGE_CODE", "ACTIVE_ONLY", "SIZE_LIMIT") { }
	}

	public class ConceptsByDesignation : ErrorTableDataSet
	{
		/// <summary>
		/// Added after ERROR_TABLE, so it is Tables[1] and takes the second result set.
		/// </summary>
		public readonly TypedDataTable<CONCEPTS_BY_DESIGNATIONRow> CONCEPTS_BY_DESIGNATION = new TypedDataTable<CONCEPTS_BY_DESIGNATIONRow>("CONCEPTS_BY_DESIGNATION");

		public ConceptsByDesignation()
		{
			Tables.Add(CONCEPTS_BY_DESIGNATION);
		}

		public class CONCEPTS_BY_DESIGNATIONRow : CONCEPTRow
		{
			public CONCEPTS_BY_DESIGNATIONRow(DataRowBuilder builder) : base(builder) { }
		}
	}

	public class ConceptsByPropertyPar : ParametersDataSet<ConceptsByProperty>
	{
		/// <summary>
		/// PROPERTIES and MIME_TYPES each take one string, the comma-joined form that
		/// Utils.stringArrayToString builds from an array.
		/// </summary>
		public ConceptsByPropertyPar() : base("CODE_SYSTEM_ID", "MATCH_TEXT", "MATCH_ALGORITHM", "LANGUAGE_CODE", "ACTIVE_ONLY", "PROPERTIES", "MIME_TYPES", "SIZE_LIMIT") { }
	}

	public class ConceptsByProperty : ErrorTableDataSet
	{
		public readonly TypedDataTable<CONCEPTSRow> CONCEPTS = new TypedDataTable<CONCEPTSRow>("CONCEPTS");

		public ConceptsByProperty()
		{
			Tables.Add(CONCEPTS);
		}

		public class CONCEPTSRow : CONCEPTRow
		{
			public CONCEPTSRow(DataRowBuilder builder) : base(builder) { }
		}
	}

	public class ConceptDescriptionPar : ParametersDataSet<ConceptDescription>
	{
		public ConceptDescriptionPar() : base("CODE_SYSTEM_ID", "CONCEPT_CODE") { }
	}

	public class ConceptDescription : ErrorTableDataSet
	{
		public readonly TypedDataTable<CONCEPT_INFORow> CONCEPT_INFO = new TypedDataTable<CONCEPT_INFORow>("CONCEPT_INFO");
		public readonly TypedDataTable<PROPERTIESRow> PROPERTIES = new TypedDataTable<PROPERTIESRow>("PROPERTIES");
		public readonly ASSOCIATIONDataTable ASSOCIATION = new ASSOCIATIONDataTable();
		public readonly TypedDataTable<QUALIFIERRow> QUALIFIER = new TypedDataTable<QUALIFIERRow>("QUALIFIER");

		public ConceptDescription()
		{
			// Result sets arrive in the order ERROR_TABLE, CONCEPT_INFO, PROPERTIES, ASSOCIATION,
			// QUALIFIER. The relation must be added after this line, once both tables belong to
			// the set.
			Tables.AddRange(new DataTable[] { CONCEPT_INFO, PROPERTIES, ASSOCIATION, QUALIFIER });
			Relate("QUALIFIER_ASSOCIATION", ASSOCIATION, QUALIFIER);
		}

		public class CONCEPT_INFORow : TypedRow
		{
			public CONCEPT_INFORow(DataRowBuilder builder) : base(builder) { }
			public string CODE_SYSTEM_VERSION { get { return Get<string>(); } }
			public string CONCEPT_STATUS_CODE { get { return Get<string>(); } }
		}

		public class ASSOCIATIONDataTable : TypedDataTable<ASSOCIATIONRow>
		{
			public ASSOCIATIONDataTable() : base("ASSOCIATION") { }
		}

		public class ASSOCIATIONRow : TypedRow
		{
			public ASSOCIATIONRow(DataRowBuilder builder) : base(builder) { }
			public string ASSOCIATION { get { return Get<string>(); } }
			public string SOURCE_CODE_SYSTEM_ID { get { return Get<string>(); } }
			public string SOURCE_CONCEPT_CODE { get { return Get<string>(); } }
			public string TARGET_CODE_SYSTEM_ID { get { return Get<string>(); } }
			public string TARGET_CONCEPT_CODE { get { return Get<string>(); } }
			/// <summary>1 where the concept asked is the source, 0 where it is the target.</summary>
			public int IS_SOURCE { get { return Get<int>(); } }
		}
	}

	public class ConceptPropertiesPar : ParametersDataSet<ConceptProperties>
	{
		public ConceptPropertiesPar() : base("CODE_SYSTEM_ID", "CONCEPT_CODE", "PROPERTIES", "MATCH_TEXT", "MATCH_ALGORITHM", "LANGUAGE_CODE", "MIME_TYPES") { }
	}

	public class ConceptProperties : ErrorTableDataSet
	{
		public readonly TypedDataTable<PROPERTIESRow> PROPERTIES = new TypedDataTable<PROPERTIESRow>("PROPERTIES");

		public ConceptProperties()
		{
			Tables.Add(PROPERTIES);
		}
	}

	public class ConceptExpansionPar : ParametersDataSet<ConceptExpansion>
	{
		// The last five are options that the caller sends and the procedure accepts without using.
		public ConceptExpansionPar() : base("CODE_SYSTEM_ID", "CONCEPT_CODE", "RELATIONSHIP_CODE", "SOURCE_TO_TARGET", "LEVELS", "LANGUAGE_CODE", "SIZE_LIMIT",
			"MULTIATTRIBUTES_KEY", "OPTION_1", "OPTION_2", "OPTION_3", "OPTION_4", "OPTION_5") { }
	}

	public class ConceptExpansion : ErrorTableDataSet
	{
		public readonly TypedDataTable<ASSOCIATIONRow> ASSOCIATION = new TypedDataTable<ASSOCIATIONRow>("ASSOCIATION");
		public readonly TypedDataTable<DESIGNATIONRow> DESIGNATION = new TypedDataTable<DESIGNATIONRow>("DESIGNATION");
		public readonly TypedDataTable<QUALIFIERRow> QUALIFIER = new TypedDataTable<QUALIFIERRow>("QUALIFIER");

		public ConceptExpansion()
		{
			Tables.AddRange(new DataTable[] { ASSOCIATION, DESIGNATION, QUALIFIER });
			// Both relations use the parent's ASSOCIATION_ID column: Key adds it on the first call
			// and finds it on the second. DESIGNATION and QUALIFIER each get their own
			// ASSOCIATION_ID column.
			Relate("ASSOCIATION_DESIGNATION", ASSOCIATION, DESIGNATION);
			Relate("ASSOCIATION_QUALIFIER", ASSOCIATION, QUALIFIER);
		}

		public class ASSOCIATIONRow : TypedRow
		{
			public ASSOCIATIONRow(DataRowBuilder builder) : base(builder) { }
			public string CONCEPT_CODE { get { return Get<string>(); } }
			public int LEVEL { get { return Get<int>(); } }
			public bool IS_EXPANDABLE { get { return Get<bool>(); } }
			public string NODE { get { return Get<string>(); } }
			public int NODE_LEVEL { get { return Get<int>(); } }
			public string CONTEXT_MULTIATTRIBUTESKEY { get { return Get<string>(); } }
			public bool IsNODENull() { return IsNull("NODE"); }
			public bool IsCONTEXT_MULTIATTRIBUTESKEYNull() { return IsNull("CONTEXT_MULTIATTRIBUTESKEY"); }
		}

		public class DESIGNATIONRow : TypedRow
		{
			public DESIGNATIONRow(DataRowBuilder builder) : base(builder) { }
			public string VALUE { get { return Get<string>(); } }
			public bool IsVALUENull() { return IsNull("VALUE"); }
		}
	}
}
